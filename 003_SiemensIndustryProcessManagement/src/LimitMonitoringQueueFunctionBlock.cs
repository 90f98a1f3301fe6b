/*
 * Classifies each sample of a numeric input queue against up to four optional limits (low,
 * low-low, high, high-high) and emits six output queues: one boolean queue per limit, a boolean
 * in-limit queue and a signed area code. Execute first checks and reads the connected limit pins,
 * then walks the input queue once. It fills all output lists in step, so entry i of every output
 * belongs to input sample i and carries its timestamp and tag state. A limit pin left unconnected
 * (null) is simply not tested. Every output queue reuses the input queue's Start and End.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;
using System.Drawing;

using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;


namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [FunctionBlock(Name = "Limit Monitoring (Queue)"), Category("Queue")]
    public class LimitMonitoringQueueFunctionBlock : IFunctionBlock
    {
        /// <summary>
        /// Bit flags, so one sample can carry several off-limit bits at once; InLimit is set only
        /// when no off-limit bit is.
        /// </summary>
        [Flags]
        public enum OffLimitStateValues : ushort
        {
            InLimit  = 0x1,

            OffLimitL  = 0x8,
            OffLimitLL = 0x10,
            OffLimitH  = 0x20,
            OffLimitHH = 0x40,
            /// <summary>
            /// Combined masks: LH is L|H (0x8|0x20) and LLHH is LL|HH (0x10|0x40).
            /// </summary>
            OffLimitLH  = 0x28,
            OffLimitLLHH = 0x50,            
        }

        /// <summary>
        /// The sampled series; each element is classified on its own, with no reference to its
        /// neighbours.
        /// </summary>
        [InputPin(InputType.Queue, TagUsage.Number)]
        public InputQueue Values;
        /// <summary>
        /// The limit pins are optional: a null pin drops that check, while a connected pin without
        /// a value stops Execute.
        /// </summary>
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue LimitL;
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue LimitLL;
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue LimitH;
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue LimitHH;
        

        /// <summary>
        /// Each output queue holds one boolean per input sample; a sample may be true in several of
        /// them at once.
        /// </summary>
        [OutputPin(OutputType.Queue,ScadaType.Bit)]
        public OutputQueue InLimit;
        [OutputPin(OutputType.Queue,ScadaType.Bit)]
        public OutputQueue OffLimitL;
        [OutputPin(OutputType.Queue,ScadaType.Bit)]
        public OutputQueue OffLimitLL;
        [OutputPin(OutputType.Queue,ScadaType.Bit)]
        public OutputQueue OffLimitH;
        [OutputPin(OutputType.Queue,ScadaType.Bit)]
        public OutputQueue OffLimitHH;
        /// <summary>
        /// Area per sample: -2 low-low, -1 low, 0 in limit, 1 high, 2 high-high, decided by the
        /// last limit check that matched.
        /// </summary>
        [OutputPin(OutputType.Queue, ScadaType.SByte )]
        public OutputQueue Area;
        

        public LimitMonitoringQueueFunctionBlock()
        {
        }


        public void Execute()
        {
            // Without an input queue the outputs are not reassigned and keep what they held
            // before.
            if (Values == null)
                return;

            // A connected limit that has no value yet also returns early, before any tag-state
            // test, again leaving the outputs untouched.
            if (LimitH != null && LimitH.Value == null)
                return;

            if (LimitHH != null && LimitHH.Value == null)
                return;

            if (LimitL != null && LimitL.Value == null)
                return;

            if (LimitLL != null && LimitLL.Value == null)
                return;

            Double? lLimit = null;
            // A connected limit with a tag state lacking the Ok bit aborts execution with an
            // exception rather than evaluating against a doubtful limit.
            if( LimitL != null)
            {
                if ((LimitL.TagState & TagState.Ok) != TagState.Ok)
                    throw new ArgumentException("Tag State Invalid", "LimitL");

                lLimit = Convert.ToDouble(LimitL.Value);
            }

            Double? hLimit = null;
            if (LimitH != null)
            {
                if ((LimitH.TagState & TagState.Ok) != TagState.Ok)
                    throw new ArgumentException("Tag State Invalid", "LimitH");

                hLimit = Convert.ToDouble(LimitH.Value);
            }

            Double? llLimit = null;
            if (LimitLL != null)
            {
                if ((LimitLL.TagState & TagState.Ok) != TagState.Ok)
                    throw new ArgumentException("Tag State Invalid", "LimitLL");

                llLimit = Convert.ToDouble(LimitLL.Value);
            }


            Double? hhLimit = null;
            if (LimitHH != null)
            {
                if( (LimitHH.TagState & TagState.Ok ) != TagState.Ok)
                    throw new ArgumentException("Tag State Invalid", "LimitHH");

                hhLimit = Convert.ToDouble(LimitHH.Value);
            }

            

            // Six parallel lists, one entry added to each per sample, so all outputs stay
            // index-aligned with the input.
            List<OutputQueueValue> vLL = new List<OutputQueueValue>();
            List<OutputQueueValue> vL = new List<OutputQueueValue>();
            List<OutputQueueValue> vO = new List<OutputQueueValue>();
            List<OutputQueueValue> vH = new List<OutputQueueValue>();
            List<OutputQueueValue> vHH = new List<OutputQueueValue>();
            List<OutputQueueValue> iArea = new List<OutputQueueValue>();
            foreach (InputValue iValue in Values.Values)
            {
                // The sample's own tag state is not checked here; it is only copied into every
                // output entry.
                Double value = Convert.ToDouble(iValue.Value);

                // Check for Limits
                OffLimitStateValues state= 0;
                sbyte area = 0;

                if (lLimit.HasValue && value <= lLimit.Value ) // Offlimit Low
                {                    
                    state |= OffLimitStateValues.OffLimitL;
                    area = -1;
                }
                
                // Low-low is tested after low, so a value below both gets area -2. Example: L=10,
                // LL=5, value 3 gives state L|LL (0x18) and area -2. All comparisons are
                // inclusive, so a value equal to a limit counts as off-limit.
                if (llLimit.HasValue && value <= llLimit.Value ) // Offlimit LowLow
                {
                    state |= OffLimitStateValues.OffLimitLL;
                    area = -2;
                }

                // High checks run after the low checks and overwrite area. With overlapping limits
                // such as L=10 and H=5, the value 7 sets both the L and H bits and ends with area
                // 1.
                if (hLimit.HasValue && value >= hLimit.Value)   // Offlimit High
                {
                    state |= OffLimitStateValues.OffLimitH;
                    area = 1;
                }
                    
                if (hhLimit.HasValue && value >= hhLimit.Value ) // Offlimit HighHigh
                {
                    state |= OffLimitStateValues.OffLimitHH;
                    area = 2;
                }

                // InLimit is set only when no limit matched, including when no limit pin is
                // connected.
                if (state == 0)   // InLimit
                    state = OffLimitStateValues.InLimit;

                // Each flag output gets a boolean for its bit, together with the sample's
                // timestamp and tag state.
                vL.Add(new OutputQueueValue(iValue.TimeStamp,((state & OffLimitStateValues.OffLimitL) != 0), iValue.TagState ));
                vLL.Add(new OutputQueueValue(iValue.TimeStamp, ((state & OffLimitStateValues.OffLimitLL) != 0), iValue.TagState));
                vH.Add(new OutputQueueValue(iValue.TimeStamp, ((state & OffLimitStateValues.OffLimitH) != 0), iValue.TagState));
                vHH.Add(new OutputQueueValue(iValue.TimeStamp, ((state & OffLimitStateValues.OffLimitHH) != 0), iValue.TagState));
                vO.Add(new OutputQueueValue(iValue.TimeStamp, ((state & OffLimitStateValues.InLimit) != 0), iValue.TagState));
                iArea.Add(new OutputQueueValue(iValue.TimeStamp, area, iValue.TagState));
            }
            // Outputs are replaced only after the whole loop, so a conversion exception inside the
            // loop leaves the previous outputs in place.
            OffLimitL = new OutputQueue(Values.Start, Values.End, vL.ToArray());
            OffLimitLL = new OutputQueue(Values.Start, Values.End, vLL.ToArray());
            OffLimitH = new OutputQueue(Values.Start, Values.End, vH.ToArray());
            OffLimitHH = new OutputQueue(Values.Start, Values.End, vHH.ToArray());
            InLimit = new OutputQueue(Values.Start, Values.End, vO.ToArray());
            Area = new OutputQueue(Values.Start, Values.End, iArea.ToArray());
        }

        public Icon Icon
        {
            get { return Resources.LimitMonitoring; }
        }

    }
}
