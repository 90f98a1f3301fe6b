using System;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using System.Drawing;

namespace SampleFunctionBlocks
{
    // the block must have a function block attribute with the blocks name
    // the name must be unique on the Server and within the .dll
    [FunctionBlock(Name = "Test Exception")]

    // The class implements the IfunctionBlock interface 
    public class TestExceptionFunctionBlock : IFunctionBlock
    {
        // input pins are declared with the InputPin attribute
        // the fields have to be public and of type InputValue
        // The name of the field is used as the pin name 
        // within the additional attribute the Input Type (Tag, Configuration, List (for type state value or state queue), Event count) and the required TagUsage (ignored when input type is counter) can be declared
        // Only   input pins of one specific type can be connected at the same time
        // When a Tag Input is configured to only accept one TagUsage (ignored when input type is counter), PMServer will not allow connections to other pins.
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue Input;

        // Function that are called on execution are determined by Name approach ( Configure, Notify, Initialize, Activate, Deactivate, Execute, ShowConfiguration
        void IFunctionBlock.Execute()
        {
            // Only an input value that converts to exactly 1 raises the test error; other values
            // and a missing input do nothing.
            if ((Input != null) && (Convert.ToInt32(Input.Value) == 1))
            {
                throw new Exception(@"Test Exception condition");
            }
        }

        // the icon can be provided (or not -- in this case the PMServer provides a default icon)
        Icon IFunctionBlock.Icon
        {
            get { return null; }
        }
    }
}
