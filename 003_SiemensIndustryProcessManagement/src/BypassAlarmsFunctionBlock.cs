/*
 * Passes the input alarms through unchanged. Output reuses the input's items and its start and
 * end, and it is cleared when no input is connected.
 */
#region Using


using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using System.ComponentModel;
using System.Drawing;

#endregion



namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks {
    [Category("Bypass"), FunctionBlock(Name = "Bypass Alarms")]
    public class BypassAlarmsFunctionBlock : IFunctionBlock {

        #region Ports

        [InputPin(InputType.Alarms)]
        public InputAlarms Input;

        [OutputPin(OutputType.Alarms)]
        public OutputAlarms Output;

        #endregion

        #region Execute

        public void Execute() {

            // Clearing first means a disconnected input leaves no previous output behind.
            Output = null;
            if (Input == null)
                return;

            Output = new OutputAlarms(Input, Input.Start, Input.End, Input.Items);

        }
        
        #endregion



        #region IFunctionBlock

        public Icon Icon {
            get { return Resources.Bypass; }
        }

        #endregion


    }


}
