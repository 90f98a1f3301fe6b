/*
 * Drives a batch-active bit plus batch and job names so that batches follow days, Monday-based
 * weeks, months or shifts. Each Execute computes the current period from the clock and offset, or
 * from host-supplied shift data, names it through PmqNameFormatter, and compares it with the
 * period stored in RuntimeData. When the period changes while a batch runs and quality is
 * requested, the old batch is held until calculation triggers and the optional end-trigger state
 * report, or MaxWaitSeconds run out. RuntimeData and the configuration persist as text through the
 * RuntimeState and Configuration properties.
 */
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks;
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.IO;

namespace Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks
{
    [FunctionBlock( Name = "PM-QUALITY TimeBatch",
                 Description = "This function block controls the batch active bit in order to generate time based batches in PM-QUALITY. \r\n\r\nBatches can be generated day-wise, week-wise, month-wise and for shifts. \r\n\r\nFor shift batches the corresponding shift schedule must be selected for execution (shift changeover). " )]
    public class TimeBatchFunctionBlock :   IFunctionBlock
                                          , IFunctionBlockConfiguration
                                          , IFunctionBlockRuntimeState
                                          , IFunctionBlockShift
                                          , IFunctionBlockTrace
    {
        /// <summary>
        /// Only the QualityQualityRequested bit of this value is used. Execute throws if the pin is
        /// unconnected or its tag state lacks Ok.
        /// </summary>
        [InputPin( InputType.TagSingle, TagUsage.Bitmask, Description = "Connect this Pin to the tag, where PM-QUALITY writes back its status for the production unit." )]
        public InputValue State;

        /// <summary>
        /// Optional. When connected, a batch change sets EndTrigger and waits until this value is
        /// nonzero before stopping the old batch.
        /// </summary>
        [InputPin( InputType.TagSingle, TagUsage.Number, Description = "Connect this Pin to the tag, where PM-QUALITY writes back its state of snap shot end trigger."  )]
        public InputValue EndTriggerState;

        /// <summary>
        /// Optional. Every element needs an Ok tag state and a nonzero value before a changing
        /// batch may stop; null or empty means no wait.
        /// </summary>
        [InputPin( InputType.TagMulti, TagUsage.Number, Description = "Connect this Pin with the trigger results of calculations that should be included as snap shot just before the batch ends."  )]
        public InputValue[] CalculationTriggers;

        [OutputPin( ScadaType.Bit, Description = "Connect this Pin to the tag, where PM-QUALITY reads the batch active state." )]
        public OutputValue BatchActive;

        [OutputPin( ScadaType.Text8, Description = "Connect this Pin to the tag, where PM-QUALITY reads its job name (optionally)." )]
        public OutputValue JobName;

        [OutputPin( ScadaType.Text8, Description = "Connect this Pin to the tag, where PM-QUALITY reads its batch name." )]
        public OutputValue BatchName;

        /// <summary>
        /// Written as 1 only during calls that hold the old batch waiting for EndTriggerState;
        /// every other call writes 0.
        /// </summary>
        [OutputPin( ScadaType.DWord, Description = "This value is set to 1 before the batch is finished - you can use this value in PM-QUALITY to create a final snap shot. Value is only set, if EndTriggerState is connected to a source." )]
        public OutputValue EndTrigger;

        /// <summary>
        /// 32 is 1 &lt;&lt; 5, and Execute never replaces this output.
        /// </summary>
        [OutputPin( ScadaType.DWord, Description = "This value returns a constant with bit 5 set - this can be used in PM-QUALITY to automatically release a batch.")]
        public OutputValue BatchStateFinished = new OutputValue(32);

        /// <summary>
        /// Execute writes to it without a null check, so the host is expected to assign Tracer
        /// before Execute runs.
        /// </summary>
        private IFunctionBlockTracer _Tracer = null;

        private TimeBatchConfiguration _Configuration = new TimeBatchConfiguration();

        /// <summary>
        /// State carried between Execute calls: the last adopted period, what was last written to
        /// the outputs, and when a pending batch change was first seen.
        /// </summary>
        private RuntimeData _RuntimeData = new RuntimeData();

        /// <summary>
        /// Stays null until the host sets ShiftData. In Shift mode a null value yields an inactive
        /// period, which Execute treats like any other period change.
        /// </summary>
        private ShiftData _ShiftData = null;

        public TimeBatchFunctionBlock()
        {
        }

        /// <summary>
        /// Returns the period the clock is in now. Day, week and month periods have midnight Start
        /// and End values, and the offset only decides which date counts as current. Example with
        /// Offset 360: at 05:00, subtracting six hours gives 23:00 of the day before, so that
        /// previous date is still the batch day.
        /// </summary>
        private BatchInfo GetCurrentBatchStart()
        {
            var result = new BatchInfo();

            var actual = DateTime.UtcNow;

            if( _Configuration.Interval == TimeBatchInterval.Shift )
            {
                if( _ShiftData != null )
                {
                    result.Active = true;
                    result.Start = _ShiftData.Start;
                    result.Start = result.Start.ToLocalTime();
                    result.End = _ShiftData.End;
                    result.End = result.End.ToLocalTime();
                    result.ShiftName = _ShiftData.Name;
                }
            }
            else
            {
                if( !_Configuration.UseUtc ) actual = actual.ToLocalTime();

                actual -= TimeSpan.FromMinutes( _Configuration.Offset );

                actual = actual.Date;

                result.Active = true;
                result.Start = actual;

                switch( _Configuration.Interval )
                {
                case TimeBatchInterval.Day:
                    result.End = result.Start.AddDays( 1 );
                    break;
                case TimeBatchInterval.Week:
                    // Makes Monday 0 and Sunday 6. A Sunday gives (0 - 1 + 7) % 7 = 6, moving
                    // Start back six days to Monday.
                    int delta = ( ( (int)result.Start.DayOfWeek - 1 + 7 ) % 7 );
                    if( delta > 0 ) result.Start -= TimeSpan.FromDays( delta );
                    result.End = result.Start.AddDays( 7 );
                    break;
                case TimeBatchInterval.Month:
                    // Moves Start back to the first of the month, and AddMonths then gives the
                    // first of the next month whatever the month's length.
                    delta = ( result.Start.Day - 1 );
                    if( delta > 0 ) result.Start -= TimeSpan.FromDays( delta );
                    result.End = result.Start.AddMonths( 1 );
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// An inactive period gives an empty name. Otherwise the pattern is applied to Start with
        /// the configured day and month names, so a bad pattern throws out of Execute.
        /// </summary>
        private string GetBatchName( BatchInfo batchInfo )
        {
            if( !batchInfo.Active ) return "";

            return PmqNameFormatter.Format( batchInfo.Start, batchInfo.ShiftName, _Configuration.Interval == TimeBatchInterval.Shift, _Configuration.BatchNamePattern, CultureInfo.CurrentCulture, _Configuration.DayNames, _Configuration.MonthNames );
        }

        /// <summary>
        /// Same as GetBatchName, but with the job pattern.
        /// </summary>
        private string GetJobName( BatchInfo batchInfo )
        {
            if( !batchInfo.Active ) return "";

            return PmqNameFormatter.Format( batchInfo.Start, batchInfo.ShiftName, _Configuration.Interval == TimeBatchInterval.Shift, _Configuration.JobNamePattern, CultureInfo.CurrentCulture, _Configuration.DayNames, _Configuration.MonthNames );
        }

        /// <summary>
        /// Returns false as soon as one trigger has a tag state without the Ok bit or a value that
        /// converts to 0. A null or empty array returns true.
        /// </summary>
        private bool AllCalculationsTriggered()
        {
            if( CalculationTriggers == null ) return true;

            foreach( var value in CalculationTriggers )
            {
                if( ( value.TagState & TagState.Ok ) != TagState.Ok ) return false;
                var trigger = Convert.ToInt32( value.Value );
                if( trigger == 0 ) return false;
            }

            return true;
        }

        /// <summary>
        /// Decides the outputs from the requested bit, the triggers and the stored RuntimeData,
        /// writes all four outputs, and records them for the next call. The timeout and name-change
        /// checks must run before the period comparison, because they set waitForCleanupActive and
        /// can clear LastBatchInfo.Active.
        /// </summary>
        public void Execute()
        {
            // If any connected input has no value yet, the call returns without writing outputs or
            // touching RuntimeData.
            if( State != null && State.Value == null ) return;
            if(  EndTriggerState != null && EndTriggerState.Value == null  ) return;
            if( CalculationTriggers != null ) { foreach( var value in CalculationTriggers ) { if( value.Value == null ) return; } }

            if( State == null ) throw new ArgumentException( "The State Pin must be connected!", "State" );
            if( ( State.TagState & TagState.Ok ) != TagState.Ok ) throw new ArgumentException( "Invalid TagState", "State" );

            // A period change only holds or stops the old batch while this bit is set.
            bool requestedState = ( Convert.ToInt32( State.Value ) & (int)BitQualityStatusValues.QualityQualityRequested ) == (int)BitQualityStatusValues.QualityQualityRequested;

            bool useEndTrigger = EndTriggerState != null;

            int endTriggerState = 0;
            if( EndTriggerState != null ) endTriggerState = Convert.ToInt32( EndTriggerState.Value );

            bool triggered = AllCalculationsTriggered();


            // The empty names are what a stopped batch outputs, since the stop branches do not
            // assign them.
            bool activeBatch = true;
            string batchName = "";
            string jobName = "";
            bool setEndTrigger = false;

            var currentBatchInfo = GetCurrentBatchStart();
            var currentBatchName = GetBatchName(currentBatchInfo );
            var currentJobName = GetJobName( currentBatchInfo );
            bool waitForCleanupActive = false;
            bool waitForCalculationsActive = false;

            // Starts the timeout clock the first time the computed batch differs from an active
            // previous batch, or from one still output after a naming change. Once MaxWaitSeconds
            // have passed, it stops waiting for calculations and for the end trigger.
            if( ! _RuntimeData.LastBatchInfo.Equals( currentBatchInfo ) && _Configuration.MaxWaitSeconds > 0 && ( _RuntimeData.LastBatchInfo.Active || _RuntimeData.OutputBatchActive ) )
            {
                // Set once per pending change and cleared only when a period is adopted, so the
                // wait is measured from the first call that saw the change. A MaxWaitSeconds of 0
                // or less disables this timeout.
                if( !_RuntimeData.BatchInfoChangeTime.HasValue ) _RuntimeData.BatchInfoChangeTime = DateTime.UtcNow;

                if( _RuntimeData.BatchInfoChangeTime.Value.AddSeconds( _Configuration.MaxWaitSeconds ) < DateTime.UtcNow )
                {
                    waitForCleanupActive = true;
                    _Tracer.WriteLine( "Waiting too long for batch end; batch end will be enforced" );
                }
            }

            // The same period with names that differ from the last output means the patterns or
            // name tables changed, and the stored period is then marked inactive.
            if( _RuntimeData.LastBatchInfo.Equals( currentBatchInfo ) )
            {
                if( _RuntimeData.OutputBatchName != currentBatchName || _RuntimeData.OutputJobName != currentJobName )
                {
                    // batch formats changed, so restart batch end...
                    _RuntimeData.LastBatchInfo.Active = false;
                    _Tracer.WriteLine( "Naming schema changed - restarting batch" );
                }
            }

            if( !_RuntimeData.LastBatchInfo.Equals( currentBatchInfo ) )
            {
                // Period changed. With quality requested and a batch still output, the old batch
                // is kept first until calculations report, then until the end trigger is
                // acknowledged, and is then stopped; a timeout skips both waits. LastBatchInfo is
                // not updated here, so later calls return to this branch.
                if( requestedState )
                {
                    if( _RuntimeData.OutputBatchActive )
                    {
                        if( !triggered && !waitForCleanupActive )
                        {
                            activeBatch = true;
                            batchName = _RuntimeData.OutputBatchName;
                            jobName = _RuntimeData.OutputJobName;
                            _Tracer.WriteLine( "Batch change - waiting for results of calculations" );
                        }
                        else if(  useEndTrigger && endTriggerState == 0 && !waitForCleanupActive )
                        {
                            activeBatch = true;
                            batchName = _RuntimeData.OutputBatchName;
                            jobName = _RuntimeData.OutputJobName;
                            setEndTrigger = true;
                            // setEndTrigger is always true here, so this logs only on the first
                            // call of the wait, while the stored EndTrigger is still false.
                            if( !_RuntimeData.EndTrigger && setEndTrigger )
                            {
                                _Tracer.WriteLine( "Batch change - setting end trigger" );
                            }
                        }
                        else
                        {
                            activeBatch = false;
                            _Tracer.WriteLine( "Batch change - stopping batch '{0}'", _RuntimeData.OutputBatchName );
                        }
                    }
                    else
                    {
                        // Reached e.g. on the call after the stop. The output stays inactive and
                        // the new period is not adopted, so it starts only once the requested bit
                        // clears.
                        activeBatch = false;
                    }
                }
                else
                {
                    if( _RuntimeData.OutputBatchActive )
                    {
                        // If Quality shouldn't do anything (for example because a short
                        // written quality won the race), don't stop the batch
                        activeBatch = true;
                        batchName = _RuntimeData.OutputBatchName;
                        jobName = _RuntimeData.OutputJobName;
                    }
                    else
                    {
                        // No quality requested and nothing output, so the new period can be
                        // adopted at once.
                        waitForCalculationsActive = true;
                    }
                }
            }
            else
            {
                // Unchanged period: the current values are written again, so the outputs stay in
                // line with LastBatchInfo.
                waitForCalculationsActive = true;
            }

            // Adopting the period ends any pending change, so the timeout stamp is cleared. The
            // log line fires only when going from no output batch to an active one.
            if( waitForCalculationsActive )
            {
                if( !_RuntimeData.OutputBatchActive && currentBatchInfo.Active )
                {
                    _Tracer.WriteLine( "Starting batch '{0}'", currentBatchName );
                }

                _RuntimeData.LastBatchInfo = currentBatchInfo;
                _RuntimeData.BatchInfoChangeTime = null;

                activeBatch = currentBatchInfo.Active;
                batchName = currentBatchName;
                jobName = currentJobName;
            }


            // Every call replaces all four outputs, so a held batch must be written again on each
            // call.
            BatchActive    = new OutputValue( activeBatch ? 1 : 0 );
            BatchName = new OutputValue( batchName );
            JobName = new OutputValue( jobName );
            EndTrigger = new OutputValue( setEndTrigger ? 1 : 0 );

            // Compared on the next call to detect name changes and whether a batch is running.
            _RuntimeData.OutputBatchName = batchName;
            _RuntimeData.OutputJobName = jobName;
            _RuntimeData.EndTrigger = setEndTrigger;
            _RuntimeData.OutputBatchActive = activeBatch;
        }

        // IFunctionBlockPlugin methods and properties
        public Icon Icon
        {
            get
            {
                return Resources.Quality;
            }
        }

        // IFunctionBlockConfiguration methods and properties

        public string Configuration
        {
            get
            {
                return _Configuration.Serialize();
            }
            set
            {
                // Null or empty resets to defaults; other text is read into the existing
                // configuration object.
                if( string.IsNullOrEmpty( value ) )
                    _Configuration = new TimeBatchConfiguration();
                else
                    _Configuration.Deserialize( value );
            }
        }

        public bool ShowConfiguration( IWin32Window hwndParent )
        {
            var result = false;

            using var dlg = new TimeBatchConfigurationDlg();
            // The dialog edits a clone, so Cancel leaves the active configuration untouched; on OK
            // the dialog's value is cloned again before use.
            dlg.Value = _Configuration.Clone();
            if( dlg.ShowDialog( hwndParent ) == DialogResult.OK )
            {
                _Configuration = dlg.Value.Clone();
                result = true;
            }

            return result;
        }

        // IFunctionBlockRuntimeState methods and properties
        public class RuntimeData
        {
            /// <summary>
            /// Deserialize rejects any other first line, so changing the line layout needs a new
            /// header value.
            /// </summary>
            public const string VersionHeader = "Version=4";

            /// <summary>
            /// Writes one value per line in fixed order, with a BatchInfoChangeTime line only when
            /// its flag line is 1. Kinds are written separately because the sortable "s" format
            /// carries neither kind nor fractional seconds. A null name is written as an empty
            /// line.
            /// </summary>
            public string Serialize()
            {
                var builder = new StringBuilder();
                builder.AppendLine( VersionHeader );
                builder.AppendLine( LastBatchInfo.Active ? "1" : "0" );
                builder.AppendLine( LastBatchInfo.ShiftName );
                builder.AppendLine( LastBatchInfo.Start.Kind.ToString() );
                builder.AppendLine( LastBatchInfo.Start.ToString( "s", System.Globalization.CultureInfo.InvariantCulture ) );
                builder.AppendLine( LastBatchInfo.End.Kind.ToString() );
                builder.AppendLine( LastBatchInfo.End.ToString( "s", System.Globalization.CultureInfo.InvariantCulture ) );
                builder.AppendLine( OutputBatchName );
                builder.AppendLine( OutputJobName );
                builder.AppendLine( OutputBatchActive ? "1" : "0" );
                builder.AppendLine( EndTrigger ? "1" : "0" );
                builder.AppendLine( BatchInfoChangeTime.HasValue ? "1" : "0" );
                if( BatchInfoChangeTime.HasValue ) 
                    builder.AppendLine( BatchInfoChangeTime.Value.ToString( "s", System.Globalization.CultureInfo.InvariantCulture ) );

                return builder.ToString();
            }

            /// <summary>
            /// Reads lines in the order Serialize writes them. Past the end ReadLine returns null,
            /// and a null kind line makes Enum.Parse throw.
            /// </summary>
            public void Deserialize( string value )
            {
                using( var sr = new StringReader( value) )
                {
                    string version = sr.ReadLine();
                    if( version != VersionHeader )
                        throw new FormatException( "The Runtime State's version is not supported" );

                    string thisLine = sr.ReadLine();
                    LastBatchInfo.Active = ( thisLine == "1" );

                    thisLine = sr.ReadLine();
                    LastBatchInfo.ShiftName = thisLine;

                    thisLine = sr.ReadLine();
                    DateTimeKind kind = (DateTimeKind)Enum.Parse( typeof(DateTimeKind), thisLine);

                    thisLine = sr.ReadLine();
                    DateTime batchTime = DateTime.Parse( thisLine, System.Globalization.CultureInfo.InvariantCulture );
                    batchTime = DateTime.SpecifyKind( batchTime, kind );
                    LastBatchInfo.Start = batchTime;

                    thisLine = sr.ReadLine();
                    kind = (DateTimeKind)Enum.Parse( typeof( DateTimeKind ), thisLine );

                    thisLine = sr.ReadLine();
                    batchTime = DateTime.Parse( thisLine, System.Globalization.CultureInfo.InvariantCulture );
                    batchTime = DateTime.SpecifyKind( batchTime, kind );
                    LastBatchInfo.End = batchTime;

                    thisLine = sr.ReadLine();
                    OutputBatchName = thisLine;

                    thisLine = sr.ReadLine();
                    OutputJobName = thisLine;

                    thisLine = sr.ReadLine();
                    OutputBatchActive = ( thisLine == "1" );

                    thisLine = sr.ReadLine();
                    EndTrigger = ( thisLine == "1" );

                    // Cleared first so that a stored flag of 0 leaves no stale timestamp.
                    BatchInfoChangeTime = null;
                    thisLine = sr.ReadLine();
                    if( thisLine == "1" )
                    {
                        thisLine = sr.ReadLine();
                        DateTime d = DateTime.Parse( thisLine, System.Globalization.CultureInfo.InvariantCulture );
                        // Marked UTC because the stamp comes from DateTime.UtcNow and is compared
                        // against it.
                        d = DateTime.SpecifyKind( d, DateTimeKind.Utc );
                        BatchInfoChangeTime = d;
                    }
                }
            }

            public BatchInfo LastBatchInfo = new BatchInfo();
            public string OutputBatchName = "";
            public string OutputJobName = "";
            public bool OutputBatchActive = false;
            public bool EndTrigger = false;
            public DateTime? BatchInfoChangeTime = null; 

            /// <summary>
            /// Summary text for GetDisplayRuntimeState; "g" is the culture's short date plus short
            /// time.
            /// </summary>
            public override string ToString()
            {
                if( !LastBatchInfo.Active )
                    return "No batch started so far";
                else
                    return string.Format( "Last Batch start at {0} (Shift: {1}) - {2}", LastBatchInfo.Start.ToString( "g" ), LastBatchInfo.ShiftName, EndTrigger ? "End Trigger was set" : "End Trigger was not set" );
            }
        }

        public string RuntimeState
        {
            get
            {
                return _RuntimeData.Serialize();
            }
            set
            {
                // Null or empty starts fresh with no batch. Other text goes through
                // RuntimeData.Deserialize, which throws FormatException on an unknown header.
                if( string.IsNullOrEmpty(value) )
                {
                    _RuntimeData = new RuntimeData();
                }
                else
                    _RuntimeData.Deserialize( value );
            }
        }

        public bool CanShowRuntimeState()
        {
            // Returns false, and ShowRuntimeState does nothing; the runtime state is shown only as
            // text through GetDisplayRuntimeState.
            return false;
        }

        public bool ShowRuntimeState( IWin32Window hwndParent )
        {
            return false;
        }

        public string GetDisplayRuntimeState()
        {
            return _RuntimeData.ToString();
        }

        // IFunctionBlockShift Methods and Properties
        public ShiftData ShiftData
        {
            // Write-only. GetCurrentBatchStart reads the stored value on each Execute in Shift
            // mode.
            set
            {
                _ShiftData = value;
            }
        }

        public IFunctionBlockTracer Tracer
        {
            get
            {
                return _Tracer;
            }
            set
            {
                _Tracer = value;
            }
        }
    }

}
