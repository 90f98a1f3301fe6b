/*
 * Computes the logical OR of any number of bit inputs into one bit output. It does nothing while
 * any operand has no value, and throws if the operand array is missing or any tag state is not Ok.
 */
using System;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [FunctionBlock(Name = "Or (Binary)")]
    [System.ComponentModel.Category("Binary")]
    public class OrBinaryFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagMulti, TagUsage.Bit)]
        public InputValue[] Operand;

        [OutputPin(ScadaType.Bit)]
        public OutputValue Result;

        public void Execute()
        {
            if (Operand == null)
                throw new ArgumentException("No Input set", "Operand");

            // Abort Execution if input not connected
            foreach (InputValue operand in Operand)
                if (operand.Value == null)
                    return;

            // -----------------------------------------
            // Calculate The OR OPERATION

            bool result = false;                            // Initialize Result
            // The tag state is checked inside the loop, so a bad operand throws even if an earlier
            // operand was already true. An empty array yields false.
            foreach (InputValue operand in Operand)
            {
                if ((operand.TagState & TagState.Ok) != TagState.Ok)
                    throw new ArgumentException("Tag State Invalid", "Operand");

                result |= Convert.ToBoolean(operand.Value);  // Accumulate Result
            }
            Result = new OutputValue(result);
        }


        #region IFunctionBlockIcon Members

        public System.Drawing.Icon Icon
        {
            get { return Resources.Or; }
        }

        #endregion
    }
}
