/*
 * Accumulates how long a bit input has stayed high, and keeps that total across restarts as
 * line-based text. Each Execute samples the input. If the previous sample was high, it adds the
 * whole seconds elapsed since that sample to the counter, then stores the new value and the
 * current UTC time as the next reference point. The Reset pin swaps in a fresh state before
 * sampling. The three outputs are the same counter scaled to seconds, minutes and hours. The host
 * can read or replace the state as text through RuntimeState, or edit a copy of it in a dialog.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [FunctionBlock(Name = "Duration Counter")]
    [System.ComponentModel.Category("Counter")]
    public class DurationCounterFunctionBlock : IFunctionBlock, IFunctionBlockRuntimeState, IFunctionBlockTrace
    {
        [InputPin(InputType.TagSingle, TagUsage.Bit)]
        public InputValue Input;

        [InputPin(InputType.TagSingle, TagUsage.Bit)]
        public InputValue Reset;

        [OutputPin(ScadaType.Double)]
        public OutputValue ResultSeconds;

        [OutputPin(ScadaType.Double)]
        public OutputValue ResultMinutes;

        [OutputPin(ScadaType.Double)]
        public OutputValue ResultHours;

        #region Runtime State class

        /// <summary>
        /// Holds all persistent state. Serialize and Deserialize must stay in step, because the
        /// text is four lines in a fixed order: a version tag, the counter, the last input value
        /// and its timestamp.
        /// </summary>
        public class RuntimeStateData
        {
            public UInt32 CounterSeconds = 0;
            public bool LastValue = false;
            /// <summary>
            /// MinValue together with LastValue false marks a fresh state. Execute only uses the
            /// timestamp after a high sample, so this value is never turned into elapsed time.
            /// </summary>
            public DateTime LastValueTimeStamp = DateTime.MinValue;

            public void Deserialize(string source)
            {
                using (StringReader readerRuntimeState = new StringReader(source))
                {
                    string line = readerRuntimeState.ReadLine();

                    // Rejects the text before any field changes if its first line differs from the
                    // tag Serialize writes.
                    if (line != "Version=1")
                    {
                        throw new FormatException("The Runtime State's version is not supported");
                    }

                    line = readerRuntimeState.ReadLine();
                    this.CounterSeconds = UInt32.Parse(line, CultureInfo.InvariantCulture);

                    line = readerRuntimeState.ReadLine();
                    this.LastValue = Boolean.Parse(line);

                    line = readerRuntimeState.ReadLine();
                    // AdjustToUniversal turns the round-trip "o" timestamp back into UTC, which
                    // matches the DateTime.UtcNow values Execute subtracts it from.
                    this.LastValueTimeStamp = DateTime.Parse(line, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                }
            }

            public string Serialize()
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Version=1");
                sb.AppendLine(this.CounterSeconds.ToString(CultureInfo.InvariantCulture));
                sb.AppendLine(this.LastValue.ToString(CultureInfo.InvariantCulture));
                sb.AppendLine(this.LastValueTimeStamp.ToString("o", CultureInfo.InvariantCulture));

                return sb.ToString();
            }

            /// <summary>
            /// Display text for users: the counter in fractional minutes (90 seconds shows as 1.5),
            /// with the timestamp converted to local time.
            /// </summary>
            public override string ToString()
            {
                return String.Format("Counter = {0} min; Input = {1}; TimeStamp = {2}", this.CounterSeconds / 60.0,
                                                                                        this.LastValue,
                                                                                        this.LastValueTimeStamp.ToLocalTime());
            }

            public RuntimeStateData Clone()
            {
                return new RuntimeStateData { LastValue = this.LastValue, CounterSeconds = this.CounterSeconds, LastValueTimeStamp = this.LastValueTimeStamp };
            }

        }
        private RuntimeStateData _RuntimeState = new RuntimeStateData();

        #endregion

        /// <summary>
        /// Returns without writing outputs while a connected pin has no value yet. Otherwise the
        /// outputs are rewritten on every call, even when the input's tag state is not Ok and no
        /// sample was taken.
        /// </summary>
        public void Execute()
        {
            // Return if Reset connected but not set
            if (Reset != null && Reset.Value == null)
                return;                      // Implies No connection

            // Return If Input connected but not set
            if (Input != null && Input.Value == null)
                return;                      // Implies No connection

            // Reset Runtime State
            if (Reset != null && (Reset.TagState & TagState.Ok) == TagState.Ok && Convert.ToBoolean(Reset.Value))
            {
                // Reset runs before sampling. When Reset and Input are both set, the fresh state
                // has LastValue false, so that call adds no time and only records the new input
                // value and timestamp.
                _Tracer.WriteLine("Resetting counter");
                _RuntimeState = new RuntimeStateData();
            }

            if (Input != null && (Input.TagState & TagState.Ok) == TagState.Ok)
            {
                bool newValue = Convert.ToBoolean(Input.Value);

                // Measure Actual Time
                DateTime actTimeStamp = DateTime.UtcNow;

                // Timespan from last execution
                TimeSpan timeSpanSinceLastCall = actTimeStamp - _RuntimeState.LastValueTimeStamp;

                if (_RuntimeState.LastValue)            // Implies Last Value was High
                {
                    // Only spans from 0 to 24.1 hours count. A clock step backwards or a long gap
                    // leaves the counter unchanged, but the new sample is still recorded below.
                    // The cast truncates, so 90.7 seconds adds 90 and the fraction is dropped on
                    // every call.
                    if (timeSpanSinceLastCall.TotalSeconds >= 0 && timeSpanSinceLastCall.TotalHours <= 24.1)
                        _RuntimeState.CounterSeconds += (uint)timeSpanSinceLastCall.TotalSeconds;        // Add Timespan precise in Seconds
                    else
                        _Tracer.WriteLine("Last call is too long in the past (>24h) or was in future ==> ignoring");
                }

                _RuntimeState.LastValue = newValue;
                _RuntimeState.LastValueTimeStamp = actTimeStamp;
            }

            // Write Results
            ResultSeconds = new OutputValue(_RuntimeState.CounterSeconds / 1.0);
            ResultMinutes = new OutputValue(_RuntimeState.CounterSeconds / 60.0);
            ResultHours = new OutputValue(_RuntimeState.CounterSeconds / 3600.0);
        }

        #region IFunctionBlockRuntimeState Members

        public System.Drawing.Icon Icon
        {
            get { return Resources.DurationCounter; }
        }

        public string RuntimeState
        {
            get
            {
                return _RuntimeState.Serialize();
            }
            set
            {
                // Null or empty text gives a fresh state; any other text is parsed into the
                // existing object.
                if (string.IsNullOrEmpty(value))
                {
                    _RuntimeState = new RuntimeStateData();
                }
                else
                {
                    _RuntimeState.Deserialize(value);
                }
            }
        }

        public bool CanShowRuntimeState()
        {
            return true;
        }

        public bool ShowRuntimeState(System.Windows.Forms.IWin32Window hwndParent)
        {
            bool hasChanged = false;
            using DurationCounterFunctionBlockRuntimeState f = new DurationCounterFunctionBlockRuntimeState();

            // The dialog edits a copy, so Cancel leaves the live state untouched; only OK replaces
            // it with the dialog's object.
            f.RuntimeState = _RuntimeState.Clone();
            if (f.ShowDialog(hwndParent) == System.Windows.Forms.DialogResult.OK)
            {
                _RuntimeState = f.RuntimeState;
                hasChanged = true;
            }

            return hasChanged;
        }

        public string GetDisplayRuntimeState()
        {
            return _RuntimeState.ToString();
        }

        #endregion

        #region IFunctionBlockTrace Members

        private IFunctionBlockTracer _Tracer;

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

        #endregion
    }
}
