using System;
using System.Drawing;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace MyDemoFunctionBlockVB
{
    [FunctionBlock(Name="SampleRoundVB")]
    public class MyDemoFunctionBlocks : IFunctionBlock
    {
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue Value;

        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue Digits;

        [OutputPin(ScadaType.Double)]
        public OutputValue Result;

        public MyDemoFunctionBlocks()
        {
            // Because in this example the Value should not be required, the values is set to null.
            Value = null;

            // optional, the preset value is null for initial states
            Digits = null;

            Result = null;
        }

        public void Execute()
        {
            // Result is reset first, so a run that throws below leaves 0 rather than the previous
            // result.
            Result = new OutputValue(0);

            // All input pins that are optional must be checked for a valid value
            if (Value == null)
            {
                throw new ArgumentException("No Input set", "Value");
            }

            // Without Digits the value is rounded to a whole number.
            int digits = 0;

            if (Digits != null)
            {
                digits = Convert.ToInt16(Digits.Value);
            }

            // Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4; digits outside 0
            // to 15 make it throw.
            double value = Math.Round(Convert.ToDouble(Value.Value), digits);

            Result = new OutputValue(value);
        }

        public Icon Icon
        {
            get { return null; }
        }
    }
}
