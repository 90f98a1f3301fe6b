using System;
using System.Windows.Forms;
using System.Drawing;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks
{
    /// <summary>
    /// Latches a pending batch from each schedule event, raises Trigger once no trigger is open,
    /// and drops it again when TriggerState reports the snapshot as running.
    /// </summary>
    [FunctionBlock(
          Name = "PM-QUALITY Dynamic Schedule Trigger"
        , Description = "This function blocks allows a snap shot to be triggered in PM-QUALITY for calculated values over the runtime of a batch. \r\n\r\nThe calculation must be executed by an dynamic schedule that generates events by monitoring the batch active tag. Additionally the batch name must be recorded through the info tag of the schedule in order to associate the trigger event with a batch.")]
    class TriggerAfterBatchFunctionBlock : IFunctionBlock, IFunctionBlockTrace, IFunctionBlockSchedule
    {
        // InputPins

        [InputPin(
              InputType.TagSingle
            , TagUsage.Number
            , Description = "Connect this Pin to the tag, where PM-QUALITY writes back its state of snap shot trigger.")]
        public InputValue TriggerState = null;

        // OutputPins

        /// <summary>
        /// Output Pin Trigger
        /// </summary>
        [OutputPin(
              ScadaType.Bit
            , Description = "This pin is used to execute the snap shot trigger in PM-QUALITY; the snap shot must be triggered, if this value turns to 1.")]
        public OutputValue Trigger = null;

        /// <summary>
        /// Output Pin TriggerBatchName
        /// </summary>
        [OutputPin(
              ScadaType.Text8
            , Description = "This pin tells PM-QUALITY to which batch the snap shot should be recorded.")]
        public OutputValue TriggerBatchName = null;


        // Attributes

        private RuntimeData _RuntimeData = new RuntimeData();

        private IFunctionBlockTracer _Tracer = null;

        private ScheduleData _ScheduleData = null;
        
        //-------------------------

        /// <summary>
        /// Execution will be done cycle who by SIMATIC PM-Server.
        /// </summary>
        public void Execute()
        {
            // A connected but not yet valued TriggerState skips the cycle, so no state changes and
            // the outputs keep their last values.
            if (TriggerState != null && TriggerState.Value == null)
                return;

            // Schedule data being present is taken as the sign that a new batch result arrived
            // this cycle.
            bool newBatch = _ScheduleData != null;

            string info = _ScheduleData != null ? _ScheduleData.Info : "";

            bool snapshotRuns = false;

            // Without a connected TriggerState, snapshotRuns stays false and a raised trigger is
            // never reset.
            if (TriggerState != null)
                snapshotRuns = Convert.ToBoolean(TriggerState.Value);

            if (newBatch)
            {
                // A pending batch that was never fired is overwritten here by the newer one, only
                // leaving a trace line.
                if( _RuntimeData.Set )
                    _Tracer.WriteLine("A batch '{0}' was not processed so far", _RuntimeData.BatchName);

                _RuntimeData.Set = true;

                _RuntimeData.BatchName = info;
            }

            // The reset only empties the trigger; a batch latched in this same cycle stays in Set
            // and fires once TriggerState is back to 0.
            if (_RuntimeData.Trigger && snapshotRuns)
            {
                // We had a trigger and we received a finish signal; reset all
                _RuntimeData.Trigger = false;
                _RuntimeData.TriggerBatchName = "";
                _Tracer.WriteLine("Resetting trigger");
            }
            else if (_RuntimeData.Trigger && !snapshotRuns)
            {
                // Trigger still active, but without finish signal
                if (_RuntimeData.Set && _RuntimeData.BatchName != _RuntimeData.TriggerBatchName)
                {
                    // The existing trigger was not taken so far, please
                    // take the more recent
                    _Tracer.WriteLine("Trigger not taken so far an we have new calculation results! Switching Batchname from {0} to {1}",
                        _RuntimeData.TriggerBatchName, _RuntimeData.BatchName);
                    // Retargets the open trigger to the newer batch instead of raising a second
                    // trigger, so only the most recent batch name reaches PM-QUALITY.
                    _RuntimeData.TriggerBatchName = _RuntimeData.BatchName;
                    _RuntimeData.Set = false;
                    _RuntimeData.BatchName = "";
                }
                else
                {
                    // Wait a bit more until we see the finish signal
                    _Tracer.WriteLine("Waiting for trigger finish message");
                }
            }
            else if (_RuntimeData.Set && !snapshotRuns)
            {
                // New trigger condition, set trigger pin and take
                // trigger name. A TriggerState still set from the last snapshot would reset it at
                // once, so the trigger waits for it to clear.
                _RuntimeData.Trigger = true;
                // Moving the name and clearing Set consumes the pending batch, so one batch fires
                // at most once.
                _RuntimeData.TriggerBatchName = _RuntimeData.BatchName;
                _RuntimeData.Set = false;
                _RuntimeData.BatchName = "";
                _Tracer.WriteLine("Firing trigger");
            }

            Trigger = new OutputValue(_RuntimeData.Trigger ? 1 : 0);
            // TriggerBatchName starts as null, so the pin writes an empty string until the first
            // trigger.
            TriggerBatchName = new OutputValue(_RuntimeData.TriggerBatchName != null ? _RuntimeData.TriggerBatchName : "");
        }

        public Icon Icon
        {
            get
            {
                return Resources.Quality;
            }
        }

        public IFunctionBlockTracer Tracer
        {
            get { return _Tracer; }
            set { _Tracer = value; }
        }

        /// <summary>
        /// Write Properties for the Schedule Data for IFunctionBlockSchedule
        /// </summary>
        /// <value>
        /// Actual Data frm the Schedule
        /// </value>
        public ScheduleData ScheduleData
        {
            set { _ScheduleData = value; }
        }

        /// <summary>
        /// Runtime Data
        /// </summary>
        private class RuntimeData
        {
            /// <summary>
            /// Null until the first trigger; Execute maps null to an empty string on output.
            /// </summary>
            public string TriggerBatchName = null;
            public bool Trigger = false;
            /// <summary>
            /// True while a batch name is latched but not yet moved into TriggerBatchName.
            /// </summary>
            public bool Set = false;
            public string BatchName = "";
        }
    }
}
