using System;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using System.Drawing;
using System.Text;
using System.IO;
using System.Globalization;

namespace SampleFunctionBlocks
{
    // the block must have a function block attribute with the blocks name
    // the name must be unique on the Server and within the .dll
    [FunctionBlock(Name = "Sample Counter with Runtime State")]

    // The class implements the IfunctionBlock interface 
    // If the block supports runtime state then also the IFunctionBlockRuntimeState interface must be implemented
    public class CounterBlock : IFunctionBlock, IFunctionBlockRuntimeState
    {
        // input pins are declared with the InputPin attribute
        // the fields have to be public and of type InputValue
        // The name of the field is used as the pin name 
        // within the additional attribute the Input Type (Tag, Configuration, List (for type state value or state queue), Event count) and the required TagUsage (ignored when input type is counter) can be declared
        // Only   input pins of one specific type can be connected at the same time
        // When a Tag Input is configured to only accept one TagUsage (ignored when input type is counter), PMServer will not allow connections to other pins.

        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue Input;

        // output pins are declared with the OutputPin attribute containing the ScadaType
        // only one output of each type can be connected at a time. 
        [OutputPin(ScadaType.DWord)]
        public OutputValue Result;

        // Function that are called on execution are determined by Name approach ( Configure, Notify, Initialize, Activate, Deactivate, Execute, ShowConfiguration
        public void Execute()
        {
            // Only values whose TagState has bit 0 set are counted; a null input or any other
            // state leaves the counter and the last value unchanged, but Result is still written
            // below.
            if ((Input != null) && ((Input.TagState & TagState.Ok) == TagState.Ok)) // Is it really a value and quality is good
            {
                double lValue = Convert.ToDouble(Input.Value);
                // Counts rising edges only: 0 then 5 adds one, 5 then 7 adds nothing, and 7 then 0
                // then 3 adds one more.
                if ((lValue != 0) && (_RuntimeStateData.LastValue == 0))
                {
                    _RuntimeStateData.Counter++;
                }
                // The last value is stored even when no edge was counted, so the next call
                // compares against this sample.
                _RuntimeStateData.LastValue = lValue;
            }
            // Result is written on every call, so the output keeps the stored count even when the
            // input was skipped.
            Result = new OutputValue(_RuntimeStateData.Counter);
        }

        // the icon can be provided (or not -- in this case the PMServer provides a default icon)
        public Icon Icon
        {
            get { return null; }
        }

        private RuntimeStateData _RuntimeStateData = new RuntimeStateData();

        // a block that implements  the IFunctionBlockRuntimeState interface needs to provide the property RuntimeState.
        // The RuntimeState is saved persistent and restored on restart. The PMXml beeing loaded must not be changed in any way
        // that is inconsistent with the state. The  RuntimeState is requested when the block is disabled or removed from the PMXml, 
        // the setter is called when the block is deserialized in case it was active before.
        public string RuntimeState
        {
            get
            {
                return _RuntimeStateData.Serialize();
            }
            set
            {
                // A null or empty state starts from zero rather than failing to parse.
                if (string.IsNullOrEmpty(value))
                {
                    _RuntimeStateData = new RuntimeStateData();
                    return;
                }
                // Deserialize fills the existing instance, so a version or parse error can leave
                // Counter updated while LastValue still holds its old value.
                _RuntimeStateData.Deserialize(value);
            }
        }

        public class RuntimeStateData
        {
            public int Counter;
            public double LastValue;

            /// <summary>
            /// The expected format has three lines: "Version=1", the counter, then the last value,
            /// all in invariant culture.
            /// </summary>
            public void Deserialize(string source)
            {
                using (StringReader reader = new StringReader(source))
                {
                    string line = reader.ReadLine();
                    // Any other first line, including a missing one, is rejected so that a state
                    // in another format is never read as numbers.
                    if (line != "Version=1")
                    {
                        throw new FormatException("The Runtime State's version is not supported");
                    }
                    line = reader.ReadLine();
                    Counter = int.Parse(line, CultureInfo.InvariantCulture);
                    line = reader.ReadLine();
                    LastValue = double.Parse(line, CultureInfo.InvariantCulture);
                }
            }

            /// <summary>
            /// Must write the same line order and culture that Deserialize reads; changing either
            /// needs a new version line.
            /// </summary>
            public string Serialize()
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("Version=1");
                builder.AppendLine(Counter.ToString(CultureInfo.InvariantCulture));
                builder.AppendLine(LastValue.ToString(CultureInfo.InvariantCulture));
                return builder.ToString();
            }

            public override string ToString()
            {
                return string.Format("Counter = {0}; LastValue = {1}", Counter, LastValue);
            }
        }


        // if a .NET 4.0 Client is registered at the server, this will be called to show the RuntimeState using a dialog of your choice 
        public bool CanShowRuntimeState()
        {
            return true; // yes we have a dialog capable showing the runtime state
        }

        // if a .NET 4.0 Client is registered at the server then the CanShowRuntimeState may be called and in case it returns true,
        // the ShowRuntimeState is then called with the client window's handle.
        public bool ShowRuntimeState(IWin32Window hwndParent)
        {
            using Form frm = new Form();
            frm.Text = "Runtime State";
            frm.MinimizeBox = false;
            frm.ShowInTaskbar = false;

            TableLayoutPanel layout = new TableLayoutPanel();
            layout.Dock = DockStyle.Fill;
            layout.ColumnCount = 2;
            layout.RowCount = 2;
            frm.Controls.Add(layout);

            Label lblCounter = new Label();
            lblCounter.Text = "Counter:";
            layout.Controls.Add(lblCounter, 0, 0);
            TextBox txtCounter = new TextBox();
            // The text boxes use the current culture, unlike the persisted state, so a decimal
            // value round-trips only through the same UI culture.
            txtCounter.Text = _RuntimeStateData.Counter.ToString();
            layout.Controls.Add(txtCounter, 1, 0);

            Label lblLastValue = new Label();
            lblLastValue.Text = "Last Value:";
            layout.Controls.Add(lblLastValue, 0, 1);
            TextBox txtLastValue = new TextBox();
            txtLastValue.Text = _RuntimeStateData.LastValue.ToString();
            layout.Controls.Add(txtLastValue, 1, 1);

            // show it modal
            frm.ShowDialog(hwndParent);

            // Edits are applied only when they parse; invalid text keeps the old value without any
            // error.
            int lCounter = 0;
            if (int.TryParse(txtCounter.Text, out lCounter))
            {
                _RuntimeStateData.Counter = lCounter;
            }

            double lLastValue = 0;
            if (double.TryParse(txtLastValue.Text, out lLastValue))
            {
                _RuntimeStateData.LastValue = lLastValue;
            }

            // Returns true even when the dialog was just closed with nothing changed.
            return true; // everything ok
        }

        public string GetDisplayRuntimeState()
        {
            return _RuntimeStateData.ToString();
        }
    }
}
