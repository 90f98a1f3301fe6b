using System;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using System.Drawing;

namespace SampleFunctionBlocks
{
    // the block must have a function block attribute with the blocks name
    // the name must be unique on the Server and within the .dll
    [FunctionBlock(Name = "Sample Value Dispatcher")]

    // The class implements the IfunctionBlock interface 
    public class ValueDispatchFunctionBlock : IFunctionBlock
    {
        // input pins are declared with the InputPin attribute
        // the fields have to be public and of type InputValue
        // The name of the field is used as the pin name 
        // within the additional attribute the Input Type (Tag, Configuration, List (for type state value or state queue), Event count) and the required TagUsage (ignored when input type is counter) can be declared
        // Only   input pins of one specific type can be connected at the same time
        // When a Tag Input is configured to only accept one TagUsage (ignored when input type is counter), PMServer will not allow connections to other pins.
        [InputPin(InputType.TagSingle, TagUsage.Bit)]
        public InputValue Binary;
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue ValueForTrue;
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue ValueForFalse;

        // output pins are declared with the OutputPin attribute containing the ScadaType
        // only one output of each type can be connected at a time. 
        [OutputPin(ScadaType.Word)]
        public OutputValue Result;

        // Function that are called on execution are determined by Name approach ( Configure, Notify, Initialize, Activate, Deactivate, Execute, ShowConfiguration
        public void Execute()
        {
            // Result is cleared first, so an unconnected branch input leaves no output instead of
            // the previous value.
            Result = null;
            if (Binary == null)
            {
                // A missing Binary input is treated as an error, while a missing value input only
                // leaves Result empty.
                throw new ArgumentException("No Input set", "Binary");
            }
            // Convert.ToBoolean accepts numbers, so any nonzero value chooses ValueForTrue.
            if (Convert.ToBoolean(Binary.Value))
            {
                if (ValueForTrue != null)
                {
                    Result = new OutputValue(ValueForTrue.Value);
                }
            }
            else if (ValueForFalse != null)
            {
                Result = new OutputValue(ValueForFalse.Value);
            }
        }

        // the icon can be provided (or not -- in this case the PMServer provides a default icon)
        public Icon Icon
        {
            get { return null; }
        }
    }
}
