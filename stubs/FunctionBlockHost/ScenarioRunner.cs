// Stand-in for the evaluation host that loads these function block plug-ins (the real host is not part of this
// project): it runs a scenario text line by line, sets pins, calls Execute, opens the dialogs and prints the results.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace FunctionBlockHost
{
    public class ScenarioException : Exception
    {
        public ScenarioException(string message) : base(message) { }
    }

    public class ScenarioRunner : IFunctionBlockTracer
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        private readonly Action<string> _Print;
        private readonly List<StateModelDefinition.State> _States = new List<StateModelDefinition.State>();
        private StateModelDefinition _StateModel;
        private object _Block;
        private List<Pin> _Pins;
        private ScheduleData _Schedule;
        private Pin _ListPin;

        public ScenarioRunner(Action<string> print)
        {
            _Print = print;
        }

        // Runs the scenario in-process and returns the printed lines.
        public static List<string> Run(string scenarioText)
        {
            var lines = new List<string>();
            new ScenarioRunner(lines.Add).Execute(scenarioText);
            return lines;
        }

        // Returns 0, or 2 when a malformed line stopped the run.
        public int Execute(string scenarioText)
        {
            string[] lines = scenarioText.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                try
                {
                    RunLine(lines[i]);
                }
                catch (ScenarioException ex)
                {
                    _Print(string.Format("line {0}: {1}", i + 1, ex.Message));
                    return 2;
                }
            }
            return 0;
        }

        private void RunLine(string line)
        {
            string text = line.Trim();
            if (text.Length == 0 || text.StartsWith("#")) return;
            string command = text.Split(' ', '\t')[0];
            string rest = text.Substring(command.Length).Trim();
            List<string> f = command == "config" || command == "runtime" ? new List<string> { command } : Split(text);
            if (command != "item" && command != "alarm" && command != "value") _ListPin = null;
            switch (command)
            {
                case "block": Args(f, 2, 2); CreateBlock(f[1]); break;
                case "config": Guard(() => Need<IFunctionBlockConfiguration>().Configuration = Unescape(rest)); break;
                case "runtime": Guard(() => Need<IFunctionBlockRuntimeState>().RuntimeState = Unescape(rest)); break;
                case "state":
                    Args(f, 3, 6);
                    _States.Add(new StateModelDefinition.State(ParseStateValue(f[1]), f[2], f[2],
                        f.Contains("discrete"), f.Contains("fallback"), f.Contains("deleted")));
                    _StateModel = new StateModelDefinition("Scenario", "Scenario state model", _States);
                    break;
                case "schedule":
                    Args(f, 7, 8);
                    Need<IFunctionBlockSchedule>();
                    _Schedule = new ScheduleData(Time(f[1]), Time(f[2]), Time(f[3]), Time(f[4]), Time(f[5]),
                        f.Count > 7 ? f[7] : null, Bool(f[6]));
                    break;
                case "shift": Args(f, 4, 4); Need<IFunctionBlockShift>().ShiftData = new ShiftData(Time(f[1]), Time(f[2]), f[3]); break;
                case "value": Args(f, 3, 5); SetValue(f); break;
                case "unset": Args(f, 2, 2); Input(f[1]).Set(_Block, null); break;
                case "queue": Args(f, 4, 4); SetQueue(f); break;
                case "item": Args(f, 3, 4); AddItem(f); break;
                case "alarms": Args(f, 4, 99); SetAlarms(f); break;
                case "alarm": Args(f, 6, 99); AddAlarm(f); break;
                case "execute": Args(f, 1, 2); RunExecute(f.Count > 1 ? Int(f[1]) : 1); break;
                case "show": Args(f, 2, 2); Show(f[1]); break;
                case "dialog": Args(f, 2, 2); ShowDialog(f[1]); break;
                default: throw new ScenarioException("unknown command " + f[0]);
            }
        }

        #region Blocks and pins
        private void CreateBlock(string name)
        {
            Type type = BlockCatalog.Find(name);
            if (type == null) throw new ScenarioException("no block " + name);
            _Block = Activator.CreateInstance(type, true);
            _Pins = BlockCatalog.Pins(type);
            _Schedule = null;
            var trace = _Block as IFunctionBlockTrace;
            if (trace != null) trace.Tracer = this;
            Guard(() =>
            {
                var icon = ((IFunctionBlock)_Block).Icon;
                _Print(string.Format("block {0} icon {1}", BlockCatalog.NameOf(type), icon == null ? "none" : icon.Width + "x" + icon.Height));
            });
        }

        private T Need<T>() where T : class
        {
            if (_Block == null) throw new ScenarioException("no block yet");
            var t = _Block as T;
            if (t == null) throw new ScenarioException("the block is no " + typeof(T).Name);
            return t;
        }

        private Pin Input(string name)
        {
            Need<IFunctionBlock>();
            Pin pin = _Pins.FirstOrDefault(p => p.Name == name && p.Input != null);
            if (pin == null) throw new ScenarioException("no input pin " + name);
            return pin;
        }

        private void SetValue(List<string> f)
        {
            Pin pin = Input(f[1]);
            TagState state = TagState.Ok;
            DateTime time = DateTime.UtcNow;
            for (int i = 3; i < f.Count; i++)
            {
                if (char.IsDigit(f[i][0])) time = Time(f[i]);
                else state = ParseTagState(f[i]);
            }
            if (pin.Type == typeof(InputStateValue))
                pin.Set(_Block, new InputStateValue(_StateModel, ParseStateValue(f[2]), time, state));
            else if (pin.Type == typeof(InputValue[]))
            {
                var values = _ListPin == pin ? ((InputValue[])pin.Get(_Block)).ToList() : new List<InputValue>();
                values.Add(new InputValue(Value(f[2]), time, state));
                pin.Set(_Block, values.ToArray());
                _ListPin = pin;
            }
            else if (pin.Type == typeof(InputValue))
                pin.Set(_Block, new InputValue(Value(f[2]), time, state));
            else throw new ScenarioException(f[1] + " takes no value");
        }

        private void SetQueue(List<string> f)
        {
            Pin pin = Input(f[1]);
            if (pin.Type == typeof(InputQueue))
                pin.Set(_Block, new InputQueue(new InputValue[0], Time(f[2]), Time(f[3])));
            else if (pin.Type == typeof(InputStateQueue))
                pin.Set(_Block, new InputStateQueue(_StateModel, new InputStateQueueValue[0], Time(f[2]), Time(f[3])));
            else throw new ScenarioException(f[1] + " is no queue");
            _ListPin = pin;
        }

        private void AddItem(List<string> f)
        {
            if (_ListPin == null || !(_ListPin.Type == typeof(InputQueue) || _ListPin.Type == typeof(InputStateQueue)))
                throw new ScenarioException("item without queue");
            TagState state = f.Count > 3 ? ParseTagState(f[3]) : TagState.Ok;
            object current = _ListPin.Get(_Block);
            var q = current as InputQueue;
            if (q != null)
            {
                var values = q.Values.Concat(new[] { new InputValue(Value(f[2]), Time(f[1]), state) }).ToArray();
                _ListPin.Set(_Block, new InputQueue(values, q.Start, q.End));
            }
            else
            {
                var sq = (InputStateQueue)current;
                var values = sq.Values.Concat(new[] { new InputStateQueueValue(ParseStateValue(f[2]), Time(f[1]), state) }).ToArray();
                _ListPin.Set(_Block, new InputStateQueue(sq.StateModel, values, sq.Start, sq.End));
            }
        }

        private void SetAlarms(List<string> f)
        {
            Pin pin = Input(f[1]);
            if (pin.Type != typeof(InputAlarms)) throw new ScenarioException(f[1] + " takes no alarms");
            string[] names = f.Skip(4).ToArray();
            int[] ids = Enumerable.Range(1, names.Length).ToArray();
            pin.Set(_Block, new InputAlarms(ids, names, new Alarm[0], Time(f[2]), Time(f[3])));
            _ListPin = pin;
        }

        private void AddAlarm(List<string> f)
        {
            if (_ListPin == null || _ListPin.Type != typeof(InputAlarms)) throw new ScenarioException("alarm without alarms");
            var a = (InputAlarms)_ListPin.Get(_Block);
            AlarmState state;
            if (!Enum.TryParse(f[5].Replace('|', ','), out state)) throw new ScenarioException("bad alarm state " + f[5]);
            var blocks = f.Skip(6).Select((v, i) => new AlarmTextBlock(i + 1, i < a.TextBlockNames.Length ? a.TextBlockNames[i] : "", v)).ToArray();
            var alarm = new Alarm(Int(f[2]), Int(f[3]), f[4], Time(f[1]), state, blocks);
            _ListPin.Set(_Block, new InputAlarms(a.TextBlockIds, a.TextBlockNames, a.Items.Concat(new[] { alarm }).ToArray(), a.Start, a.End));
        }
        #endregion

        #region Running and printing
        private void RunExecute(int count)
        {
            var block = Need<IFunctionBlock>();
            Guard(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    var schedule = _Block as IFunctionBlockSchedule;
                    if (schedule != null) schedule.ScheduleData = _Schedule;
                    try
                    {
                        block.Execute();
                    }
                    finally
                    {
                        if (schedule != null && _Schedule != null) schedule.ScheduleData = _Schedule = null;
                    }
                }
            });
            foreach (Pin pin in _Pins.Where(p => p.Output != null))
                PrintOutput(pin.Name, pin.Get(_Block));
        }

        private void PrintOutput(string name, object output)
        {
            if (output is OutputValue)
                _Print(name + " = " + Format(((OutputValue)output).Value));
            else if (output is OutputValue2)
                _Print(name + " = " + Format(((OutputValue2)output).Value) + " @ " + Format(((OutputValue2)output).TimeStamp));
            else if (output is OutputQueue)
            {
                var q = (OutputQueue)output;
                _Print(string.Format("{0} = queue {1} {2}", name, Format(q.Start), Format(q.End)));
                foreach (var v in q.Values ?? new OutputQueueValue[0])
                    _Print(string.Format("  {0} {1} {2}", Format(v.TimeStamp), Format(v.Value), Format(v.TagState)));
            }
            else if (output is OutputAlarms)
            {
                var a = (OutputAlarms)output;
                _Print(string.Format("{0} = alarms {1} {2}", name, Format(a.Start), Format(a.End)));
                foreach (var alarm in a.Items ?? new Alarm[0])
                    _Print(string.Format("  {0} {1} {2} {3} {4}", Format(alarm.TimeStamp), alarm.StationId, alarm.Number,
                        Format(alarm.Instance), Format(alarm.State))
                        + string.Concat((alarm.TextBlocks ?? new AlarmTextBlock[0]).Select(t => " " + Format(t.Value))));
            }
            else
                _Print(name + " = " + Format(output));
        }

        private void Show(string what)
        {
            switch (what)
            {
                case "config":
                    _Print("config = " + Escape(Need<IFunctionBlockConfiguration>().Configuration));
                    break;
                case "runtime":
                    var rs = Need<IFunctionBlockRuntimeState>();
                    _Print("runtime = " + Escape(rs.RuntimeState));
                    Guard(() => _Print("display = " + Escape(rs.GetDisplayRuntimeState())));
                    break;
                case "pins":
                    Need<IFunctionBlock>();
                    var dyn = _Block as IFunctionBlockDynamicPins;
                    foreach (Pin pin in _Pins)
                        _Print(string.Format("pin {0} {1}", pin.Name, dyn == null || dyn.IsPinEnabled(pin.Name) ? "enabled" : "disabled"));
                    break;
                default: throw new ScenarioException("show config, runtime or pins");
            }
        }

        private void ShowDialog(string what)
        {
            if (what == "config")
            {
                var c = Need<IFunctionBlockConfiguration>();
                Guard(() => _Print("dialog config = " + Format(c.ShowConfiguration(null))));
                _Print("config = " + Escape(c.Configuration));
            }
            else if (what == "runtime")
            {
                var r = Need<IFunctionBlockRuntimeState>();
                Guard(() =>
                {
                    if (!r.CanShowRuntimeState()) _Print("dialog runtime: cannot show");
                    else _Print("dialog runtime = " + Format(r.ShowRuntimeState(null)));
                });
                _Print("runtime = " + Escape(r.RuntimeState));
            }
            else throw new ScenarioException("dialog config or runtime");
        }

        // Block code that throws prints the error and the run goes on.
        private void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (ScenarioException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _Print(string.Format("error: {0}: {1}", ex.GetType().Name, ex.Message.Replace("\r", "").Replace("\n", " ")));
            }
        }

        public void WriteLine(string s)
        {
            _Print("trace: " + s);
        }

        public void WriteLine(string s, params object[] objs)
        {
            _Print("trace: " + string.Format(Invariant, s, objs));
        }
        #endregion

        #region Parsing and formatting
        private static void Args(List<string> f, int min, int max)
        {
            if (f.Count < min || f.Count > max) throw new ScenarioException(f[0] + " takes " + (min - 1) + (max > min ? " to " + (max - 1) : "") + " arguments");
        }

        // Fields are separated by blanks; a field in double quotes may hold blanks, \n and \\.
        private static List<string> Split(string text)
        {
            var fields = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                if (char.IsWhiteSpace(text[i])) { i++; continue; }
                if (text[i] == '"')
                {
                    int end = i + 1;
                    while (end < text.Length && text[end] != '"') end += text[end] == '\\' ? 2 : 1;
                    if (end >= text.Length) throw new ScenarioException("unclosed quote");
                    fields.Add("\"" + Unescape(text.Substring(i + 1, end - i - 1)) + "\"");
                    i = end + 1;
                }
                else
                {
                    int end = i;
                    while (end < text.Length && !char.IsWhiteSpace(text[end])) end++;
                    fields.Add(text.Substring(i, end - i));
                    i = end;
                }
            }
            // Quoted fields keep their quotes so that Value() can tell "12" the string from 12 the number.
            return fields.Select((s, n) => n == 0 || !s.StartsWith("\"") || IsValueField(fields, n) ? s : s.Substring(1, s.Length - 2)).ToList();
        }

        private static bool IsValueField(List<string> fields, int n)
        {
            return (fields[0] == "value" && n == 2) || (fields[0] == "item" && n == 2);
        }

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length && (s[i + 1] == 'n' || s[i + 1] == 'r' || s[i + 1] == '\\'))
                {
                    i++;
                    sb.Append(s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : '\\');
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        private static string Escape(string s)
        {
            return s == null ? "null" : s.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static object Value(string s)
        {
            if (s.Length >= 2 && s.StartsWith("\"") && s.EndsWith("\"")) return s.Substring(1, s.Length - 2);
            if (s == "null") return null;
            if (s == "true") return true;
            if (s == "false") return false;
            int i;
            long l;
            double d;
            if (int.TryParse(s, NumberStyles.AllowLeadingSign, Invariant, out i)) return i;
            if (long.TryParse(s, NumberStyles.AllowLeadingSign, Invariant, out l)) return l;
            if ((s.Contains(".") || s.Contains("e") || s.Contains("E")) && double.TryParse(s, NumberStyles.Float, Invariant, out d)) return d;
            return s;
        }

        private static int Int(string s)
        {
            int i;
            if (!int.TryParse(s, NumberStyles.AllowLeadingSign, Invariant, out i)) throw new ScenarioException("not a whole number: " + s);
            return i;
        }

        private static bool Bool(string s)
        {
            if (s != "true" && s != "false") throw new ScenarioException("not true or false: " + s);
            return s == "true";
        }

        private static ulong ParseStateValue(string s)
        {
            ulong v;
            bool ok = s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? ulong.TryParse(s.Substring(2), NumberStyles.AllowHexSpecifier, Invariant, out v)
                : ulong.TryParse(s, NumberStyles.None, Invariant, out v);
            if (!ok) throw new ScenarioException("not a state value: " + s);
            return v;
        }

        private static TagState ParseTagState(string s)
        {
            TagState state = 0;
            foreach (string name in s.Split('|'))
            {
                TagState part;
                if (!Enum.TryParse(name, false, out part) || !Enum.IsDefined(typeof(TagState), part))
                    throw new ScenarioException("no TagState " + name);
                state |= part;
            }
            return state;
        }

        private static DateTime Time(string s)
        {
            DateTime t;
            if (!DateTime.TryParse(s, Invariant, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out t))
                throw new ScenarioException("not a time: " + s);
            return t;
        }

        private static string Format(object value)
        {
            if (value == null) return "null";
            if (value is bool) return (bool)value ? "true" : "false";
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", Invariant) + (((DateTime)value).Kind == DateTimeKind.Local ? "" : "Z");
            if (value is Enum) return value.ToString().Replace(", ", "|");
            if (value is string) return ((string)value).Length == 0 || ((string)value).Any(char.IsWhiteSpace) ? "\"" + Escape((string)value) + "\"" : (string)value;
            return Convert.ToString(value, Invariant);
        }
        #endregion
    }
}
