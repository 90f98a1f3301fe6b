/*
 * Turns a wrapping counter tag, one that climbs from 0 to a configured overflow value and then
 * restarts, into a running total that keeps growing. Execute compares each new reading with the
 * last accepted one held in the runtime state. It adds the difference, or, when the reading fell,
 * the distance to the overflow value plus the new reading, and then publishes the total. The
 * overflow value lives in a configuration object, and the total and last reading live in a
 * runtime-state object. The host can read and write both as versioned text or edit them through
 * dialogs, and trace messages go to an assigned tracer.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using System.Windows.Forms;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    /// <summary>
    /// Overflow Counter Function Block
    /// </summary>
    [FunctionBlock(Name = "Overflow Counter")]
    [System.ComponentModel.Category("Counter")]
    public class OverflowCounterFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration, IFunctionBlockRuntimeState, IFunctionBlockTrace
    {
        /// <summary>
        /// Reading of the wrapping counter; Execute ignores values outside 0..OverflowValue rather
        /// than clamping them.
        /// </summary>
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue Input;

        /// <summary>
        /// When connected, Ok and true, it clears the runtime state at the start of Execute.
        /// </summary>
        [InputPin(InputType.TagSingle, TagUsage.Bit)]
        public InputValue Reset;

        [OutputPin(ScadaType.SDWord)]
        public OutputValue Result;

        private IFunctionBlockTracer _Tracer;

        /// <summary>
        /// Holds the wrap point. Instances are cloned when they pass to and from the dialog, so
        /// edits stay separate until they are accepted.
        /// </summary>
        public class ConfigurationData
        {
            public int OverflowValue = 32767;

            /// <summary>
            /// Expects the text Serialize writes: a "Version=1" line, then the overflow value as an
            /// invariant-culture integer. Any other first line throws FormatException, and a
            /// missing or non-numeric second line makes Int32.Parse throw.
            /// </summary>
            public void Deserialize(string source)
            {
                using (StringReader lReader = new StringReader(source))
                {
                    string lLine = lReader.ReadLine();
                    if (lLine != "Version=1")
                        throw new FormatException("The Configuration's version is not supported");
                    lLine = lReader.ReadLine();
                    OverflowValue = Int32.Parse(lLine, System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            public string Serialize()
            {
                StringBuilder lBuilder = new StringBuilder();
                lBuilder.AppendLine("Version=1");
                lBuilder.AppendLine(this.OverflowValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                return lBuilder.ToString();
            }

            public ConfigurationData Clone()
            {
                return new ConfigurationData { OverflowValue = this.OverflowValue };
            }
        }

        /// <summary>
        /// Counter is the accumulated total published as Result. LastValue is the last accepted
        /// reading, which the next reading is measured against. A fresh instance has both at zero,
        /// and that is how a reset works.
        /// </summary>
        public class RuntimeStateData
        {
            public int Counter;

            public int LastValue;

            /// <summary>
            /// Same layout as the configuration text with one more line: version, then Counter,
            /// then LastValue.
            /// </summary>
            public void Deserialize(string source)
            {
                using (StringReader lReader = new StringReader(source))
                {
                    string lLine = lReader.ReadLine();
                    if (lLine != "Version=1")
                        throw new FormatException("The Runtime State's version is not supported");
                    lLine = lReader.ReadLine();
                    Counter = Int32.Parse(lLine, System.Globalization.CultureInfo.InvariantCulture);
                    lLine = lReader.ReadLine();
                    LastValue = Int32.Parse(lLine, System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            public string Serialize()
            {
                StringBuilder lBuilder = new StringBuilder();
                lBuilder.AppendLine("Version=1");
                lBuilder.AppendLine(this.Counter.ToString(System.Globalization.CultureInfo.InvariantCulture));
                lBuilder.AppendLine(this.LastValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                return lBuilder.ToString();
            }

            public override string ToString()
            {
                // Shown by GetDisplayRuntimeState; LastValue appears under the label Input.
                return "Counter = " + this.Counter + "; Input = " + this.LastValue;
            }

            public RuntimeStateData Clone()
            {
                return new RuntimeStateData { LastValue = this.LastValue, Counter = this.Counter };
            }
        }

        private ConfigurationData _Configuration = new ConfigurationData();
        private RuntimeStateData _RuntimeState = new RuntimeStateData();

        #region IFunctionBlock Members

        public void Execute()
        {
            // A connected pin without a value stops Execute before anything is written, including
            // Result.
            if ((Reset != null) && (Reset.Value == null))
                return;
            if ((Input != null) && (Input.Value == null))
                return;

            // Reset is handled first, so the same call then counts the input from zero: after a
            // reset, an input of 50 gives Counter 50.
            if ((Reset != null) && ((Reset.TagState & TagState.Ok) == TagState.Ok) && Convert.ToBoolean(Reset.Value))
            {
                _Tracer.WriteLine("Resetting counter");
                this._RuntimeState = new RuntimeStateData();
            }
            if ((Input != null) && ((Input.TagState & TagState.Ok) == TagState.Ok))
            {
                int lInputValue = Convert.ToInt32(Input.Value);
                // Out-of-range readings leave LastValue unchanged, so the next valid reading is
                // still measured against the last good one.
                if (lInputValue > this._Configuration.OverflowValue)
                {
                    _Tracer.WriteLine("Ignoring: Value {0} is higher than the overflow value {1}", lInputValue, this._Configuration.OverflowValue);
                }
                else if (lInputValue < 0)
                {
                    _Tracer.WriteLine("Ignoring: Value {0} is less than 0", lInputValue);
                }
                else
                {
                    int lIncrement = 0;
                    // A drop means the source wrapped. With OverflowValue 32767, LastValue 32760
                    // and input 5, the increment is (32767 - 32760) + 5 = 12. Math.Max stops the
                    // first part going negative when LastValue exceeds a lowered OverflowValue.
                    if (lInputValue < this._RuntimeState.LastValue)
                    {
                        _Tracer.WriteLine("Overflow: Value {0} is lower than the last value {1}", lInputValue, this._RuntimeState.LastValue);
                        lIncrement = Math.Max(this._Configuration.OverflowValue - this._RuntimeState.LastValue, 0);
                        lIncrement += lInputValue;
                    }
                    else
                    {
                        // Normal rise: LastValue 100 and input 130 add 30; an equal reading adds
                        // 0.
                        lIncrement += lInputValue - this._RuntimeState.LastValue;
                    }
                    this._RuntimeState.Counter += lIncrement;
                    this._RuntimeState.LastValue = lInputValue;
                }
            }

            // Written even when the input was ignored or not Ok, so the current total stays
            // published.
            Result = new OutputValue(this._RuntimeState.Counter);
        }

        public System.Drawing.Icon Icon
        {
            get
            {
                return Resources.OverflowCounter;
            }
        }

        #endregion

        #region IFunctionBlockConfiguration Members

        public string Configuration
        {
            get
            {
                return _Configuration.Serialize();
            }
            set
            {
                // Parses into the existing configuration object in place.
                _Configuration.Deserialize(value);
            }
        }

        /// <summary>
        /// The dialog edits a clone, so Cancel leaves the active configuration untouched. The
        /// method returns true only on OK, after taking another clone of the dialog's result. The
        /// using declaration disposes the dialog when the method returns.
        /// </summary>
        public bool ShowConfiguration(IWin32Window hwndParent)
        {
            bool lChanged = false;
            using OverflowCounterFunctionBlockConfiguration lConfigurationDialog = new OverflowCounterFunctionBlockConfiguration();
            lConfigurationDialog.Configuration = _Configuration.Clone();
            if (lConfigurationDialog.ShowDialog(hwndParent) == DialogResult.OK)
            {
                _Configuration = lConfigurationDialog.Configuration.Clone();
                lChanged = true;
            }
            return lChanged;
        }

        #endregion

        #region IFunctionBlockRuntimeState Members

        public string RuntimeState
        {
            get
            {
                return this._RuntimeState.Serialize();
            }
            set
            {
                // Null or empty text starts a fresh zero state. Any other text must match
                // Serialize's layout and is parsed into the current object.
                if (string.IsNullOrEmpty(value))
                    this._RuntimeState = new RuntimeStateData();
                else
                    this._RuntimeState.Deserialize(value);
            }
        }

        public bool CanShowRuntimeState()
        {
            return true;
        }

        public bool ShowRuntimeState(IWin32Window hwndParent)
        {
            bool lChanged = false;
            using OverflowCounterFunctionBlockRuntimeState lRuntimeStateDialog = new OverflowCounterFunctionBlockRuntimeState();
            // A clone goes in, so Cancel discards the edits. On OK the dialog's object is taken
            // over directly, without another clone.
            lRuntimeStateDialog.RuntimeState = _RuntimeState.Clone();
            if (lRuntimeStateDialog.ShowDialog(hwndParent) == DialogResult.OK)
            {
                _RuntimeState = lRuntimeStateDialog.RuntimeState;
                lChanged = true;
            }
            return lChanged;
        }

        public string GetDisplayRuntimeState()
        {
            return _RuntimeState.ToString();
        }

        #endregion

        #region IFunctionBlockTrace Members

        /// <summary>
        /// Execute calls WriteLine on this without a null check when it resets or traces an input,
        /// so a tracer must be assigned before those paths run.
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

        #endregion
    }
}
