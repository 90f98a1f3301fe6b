/*
 * Negates a single bit input and outputs the opposite bit, failing when the pin is unwired or its
 * tag state is not Ok.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [FunctionBlock(Name = "Not (Binary)")]
    [Category("Binary")]
    public class NotBinaryFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagSingle, TagUsage.Bit)]
        public InputValue Operand = null;

        [OutputPin(ScadaType.Bit)]
        public OutputValue Result = null;

        public void Execute()
        {
            // Im Betrieb, aber noch nicht ausgeführt (das kann z.B. nach einem Neustart des Servers sein) -> Dann Funktionsbausteine noch nicht ausführen
            if (Operand != null && Operand.Value == null) return;
            // The null-value check runs first, so a wired input that has no value yet skips the
            // cycle silently, while an unwired pin throws.
            if (Operand == null) throw new ArgumentException("No Input set", "Operand");
            if ((Operand.TagState & TagState.Ok) != TagState.Ok) throw new ArgumentException("Tag State Invalid", "Operand");

            // Convert.ToBoolean treats any nonzero number as true, so an input of 5 yields false.
            bool Negated = !(Convert.ToBoolean(Operand.Value));
            Result = new OutputValue(Negated);
        }

        public Icon Icon
        {
            get { return Resources.Not; }
        }
    }
}
