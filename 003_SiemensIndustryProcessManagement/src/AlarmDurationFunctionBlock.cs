/*
 * Works out how long matching alarms were active within the evaluation period and reports the
 * total in seconds, minutes and hours. The total can also be limited to the times when a state
 * queue shows one of the required state values. Execute builds alarm activity ranges and state
 * ranges as lazy sequences, keeps only their overlaps with Merge, then clips each overlap to the
 * period and adds up the durations. The filter settings live in one ConfigurationData object: the
 * Configuration property serializes and parses it, ShowConfiguration edits it through a dialog,
 * and Execute reads it on each run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks {
  [FunctionBlock(Name = "Alarm Duration")]
  [System.ComponentModel.Category("Alarms")]
  public class AlarmDurationFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration {

    [InputPin(InputType.Alarms, TagUsage.None)]
    public InputAlarms Alarms;

    [InputPin(InputType.StateQueue)]
    public InputStateQueue States;

    [OutputPin(ScadaType.Double)]
    public OutputValue ResultSeconds;

    [OutputPin(ScadaType.Double)]
    public OutputValue ResultMinutes;

    [OutputPin(ScadaType.Double)]
    public OutputValue ResultHours;

    /// <summary>
    /// Settings read by Execute; the Configuration setter replaces the whole object, while
    /// ShowConfiguration changes its fields in place.
    /// </summary>
    private ConfigurationData _Data = new ConfigurationData();

    private struct TimeRange {
      public DateTime Begin;
      public DateTime End;

      public TimeRange(DateTime begin, DateTime end) {
        Begin = begin;
        End = end;
      }
    }

    #region IFunctionBlock Members

    /// <summary>
    /// If Alarms is null, no output is assigned. With no required state values, the single state
    /// range is the whole period, so the result is plain alarm time. For example, 90 seconds gives
    /// 1.5 minutes and 0.025 hours.
    /// </summary>
    public void Execute() {
      if(Alarms != null) {
        // Without WithAlarmInstance this passes null, so every instance matches.
        IEnumerable<TimeRange> alarmRanges = GetAlarmRanges(Alarms, _Data.AlarmNumber, _Data.WithAlarmInstance ? _Data.AlarmInstance : null);
        IEnumerable<TimeRange> stateRanges = new TimeRange[] {
          new TimeRange(Alarms.Start, Alarms.End)
        };
        if(_Data.RequiredStateValues.Count > 0) {
          if(States == null) {
            // There is a required state, thus if we don't have a State Queue the result is 0
            stateRanges = new TimeRange[] { };
          }
          else {
            stateRanges = GetStateRanges(States, _Data.RequiredStateValues);
          }
        }
        // Merge walks both sequences in step, so it relies on each one being in ascending time
        // order.
        IEnumerable<TimeRange> ranges = Merge(alarmRanges, stateRanges);
        double seconds = GetSecondsFromRanges(ranges, Alarms.Start, Alarms.End);
        ResultSeconds = new OutputValue(seconds);
        ResultMinutes = new OutputValue(seconds / 60.0);
        ResultHours = new OutputValue(seconds / 60.0 / 60.0);
      }
    }

    private static DateTime Min(DateTime dt1, DateTime dt2) {
      return dt1 < dt2 ? dt1 : dt2;
    }

    private static DateTime Max(DateTime dt1, DateTime dt2) {
      return dt1 > dt2 ? dt1 : dt2;
    }

    /// <summary>
    /// This function calculates the time ranges in which the alarm is active.
    /// </summary>
    /// <param name="alarms">The collection of alarms the alarm is part of.</param>
    /// <param name="number">The number of the alarm, 0 means any number</param>
    /// <param name="instance">The instance of the alarm, null means any instance</param>
    private static IEnumerable<TimeRange> GetAlarmRanges(InputAlarms alarms, uint number, string instance) {
      // The map holds the In event of each alarm that is currently active, and begin holds the
      // time the map went from empty to non-empty. A range is yielded only when the last active
      // alarm goes Out, so overlapping alarms form one range. For example, A In at t=0, B In at
      // t=5, A Out at t=10 and B Out at t=20 give the single range 0 to 20.
      IDictionary<string, Alarm> active = new Dictionary<string, Alarm>();
      DateTime begin = DateTime.MinValue;
      foreach(Alarm alarm in alarms.Items) {
        if((number == 0 || alarm.Number == number) && (null == instance || instance == alarm.Instance)) {
          // Station and number are part of the key, so different alarms with one instance text
          // stay apart.
          string key = alarm.StationId + "/" + alarm.Number + "/" + alarm.Instance;
          if(alarm.State == AlarmState.In) {
            // A repeated In for a key that is already active is ignored, so begin keeps the
            // earlier time.
            if(!active.ContainsKey(key)) {
              if(active.Count == 0) begin = alarm.TimeStamp;
              active[key] = alarm;
            }
          }
          else 
            if(alarm.State == AlarmState.Out && active.ContainsKey(key)) {
              // An Out for a key that is not in the map is skipped by the check above, so it
              // cannot close a range.
              active.Remove(key);
              if(active.Count == 0) {
                yield return new TimeRange(begin, alarm.TimeStamp);
              }
            }
        }
      }
      // Alarms still active when the input ends give one range from the first activation of
      // their overlap to the end of the period.
      if(active.Count > 0) {
        TimeRange range = new TimeRange(begin, alarms.End);
        foreach(Alarm alarm in active.Values) {
          range.Begin = Min(range.Begin, alarm.TimeStamp);
        }
        yield return range;
      }
    }

    /// <summary>
    /// This function calculates the ranges where the given state is active.
    /// </summary>
    /// <param name="states">The queue of states.</param>
    /// <param name="requiredStates">The collection of required states.</param>
    private static IEnumerable<TimeRange> GetStateRanges(InputStateQueue states, List<ulong> requiredStates) {
      // Holds the first value of the current run of matching state values; later matching values
      // leave it unchanged.
      InputStateQueueValue matchingHmiState = null;
      bool isMatchingState = false;
      foreach(InputStateQueueValue state in states.Values) {
        isMatchingState = false;
        foreach(ulong stateValue in requiredStates) {
          // A value matches when any one of the required state values is active in it according to
          // the state model; the loop stops at the first match.
          isMatchingState = states.StateModel.IsStateValueActive(state.Value, stateValue);
          if(isMatchingState) {
            break;
          }
        }

        if(isMatchingState && matchingHmiState == null) {
          matchingHmiState = state;
          continue;
        }
        if(!isMatchingState && matchingHmiState != null) {
          // The first value that does not match ends the run at its own timestamp.
          yield return new TimeRange(matchingHmiState.TimeStamp, state.TimeStamp);
          matchingHmiState = null;
        }
      }
      if(matchingHmiState != null) {
        // A run still open after the last value is extended to the end of the state queue.
        yield return new TimeRange(matchingHmiState.TimeStamp, states.End);
      }
    }

    /// <summary>
    /// Merge two ordered sets of time ranges (every range begin and end are guaranteed ascending).
    /// </summary>
    private static IEnumerable<TimeRange> Merge(IEnumerable<TimeRange> range1, IEnumerable<TimeRange> range2) {
      // For example, range1 [0,10],[20,30] and range2 [5,25] compare [0,10] with [5,25] and yield
      // [5,10], then advance range1. Next, [20,30] with [5,25] yields [20,25], then advance
      // range2, which ends the loop.
      IEnumerator<TimeRange> range1Enumerator = range1.GetEnumerator();
      IEnumerator<TimeRange> range2Enumerator = range2.GetEnumerator();
      bool haveRange1 = range1Enumerator.MoveNext();
      bool haveRange2 = range2Enumerator.MoveNext();
      while(haveRange1 && haveRange2) {
        TimeRange result = new TimeRange();
        TimeRange currentRange1 = range1Enumerator.Current;
        TimeRange currentRange2 = range2Enumerator.Current;
        result.Begin = Max(currentRange1.Begin, currentRange2.Begin);
        result.End = Min(currentRange1.End, currentRange2.End);
        // Overlaps that are empty or only touch are dropped.
        if(result.Begin < result.End)
          yield return result;

        // The range that ends first is advanced, because it cannot overlap anything later in the
        // other sequence; when the ends are equal, both advance. Once either sequence runs out, no
        // further overlap is possible.
        if(currentRange1.End <= currentRange2.End) {
          haveRange1 = range1Enumerator.MoveNext();
        }
        if(currentRange2.End <= currentRange1.End) {
          haveRange2 = range2Enumerator.MoveNext();
        }
      }
    }

    /// <summary>
    /// Each range is clipped to the outer period, so a range wholly outside it adds nothing and one
    /// that sticks out counts only its inside part.
    /// </summary>
    private static double GetSecondsFromRanges(IEnumerable<TimeRange> ranges, DateTime outerBegin, DateTime outerEnd) {
      double result = 0;
      foreach(TimeRange range in ranges) {
        DateTime begin = Max(outerBegin, range.Begin);
        DateTime end = Min(outerEnd, range.End);
        if(begin < end) {
          result += (end - begin).TotalSeconds;
        }
      }
      return result;
    }

    /// <summary>
    /// Because of the Conditional attribute, calls to this method are left out of builds where
    /// DEBUG is not defined.
    /// </summary>
    [Conditional("DEBUG")]
    private void DumpRanges(string text, IEnumerable<TimeRange> ranges) {
      foreach(TimeRange range in ranges) {
        // Useful for debugging
      }
    }

    #endregion

    #region IFunctionBlockConfiguration Members

    public Icon Icon {
      get { return Resources.AlarmDuration; }
    }

    /// <summary>
    /// The string written by the getter is read back by ConfigurationData.FromString in the setter.
    /// </summary>
    public string Configuration {
      get {
        return _Data.ToString();
      }
      set {
        _Data = ConfigurationData.FromString(value);
      }
    }

    /// <summary>
    /// Returns true only when the dialog closes with OK; the settings are changed only in that
    /// case.
    /// </summary>
    public bool ShowConfiguration(IWin32Window hwndParent) {
      using(AlarmDurationFunctionBlockConfiguration dlg = new AlarmDurationFunctionBlockConfiguration()) {
        dlg.AlarmNumber = _Data.AlarmNumber;
        // Without a connected state queue there is no state model, and the required states stay as
        // they are.
        dlg.StateModelDefinition = States != null ? States.StateModel : null;
        if(dlg.StateModelDefinition != null) {
          dlg.RequiredStateValues = _Data.RequiredStateValues;
        }
        dlg.WithAlarmInstance = _Data.WithAlarmInstance;
        dlg.AlarmInstance = _Data.AlarmInstance;
        if(dlg.ShowDialog(hwndParent) == DialogResult.OK) {
          _Data.AlarmNumber = dlg.AlarmNumber;
          if(dlg.StateModelDefinition != null) {
            // Builds a new list from the dialog's values, so the stored settings do not hold the
            // dialog's collection.
            _Data.RequiredStateValues = new List<ulong>(dlg.RequiredStateValues);
          }
          _Data.WithAlarmInstance = dlg.WithAlarmInstance;
          _Data.AlarmInstance = dlg.AlarmInstance;
          return true;
        }
        return false;
      }
    }
    #endregion

    private class ConfigurationData {
      public uint AlarmNumber;
      public List<ulong> RequiredStateValues = new List<ulong>();
      public bool WithAlarmInstance = false;
      /// <summary>
      /// Used as a filter only while WithAlarmInstance is true.
      /// </summary>
      public string AlarmInstance = "";
      public override string ToString() {
        // Fields are written in a fixed order: number, count, each state value, flag, then
        // instance text. FromString must read them in that same order.
        StateWriter writer = new StateWriter(1);
        writer.WriteUInt32(AlarmNumber);
        writer.WriteInt32(RequiredStateValues.Count);
        foreach(ulong stateValue in RequiredStateValues) {
          writer.WriteUInt64(stateValue);
        }
        writer.WriteBool(WithAlarmInstance);
        writer.WriteString(AlarmInstance);
        return writer.ToString();
      }

      static public ConfigurationData FromString(string s) {
        ConfigurationData result = new ConfigurationData();
        using(StateReader reader = new StateReader(s)) {
          result.AlarmNumber = reader.ReadUInt32();
          // The count read here decides how many 64-bit state values follow before the flag and
          // instance text.
          int stateValueCount = reader.ReadInt32();
          for(int i = 0; i < stateValueCount; ++i) {
            result.RequiredStateValues.Add(reader.ReadUInt64());
          }
          result.WithAlarmInstance = reader.ReadBool();
          result.AlarmInstance = reader.ReadString();
        }
        return result;
      }
    }
  }
}
