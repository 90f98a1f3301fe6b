/*
 * Packs a state id and up to three parent ids into one 64-bit value. StateId, P1, P2 and P3
 * overlay the bytes of StateValue, and DoubleValue reads the same eight bytes as a double. On a
 * little-endian machine, 0x0000000000070005 has StateId 5 and P1 7. A zero slot is unused, and the
 * last nonzero slot of P1, P2 and P3 is the innermost parent.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Siemens.Industry.ProcessManagement.PMServer.Common
{
    [StructLayout(LayoutKind.Explicit)]
    internal struct StateValueStruct
    {
        [FieldOffset(0)] public UInt16 StateId;
        [FieldOffset(2)] public UInt16 P1;
        [FieldOffset(4)] public UInt16 P2;
        [FieldOffset(6)] public UInt16 P3;
        [FieldOffset(0)] public UInt64 StateValue;
        [FieldOffset(0)] public double DoubleValue;

        /// <summary>
        /// A struct constructor must assign every field, so the overlapping fields are zeroed first
        /// and StateValue is written last. StateValue covers all eight bytes, so putting it earlier
        /// would let the later zeroing wipe the copied value.
        /// </summary>
        public StateValueStruct(StateValueStruct s)
        {
            DoubleValue = 0;
            StateId = 0;
            P1 = 0;
            P2 = 0;
            P3 = 0;
            StateValue = s.StateValue;
        }

        public static StateValueStruct FromStateValue(UInt64 value)
        {
            return new StateValueStruct() {StateValue = value};
        }

        public static StateValueStruct FromDoubleValue(double value)
        {
            return new StateValueStruct() {DoubleValue = value};
        }

        /// <summary>
        /// A double keeps its raw bit pattern. Any other object goes through Convert.ToUInt64,
        /// which throws for negative or non-numeric input.
        /// </summary>
        public static StateValueStruct FromVariant(object obj)
        {
            var s = new StateValueStruct();
            if (obj is double)
                s.DoubleValue = (double)obj;
            else
                s.StateValue = Convert.ToUInt64(obj);
            return s;
        }

        public UInt16 GetParentStateId()
        {
            if (P3 != 0)
                return P3;
            if (P2 != 0)
                return P2;
            if (P1 != 0)
                return P1;
            return 0;
        }

        /// <summary>
        /// Returns this value with the innermost parent moved into StateId and its slot cleared. P1
        /// 7, P2 9, StateId 5 gives P1 7, StateId 9. A value with no parents gives an all-zero
        /// result.
        /// </summary>
        public StateValueStruct GetParentStateValue()
        {
            var s = new StateValueStruct(this);
            if (s.P3 != 0)
            {
                s.StateId = s.P3;
                s.P3 = 0;
            }
            else if (s.P2 != 0)
            {
                s.StateId = s.P2;
                s.P2 = 0;
            }
            else if (s.P1 != 0)
            {
                s.StateId = s.P1;
                s.P1 = 0;
            }
            else
                s = new StateValueStruct();
            return s;
        }

        public bool IsStateIdActive(UInt16 requiredStateId)
        {
            if (StateId == requiredStateId)
                return true;
            if (P3 == requiredStateId)
                return true;
            if (P2 == requiredStateId)
                return true;
            if (P1 == requiredStateId)
                return true;
            return false;
        }

        /// <summary>
        /// Without an exact match, the required StateId is appended to the required path at its
        /// first free slot. Each nonzero slot of that path must then equal this value's parent in
        /// the same slot. Required P1 7, StateId 9 matches P1 7, P2 9, StateId 5.
        /// </summary>
        public bool IsStateValueActive(StateValueStruct requiredStateValue)
        {
            if (StateValue == requiredStateValue.StateValue)
                return true;
            var r = new StateValueStruct() {P1 = requiredStateValue.P1, P2 = requiredStateValue.P2, P3 = requiredStateValue.P3};
            if (requiredStateValue.StateId != 0)
            {
                if (r.P1 == 0)
                    r.P1 = requiredStateValue.StateId;
                else if (r.P2 == 0)
                    r.P2 = requiredStateValue.StateId;
                else if (r.P3 == 0)
                    r.P3 = requiredStateValue.StateId;
                else
                    return false;
            }
            if ((r.P1 != 0) && (P1 != r.P1))
                return false;
            if ((r.P2 != 0) && (P2 != r.P2))
                return false;
            if ((r.P3 != 0) && (P3 != r.P3))
                return false;
            return true;
        }

        public byte GetParentCount()
        {
            if (P3 != 0)
                return 3;
            if (P2 != 0)
                return 2;
            if (P1 != 0)
                return 1;
            return 0;
        }
    }
}
