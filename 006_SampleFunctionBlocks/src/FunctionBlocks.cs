/*
 * Defines sample function blocks whose public pin fields hold inputs, and whose Execute method
 * reads those inputs and writes new OutputValue objects to the output pins. Round, Min, Integral
 * and StringFormat compute a value from tag inputs. The queue, schedule and alarm blocks render
 * what they receive into a text runtime state. The schedule-aware blocks only see schedule data
 * after their write-only ScheduleData setter has stored it, so that value must be set before
 * Execute for it to appear. The runtime-state and configuration members keep a string field that
 * the display dialogs read or overwrite.
 */
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace SampleFunctionBlocks
{
    #region Round

    [FunctionBlock(Name = "Sample Round")]
    public class RoundFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagSingle, TagUsage.None)]
        public InputValue Value;
        [InputPin(InputType.TagSingle, TagUsage.None)]
        public InputValue Digits;
        [OutputPin(ScadaType.Double)]
        public OutputValue Result;

        public void Execute()
        {
            // Setting the output to 0 first means a missing input throws with Result already
            // holding 0, not the value from an earlier run.
            Result = new OutputValue(0);

            if (Value == null) throw new ArgumentException("No Input set", "Value");
            int digits = 0;
            // Without a Digits input, rounding is to whole numbers. Convert.ToInt16 throws on
            // values outside the short range, and Math.Round then accepts only 0 to 15 digits.
            if (Digits != null) digits = Convert.ToInt16(Digits.Value);
            // Math.Round's default midpoint rule rounds to even, so 2.5 with 0 digits gives 2 and
            // 3.5 gives 4.
            double result = Math.Round(Convert.ToDouble(Value.Value), digits);
            Result = new OutputValue(result);
        }
        public System.Drawing.Icon Icon
        {
            get
            {
                return (null);
            }
        }
    }

    #endregion

    #region Min

    [FunctionBlock(Name = "Sample Min")]
    public class MinFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.TagMulti, TagUsage.None)]
        public InputValue[] Input;

        [OutputPin(ScadaType.Double)]
        public OutputValue Result;

        public void Execute()
        {
            // The result is reset to 0 before either exception below can be thrown.
            Result = new OutputValue(0);

            if (Input == null) throw new ArgumentException("No Input set", "Input");

            InputValue min = null;
            foreach (InputValue iv in Input)
            {
                // The bitwise test passes whenever the Ok flag is set, even if other state flags
                // are set alongside it.
                if ((iv.TagState & TagState.Ok) == TagState.Ok)
                {
                    // Values are compared as doubles, and the strict greater-than keeps the first
                    // of equal minima. Example: 5 (Ok), 3 (not Ok), 4 (Ok) gives 4.
                    if ((min == null) || (Convert.ToDouble(min.Value) > Convert.ToDouble(iv.Value))) min = iv;
                }
            }
            // Throws when the input array is empty or no element has the Ok flag.
            if (min == null) throw new ArgumentException("No valid values", "Input");
            // Outputs the chosen input's own value object, not its double conversion.
            Result = new OutputValue(min.Value);
        }
        public System.Drawing.Icon Icon
        {
            get
            {
                return (null);
            }
        }
    }

    #endregion

    #region Integral

    [FunctionBlock(Name = "Sample Integral")]
    public class IntegralFunctionBlock : IFunctionBlock
    {
        [InputPin(InputType.Queue, TagUsage.None)]
        public InputQueue Input;

        [OutputPin(ScadaType.Double)]
        public OutputValue Result;

        public void Execute()
        {
            // With no queue bound, Result is left as it was before this call.
            if (Input == null) return;

            Result = new OutputValue(0);
            double result = 0;
            // Only the single-value branch uses this plain difference; the multi-value path
            // measures every interval through QueueTimeSpan.
            TimeSpan queueSpan = Input.End - Input.Start;
            if (Input.Values.Length == 1)
            {
                // One value holds over the whole queue span, so 3 over a 60 s span gives 180.
                result = Convert.ToDouble(Input.Values[0].Value) * queueSpan.TotalSeconds;
            }
            else
            {

                // Each value is weighted by the time until the next value's timestamp
                // (sample-and-hold, not trapezoid). Example: 2 at t=0 s and 4 at t=10 s with End
                // at 15 s gives 2*10 + 4*5 = 40. As with a single value, the first value holds from
                // Input.Start.
                if (Input.Values.Length > 0)
                    result += Convert.ToDouble(Input.Values[0].Value) * Input.QueueTimeSpan(Input.Start, Input.Values[0].TimeStamp).TotalSeconds;
                // An empty queue also takes this branch; the loop and the tail step are then
                // skipped and the result stays 0.
                InputValue prevValue = null;
                foreach (InputValue value in Input.Values)
                {
                    if (prevValue != null)
                    {
                        // Each interval runs from the previous sample's timestamp to this one and
                        // is weighted by the previous sample's value.
                        TimeSpan ts = Input.QueueTimeSpan(prevValue.TimeStamp, value.TimeStamp);
                        result += Convert.ToDouble(prevValue.Value) * ts.TotalSeconds;
                    }
                    prevValue = value;
                }
                if (prevValue != null)
                {
                    // The last value holds from its own timestamp until the queue's end.
                    TimeSpan ts = Input.QueueTimeSpan(prevValue.TimeStamp, Input.End);
                    result += Convert.ToDouble(prevValue.Value) * ts.TotalSeconds;
                }
            }
            Result = new OutputValue(result);
        }
        public System.Drawing.Icon Icon
        {
            get
            {
                return (null);
            }
        }
    }

    #endregion

    #region Queue Data

    [FunctionBlock(Name = "Sample Queue Data")]
    public class SampleQueueDataFunctionBlock : IFunctionBlock, IFunctionBlockSchedule, IFunctionBlockRuntimeState
    {
        [InputPin(InputType.Queue, TagUsage.None)]
        public InputQueue Queue;

        [OutputPin(ScadaType.Text8)]
        public OutputValue Result;

        private ScheduleData _ScheduleData;

        public void Execute()
        {
            StringBuilder sb = new StringBuilder();
            // Without schedule data, the text starts with a marker line and the queue part is
            // still written.
            if (_ScheduleData == null)
            {
                sb.AppendLine("No Schedule Data");
            }
            else
            {
                //Write ScheduleData values to status string
                sb.AppendFormat("Start: {0:o}", _ScheduleData.Start.ToLocalTime()); sb.AppendLine();
                sb.AppendFormat("End: {0:o}", _ScheduleData.End.ToLocalTime()); sb.AppendLine();
                sb.AppendFormat("QueryStart: {0:o}", _ScheduleData.QueryStart.ToLocalTime()); sb.AppendLine();
                sb.AppendFormat("QueryEnd: {0:o}", _ScheduleData.QueryEnd.ToLocalTime()); sb.AppendLine();
                sb.AppendFormat("Trigger: {0:o}", _ScheduleData.Trigger.ToLocalTime()); sb.AppendLine();
                sb.AppendFormat("Info: {0}", _ScheduleData.Info); sb.AppendLine();
                sb.AppendFormat("Final: {0}", _ScheduleData.Final); sb.AppendLine();
                sb.AppendLine();
            }

            // When no queue is bound, the text holds only the schedule section.
            if (Queue != null)
            {
                //Write values from input queue to status string
                sb.AppendLine("Value Data");
                sb.AppendFormat("Start: {0:o}", Queue.Start.ToLocalTime()); sb.AppendLine();
                sb.AppendFormat("End: {0:o}", Queue.End.ToLocalTime()); sb.AppendLine();
                sb.AppendLine();

                sb.AppendLine("Values");
                foreach (InputValue val in Queue.Values)
                {
                    // Each sample becomes one tab-separated line of timestamp, value and tag
                    // state; a null value is written as an empty field.
                    sb.AppendFormat("{0:o}\t{1}\t{2}", val.TimeStamp.ToLocalTime(), (val.Value == null) ? "" : val.Value.ToString(), val.TagState); sb.AppendLine();
                }
            }

            // The whole text is replaced on each run, so only the latest run's data is kept for
            // display.
            _RuntimeState = sb.ToString();

            // The output pin always receives 0; the text is only reachable through the
            // runtime-state members.
            Result = new OutputValue(0);
        }

        public System.Drawing.Icon Icon
        {
            get
            {
                return (null);
            }
        }


        #region IFunctionBlockSchedule Members

        /// <summary>
        /// Write-only: the stored value is read only inside Execute.
        /// </summary>
        public ScheduleData ScheduleData
        {
            set { _ScheduleData = value; }
        }

        #endregion
        #region IFunctionBlockRuntimeState Members

        private string _RuntimeState = "";

        /// <summary>
        /// The setter lets the stored text be replaced from outside; the next Execute overwrites it
        /// again.
        /// </summary>
        public string RuntimeState
        {
            get
            {
                return _RuntimeState;
            }
            set
            {
                _RuntimeState = value;
            }
        }

        public bool CanShowRuntimeState()
        {
            return true;
        }

        /// <summary>
        /// Shows the stored text in a read-only, scrollable, docked text box. The dialog is modal
        /// and the method always returns false.
        /// </summary>
        public bool ShowRuntimeState(IWin32Window hwndParent)
        {
            using Form f = new Form();
            f.Text = "Runtime State";
            f.MinimizeBox = false;
            f.ShowInTaskbar = false;

            TextBox t = new TextBox();
            t.Multiline = true;
            t.ReadOnly = true;
            t.Text = _RuntimeState;
            t.Dock = DockStyle.Fill;
            t.ScrollBars = ScrollBars.Vertical;
            f.Controls.Add(t);

            f.ShowDialog(hwndParent);
            return (false);
        }

        public string GetDisplayRuntimeState()
        {
            return _RuntimeState;
        }
        #endregion
    }

    #endregion

    #region Output Schedule Data

    [FunctionBlock(Name = "Sample Output Schedule Data")]
    public class OutputScheduleDataFunctionBlock : IFunctionBlock, IFunctionBlockSchedule, IFunctionBlockRuntimeState
    {
        [OutputPin(ScadaType.Text16)]
        public OutputValue Start;
        [OutputPin(ScadaType.Text16)]
        public OutputValue End;
        [OutputPin(ScadaType.Text16)]
        public OutputValue Info;
        [OutputPin(ScadaType.Bit)]
        public OutputValue Final;

        private ScheduleData _ScheduleData;

        public void Execute()
        {
            // Clearing first stops text from an earlier run remaining when no schedule data is
            // present.
            _RuntimeState = "";
            // Without schedule data, all four output pins keep their previous values.
            if (_ScheduleData == null) return;

            StringBuilder sb = new StringBuilder();
            //Write ScheduleData values to status string
            sb.AppendFormat("Start: {0:o}", _ScheduleData.Start.ToLocalTime()); sb.AppendLine();
            sb.AppendFormat("End: {0:o}", _ScheduleData.End.ToLocalTime()); sb.AppendLine();
            sb.AppendFormat("QueryStart: {0:o}", _ScheduleData.QueryStart.ToLocalTime()); sb.AppendLine();
            sb.AppendFormat("QueryEnd: {0:o}", _ScheduleData.QueryEnd.ToLocalTime()); sb.AppendLine();
            sb.AppendFormat("Trigger: {0:o}", _ScheduleData.Trigger.ToLocalTime()); sb.AppendLine();
            sb.AppendFormat("Info: {0}", _ScheduleData.Info); sb.AppendLine();
            sb.AppendFormat("Final: {0}", _ScheduleData.Final); sb.AppendLine();
            _RuntimeState = sb.ToString();

            Start = new OutputValue("");
            End = new OutputValue("");
            Info = new OutputValue(_ScheduleData.Info);
            DateTime t;
            t = _ScheduleData.Start.ToLocalTime();
            // The short date and short time strings depend on the current culture, so the text
            // written to this pin can differ between machines.
            Start = new OutputValue(t.ToShortDateString() + " " + t.ToShortTimeString());
            t = _ScheduleData.End.ToLocalTime();
            End = new OutputValue(t.ToShortDateString() + " " + t.ToShortTimeString());
            // The Bit output pin receives the schedule's Final value.
            Final = new OutputValue(_ScheduleData.Final);
        }

        public System.Drawing.Icon Icon
        {
            get
            {
                return (null);
            }
        }
        #region IFunctionBlockSchedule Members

        public ScheduleData ScheduleData
        {
            set { _ScheduleData = value; }
        }

        #endregion
        #region IFunctionBlockRuntimeState Members

        private string _RuntimeState = "";

        public string RuntimeState
        {
            get
            {
                return _RuntimeState;
            }
            set
            {
                _RuntimeState = value;
            }
        }

        public bool CanShowRuntimeState()
        {
            return true;
        }

        /// <summary>
        /// Behaves exactly like the queue block's dialog: a modal, read-only view of the stored
        /// text that always returns false.
        /// </summary>
        public bool ShowRuntimeState(IWin32Window hwndParent)
        {
            using Form f = new Form();
            f.Text = "Runtime State";
            f.MinimizeBox = false;
            f.ShowInTaskbar = false;

            TextBox t = new TextBox();
            t.Multiline = true;
            t.ReadOnly = true;
            t.Text = _RuntimeState;
            t.Dock = DockStyle.Fill;
            t.ScrollBars = ScrollBars.Vertical;
            f.Controls.Add(t);

            f.ShowDialog(hwndParent);
            return (false);
        }

        public string GetDisplayRuntimeState()
        {
            return _RuntimeState;
        }
        #endregion
    }

    #endregion

    #region Alarm Data

    [FunctionBlock(Name = "Sample Alarm Data")]
    public class SampleAlarmDataFunctionBlock : IFunctionBlock, IFunctionBlockSchedule, IFunctionBlockRuntimeState
    {
        [InputPin(InputType.Alarms, TagUsage.None)]
        public InputAlarms Alarms;

        [OutputPin(ScadaType.Text8)]
        public OutputValue Result;

        private ScheduleData _ScheduleData;

        public void Execute()
        {
            StringBuilder sb = new StringBuilder();
            if (_ScheduleData == null)
            {
                sb.AppendLine("No Schedule Data");
            }
            else
            {
                //Write ScheduleData values to status string
                sb.AppendFormat("Start: {0:o}", _ScheduleData.Start.ToLocalTime()); sb.AppendLine();
                sb.AppendFormat("End: {0:o}", _ScheduleData.End.ToLocalTime()); sb.AppendLine();
                sb.AppendFormat("QueryStart: {0:o}", _ScheduleData.QueryStart.ToLocalTime()); sb.AppendLine();
                sb.AppendFormat("QueryEnd: {0:o}", _ScheduleData.QueryEnd.ToLocalTime()); sb.AppendLine();
                sb.AppendFormat("Trigger: {0:o}", _ScheduleData.Trigger.ToLocalTime()); sb.AppendLine();
                sb.AppendFormat("Info: {0}", _ScheduleData.Info); sb.AppendLine();
                sb.AppendFormat("Final: {0}", _ScheduleData.Final); sb.AppendLine();
                sb.AppendLine();
            }

            // The header is written even when no alarms are bound, so an empty result still ends
            // with this line.
            sb.AppendLine("Values");
            if (Alarms != null)
            {
                foreach (Alarm val in Alarms.Items)
                {
                    // Each alarm becomes one comma-separated line of timestamp, number, instance
                    // and state, followed by "Blocks:".
                    sb.AppendFormat("{0:o},{1},{2},{3},Blocks:", val.TimeStamp.ToLocalTime(), val.Number, val.Instance, val.State);
                    foreach (AlarmTextBlock textBlock in val.TextBlocks)
                    {
                        // Every text block value is followed by a comma, so a line with blocks
                        // ends in a trailing comma.
                        sb.AppendFormat("{0},", textBlock.Value);
                    }
                    sb.AppendLine();
                }
            }

            // Replaced on every run, like the other runtime-state blocks.
            _RuntimeState = sb.ToString();

            // As in the queue block, the pin always gets 0 and the alarm text is available only as
            // runtime state.
            Result = new OutputValue(0);
        }

        public System.Drawing.Icon Icon
        {
            get
            {
                return (null);
            }
        }

        #region IFunctionBlockSchedule Members

        public ScheduleData ScheduleData
        {
            set { _ScheduleData = value; }
        }

        #endregion
        #region IFunctionBlockRuntimeState Members

        private string _RuntimeState = "";

        public string RuntimeState
        {
            get
            {
                return _RuntimeState;
            }
            set
            {
                _RuntimeState = value;
            }
        }

        public bool CanShowRuntimeState()
        {
            return true;
        }

        public bool ShowRuntimeState(IWin32Window hwndParent)
        {
            using Form f = new Form();
            f.Text = "Runtime State";
            f.MinimizeBox = false;
            f.ShowInTaskbar = false;

            TextBox t = new TextBox();
            t.Multiline = true;
            t.ReadOnly = true;
            t.Text = _RuntimeState;
            t.Dock = DockStyle.Fill;
            t.ScrollBars = ScrollBars.Vertical;
            f.Controls.Add(t);

            f.ShowDialog(hwndParent);
            return (false);
        }

        public string GetDisplayRuntimeState()
        {
            return _RuntimeState;
        }
        #endregion
    }

    #endregion

    #region StringFormat

    [FunctionBlock(Name = "Sample StringFormat")]
    public class StringFormatFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration
    {
        [InputPin(InputType.TagMulti, TagUsage.None)]
        public InputValue[] Input;

        [OutputPin(ScadaType.Text16)]
        public OutputValue Formatted;

        public void Execute()
        {
            // An empty string is written before the null check, so a missing input throws with
            // Formatted already empty.
            Formatted = new OutputValue("");

            if (Input == null) throw new ArgumentException("No Input set", "Input");

            List<object> values = new List<object>();
            foreach (InputValue iv in Input)
            {
                // Inputs without the Ok flag still take their place as null, so placeholder
                // indexes keep lining up with input positions.
                if ((iv.TagState & TagState.Ok) != TagState.Ok)
                {
                    values.Add(null);
                }
                else
                {
                    values.Add(iv.Value);
                }
            }
            // string.Format renders null arguments as empty text, so "{0} / {1}" with 7 (Ok) and 8
            // (not Ok) gives "7 / ". A placeholder index at or beyond the input count throws
            // FormatException.
            string result = string.Format(_Configuration, values.ToArray());
            Formatted = new OutputValue(result);
        }

        public System.Drawing.Icon Icon
        {
            get
            {
                return (null);
            }
        }

        #region IFunctionBlockConfiguration Members

        /// <summary>
        /// With the default format, the first input's value is written as text and any further
        /// inputs are ignored.
        /// </summary>
        private string _Configuration = "{0}";

        public string Configuration
        {
            get
            {
                return _Configuration;
            }
            set
            {
                _Configuration = value;
            }
        }

        /// <summary>
        /// Lets the user edit the format string in a modal multiline text box and returns true.
        /// </summary>
        public bool ShowConfiguration(IWin32Window hwndParent)
        {
            using Form f = new Form();
            f.Text = "Enter a C# Format String";
            f.MinimizeBox = false;
            f.ShowInTaskbar = false;

            TextBox t = new TextBox();
            t.Multiline = true;
            t.Dock = DockStyle.Fill;
            f.Controls.Add(t);

            t.Text = _Configuration;

            f.ShowDialog(hwndParent);

            // The text is taken however the dialog was closed, so any edit is stored without being
            // validated; an invalid format only fails later in Execute.
            _Configuration = t.Text;
            return true;
        }

        #endregion
    }

    #endregion
}
