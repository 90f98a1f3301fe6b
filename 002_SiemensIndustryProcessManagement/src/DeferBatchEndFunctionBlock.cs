/*
 * Holds back the batch-end signal passed to PM-QUALITY until the end-of-batch snapshot has been
 * taken. Each Execute call reads the batch-active input, the PM-QUALITY status bitmask and, if
 * connected, the end-trigger acknowledgement. It then advances the RuntimeState kept in _State
 * across calls and maps that state onto the OutputBatchActive and EndTrigger pins. After the real
 * batch has ended, OutputBatchActive stays true until the snapshot is acknowledged. Every call
 * writes its inputs, any state change and its outputs to the tracer.
 */
namespace Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

    [FunctionBlock(
        Name = "PM-QUALITY DeferBatchEnd",
        Description = "This function blocks defers the batch end to the point until the values of schedules are calculated and taken by PM-QUALITY.")]
    public class DeferBatchEndFunctionBlock : IFunctionBlock, IFunctionBlockTrace
    {
        [InputPin(InputType.TagSingle, TagUsage.Bit,
            Description = "Connect this Pin to the tag, where the Batch Active state is written to.")]
        public InputValue InputBatchActive;
        
        [InputPin(InputType.TagSingle, TagUsage.Bitmask, 
            Description = "Connect this Pin to the tag, where PM-QUALITY writes back its status for the production unit. ")]
        public InputValue State;

        [InputPin(InputType.TagSingle, TagUsage.Number,
            Description = "Connect this Pin to the tag, where PM-QUALITY writes back its state of snap shot trigger.")]
        public InputValue EndTriggerState;

        [OutputPin(ScadaType.Bit, Description = "The resulting batch active state - connect this with PM-QUALITY.")]
        public OutputValue OutputBatchActive;

        [OutputPin(ScadaType.SDWord, Description = "The resulting snap shot trigger - connect this with PM-QUALITY.")]
        public OutputValue EndTrigger;

        /// <summary>
        /// Assigned once here and never changed by Execute; 32 has only bit 5 set.
        /// </summary>
        [OutputPin(ScadaType.SDWord,
            Description = "This value returns a constant with bit 5 set - this can be used in PM-QUALITY for automatically release a batch.")]
        public OutputValue BatchStateFinished = new OutputValue(32);

        public void Execute()
        {
            // Both pins are required and must carry the Ok tag-state flag, or the block
            // throws. EndTriggerState is optional; without it the end trigger reads as 0.
            if ((InputBatchActive.TagState & TagState.Ok) != TagState.Ok)
            {
                throw new ArgumentException("Invalid TagState", "InputBatchActive");
            }

            if ((State.TagState & TagState.Ok) != TagState.Ok)
            {
                throw new ArgumentException("Invalid TagState", "State");
            }

            bool isBatchActive = Convert.ToBoolean(this.InputBatchActive.Value);
            // True when the requested flag is present in the State bitmask.
            bool pmQualityBatchState = (Convert.ToInt32(State.Value) & (int)BitQualityStatusValues.QualityQualityRequested) == (int)BitQualityStatusValues.QualityQualityRequested;
            // A null EndTriggerState selects the path on which no end snapshot is awaited.
            bool isTriggerConnected = this.EndTriggerState != null;
            int endTriggerState = 0;
            if (this.EndTriggerState != null)
            {
                endTriggerState = Convert.ToInt32(this.EndTriggerState.Value);
            }

            this._Tracer.WriteLine("Execute called: BatchActive = {0}, BatchActiveState = {1}, EndTriggerState = {2}", isBatchActive, pmQualityBatchState, endTriggerState);

            RuntimeState oldState = _State;
            // When this bit of State is set, the model returns straight to Idle from any state and
            // skips the normal transitions for this call.
            if ((Convert.ToInt32(State.Value) & 0x04) == 0x04)
            {
                _State = RuntimeState.Idle;
            }
            else
            {
                // Each call makes at most one transition, driven by the values read above.
                switch (this._State)
                {
                    case RuntimeState.Idle:
                        if (isBatchActive)
                        {
                            this._State = RuntimeState.BatchStarting;
                        }

                        break;

                    // The batch input is not read here; the block stays in BatchStarting until
                    // PM-QUALITY reports the quality request.
                    case RuntimeState.BatchStarting:
                        if (pmQualityBatchState)
                        {
                            this._State = RuntimeState.BatchRunning;
                        }

                        break;

                    // With the trigger connected, BatchStopping is skipped and the end trigger is
                    // raised in this same call.
                    case RuntimeState.BatchRunning:
                        if (isBatchActive == false)
                        {
                            this._State = RuntimeState.BatchStopping;

                            if (isTriggerConnected)
                            {
                                // direct transit if endTrigger is connected
                                this._State = RuntimeState.BatchStoppingSnapshotTriggered;
                            }
                        }

                        break;

                    // Reached only when the trigger was not connected at the moment the batch
                    // ended.
                    case RuntimeState.BatchStopping:
                        // Without a trigger pin no end snapshot is awaited, so the batch end is
                        // passed on.
                        if (isTriggerConnected)
                        {
                            this._State = RuntimeState.BatchStoppingSnapshotTriggered;
                        }
                        else
                        {
                            this._State = RuntimeState.BatchStoppingSnapshotTaken;
                        }

                        break;

                    // Any nonzero acknowledgement ends the trigger; until then it stays raised.
                    case RuntimeState.BatchStoppingSnapshotTriggered:
                        if (endTriggerState != 0)
                        {
                            this._State = RuntimeState.BatchStoppingSnapshotTaken;
                        }

                        break;

                    // The batch input is not read here either, so a new batch is picked up only
                    // after PM-QUALITY clears its request and the model is back in Idle.
                    case RuntimeState.BatchStoppingSnapshotTaken:
                        if (pmQualityBatchState == false)
                        {
                            this._State = RuntimeState.Idle;
                        }

                        break;
                }
            }

            this._Tracer.WriteLine("State changed from {0} to {1}", oldState, this._State);

            // Outputs depend on the state alone. OutputBatchActive stays true from BatchStarting
            // through BatchStoppingSnapshotTriggered, which is what defers the batch end, and
            // EndTrigger is 1 only in BatchStoppingSnapshotTriggered. Example with the trigger
            // connected: when the input goes false, the outputs become active true and trigger 1.
            // Once PM-QUALITY writes EndTriggerState 1, they become false and 0, and when its
            // request flag clears, the state returns to Idle.
            bool batchActive;
            bool endTrigger;
            switch (this._State)
            {
                case RuntimeState.Idle:
                    batchActive = false;
                    endTrigger = false;
                    break;

                case RuntimeState.BatchStarting:
                    batchActive = true;
                    endTrigger = false;
                    break;

                case RuntimeState.BatchRunning:
                    batchActive = true;
                    endTrigger = false;
                    break;

                case RuntimeState.BatchStopping:
                    batchActive = true;
                    endTrigger = false;
                    break;

                case RuntimeState.BatchStoppingSnapshotTriggered:
                    batchActive = true;
                    endTrigger = true;
                    break;

                case RuntimeState.BatchStoppingSnapshotTaken:
                    batchActive = false;
                    endTrigger = false;
                    break;

                // Not reached by any member of RuntimeState, since _State is only assigned those
                // members; it keeps both outputs defined.
                default:
                    batchActive = false;
                    endTrigger = false;
                    break;
            }

            this._Tracer.WriteLine("Setting outputs: OutputBatchActive = {0}, EndTrigger = {1}", batchActive, endTrigger);

            this.OutputBatchActive = new OutputValue(batchActive);
            this.EndTrigger = new OutputValue(endTrigger ? 1 : 0);
        }

        public Icon Icon
        {
            get
            {
                return global::Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks.Resources.Quality;
            }
        }

        /// <summary>
        /// Execute writes through this on every call, so it has to be set before Execute runs.
        /// </summary>
        public IFunctionBlockTracer Tracer
        {
            get
            {
                return this._Tracer;
            }

            set
            {
                this._Tracer = value;
            }
        }

        private RuntimeState _State = RuntimeState.Idle;

        private IFunctionBlockTracer _Tracer = null;

        /// <summary>
        /// The switch statements compare members only; the numeric values play no part in the logic
        /// here.
        /// </summary>
        private enum RuntimeState
        {
            Idle = 0x0000,

            BatchStarting = 0x1000,

            BatchRunning = 0x1100,

            BatchStopping = 0x0100,

            BatchStoppingSnapshotTriggered = 0x0110,

            BatchStoppingSnapshotTaken = 0x0111,
        }
    }
}
