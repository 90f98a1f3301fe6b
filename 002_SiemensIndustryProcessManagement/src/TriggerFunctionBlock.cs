using System;
using System.Windows.Forms;
using System.Drawing;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks
{
    /// <summary>
    /// Raises Trigger only on the final schedule event while bit 1 of State is set, and holds it
    /// until that bit clears.
    /// </summary>
    [FunctionBlock(
          Name = "PM-QUALITY TimeBatch Calculation"
        , Description = "This function block is used in conjunction with PM-QUALITY TimeBatch function block to include calculated values at the end of a batch.")]
    class TriggerFunctionBlock : IFunctionBlock, IFunctionBlockSchedule, IFunctionBlockTrace
    {
        /// <summary>
        /// State Model
        /// </summary>
        enum StateModel
        {
            Start = 0,
            Triggered = 1
        }

        // InputPins

        /// <summary>
        /// Input for Status
        /// </summary>
        [InputPin(
              InputType.TagSingle
            , TagUsage.Bitmask
            , Description = "Connect this Pin to the tag, where PM-QUALITY writes back its status for the production unit. \r\n\r\nTypically this is the internal tag of the @Eval station generated for the State-Pin of the PM-QUALITY TimeBatch function block.")]
        public InputValue State = null;

        // OutputPins

        /// <summary>
        /// Trigger at the of the batch
        /// </summary>
        [OutputPin(
              ScadaType.Bit
            , Description = "Connect this pin to the CalculationTriggers pin of PM-QUALITY TimeBatch function block. \r\n\r\nThe snap shot in PM-QUALITY is triggered through the EndTrigger pin of PM-QUALITY TimeBatch function block.")]
        public OutputValue Trigger = null;

        // Attributes

        /// <summary>
        /// Schedule Data
        /// </summary>
        private ScheduleData _ScheduleData = null;

        /// <summary>
        /// Tracer Pointer
        /// </summary>
        private IFunctionBlockTracer _Tracer = null;

        /// <summary>
        /// Internal State Object
        /// </summary>
        private StateModel _StateModel = StateModel.Start;

        //--------------------------------

        /// <summary>
        /// Execution will be done cycle who by SIMATIC PM-Server.
        /// </summary>
        public void Execute()
        {
            // An unset State value skips the cycle without touching the state or the output.
            if (State != null && State.Value == null)
                return;

            if (State == null)
                throw new ArgumentException("The State Pin must be connected!", "State");

            // Tag quality must include the Ok bit; otherwise the block throws instead of
            // acting on a questionable status.
            if( (State.TagState & TagState.Ok ) != TagState.Ok)
                throw new ArgumentException("Invalid TagState", "State");

            // Only bit 1 (value 2) of the status matters; e.g. 3 or 6 count as received, 1 or 4 do
            // not.
            bool receivedState = (Convert.ToInt32(State.Value) & (int)BitQualityStatusValues.QualityQualityRequested) == (int)BitQualityStatusValues.QualityQualityRequested;

            // Clearing bit 1 is the only path back to Start, which drops Trigger.
            if (!receivedState)
            {
                // Starting State, set internal State to Start

                _StateModel = StateModel.Start;
            }
            else
            {
                // We have received a trigger

                bool final = _ScheduleData != null && _ScheduleData.Final;

                // Non-final schedule events leave the state unchanged, so an earlier Triggered
                // persists while bit 1 stays set.
                if (final)
                    // the final trigger, set the internal state to Triggered
                    _StateModel = StateModel.Triggered;
            }

            // Written every evaluated cycle, so the pin reflects the state model directly.
            Trigger = new OutputValue(_StateModel == StateModel.Triggered ? 1 : 0);
        }

        /// <summary>
        /// Icon
        /// </summary>
        public Icon Icon
        {
            get
            {
                return Resources.Quality;
            }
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
        /// Get/Set the Trace Pointer
        /// </summary>        
        public IFunctionBlockTracer Tracer
        {
            get { return _Tracer; }
            set { _Tracer = value; }
        }
    }
}
