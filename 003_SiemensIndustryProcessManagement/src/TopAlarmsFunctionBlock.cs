/*
 * Counts the incoming alarms by alarm number, ranks the distinct numbers by how often each occurs,
 * and publishes up to ten number/count pairs as output pins, along with the total alarm count and
 * the count left outside the published ranks. Execute first zeroes every output, then groups the
 * alarms in a dictionary, sorts the groups by descending count and fills the slots in rank order.
 * A small configuration object holds TopCount, stored as a string through StateWriter/StateReader
 * and edited in a dialog. IsPinEnabled reads TopCount to enable only the first TopCount numbered
 * alarm pins.
 */
using System;
using System.Collections.Generic;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [FunctionBlock(Name="TOP Alarms")]
    [System.ComponentModel.Category("Alarms")]
    public class TopAlarmsFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration, IFunctionBlockDynamicPins
    {
        /// <summary>
        /// Sets the size of both slot arrays and the number of ranks Execute fills; the AlarmN
        /// properties index slots 0 to 9 directly, so changing this value also means changing those
        /// properties.
        /// </summary>
        const int NumOutputs = 10;

        [InputPin(InputType.Alarms, TagUsage.None)]
        public InputAlarms Alarms;

        [OutputPin(ScadaType.SDWord)]
        public OutputValue Total;
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Rest;
        /// <summary>
        /// Each getter reads its array slot when called, so the pin shows whatever value the most
        /// recent Execute stored there.
        /// </summary>
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm1Number { get { return _AlarmNumbers[0]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm1Count { get { return _AlarmCounts[0]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm2Number { get { return _AlarmNumbers[1]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm2Count { get { return _AlarmCounts[1]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm3Number { get { return _AlarmNumbers[2]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm3Count { get { return _AlarmCounts[2]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm4Number { get { return _AlarmNumbers[3]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm4Count { get { return _AlarmCounts[3]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm5Number { get { return _AlarmNumbers[4]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm5Count { get { return _AlarmCounts[4]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm6Number { get { return _AlarmNumbers[5]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm6Count { get { return _AlarmCounts[5]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm7Number { get { return _AlarmNumbers[6]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm7Count { get { return _AlarmCounts[6]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm8Number { get { return _AlarmNumbers[7]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm8Count { get { return _AlarmCounts[7]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm9Number { get { return _AlarmNumbers[8]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm9Count { get { return _AlarmCounts[8]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm10Number { get { return _AlarmNumbers[9]; } }
        [OutputPin(ScadaType.SDWord)]
        public OutputValue Alarm10Count { get { return _AlarmCounts[9]; } }

        private OutputValue[] _AlarmNumbers = new OutputValue[NumOutputs];
        private OutputValue[] _AlarmCounts = new OutputValue[NumOutputs];

        public void Execute()
        {
            if(Alarms == null)
                throw new System.ArgumentException("No alarms supplied", "Alarms");

            // Resetting every slot first means that when fewer than ten distinct numbers occur,
            // the unused slots report 0 rather than values left from an earlier run.
            for (int i = 0; i < _AlarmCounts.Length; i++)
                _AlarmCounts[i] = new OutputValue(0);
            for (int i = 0; i < _AlarmNumbers.Length; i++)
                _AlarmNumbers[i] = new OutputValue(0);

            Total = new OutputValue(0);
            Rest = new OutputValue(0);

            int total = 0;
            int rest = 0;

            // Example: alarms numbered 5, 5, 7 give groups {5: count 2, 7: count 1} and total 3.
            Dictionary<int, Group> groups = new Dictionary<int, Group>();
            foreach (var alarm in Alarms.Items)
            {
                if (!groups.ContainsKey(alarm.Number))
                    groups.Add(alarm.Number, new Group(alarm.Number));
                groups[alarm.Number].Count++;
                total++;
            }
            List<Group> topGroups = new List<Group>();
            topGroups.AddRange(groups.Values);
            // List.Sort is not stable, so groups with equal counts may come out in any order.
            topGroups.Sort(new GroupComparerByCountDesc());
            int topSum = 0;
            int groupIdx = 0;
            foreach (var group in topGroups)
            {
                // Only the first NumOutputs ranks are stored, whatever TopCount is. Example: with
                // 12 distinct numbers, ranks 11 and 12 add only to Rest.
                if (groupIdx >= NumOutputs)
                    break;
                _AlarmCounts[groupIdx] = new OutputValue(group.Count);
                _AlarmNumbers[groupIdx] = new OutputValue(group.Number);
                topSum += group.Count;
                groupIdx++;
            }
            // Example: for alarms 5, 5, 7 both groups fit in the top ranks, so topSum is 3 and
            // Rest is 3 - 3 = 0.
            rest = total - topSum;
            Total = new OutputValue(total);
            Rest = new OutputValue(rest);
        }

        public Icon Icon
        {
            get
            {
                return Resources.TopAlarms;
            }
        }

        public class ConfigurationClass
        {
            /// <summary>
            /// A newly constructed configuration defaults to 1. Loading an empty string gives
            /// NumOutputs instead, so a block with no saved configuration enables all ten pairs.
            /// </summary>
            public short TopCount = 1;
            public ConfigurationClass()
            {
            }
            public void SetPreviousDefault()
            {
                TopCount = NumOutputs;
            }

            public override string ToString()
            {
                StateWriter w = new StateWriter(1);
                w.WriteInt32(TopCount);
                return w.ToString();
            }
            public void Load(string s)
            {
                if (string.IsNullOrEmpty(s))
                {
                    SetPreviousDefault();
                    return;
                }
                StateReader r = new StateReader(s);
                // The stored Int32 is cast to short, so a value outside the short range will not
                // round-trip unchanged.
                TopCount = (short)r.ReadInt32();
            }
        }
        ConfigurationClass _Configuration = new ConfigurationClass();
        public string Configuration
        {
            get { return _Configuration.ToString(); }
            set { _Configuration.Load(value); }
        }
        public bool ShowConfiguration(System.Windows.Forms.IWin32Window hwndParent)
        {
            // The dialog works on its own copy loaded from the serialized string, so Cancel leaves
            // _Configuration untouched. On OK the copy is serialized and loaded back.
            using (TopAlarmsFunctionBlockConfigurationDlg dlg = new TopAlarmsFunctionBlockConfigurationDlg())
            {
                dlg.Configuration.Load(_Configuration.ToString());
                if (dlg.ShowDialog(hwndParent) == System.Windows.Forms.DialogResult.OK)
                {
                    _Configuration.Load(dlg.Configuration.ToString());
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Holds one alarm number and how many alarms with that number were seen in the current
        /// Execute.
        /// </summary>
        private class Group
        {
            public int Number;
            public int Count;

            public Group(int number) { Number = number; }
        }
        private class GroupComparerByCountDesc : IComparer<TopAlarmsFunctionBlock.Group>
        {
            #region IComparer<Group> Members

            public int Compare(TopAlarmsFunctionBlock.Group x, TopAlarmsFunctionBlock.Group y)
            {
                // Subtracting x from y puts higher counts first. Counts are non-negative tallies,
                // so the subtraction stays within int range.
                return y.Count - x.Count;
            }

            #endregion
        }

        #region IFunctionBlockDynamicPins Members

        /// <summary>
        /// Removes the "Alarm" prefix and a "Count" or "Number" suffix, then compares the remaining
        /// index with TopCount. Example: "Alarm3Count" becomes "3Count", then "3", and is enabled
        /// only when 3 &lt;= TopCount. For the "Alarms" input pin the remainder is "s", which fails
        /// to parse, so the method falls through and returns true. Any pin whose name does not
        /// start with "Alarm" also returns true.
        /// </summary>
        public bool IsPinEnabled(string pinID)
        {
            if (pinID.StartsWith("Alarm"))
            {
                string result = pinID;
                result = result.Substring("Alarm".Length);
                if (result.EndsWith("Count"))
                    result = result.Substring(0, result.Length - "Count".Length);
                if (result.EndsWith("Number"))
                    result = result.Substring(0, result.Length - "Number".Length);
                int index;
                if (int.TryParse(result, out index))
                {
                    return index <= _Configuration.TopCount;
                }
            }
            return true;
        }

        #endregion
    }
}
