/*
 * Shifts a 32-bit bitmask input left by the number of positions given on the second pin. It
 * returns silently while a connected pin has no value yet, but throws when either pin is
 * unconnected or its tag state is not Ok.
 */
using System;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [FunctionBlock(Name = "Shift Left")]
    [System.ComponentModel.Category("Bitwise")]
    public class ShiftLeftFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagSingle, TagUsage.Bitmask)]
        public InputValue Input;

        [InputPin(InputType.TagSingle, TagUsage.Bit)]
        public InputValue Operand;

        [OutputPin(ScadaType.DWord)]
        public OutputValue Output;

        public void Execute()
        {
            if (Input != null && Input.Value ==null)
                return;

            if (Operand != null && Operand.Value == null)
                return;

            if (Input == null)
                throw new ArgumentException("The Input Pin must be connected!", "Input");

            if ((Input.TagState & TagState.Ok) != TagState.Ok)
                throw new ArgumentException("Invalid TagState", "Input");

            if (Operand == null)
                throw new ArgumentException("The Bit Pin must be connected!", "Operand");

            if ((Operand.TagState & TagState.Ok) != TagState.Ok)
                throw new ArgumentException("Invalid TagState", "Operand");

            UInt32 inputValue = GetUInt32(Input.Value);
            Int16 operandValue = Convert.ToInt16(Operand.Value);

            // For a 32-bit value, C# uses only the low five bits of the shift count. A count of 33
            // therefore shifts by 1, a count of -1 shifts by 31, and bits pushed past bit 31 are
            // lost, so 0x80000001 shifted by 1 gives 2.
            UInt32 buffer = inputValue << operandValue;
            Output = new OutputValue(buffer);
        }

        /// <summary>
        /// Maps any integer input into 32 bits. Non-negative values are cast directly, while
        /// negative ones pass through Int32 first, so -1 becomes 4294967295 with all bits set.
        /// </summary>
        private UInt32 GetUInt32(object value)
        {
            Int64 longValue = Convert.ToInt64(value);
            if (longValue >= 0)
            {
                return (UInt32)longValue;
            }
            else
            {
                Int32 intValue = (Int32)longValue;
                return (UInt32)intValue;
            }
        }


        #region IFunctionBlockIcon Members

        public System.Drawing.Icon Icon
        {
            get { return Resources.ShiftLeft; }
        } 

        #endregion
    }
}
