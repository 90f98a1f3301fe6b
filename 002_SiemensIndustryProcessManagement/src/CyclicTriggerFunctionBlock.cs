/*
 * Produces a one-shot snapshot trigger for PM-QUALITY. Each Execute call reads the status bitmask
 * and the trigger-acknowledge tag, then advances a three-step state model that is kept in
 * _StateModel across calls. It writes 1 to Trigger only while that model is in the Triggered step.
 * Schedule results arrive through the ScheduleData setter and decide when a trigger may start. The
 * configuration, edited through a dialog or restored from a serialized string, chooses whether a
 * non-final (gliding) result is enough.
 */
namespace Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

    [FunctionBlock(
        Name = "PM-QUALITY Cyclic Schedule Trigger",
        Description = "This function block sets a trigger, if a batch is active and a calculation result of a schedule is ready. "
                    + "The trigger is reset as soon as PM-QUALITY recognized the snap shot.")]
    public class CyclicTriggerFunctionBlock : IFunctionBlock, IFunctionBlockSchedule, IFunctionBlockConfiguration
    {
        [InputPin(InputType.TagSingle, TagUsage.Bitmask,
            Description = "Connect this Pin to the tag, where PM-QUALITY writes back its status for the production unit. ")]
        public InputValue State = null;

        [InputPin(InputType.TagSingle, TagUsage.Number,
            Description = "Connect this Pin to the tag, where PM-QUALITY writes back its state of snap shot trigger.")]
        public InputValue TriggerState;

        [OutputPin(ScadaType.SDWord,
            Description = "This pin is used to execute the snap shot in PM-QUALITY; the snap shot must be triggered, if this value turns to 1.")]
        public OutputValue Trigger;

        public void Execute()
        {
            // PM-Quality state is mandatory
            if (State != null && State.Value == null)
            {
                // A connected pin without a value yet ends the call quietly; Trigger is not
                // reassigned, so it keeps the value from the previous call.
                return;
            }

            // Only a pin that is not connected at all throws; a connected pin still waiting for a
            // value was handled above.
            if (State == null)
            {
                throw new ArgumentException("The State Pin must be connected!", "State");
            }

            if (this.TriggerState != null && this.TriggerState.Value == null)
            {
                return;
            }

            if (this.TriggerState == null)
            {
                throw new ArgumentException("The TriggerState Pin must be connected!", "TriggerState");
            }

            // Tests only the requested flag within the State bitmask; all other bits are ignored.
            bool execution = (Convert.ToInt32(this.State.Value) & (int)BitQualityStatusValues.QualityQualityRequested) == (int)BitQualityStatusValues.QualityQualityRequested;
            if (!execution)
            {
                // Without a quality request the model resets, so Trigger goes to 0 and a new
                // request always starts by waiting for a finished schedule again.
                _StateModel = StateModel.Start;
            }
            else
            {
                // Needs schedule data delivered through the ScheduleData setter; with gliding
                // enabled any result counts, otherwise only one marked Final.
                bool scheduleCalculationFinished = _ScheduleData != null && (_Configuration.WithGliding || _ScheduleData.Final);
                int triggerState = Convert.ToInt32(this.TriggerState.Value);
                // One step per call: Start to Triggered when the schedule is ready, Triggered to
                // TriggerApplied on a nonzero trigger state, and back to Start once it returns to
                // 0. Example: ready data gives Trigger 1 on call 1, TriggerState 1 on call 2 gives
                // 0, and TriggerState 0 on call 3 returns to Start. Because _ScheduleData is kept,
                // call 4 raises Trigger again if the data is still ready.
                switch (_StateModel)
                {
                    case StateModel.Start:
                        if (scheduleCalculationFinished)
                        {
                            _StateModel = StateModel.Triggered;
                        }

                        break;

                    case StateModel.Triggered:
                        if (triggerState != 0)
                        {
                            _StateModel = StateModel.TriggerApplied;
                        }

                        break;

                    case StateModel.TriggerApplied:
                        if (triggerState == 0)
                        {
                            _StateModel = StateModel.Start;
                        }

                        break;
                }
            }

            // Output is 1 only in Triggered, so it drops in the same call that sees the
            // acknowledgement.
            this.Trigger = new OutputValue(_StateModel == StateModel.Triggered ? 1 : 0);
        }

        public Icon Icon
        {
            get { return Resources.Quality; }
        }

        public ScheduleData ScheduleData
        {
            // Only stored; nothing here clears it, so the last result keeps counting until another
            // value is set.
            set { this._ScheduleData = value; }
        }

        public bool ShowConfiguration(IWin32Window hwndParent)
        {
            using CyclicTriggerConfigurationDlg configurationDialog = new CyclicTriggerConfigurationDlg();
            // The dialog edits a clone, so cancelling leaves the active configuration unchanged.
            configurationDialog.Configuration = _Configuration.Clone();
            if (configurationDialog.ShowDialog(hwndParent) == System.Windows.Forms.DialogResult.Cancel)
            {
                return false;
            }

            _Configuration = configurationDialog.Configuration;
            return true;
        }

        public string Configuration
        {
            get
            {
                return _Configuration.Serialize();
            }

            set
            {
                // A null or empty string yields a default configuration rather than keeping the
                // previous one.
                CyclicTriggerConfiguration cfg = new CyclicTriggerConfiguration();
                if (string.IsNullOrEmpty(value) == false)
                {
                    cfg.Deserialize(value);
                }

                _Configuration = cfg;
            }
        }

        private ScheduleData _ScheduleData = null;

        private CyclicTriggerConfiguration _Configuration = new CyclicTriggerConfiguration();

        private enum StateModel
        {
            Start,
            Triggered,
            TriggerApplied
        }

        /// <summary>
        /// Kept between Execute calls to track where the trigger handshake stands.
        /// </summary>
        private StateModel _StateModel = StateModel.Start;
    }
}
