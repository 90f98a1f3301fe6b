/*
 * Compares two tag values as doubles and sets three bit outputs: greater, equal and
 * greater-or-equal. A connected input with no value skips the run and leaves the outputs
 * untouched. Otherwise the outputs start false and are filled in only when both tags are Ok.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [Category("Number")]
    [FunctionBlock(Name = "Compare")]
    public class CompareFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagSingle, TagUsage.Text)]
        public InputValue Input1;

        [InputPin(InputType.TagSingle, TagUsage.Text)]
        public InputValue Input2;

        [OutputPin(ScadaType.Bit)]
        public OutputValue Greater;

        [OutputPin(ScadaType.Bit)]
        public OutputValue Equal;

        [OutputPin(ScadaType.Bit)]
        public OutputValue GreaterOrEqual;

        public void Execute()
        {
           if (Input1 != null)
           {
               if (Input1.Value == null)
                   return;
           }

           if (Input2 != null)
           {
               if (Input2.Value == null)
                   return;
           }

           // The outputs are reset before the connection checks, so an unconnected pin throws with
           // all three outputs already false.
           Greater = new OutputValue(false);
           Equal = new OutputValue(false);
           GreaterOrEqual = new OutputValue(false);

           if (Input1 == null)
                throw new ArgumentException("No Input1 set", "Input1");

           if (Input2 == null)
                throw new ArgumentException("No Input2 set", "Input2");

            if (((Input1.TagState & TagState.Ok) == TagState.Ok) &&
                ((Input2.TagState & TagState.Ok) == TagState.Ok))
            {
                // Text values must parse as numbers here. For inputs 5 and 3 the outputs become
                // true, false and true.
                double number1 = System.Convert.ToDouble(Input1.Value);
                double number2 = System.Convert.ToDouble(Input2.Value);

                Greater = new OutputValue(number1 > number2);
                Equal = new OutputValue(number1 == number2);
                GreaterOrEqual = new OutputValue(number1 >= number2);
            }
        }

        public Icon Icon
        {
            get { return Resources.Compare; }
        }
    }
}
