/*
 * Inverts every bit of a bitmask input and outputs the 32-bit result as a DWord.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [FunctionBlock(Name = "Not (Bitwise)")]
    [Category("Bitwise")]
    public class NotFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagSingle, TagUsage.Bitmask)]
        public InputValue Operand = null;

        [OutputPin(ScadaType.DWord)]
        public OutputValue Result = null;

        public void Execute()
        {
            // Im Betrieb, aber noch nicht ausgeführt (das kann z.B. nach einem Neustart des Servers sein) -> Dann Funktionsbausteine noch nicht ausführen
            if (Operand != null && Operand.Value == null) return;
            if (Operand == null) throw new ArgumentException("No Input set", "Operand");
            if ((Operand.TagState & TagState.Ok) != TagState.Ok) throw new ArgumentException("Tag State Invalid", "Operand");

            // The value is widened to 64 bits and then cut to its low 32 bits in an unchecked
            // context. A negative input makes Convert.ToUInt64 throw an OverflowException.
            uint Value = (uint)Convert.ToUInt64(Operand.Value);
            // For example, 0x0000000F becomes 0xFFFFFFF0.
            uint Negated = ~Value;
            Result = new OutputValue(Negated);
        }

        public Icon Icon
        {
            // Shares the Not icon with the binary negation block.
            get { return Resources.Not; }
        }
    }
}
