/*
 * Multiplies any number of numeric tag inputs and outputs the product as a double. An unset input
 * array is an error, while a missing value on any input skips the cycle without touching Result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [Category("Arithmetical")]
    [FunctionBlock(Name = "Multiply")]
    public class MultiplyFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagMulti, TagUsage.Number)]
        public InputValue[] Factor = null;

        [OutputPin(ScadaType.Double)]
        public OutputValue Result = null;

        public void Execute()
        {
            if (Factor == null) throw new ArgumentException("No Input set", "Factor");
            foreach (InputValue Input in Factor)
                if (Input.Value == null) return;

            // Result is set to 0 first, so a bad tag state on any factor leaves 0 when the
            // exception propagates. An empty array gives 1, and the inputs 2, 3, 4 give 24.
            Result = new OutputValue(0);
            {
                double Product = 1;
                foreach (InputValue Input in Factor)
                {
                    if ((Input.TagState & TagState.Ok) != TagState.Ok) throw new ArgumentException("Tag State Invalid", "Factor");
                    Product *= Convert.ToDouble(Input.Value);
                }
                Result = new OutputValue(Product);
            }
        }

        public Icon Icon
        {
            get { return Resources.Product; }
        }
    }
}
