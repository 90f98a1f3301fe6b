/*
 * Declares what function blocks are built from: attributes that mark a block class and its input
 * and output pin fields or properties, immutable carriers for values, queues and alarms, and
 * separate interfaces for configuration, dynamic pins, runtime state, schedule, shift and tracing.
 * StateModelDefinition holds states keyed by state id and interprets packed 64-bit state values
 * through StateValueStruct. StateModelDefinitionState wraps one such value together with its
 * definition. It reads the stored State record by StateId from the definition's internal
 * dictionary, so that dictionary is the state both classes share.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Common;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions
{
    /// <summary>
    /// Applies at most once per class. Because Inherited is set, it is also found on derived
    /// classes when attributes are queried with inheritance. Name and Description can only be given
    /// as named arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class FunctionBlockAttribute : Attribute
    {
        public string Name;
        public string Description;
    }

    /// <summary>
    /// Marks a field or property as an input pin. Description, MultiMaxSize and ReturnType are set
    /// only through named arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class InputPinAttribute : Attribute
    {
        public string Description;
        public InputType InputType;
        public TagUsage TagUsage;
        public int MultiMaxSize = -1;
        public ScadaType ReturnType;

        /// <summary>
        /// Chains to the two-argument constructor with TagUsage.None, the flag value with no bits
        /// set.
        /// </summary>
        public InputPinAttribute(InputType inputType) : this(inputType, FunctionBlockDefinitions.TagUsage.None)
        {

        }

        public InputPinAttribute(InputType inputType, TagUsage tagUsage)
        {
            InputType = inputType;
            TagUsage = tagUsage;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class OutputPinAttribute : Attribute
    {
        public string Description;
        public ScadaType ScadaType;
        public Int16 Length;
        public OutputType OutputType;

        /// <summary>
        /// A ScadaType alone yields a Single output, and an OutputType alone leaves ScadaType
        /// Unknown (0). No constructor sets Length, so it stays 0 unless given as a named argument.
        /// </summary>
        public OutputPinAttribute(ScadaType scadaType) : this(OutputType.Single, scadaType)
        {

        }

        public OutputPinAttribute(OutputType outputType) : this(outputType, ScadaType.Unknown)
        {

        }

        public OutputPinAttribute(OutputType outputType, ScadaType scadaType)
        {
            OutputType = outputType;
            ScadaType = scadaType;
        }
    }

    public class StateModelDefinition
    {
        public readonly string Name;
        public readonly string Description;
        /// <summary>
        /// Keyed by each state's own StateId only, so two states with the same id but different
        /// parent paths cannot both be held. It is internal so that StateModelDefinitionState can
        /// read it directly.
        /// </summary>
        internal Dictionary<UInt16, State> _States = new Dictionary<ushort, State>();

        /// <summary>
        /// Assigning through the indexer means a duplicate StateId replaces the earlier entry
        /// instead of throwing, so the last state in the sequence wins.
        /// </summary>
        public StateModelDefinition(string name, string description, IEnumerable<State> states)
        {
            Name = name;
            Description = description;
            foreach (State s in states)
            {
                _States[s.StateValue.StateId] = s;
            }
        }

        /// <summary>
        /// Lazy iterator: each enumeration walks the dictionary again and creates fresh wrappers.
        /// The dictionary must not change while it runs, or the enumerator throws.
        /// </summary>
        public IEnumerable<StateModelDefinitionState> DiscreteStates
        {
            get
            {
                foreach (State s in _States.Values)
                {
                    if (s.Discrete)
                        yield return new StateModelDefinitionState(this, s.StateValue);
                }
            }
        }

        /// <summary>
        /// A state counts as top level when its stored value has no nonzero parent slot.
        /// </summary>
        public IEnumerable<StateModelDefinitionState> TopLevelStates
        {
            get
            {
                foreach (State s in _States.Values)
                {
                    if (s.StateValue.GetParentStateId() == 0)
                        yield return new StateModelDefinitionState(this, s.StateValue);
                }
            }
        }

        public class State
        {
            internal readonly StateValueStruct StateValue;
            internal readonly string Name;
            internal readonly string Description;
            internal readonly bool Discrete;
            internal readonly bool Fallback;
            internal readonly bool Deleted;

            /// <summary>
            /// Public entry point taking the packed 64-bit value. It unpacks the value into
            /// StateValueStruct and defers to the internal constructor.
            /// </summary>
            public State(UInt64 stateValue, string name, string description, bool discrete, bool fallback, bool deleted) : this(StateValueStruct.FromStateValue(stateValue), name, description, discrete, fallback, deleted)
            {
            }

            internal State(StateValueStruct stateValue, string name, string description, bool discrete, bool fallback, bool deleted)
            {
                StateValue = stateValue;
                Name = name;
                Description = description;
                Discrete = discrete;
                Fallback = fallback;
                Deleted = deleted;
            }
        }

        /// <summary>
        /// Returns null for an unknown id. Otherwise the wrapper carries the stored value,
        /// including its parent path.
        /// </summary>
        public StateModelDefinitionState StateById(UInt16 stateId)
        {
            if (!_States.ContainsKey(stateId))
                return null;
            return new StateModelDefinitionState(this, _States[stateId].StateValue);
        }

        /// <summary>
        /// Only the StateId part is looked up. The wrapper keeps the passed value as given, so its
        /// parent path and FormatStateValue output come from the argument. Name and the flags come
        /// from the stored state with that id.
        /// </summary>
        public StateModelDefinitionState StateByValue(UInt64 stateValue)
        {
            var stateValueStruct = StateValueStruct.FromStateValue(stateValue);
            if (!_States.ContainsKey(stateValueStruct.StateId))
                return null;
            return new StateModelDefinitionState(this, stateValueStruct);
        }

        /// <summary>
        /// Both checks unpack the raw values and defer to StateValueStruct.
        /// </summary>
        public bool IsStateIdActive(UInt64 stateValue, UInt16 requiredStateId)
        {
            return StateValueStruct.FromStateValue(stateValue).IsStateIdActive(requiredStateId);
        }

        public bool IsStateValueActive(UInt64 stateValue, UInt64 requiredStateValue)
        {
            return StateValueStruct.FromStateValue(stateValue).IsStateValueActive(StateValueStruct.FromStateValue(requiredStateValue));
        }

        /// <summary>
        /// Writes the nonzero slots outermost first (P1, P2, P3, then StateId), each as four
        /// uppercase hex digits. P1 7 with StateId 5 gives "0007 / 0005", and an all-zero value
        /// gives an empty string.
        /// </summary>
        public string FormatStateValue(UInt64 stateValue)
        {
            var sb = new StringBuilder();
            var s = StateValueStruct.FromStateValue(stateValue);
            bool partWritten = false;
            // Once a part is written, every later part is preceded by the separator.
            if (s.P1 != 0)
            {
                if (partWritten) sb.Append(" / ");
                sb.AppendFormat("{0:X4}", s.P1);
                partWritten = true;
            }
            if (s.P2 != 0)
            {
                if (partWritten) sb.Append(" / ");
                sb.AppendFormat("{0:X4}", s.P2);
                partWritten = true;
            }
            if (s.P3 != 0)
            {
                if (partWritten) sb.Append(" / ");
                sb.AppendFormat("{0:X4}", s.P3);
                partWritten = true;
            }
            if (s.StateId != 0)
            {
                if (partWritten) sb.Append(" / ");
                sb.AppendFormat("{0:X4}", s.StateId);
                partWritten = true;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Unknown ids show as ??? so that a value can still be formatted when part of its path is
        /// not in the model.
        /// </summary>
        private string GetStateName(UInt16 stateId)
        {
            if (!_States.ContainsKey(stateId))
                return "???";
            return _States[stateId].Name;
        }

        /// <summary>
        /// Uses the same slot order and separator as FormatStateValue, but replaces each id with
        /// its state name.
        /// </summary>
        public string FormatStateName(UInt64 stateValue)
        {
            var sb = new StringBuilder();
            var s = StateValueStruct.FromStateValue(stateValue);
            bool partWritten = false;
            if (s.P1 != 0)
            {
                if (partWritten) sb.Append(" / ");
                sb.Append(GetStateName(s.P1));
                partWritten = true;
            }
            if (s.P2 != 0)
            {
                if (partWritten) sb.Append(" / ");
                sb.Append(GetStateName(s.P2));
                partWritten = true;
            }
            if (s.P3 != 0)
            {
                if (partWritten) sb.Append(" / ");
                sb.Append(GetStateName(s.P3));
                partWritten = true;
            }
            if (s.StateId != 0)
            {
                if (partWritten) sb.Append(" / ");
                sb.Append(GetStateName(s.StateId));
                partWritten = true;
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Lightweight view of one packed state value tied to its definition. Several can exist for the
    /// same state, and only the definition and the value are stored.
    /// </summary>
    public class StateModelDefinitionState
    {
        private readonly StateModelDefinition Definition;
        private readonly StateValueStruct StateValueStruct;

        internal StateModelDefinitionState(StateModelDefinition definition, StateValueStruct stateValue)
        {
            Definition = definition;
            StateValueStruct = stateValue;
        }

        /// <summary>
        /// Looked up on every access. The indexer throws KeyNotFoundException when StateId is not a
        /// key; every wrapper created in this file comes from an id that was present at the time.
        /// </summary>
        private StateModelDefinition.State State
        {
            get { return Definition._States[StateValueStruct.StateId]; }
        }

        public UInt16 Id
        {
            get { return StateValueStruct.StateId; }
        }

        /// <summary>
        /// Innermost parent id, or 0 for a top-level value.
        /// </summary>
        public UInt16 ParentId
        {
            get { return StateValueStruct.GetParentStateId(); }
        }

        public string Name
        {
            get { return State.Name; }
        }

        public string Description
        {
            get { return State.Description; }
        }

        public bool Discrete
        {
            get { return State.Discrete; }
        }

        public bool Fallback
        {
            get { return State.Fallback; }
        }

        public bool Deleted
        {
            get { return State.Deleted; }
        }

        public byte ParentCount
        {
            get { return StateValueStruct.GetParentCount(); }
        }

        public UInt64 StateValue
        {
            get { return StateValueStruct.StateValue; }
        }

        /// <summary>
        /// Packed value of the parent, with the innermost parent moved into StateId and its slot
        /// cleared. It is 0 when there is no parent.
        /// </summary>
        public UInt64 ParentStateValue
        {
            get { return StateValueStruct.GetParentStateValue().StateValue; }
        }

        /// <summary>
        /// Returns null when the parent id is not a defined state. For a top-level value that
        /// happens unless id 0 itself is defined.
        /// </summary>
        public StateModelDefinitionState GetParentState()
        {
            return Definition.StateByValue(StateValueStruct.GetParentStateValue().StateValue);
        }

        /// <summary>
        /// Matches every state whose innermost parent equals this Id, comparing ids only and not
        /// the rest of the parent path. Each enumeration rescans the whole dictionary.
        /// </summary>
        public IEnumerable<StateModelDefinitionState> SubStates
        {
            get
            {
                foreach (StateModelDefinition.State s in Definition._States.Values)
                {
                    if (s.StateValue.GetParentStateId() == StateValueStruct.StateId)
                        yield return new StateModelDefinitionState(Definition, s.StateValue);
                }
            }
        }

        public string FormatStateName()
        {
            return Definition.FormatStateName(StateValueStruct.StateValue);
        }

        public string FormatStateValue()
        {
            return Definition.FormatStateValue(StateValueStruct.StateValue);
        }
    }

    /// <summary>
    /// TextBlocks holds the passed array reference, so later changes the caller makes to that array
    /// stay visible here.
    /// </summary>
    public class Alarm
    {
        public readonly int StationId;
        public readonly int Number;
        public readonly string Instance;
        public readonly DateTime TimeStamp;
        public readonly AlarmState State;
        public readonly AlarmTextBlock[] TextBlocks;

        public Alarm(int stationId, int number, string instance, DateTime timeStamp, AlarmState state, AlarmTextBlock[] textBlocks)
        {
            StationId = stationId;
            Number = number;
            Instance = instance;
            TimeStamp = timeStamp;
            State = state;
            TextBlocks = textBlocks;
        }
    }

    public class AlarmTextBlock
    {
        public readonly int Id;
        public readonly string Name;
        public readonly string Value;

        public AlarmTextBlock(int id, string name, string value)
        {
            Id = id;
            Name = name;
            Value = value;
        }
    }

    /// <summary>
    /// One tag sample: Value is an untyped object, and TagState carries the quality bits for that
    /// sample.
    /// </summary>
    public class InputValue
    {
        public readonly object Value;
        public readonly DateTime TimeStamp;
        public readonly TagState TagState;

        public InputValue(object value, DateTime timeStamp, TagState tagState)
        {
            Value = value;
            TimeStamp = timeStamp;
            TagState = tagState;
        }
    }

    public class InputStateValue
    {
        public readonly StateModelDefinition StateModel;
        public readonly UInt64 Value;
        public readonly DateTime TimeStamp;
        public readonly TagState TagState;
        
        public InputStateValue(StateModelDefinition stateModel, UInt64 value, DateTime timeStamp, TagState tagState)
        {
            StateModel = stateModel;
            Value = value;
            TimeStamp = timeStamp;
            TagState = tagState;
        }
    }

    public class InputQueue
    {
        public readonly InputValue[] Values;
        public readonly DateTime Start;
        public readonly DateTime End;

        public InputQueue(InputValue[] values, DateTime start, DateTime end)
        {
            Values = values;
            Start = start;
            End = end;
        }

        /// <summary>
        /// Clamps to the range from Start to End: with Start 08:00 and End 09:00, 10:00 becomes
        /// 09:00 and 07:30 becomes 08:00. The lower bound is applied last, so if End is before
        /// Start, every input ends up at Start.
        /// </summary>
        public DateTime LimitToQueueRange(DateTime dt)
        {
            if (dt > End)
                dt = End;
            if (dt < Start)
                dt = Start;
            return dt;
        }

        /// <summary>
        /// Computes the span between both ends after clamping: d1 07:30 and d2 10:00 give 60
        /// minutes. The result is negative when d2 is before d1 inside the range, and zero when
        /// both lie outside on the same side.
        /// </summary>
        public TimeSpan QueueTimeSpan(DateTime d1, DateTime d2)
        {
            return LimitToQueueRange(d2) - LimitToQueueRange(d1);
        }
    }

    public class InputStateQueueValue
    {
        public readonly UInt64 Value;
        public readonly DateTime TimeStamp;
        public readonly TagState TagState;

        public InputStateQueueValue(UInt64 value, DateTime timeStamp, TagState tagState)
        {
            Value = value;
            TimeStamp = timeStamp;
            TagState = tagState;
        }
    }

    /// <summary>
    /// State-valued counterpart of InputQueue: the raw 64-bit values are read against StateModel,
    /// and the clamping helpers behave the same way.
    /// </summary>
    public class InputStateQueue
    {
        public readonly StateModelDefinition StateModel;
        public readonly InputStateQueueValue[] Values;
        public readonly DateTime Start;
        public readonly DateTime End;

        public InputStateQueue(StateModelDefinition stateModel, InputStateQueueValue[] values, DateTime start, DateTime end)
        {
            StateModel = stateModel;
            Values = values;
            Start = start;
            End = end;
        }

        public DateTime LimitToQueueRange(DateTime dt)
        {
            if (dt > End)
                dt = End;
            if (dt < Start)
                dt = Start;
            return dt;
        }

        public TimeSpan QueueTimeSpan(DateTime d1, DateTime d2)
        {
            return LimitToQueueRange(d2) - LimitToQueueRange(d1);
        }
    }

    public class InputAlarms
    {
        public readonly Alarm[] Items;
        public readonly DateTime Start;
        public readonly DateTime End;
        public readonly string[] TextBlockNames;
        public readonly int[] TextBlockIds;
        
        /// <summary>
        /// Takes the text block arrays before the alarms, while OutputAlarms takes the alarms last.
        /// Both arrays are kept as given, with no check that their lengths match.
        /// </summary>
        public InputAlarms(int[] textBlockIds, string[] textBlockNames, Alarm[] alarms, DateTime start, DateTime end)
        {
            TextBlockNames = textBlockNames;
            TextBlockIds = textBlockIds;
            Items = alarms;
            Start = start;
            End = end;
        }
    }

    public class OutputValue
    {
        public readonly object Value;
        public OutputValue(object value)
        {
            Value = value;
        }
    }

    public class OutputValue2
    {
        public readonly DateTime TimeStamp;
        public readonly object Value;

        public OutputValue2(DateTime timeStamp, object value)
        {
            TimeStamp = timeStamp;
            Value = value;
        }
    }

    public class OutputQueueValue
    {
        public readonly DateTime TimeStamp;
        public readonly object Value;
        public readonly TagState TagState;

        public OutputQueueValue(DateTime timeStamp, object value, TagState tagState)
        {
            TimeStamp = timeStamp;
            Value = value;
            TagState = tagState;
        }
    }

    public class OutputQueue
    {
        public readonly DateTime Start;
        public readonly DateTime End;
        public readonly OutputQueueValue[] Values;

        /// <summary>
        /// Takes begin and end before the values, the reverse of the InputQueue constructor order.
        /// </summary>
        public OutputQueue(DateTime begin, DateTime end, OutputQueueValue[] values)
        {
            Start = begin;
            End = end;
            Values = values;
        }
    }

    public class OutputAlarms
    {
        public readonly Alarm[] Items;
        public readonly DateTime Start;
        public readonly DateTime End;
        public readonly string[] TextBlockNames;
        public readonly int[] TextBlockIds;

        public OutputAlarms(int[] textBlockIds, string[] textBlockNames, DateTime start, DateTime end, Alarm[] alarms)
        {
            TextBlockNames = textBlockNames;
            TextBlockIds = textBlockIds;
            Items = alarms;
            Start = start;
            End = end;
        }

        /// <summary>
        /// Reuses the input's text block id and name arrays by reference, so the output alarms
        /// carry the same text block layout as the input.
        /// </summary>
        public OutputAlarms(InputAlarms inputAlarms, DateTime start, DateTime end, Alarm[] alarms) : this(inputAlarms.TextBlockIds, inputAlarms.TextBlockNames, start, end, alarms)
        {
        }
    }

    /// <summary>
    /// Type of the IFunctionBlockSchedule.ScheduleData property. Start/End and QueryStart/QueryEnd
    /// are separate pairs, stored as given.
    /// </summary>
    public class ScheduleData
    {
        public readonly DateTime Start;
        public readonly DateTime End;
        public readonly DateTime QueryStart;
        public readonly DateTime QueryEnd;
        public readonly DateTime Trigger;
        public readonly string Info;
        public readonly bool Final;

        public ScheduleData(DateTime start, DateTime end, DateTime queryStart, DateTime queryEnd, DateTime trigger, string info, bool final)
        {
            Start = start;
            End = end;
            QueryStart = queryStart;
            QueryEnd = queryEnd;
            Trigger = trigger;
            Info = info;
            Final = final;
        }
    }

    public class ShiftData
    {
        public readonly DateTime Start;
        public readonly DateTime End;
        public readonly string Name;

        public ShiftData(DateTime start, DateTime end, string name)
        {
            Start = start;
            End = end;
            Name = name;
        }
    }

    /// <summary>
    /// Each value is a distinct single bit, although the enum is not marked Flags.
    /// </summary>
    public enum AlarmState
    {
        In = 0x00000001,
        Out = 0x00000002,
        Ack = 0x00000004
    };

    /// <summary>
    /// Because these are const, their values are compiled into the code that uses them.
    /// </summary>
    public static class Categories
    {
        public const string Alarms = "Alarms";
        public const string Arithmetical = "Arithmetical";
        public const string Binary = "Binary";
        public const string Bitwise = "Bitwise";
        public const string Queue = "Queue";
        public const string Bypass = "Bypass";
        public const string Constant = "Constant";
        public const string Counter = "Counter";
        public const string Number = "Number";
    }

    /// <summary>
    /// Each interface below declares a separate capability, and a class can implement any
    /// combination of them.
    /// </summary>
    public interface IFunctionBlock
    {
        void Execute();
        Icon Icon { get; }
    }

    public interface IFunctionBlockConfiguration
    {
        string Configuration { get; set; }
        bool ShowConfiguration(IWin32Window hwndParent);
    }

    public interface IFunctionBlockDynamicPins
    {
        bool IsPinEnabled(string pinID);
    }

    public interface IFunctionBlockRuntimeState
    {
        string RuntimeState { get; set; }
        bool CanShowRuntimeState();
        bool ShowRuntimeState(IWin32Window hwndParent);
        string GetDisplayRuntimeState();
    }

    /// <summary>
    /// ScheduleData and ShiftData are set-only: a block receives the data but exposes no getter
    /// through these interfaces.
    /// </summary>
    public interface IFunctionBlockSchedule
    {
        ScheduleData ScheduleData { set; }
    }

    public interface IFunctionBlockShift
    {
        ShiftData ShiftData { set; }
    }

    /// <summary>
    /// Tracer has a setter, so a tracer object can be assigned to the block from outside.
    /// </summary>
    public interface IFunctionBlockTrace
    {
        IFunctionBlockTracer Tracer { get; set; }
    }

    public interface IFunctionBlockTracer
    {
        void WriteLine(string s);
        void WriteLine(string s, params object[] objs);
    }

    /// <summary>
    /// Values are fixed explicitly, so inserting a member elsewhere does not shift existing
    /// numbers.
    /// </summary>
    public enum InputType
    {
        TagSingle = 0,
        TagMulti = 1,
        Queue = 2,
        Alarms = 3,
        StateSingle = 4,
        StateQueue = 5,
    }

    public enum OutputType
    {
        Single = 0,
        Queue = 1,
        Alarms = 2,
    }

    /// <summary>
    /// Values 12 to 14 are not defined; the Bitfield members start at 15.
    /// </summary>
    public enum ScadaType
    {
        Unknown = 0,
        Bit = 1,
        SByte = 2,
        Byte = 3,
        SWord = 4,
        Word = 5,
        SDWord = 6,
        DWord = 7,
        Float = 8,
        Double = 9,
        Text8 = 10,
        Text16 = 11,
        Bitfield8 = 15,
        Bitfield16 = 16,
        Bitfield32 = 17,
    }

    /// <summary>
    /// Pending sets all 32 bits and Invalid is 0, so HasFlag(Invalid) is true for every value and
    /// HasFlag(Pending) is true only for Pending itself. Compare these two with == instead. The
    /// remaining members are single bits that can be combined.
    /// </summary>
    [Flags]
    public enum TagState : uint // Bit field
    {
        Pending = 0xFFFFFFFF,
        Invalid = 0x00000000,
        Ok = 0x00000001,
        StartupValue = 0x00000002, // A default value - system is running for less than one Historian recording interval
        DefaultValue = 0x00000004, // A default value - communication returned an error, however system is running since more than one Historian recording interval
        Timeout = 0x00000008,
        OutOfRange = 0x00000010,
        ChannelError = 0x00000020,
        AccessFault = 0x00000040,
        WrongSize = 0x00000080, // (Only queues) The value was returned by the communication, but the size of the received queue was smaller or bigger than what was expected by the historian.
        FirstValue = 0x80000000,
        LastValue = 0x40000000,
        Void = 0x20000000,
        Synthetic = 0x10000000, // return quality DataStatus 0x00010000 No Communication (in Common PWRT.EXE: STAT_GOOD_SYNTH_AP1)
        ForcedValue = 0x08000000, // Tag input value/scaling: bit is set when schedule/shift triggered and tag has forced value set
        // Bits for quality codes
        HysteresisError = 0x00000100, // Hysteresis was configured, but triggering/recording value used the latest filtered value.
        HysteresisValue = 0x00000200, // A value passed between the low and high hysteresis margin was processed.
        ScalingError = 0x00000400, // Scaling was configured, but triggering/recording value used the latest unscaled value.
        ScalingValue = 0x00000800, // A value passed the scaling storage algorithm was processed.
        EvaluationError = 0x00001000 // Evaluation error
    }

    /// <summary>
    /// As a Flags enum, usages combine bitwise: Number | Bit is 5.
    /// </summary>
    [Flags]
    public enum TagUsage
    {
        None = 0,
        Number = 1, // Zahl
        Bitmask = 2, // Bit als Zahl
        Bit = 4, // Bit
        Text = 8, // Text
        Telegram = 16, // Telegramm, Text indiziert
        State = 32,
    }
}
