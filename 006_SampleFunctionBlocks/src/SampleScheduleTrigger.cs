using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using System.Drawing;


namespace SampleFunctionBlocks
{
    // the block must have a function block attribute with the blocks name
    // the name must be unique on the Server and within the .dll
    [FunctionBlock(Name = "Sample Schedule Trigger")]

    // The class implements the IfunctionBlock interface and the interfaces it wants to. E.g. IFunctionBlockSchedule for Scheduling.
    public class SampleScheduleTrigger : IFunctionBlock, IFunctionBlockSchedule
    {
        // output pins are declared with the OutputPin attribute containing the ScadaType
        // only one output of each type can be connected at a time. 
        [OutputPin(ScadaType.Bit)]
        public OutputValue Schedule;

        // only one output of each type can be connected at a time. 
        [OutputPin(ScadaType.Bit)]
        public OutputValue FinalSchedule;

        private ScheduleData _ScheduleData;

        // Function that are called on execution are determined by Name approach ( Configure, Notify, Initialize, Activate, Deactivate, Execute, ShowConfiguration
        public void Execute()
        {
            // Schedule is true whenever schedule data has been assigned, regardless of whether it
            // is final.
            Schedule = new OutputValue(_ScheduleData != null);
            // FinalSchedule is false when there is no schedule data, so both outputs are false
            // together.
            FinalSchedule = new OutputValue(_ScheduleData == null ? false : _ScheduleData.Final);
        }

        // the icon can be provided (or not -- in this case the PMServer provides a default icon)
        public Icon Icon
        {
            get { return null; }
        }

        /// <summary>
        /// Write-only; assigning null turns both outputs off on the next Execute.
        /// </summary>
        public ScheduleData ScheduleData
        {
            set { _ScheduleData = value; }
        }
    }
}
