/*
 * Computes the bitwise AND of several 32-bit mask tags. It uses the same guards as the binary AND:
 * a null array throws, a null value returns before Result is assigned, and an operand without the
 * Ok state throws. Each value is converted through Int64 to UInt32 and ANDed into a running mask.
 */
#region Using

using System;

using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;
using System.ComponentModel;
using System.Drawing;

#endregion



namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks {
    [Category("Bitwise"), FunctionBlock(Name = "And (Bitwise)")]
    public class AndFunctionBlock : IFunctionBlock {

        [InputPin(InputType.TagMulti, TagUsage.Bitmask,ReturnType = ScadaType.DWord)]
        public InputValue[] Operand;


        [OutputPin(ScadaType.DWord)]
        public OutputValue Result;

        public void Execute() {
            if (Operand == null)
                throw new ArgumentException("No Input set", "Operand");

            
            // if anything is null, generate invalid output
            foreach (InputValue item in Operand) {
                if (item.Value == null)
                    return;
            }

            // All ones is the neutral value for bitwise AND, so an empty operand array gives
            // 0xFFFFFFFF.
            UInt32 result = 0xFFFFFFFF;
            for (int i = 0; i < Operand.Length; i++) {
                if ((Operand[i].TagState & TagState.Ok) != TagState.Ok) {
                    throw new ArgumentException("Tag State Invalid", "Operand");
                }
                // Converting through Int64 lets the value arrive as any numeric type before it is
                // narrowed to 32 bits. For example, 0x0F0F AND 0x00FF gives 0x000F.
                result = result & (UInt32)(Convert.ToInt64(Operand[i].Value));
            }

            Result = new OutputValue(result);
        }


        public Icon Icon {
            get { return Resources.And; }
        }

    }


}
