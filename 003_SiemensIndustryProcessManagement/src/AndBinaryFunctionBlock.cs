/*
 * Computes the logical AND of several bit tags. A null operand array throws. Any operand with a
 * null value ends Execute before Result is assigned. Otherwise every operand must carry the Ok
 * state, and the result starts from true and is ANDed with each value.
 */
using System;

using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;
using System.ComponentModel;
using System.Drawing;


namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks {
    #region AndBinaryFunctionBlock

    [Category("Binary"), FunctionBlock(Name = "And (Binary)")]
    public class AndBinaryFunctionBlock : IFunctionBlock {

        [InputPin(InputType.TagMulti, TagUsage.Bit, ReturnType = ScadaType.Bit)]
        public InputValue[] Operand;


        [OutputPin(ScadaType.Bit)]
        public OutputValue Result;



        public void Execute() {
            if (Operand == null)
                throw new ArgumentException("No Input set", "Operand");


            // if anything is null, generate invalid output
            foreach (InputValue item in Operand) {
                // All values are checked for null before any state check, so a null value ends
                // Execute even when another operand has a bad state.
                if (item.Value == null)
                    return;
            }

            // True is the neutral value for AND, so an empty operand array gives true.
            bool result = true;
            for (int i = 0; i < Operand.Length; i++) {
                // Every operand must carry the Ok bit; any other state throws instead of being
                // ignored.
                if ((Operand[i].TagState & TagState.Ok) != TagState.Ok) {
                    throw new ArgumentException("Tag State Invalid", "Operand");
                }
                // The loop does not stop at the first false, so the state of every operand is
                // still checked.
                result = result & Convert.ToBoolean(Operand[i].Value);
            }

            Result = new OutputValue(result);
        }


        public Icon Icon {
            get { return Resources.And; }
        }

    }

    #endregion


}
