/*
 * Reads one bit of an integer tag, with the bit position taken from a second tag, and outputs it
 * as a bit. A connected pin with no value skips the run and keeps the previous output. Unconnected
 * pins, or tag states without Ok, throw.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [Category("Bitwise")]
    [FunctionBlock(Name = "Extract Bit")]
    public class ExtractBitFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagSingle, TagUsage.Bitmask)]
        public InputValue Input;

        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue Bit;

        [OutputPin(ScadaType.Bit)]
        public OutputValue Output;

        public void Execute()
        {
            if (Input != null)
            {
                if (Input.Value == null)
                    return;
            }

            if (Bit != null)
            {
                if (Bit.Value == null)
                    return;
            }

             if (Input == null)
                throw new ArgumentException("The Input Pin must be connected!", "Input");

            if ((Input.TagState & TagState.Ok) != TagState.Ok) 
                throw new ArgumentException("Invalid TagState", "Input");

             if (Bit == null)
                throw new ArgumentException("The Bit Pin must be connected!", "Bit");

             if ((Bit.TagState & TagState.Ok) != TagState.Ok)
                throw new ArgumentException("Invalid TagState", "Bit");

             Int64 number = System.Convert.ToInt64(Input.Value);
             int bit = System.Convert.ToInt32(Bit.Value);

             // For 10 (binary 1010), bit 1 gives true and bit 2 gives false. The shift count uses
             // only its low six bits, so bit 64 reads bit 0.
             bool result = ((number & (((Int64)1) << bit)) != 0);

             Output = new OutputValue(result);
        }

        public Icon Icon
        {
            get { return Resources.ExtractBit; }
        }
    }
}
