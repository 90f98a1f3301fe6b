using System;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using System.Drawing;

namespace SampleFunctionBlocks
{
    // the block must have a function block attribute with the blocks name
    // the name must be unique on the Server and within the .dll
    [FunctionBlock(Name = "Sample Output Shift Data")]

    // The class implements the IFunctionBlock interface and the interfaces it wants to. E.g. IFunctionBlockShift for ShiftData.
    public class OutputShiftDataFunctionBlock : IFunctionBlock, IFunctionBlockShift
    {
        // output pins are declared with the OutputPin attribute containing the ScadaType
        // only one output of each type can be connected at a time. 
        [OutputPin(ScadaType.Text8)]
        public OutputValue Start;

        [OutputPin(ScadaType.Text8)]
        public OutputValue End;

        [OutputPin(ScadaType.Text8)]
        public OutputValue Name;

        // if a block needs to access data of a shift block, this can be declared within the iface. An instance of the block is then given to the block through the setter of the property. 
        private ShiftData _ShiftData;

        // Function that are called on execution are determined by Name approach ( Configure, Notify, Initialize, Activate, Deactivate, Execute, ShowConfiguration
        public void Execute()
        {
            // The outputs are cleared first, so without shift data all three are empty strings
            // rather than holding the previous shift.
            Start = new OutputValue("");
            End = new OutputValue("");
            Name = new OutputValue("");
            if (_ShiftData != null)
            {
                DateTime lValue = _ShiftData.Start;
                // Shift times are converted with ToLocalTime and formatted in the server's current
                // culture, so the output text depends on the server's settings.
                DateTime lLocaltime = lValue.ToLocalTime();
                Start = new OutputValue(lLocaltime.ToShortDateString() + " " + lLocaltime.ToShortTimeString());
                lValue = _ShiftData.End;
                lLocaltime = lValue.ToLocalTime();
                End = new OutputValue(lLocaltime.ToShortDateString() + " " + lLocaltime.ToShortTimeString());
                Name = new OutputValue(_ShiftData.Name);
            }
        }

        // the icon can be provided (or not -- in this case the PMServer provides a default icon)
        public Icon Icon
        {
            get { return null; }
        }

        /// <summary>
        /// Write-only; the server supplies the shift, and a null value makes Execute output empty
        /// strings.
        /// </summary>
        public ShiftData ShiftData
        {
            set { _ShiftData = value; }
        }

    }
}
