/*
 * Classifies one numeric input against up to four optional thresholds and publishes the result as
 * four off-limit bits, an in-limit bit and a signed area code. Execute first stops while any
 * connected pin lacks a value. It then checks tag states, converts every value to double and
 * builds a flags value whose bits drive the bit outputs. Nothing is kept between calls, so each
 * Execute either recomputes all six outputs from the current inputs or leaves them as they were.
 */
using System;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    /// <summary>
    /// Limit Monitoring Function Block
    /// </summary>
    [FunctionBlock(Name = "Limit Monitoring")]
    [System.ComponentModel.Category("Number")]
    public class LimitMonitoringFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue Value;

        /// <summary>
        /// Each limit pin is optional; when its field is null, Execute skips that comparison
        /// entirely.
        /// </summary>
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue LimitL;

        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue LimitLL;

        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue LimitH;

        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue LimitHH;

        [OutputPin(ScadaType.Bit)]
        public OutputValue InLimit;

        [OutputPin(ScadaType.Bit)]
        public OutputValue OffLimitL;

        [OutputPin(ScadaType.Bit)]
        public OutputValue OffLimitLL;

        [OutputPin(ScadaType.Bit)]
        public OutputValue OffLimitH;

        [OutputPin(ScadaType.Bit)]
        public OutputValue OffLimitHH;

        /// <summary>
        /// Signed zone: -2 at or below LL, -1 at or below L, 0 inside, 1 at or above H, 2 at or
        /// above HH.
        /// </summary>
        [OutputPin(ScadaType.SByte)]
        public OutputValue Area;

        /// <summary>
        /// Bits combine with |, so one evaluation can carry both L and LL, or both H and HH, at
        /// once. InLimit stands alone and is used only when no off-limit bit is set.
        /// </summary>
        [Flags]
        public enum OffLimitStateValues : ushort
        {
            InLimit = 1,
            OffLimitL = 8,
            OffLimitLL = 16,
            OffLimitH = 32,
            OffLimitHH = 64,
            /// <summary>
            /// Equals OffLimitL | OffLimitH, 8 + 32.
            /// </summary>
            OffLimitLH = 40,
            /// <summary>
            /// Equals OffLimitLL | OffLimitHH, 16 + 64.
            /// </summary>
            OffLimitLLHH = 80,
        }

        #region IFunctionBlock Members

        /// <summary>
        /// Returns without writing any output while a connected input has no value. Value is
        /// required and needs the Ok tag state bit. A connected limit without that bit throws.
        /// </summary>
        public void Execute()
        {
            // Returning here leaves every output field as it was instead of publishing a result
            // from partial data.
            if ((Value != null) && (Value.Value == null))
                return;
            if ((LimitH != null) && (LimitH.Value == null))
                return;
            if ((LimitHH != null) && (LimitHH.Value == null))
                return;
            if ((LimitL != null) && (LimitL.Value == null))
                return;
            if ((LimitLL != null) && (LimitLL.Value == null))
                return;

            // These checks run after the null-value checks, so a missing Value only throws once
            // every connected pin has data.
            if (Value == null)
                throw new ArgumentException("No Input set", "Value");
            if ((Value.TagState & TagState.Ok) != TagState.Ok)
                throw new ArgumentException("Tag State Invalid", "Value");

            double lValue = Convert.ToDouble(Value.Value);

            double? lLimitL = null;
            if (LimitL != null)
            {
                if ((LimitL.TagState & TagState.Ok) != TagState.Ok)
                    throw new ArgumentException("Tag State Invalid", "LimitL");
                lLimitL = Convert.ToDouble(LimitL.Value);
            }

            double? lLimitH = null;
            if (LimitH != null)
            {
                if ((LimitH.TagState & TagState.Ok) != TagState.Ok)
                    throw new ArgumentException("Tag State Invalid", "LimitH");
                lLimitH = Convert.ToDouble(LimitH.Value);
            }

            double? lLimitLL = null;
            if (LimitLL != null)
            {
                if ((LimitLL.TagState & TagState.Ok) != TagState.Ok)
                    throw new ArgumentException("Tag State Invalid", "LimitLL");
                lLimitLL = Convert.ToDouble(LimitLL.Value);
            }

            double? lLimitHH = null;
            if (LimitHH != null)
            {
                if ((LimitHH.TagState & TagState.Ok) != TagState.Ok)
                    throw new ArgumentException("Tag State Invalid", "LimitHH");
                lLimitHH = Convert.ToDouble(LimitHH.Value);
            }

            // Comparisons are inclusive, so a value equal to a limit counts as off-limit. Later
            // matches overwrite lArea, so the deeper zone wins: with L=10 and LL=5, a value of 3
            // sets both OffLimitL and OffLimitLL and gives Area -2.
            OffLimitStateValues lState = 0;
            sbyte lArea = 0;

            if (lLimitL.HasValue && lValue <= lLimitL.Value)
            {
                lState |= OffLimitStateValues.OffLimitL;
                lArea = -1;
            }
            if (lLimitLL.HasValue && lValue <= lLimitLL.Value)
            {
                lState |= OffLimitStateValues.OffLimitLL;
                lArea = -2;
            }
            if (lLimitH.HasValue && lValue >= lLimitH.Value)
            {
                lState |= OffLimitStateValues.OffLimitH;
                lArea = 1;
            }
            if (lLimitHH.HasValue && lValue >= lLimitHH.Value)
            {
                lState |= OffLimitStateValues.OffLimitHH;
                lArea = 2;
            }

            // If no limits are connected or none is crossed, the state becomes InLimit alone.
            if (lState == 0)
                lState = OffLimitStateValues.InLimit;

            OffLimitL = new OutputValue((lState & OffLimitStateValues.OffLimitL) != 0);
            OffLimitLL = new OutputValue((lState & OffLimitStateValues.OffLimitLL) != 0);
            OffLimitH = new OutputValue((lState & OffLimitStateValues.OffLimitH) != 0);
            OffLimitHH = new OutputValue((lState & OffLimitStateValues.OffLimitHH) != 0);
            // True only when no off-limit bit was set, because any such bit makes lState differ
            // from the lone InLimit flag.
            InLimit = new OutputValue(lState == OffLimitStateValues.InLimit);
            Area = new OutputValue(lArea);
        }

        public System.Drawing.Icon Icon
        {
            get
            {
                // Icon for this block, taken from the assembly resources.
                return Resources.LimitMonitoring;
            }
        }

        #endregion
    }
}
