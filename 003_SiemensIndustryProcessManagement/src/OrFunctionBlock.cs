/*
 * Combines any number of bitmask inputs with a bitwise OR into a 32-bit result; for example, 0x0F
 * and 0xF0 give 0xFF. It waits while any operand has no value, and throws if the array is missing
 * or a tag state is not Ok.
 */
using System;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [System.ComponentModel.Category("Bitwise")]
    [FunctionBlock(Name = "Or (Bitwise)")]
    public class OrFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagMulti, TagUsage.Bitmask)]
        public InputValue[] Operand;

        [OutputPin(ScadaType.DWord)]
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
            // Calculate The OR Operation
            UInt32 result = 0;
            foreach (InputValue operand in Operand)
            {
                if ((operand.TagState & TagState.Ok) != TagState.Ok)
                    throw new ArgumentException("Tag State Invalid", "Operand");

                // Each value goes through UInt64, which throws for negative input, and the cast
                // keeps only the low 32 bits. An empty array gives 0.
                result |= (UInt32)Convert.ToUInt64(operand.Value);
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
