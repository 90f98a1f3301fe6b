/*
 * Subtracts one numeric tag input from another and publishes the result on a double output pin.
 * Execute returns early on a connected input with no value, checks each connected input's Ok state
 * flag, and treats unconnected inputs as zero.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{

    [FunctionBlock(Name = "Subtract")]
    [Category("Arithmetical")]
    public class SubtractFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue Minuend;

        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue Subtrahend;

        [OutputPin(ScadaType.Double)]
        public OutputValue Difference;

        public void Execute()
        {
            // A connected pin with no value ends the run here, and Difference keeps whatever it
            // held before.
            if (Minuend != null && Minuend.Value == null)
            {
                return;
            }
            if (Subtrahend != null && Subtrahend.Value == null)
            {
                return;
            }

            // Difference is reset before the state checks, so if one of them throws, the output is
            // 0 rather than an older result.
            Difference = new OutputValue(0);

            // The Ok bit of TagState must be set; a state without it is rejected.
            if (Minuend != null && (Minuend.TagState & TagState.Ok) != TagState.Ok)
            {
                throw new ArgumentException("Tag State Invalid", "Minuend");
            }
            if (Subtrahend != null && (Subtrahend.TagState & TagState.Ok) != TagState.Ok)
            {
                throw new ArgumentException("Tag State Invalid", "Subtrahend");
            }
            // An unconnected (null) pin counts as 0. For example, Minuend 7 with no Subtrahend
            // gives 7.
            double minuend = Minuend != null ? Convert.ToDouble(Minuend.Value) : (Convert.ToDouble(0));
            double subtrahend = Subtrahend != null ? Convert.ToDouble(Subtrahend.Value) : (Convert.ToDouble(0));
            double difference = minuend - subtrahend;
            Difference = new OutputValue(difference);
        }

        public Icon Icon => Resources.Subtract;
    }
}
