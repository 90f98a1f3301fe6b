/*
 * Two blocks that pass a single tag value through. One converts it to a boolean and the other to a
 * 32-bit mask. In both, a null value clears Output, and a value without the Ok state throws
 * instead of being passed on.
 */
#region Using

using System;
using System.ComponentModel;
using System.Drawing;

using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

#endregion



namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks {
    #region BypassBitFunctionBlock

    [Category("Bypass"), FunctionBlock(Name = "Bypass Bit")]
    public class BypassBitFunctionBlock : IFunctionBlock {


        [InputPin(InputType.TagSingle, TagUsage.Bit)]
        public InputValue Input;

        [OutputPin(ScadaType.Bit)]
        public OutputValue Output;




        public void Execute() {

            // Output is cleared only after this check, so a disconnected input leaves the previous
            // Output in place.
            if (Input == null)
                return; // if not connected

            // A connected input with a null value ends with Output null.
            Output = null;
            if (Input.Value == null)
                return;


            // A value without the Ok state bit throws instead of being passed on.
            if ((Input.TagState & TagState.Ok) != TagState.Ok) {
                throw new ArgumentException("Tag State Invalid", "Input");

            }

            Output = new OutputValue(Convert.ToBoolean(Input.Value));
        }



        #region IFunctionBlock

        public Icon Icon {
            get { return Resources.Bypass; }
        }

        #endregion

    }

    #endregion



    #region BypassBitmaskFunctionBlock

    [Category("Bypass"), FunctionBlock(Name = "Bypass Bitmask")]
    public class BypassBitmaskFunctionBlock : IFunctionBlock {


        [InputPin(InputType.TagSingle, TagUsage.Bitmask)]
        public InputValue Input;

        [OutputPin(ScadaType.DWord)]
        public OutputValue Output;




        public void Execute() {

            // This block uses the same order as the bit bypass: a disconnected input returns
            // before Output is cleared.
            if (Input == null)
                return; // if not connected

            Output = null;
            if (Input.Value == null)
                return;


            if ((Input.TagState & TagState.Ok) != TagState.Ok) {
                throw new ArgumentException("Tag State Invalid", "Input");

            }

            // Converting through Int64 accepts any numeric type before the value is narrowed to
            // the 32-bit DWord output.
            Output = new OutputValue((UInt32)Convert.ToInt64(Input.Value));
        }



        #region IFunctionBlock

        public Icon Icon {
            get { return Resources.Bypass; }
        }

        #endregion

    }

    #endregion

}
