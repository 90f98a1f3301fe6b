/*
 * Raises input X to the power Y with Math.Pow and publishes the result as one double output.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [FunctionBlock(Name = "Power"),
    Category("Arithmetical")]
    public class PowFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue X;
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue Y;
        [OutputPin(ScadaType.Double)]
        public OutputValue Power;

        public PowFunctionBlock()
        {
        }

        public void Execute()
        {
            // An unconnected pin is an error, while a connected pin without a value returns
            // quietly and leaves Power unchanged.
            if (X == null)
                throw new ArgumentException("No Input set", "X");

            if (Y == null)
                throw new ArgumentException("No Input set", "Y");
            if (X != null && X.Value == null) return;
            if (Y != null && Y.Value == null) return;

            // A value whose tag state lacks the Ok bit is rejected with an exception rather than
            // computed.
            if ((X.TagState & TagState.Ok) != TagState.Ok)
                throw new ArgumentException("Tag State Invalid", "X");

            if ((Y.TagState & TagState.Ok) != TagState.Ok)
                throw new ArgumentException("Tag State Invalid", "Y");

            Double x = Convert.ToDouble(X.Value);
            Double y = Convert.ToDouble(Y.Value);

            // Math.Pow follows IEEE rules, so for example a negative base with a fractional
            // exponent yields NaN, not an exception.
            Power = new OutputValue( Math.Pow(x, y));
        }

        public Icon Icon
        {
            get { return Resources.Pow; }
        }

    }
}
