/*
 * Counts edges of a bit input and keeps the count in a runtime state that the host can store and
 * restore. Execute applies an optional reset, compares the new input with the last seen value
 * according to the configured edge kind, and publishes the counter. The configuration (edge kind)
 * and the runtime state (counter and last input) are both serialized as line-based text starting
 * with a Version=1 line. The host reads and writes them through the Configuration and RuntimeState
 * properties. The dialogs work on clones, and the live objects are replaced only when the user
 * confirms with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [FunctionBlock(Name = "Edge Counter")]
    [Category("Counter")]
    public class EdgeCounterFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration, IFunctionBlockRuntimeState, IFunctionBlockTrace
    {
        [InputPin(InputType.TagSingle, TagUsage.Bit)]
        public InputValue Input = null;

        [InputPin(InputType.TagSingle, TagUsage.Bit)]
        public InputValue Reset = null;

        [OutputPin(ScadaType.DWord)]
        public OutputValue Result = null;

        #region Execution
        IFunctionBlockTracer _Tracer = null;

        public void Execute()
        {
            // Im Betrieb, aber noch nicht ausgeführt (das kann z.B. nach einem Neustart des Servers sein) -> Dann Funktionsbausteine noch nicht ausführen
            if (Reset != null && Reset.Value == null) return;
            if (Input != null && Input.Value == null) return;
            // Reset acts only when its tag is Ok and true. It replaces the state with a fresh one
            // (Counter 0, LastValue false), and the input is still evaluated in the same cycle. So
            // a true input right after a reset counts as a rising edge, giving Counter 1.
            if (Reset != null && (Reset.TagState & TagState.Ok) == TagState.Ok && Convert.ToBoolean(Reset.Value))
            {
                _Tracer.WriteLine("Resetting counter");
                _RuntimeState = new RuntimeStateData();
            }
            // An input with a bad tag state is skipped entirely, so LastValue stays as before and
            // the unchanged counter is still published.
            if (Input != null && (Input.TagState & TagState.Ok) == TagState.Ok)
            {
                bool xNewValue = Convert.ToBoolean(Input.Value);
                switch (_Configuration.Edge)
                {
                    case Edge.Rising:
                        // Rising needs the previous value false and the new one true.
                        if (!_RuntimeState.LastValue)
                        {
                            if (xNewValue)
                                _RuntimeState.Counter += 1;
                        }
                        break;

                    case Edge.Falling:
                        if (_RuntimeState.LastValue && !xNewValue)
                            _RuntimeState.Counter += 1;
                        break;

                    case Edge.Both:
                        // Both counts any change, e.g. starting from false, the sequence false,
                        // true, false, true adds 3.
                        if (_RuntimeState.LastValue != xNewValue)
                            _RuntimeState.Counter += 1;
                        break;
                }
                // LastValue is updated after the switch so the next cycle compares against this
                // cycle's input.
                _RuntimeState.LastValue = xNewValue;
            }

            Result = new OutputValue(_RuntimeState.Counter);
        }
        #endregion

        #region Icon
        public Icon Icon
        {
            get { return Resources.EdgeCounter; }
        }
        #endregion

        #region Configuration
        private ConfigurationData _Configuration = new ConfigurationData();

        public class ConfigurationData
        {
            public Edge Edge = Edge.Rising;

            public void Deserialize(string source)
            {
                using (StringReader sr = new StringReader(source))
                {
                    string sLine = sr.ReadLine();
                    // The first line must be exactly Version=1, otherwise the configuration is
                    // rejected with a FormatException.
                    if (sLine != "Version=1") throw new FormatException("The Configuration's version is not supported");
                    sLine = sr.ReadLine();
                    // The edge is stored by its enum name, so renaming a member of Edge makes
                    // stored configurations unreadable.
                    Edge = (Edge)(Enum.Parse(typeof(Edge), sLine));
                }
            }
            public string Serialize()
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Version=1");
                sb.AppendLine(Edge.ToString());
                return sb.ToString();
            }
            public ConfigurationData Clone()
            {
                return new ConfigurationData
                {
                    Edge = Edge
                };
            }
        }

        public string Configuration
        {
            get
            {
                return _Configuration.Serialize();
            }
            set
            {
                // The setter deserializes into the existing object rather than replacing it.
                _Configuration.Deserialize(value);
            }
        }
        public bool ShowConfiguration(IWin32Window hwndParent)
        {
            bool xOK = false;
            using EdgeCounterFunctionBlockConfiguration Dialog = new EdgeCounterFunctionBlockConfiguration();
            // The dialog edits a clone, and its result is cloned again on OK, so the block never
            // shares its configuration object with the dialog.
            Dialog.Configuration = _Configuration.Clone();
            if (Dialog.ShowDialog(hwndParent) == DialogResult.OK)
            {
                _Configuration = Dialog.Configuration.Clone();
                xOK = true;
            }
            return xOK;
        }
        #endregion

        #region Runtime State
        private RuntimeStateData _RuntimeState = new RuntimeStateData();

        /// <summary>
        /// Serialized as three lines, for example Version=1, 42 and True. The counter uses the
        /// invariant culture so the text reads the same under any machine locale.
        /// </summary>
        public class RuntimeStateData
        {
            public int Counter = 0;
            public bool LastValue;

            public void Deserialize(string source)
            {
                using (StringReader sr = new StringReader(source))
                {
                    string sLine = sr.ReadLine();
                    if (sLine != "Version=1") throw new FormatException("The Runtime State's version is not supported");
                    sLine = sr.ReadLine();
                    Counter = int.Parse(sLine, CultureInfo.InvariantCulture);
                    sLine = sr.ReadLine();
                    LastValue = Boolean.Parse(sLine);
                }
            }
            public string Serialize()
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Version=1");
                sb.AppendLine(Counter.ToString(CultureInfo.InvariantCulture));
                sb.AppendLine(LastValue.ToString(CultureInfo.InvariantCulture));
                return sb.ToString();
            }
            public override string ToString()
            {
                return String.Format("Counter = {0}; Input = {1}", Counter, LastValue);
            }
            public RuntimeStateData Clone()
            {
                return new RuntimeStateData
                {
                    LastValue = LastValue,
                    Counter = Counter
                };
            }
        }

        public enum Edge
        {
            Rising,
            Falling,
            Both
        }

        public string RuntimeState
        {
            get
            {
                return _RuntimeState.Serialize();
            }
            set
            {
                // A null or empty string starts from a fresh state with Counter 0 and LastValue
                // false.
                if (String.IsNullOrEmpty(value))
                    _RuntimeState = new RuntimeStateData();
                else
                    _RuntimeState.Deserialize(value);
            }
        }
        public bool CanShowRuntimeState()
        {
            return true;
        }
        public bool ShowRuntimeState(IWin32Window hwndParent)
        {
            bool xOK = false;
            using EdgeCounterFunctionBlockRuntimeState Dialog = new EdgeCounterFunctionBlockRuntimeState();
            Dialog.RuntimeState = _RuntimeState.Clone();
            if (Dialog.ShowDialog(hwndParent) == DialogResult.OK)
            {
                // Unlike ShowConfiguration, this adopts the dialog's object without a further
                // clone.
                _RuntimeState = Dialog.RuntimeState;
                xOK = true;
            }
            return xOK;
        }
        /// <summary>
        /// Returns a one-line summary such as "Counter = 3; Input = True".
        /// </summary>
        public string GetDisplayRuntimeState()
        {
            return _RuntimeState.ToString();
        }
        #endregion
        public IFunctionBlockTracer Tracer
        {
            get { return _Tracer; }
            set { _Tracer = value; }
        }
    }
}
