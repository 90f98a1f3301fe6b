/*
 * Three pass-through blocks copy an input pin to an output pin of the same kind: a single number,
 * a queue of samples, and a single text value. The single-value blocks convert the value to the
 * output's type and throw when the tag state lacks the Ok flag. The queue block copies every
 * sample with its own timestamp and tag state and does not check them. All three show the same
 * icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    #region BypassNumber

    [Category("Bypass")]
    [FunctionBlock(Name = "Bypass Number")]
    public class BypassNumberFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue Input;

        [OutputPin(ScadaType.Double)]
        public OutputValue Output;

        public void Execute()
        {

            // Returns before Output is reset, so an unconnected pin leaves Output as the previous
            // run set it.
            if (Input == null)
                return;

            // From here on, a missing value or a thrown exception leaves Output null rather than
            // holding an old value.
            Output = null;

            if (Input.Value == null)
                return;

            // Ok is tested as a flag, so a state that carries Ok along with other bits still
            // passes.
            if ((Input.TagState & TagState.Ok) != TagState.Ok)
                throw new ArgumentException("Tag State Invalid", "Input");

            Output = new OutputValue(
                System.Convert.ToDouble(Input.Value));
        }

        public Icon Icon
        {
            get { return Resources.Bypass; }
        }
    }

    #endregion

    #region Bypass Queue

    [Category("Bypass")]
    [FunctionBlock(Name = "Bypass Queue")]
    public class BypassQueueFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.Queue, TagUsage.Number)]
        public InputQueue Input;

        [OutputPin(OutputType.Queue, ScadaType.Double)]
        public OutputQueue Output;

        public void Execute()
        {
            // Output is cleared before the connection check, so an unconnected input yields a null
            // queue, unlike the single-value blocks.
            Output = null;

            if (Input == null)
                return;

            List<OutputQueueValue> outputValues = new List<OutputQueueValue>();

            // Values, timestamps and tag states are copied unchanged and in order. An empty input
            // gives an empty queue over the same Start to End range.
            foreach(InputValue inputValue in Input.Values)
                outputValues.Add(new OutputQueueValue(inputValue.TimeStamp, inputValue.Value, inputValue.TagState));

            Output = new OutputQueue(Input.Start, Input.End, outputValues.ToArray());
        }

        public Icon Icon
        {
            get { return Resources.Bypass; }
        }
    }

    #endregion

    #region BypassText
    [Category("Bypass")]
    [FunctionBlock(Name = "Bypass Text")]
    public class BypassTextFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagSingle, TagUsage.Text)]
        public InputValue Input;

        [OutputPin(ScadaType.Text8)]
        public OutputValue Output;

        public void Execute()
        {

            if (Input == null)
                return;

            Output = null;

            if (Input.Value == null)
                return;

            if ((Input.TagState & TagState.Ok) != TagState.Ok)
                throw new ArgumentException("Tag State Invalid", "Input");

            Output = new OutputValue(
                System.Convert.ToString(Input.Value));
        }

        public Icon Icon
        {
            get { return Resources.Bypass; }
        }
    }

    #endregion
}
