/*
 * Drives the Alarm Duration, Alarm Filter and TOP Alarms blocks through ScenarioRunner.Run, then
 * compares the printed result lines. Each text script names a block, gives its config, declares an
 * alarm input over one hour, lists alarm events and executes. Small helpers build the repeated
 * script pieces: Hour declares the input window, At makes a timestamp inside it, DurationConfig
 * writes the Alarm Duration config and Seconds picks out the ResultSeconds line. The Alarm Filter
 * test builds its config object directly and serializes it into the script, and one theory checks
 * the wildcard matcher on its own.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FunctionBlockHost;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks;
using Xunit;

namespace FunctionBlocks.Tests
{
    // 003's alarm blocks: Alarm Duration, Alarm Filter and TOP Alarms, run through the host.
    public class AlarmAnalyticsTests
    {
        /// <summary>
        /// Declares the alarm input named Alarms over one hour, so At(0) to At(59) fall inside this
        /// window; the alarm lines in each script follow right after it.
        /// </summary>
        const string Hour = "alarms Alarms 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z\n";

        static string At(int minute)
        {
            // Minutes are zero-padded to two digits, so At(5) gives 08:05:00Z. The format does not
            // roll over into the next hour, so only 0 to 59 give a valid time.
            return string.Format("2026-01-01T08:{0:00}:00Z", minute);
        }

        // Config of Alarm Duration: number, required state values, instance (null = any).
        static string DurationConfig(int number, string instance, params ulong[] states)
        {
            // Line breaks inside the config are written as the two characters backslash and n, so
            // the whole config stays on the script's one config line. States print in decimal:
            // DurationConfig(7, null, 0x1) gives Version=1, 7, 1 (one state), 1, then 0 and an
            // empty line for no instance. With instance A the tail is 1 and A instead.
            return "config Version=1\\n" + number + "\\n" + states.Length + "\\n" +
                string.Concat(states.Select(s => s + "\\n")) + (instance == null ? "0\\n\\n" : "1\\n" + instance + "\\n") + "\n";
        }

        static string Seconds(List<string> lines)
        {
            // Single throws when no line, or more than one line, starts with ResultSeconds, so
            // this helper only suits scripts with one execute.
            return lines.Single(l => l.StartsWith("ResultSeconds"));
        }

        [Fact]
        public void AlarmDurationCountsTheAlarmWhileARequiredStateHolds()
        {
            // After the timestamp, each alarm line gives station, alarm number, instance and
            // state. The alarm numbered 8 at minute 5 is not the configured number and must add
            // nothing.
            var lines = ScenarioRunner.Run("block \"Alarm Duration\"\nstate 0x1 Run\nstate 0x2 Stop\n" +
                DurationConfig(7, null, 0x1) + Hour +
                "alarm " + At(0) + " 1 7 A In\nalarm " + At(50) + " 1 7 A Out\nalarm " + At(5) + " 1 8 A In\n" +
                "queue States 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z\n" +
                "item " + At(0) + " 0x1\nitem " + At(15) + " 0x2\nitem " + At(40) + " 0x1\nexecute");
            // Run 0-15 and 40-60 meet alarm 7 at 0-50: 15 + 10 minutes.
            Assert.Equal(new[] { "ResultSeconds = 1500", "ResultMinutes = 25", "ResultHours = 0.416666666666667" }, lines.Skip(1));
        }

        [Fact]
        public void AlarmDurationCountsOnlyTheConfiguredInstance()
        {
            // Both alarms have number 7 and the config requires no state. Only instance A, active
            // from minute 0 to 10, counts, giving 600 seconds; B's 30 minutes are left out.
            var lines = ScenarioRunner.Run("block \"Alarm Duration\"\n" + DurationConfig(7, "A") + Hour +
                "alarm " + At(0) + " 1 7 A In\nalarm " + At(10) + " 1 7 A Out\n" +
                "alarm " + At(20) + " 1 7 B In\nalarm " + At(50) + " 1 7 B Out\nexecute");
            Assert.Equal("ResultSeconds = 600", Seconds(lines));
        }

        [Fact]
        public void AlarmDurationMergesOverlappingInstancesFromTheFirstActivation()
        {
            // The same hour is executed twice. The second run never sends B Out, so B is still
            // active when the window ends.
            var lines = ScenarioRunner.Run("block \"Alarm Duration\"\n" + DurationConfig(7, null) + Hour +
                "alarm " + At(0) + " 1 7 A In\nalarm " + At(20) + " 1 7 B In\nalarm " + At(30) + " 1 7 A Out\n" +
                "alarm " + At(50) + " 1 7 B Out\nexecute\n" + Hour +
                "alarm " + At(0) + " 1 7 A In\nalarm " + At(20) + " 1 7 B In\nalarm " + At(30) + " 1 7 A Out\nexecute");
            // Closed overlap 0-50; then B still open at the end: 0-60.
            Assert.Equal(new[] { "ResultSeconds = 3000", "ResultSeconds = 3600" }, lines.Where(l => l.StartsWith("ResultSeconds")));
        }

        [Fact]
        public void AlarmDurationKeepsDifferentAlarmsWithOneInstanceApart()
        {
            // Number 0 with no instance lets alarms 1 and 2 both count, as the result shows. Alarm
            // 1 runs from minute 0 to 20 and alarm 2 from 10 to 40, both on instance A. Because
            // the two alarms are tracked apart, alarm 1 going out at minute 20 does not end the
            // time. The union 0 to 40 gives 2400 seconds rather than 1200.
            var lines = ScenarioRunner.Run("block \"Alarm Duration\"\n" + DurationConfig(0, null) + Hour +
                "alarm " + At(0) + " 1 1 A In\nalarm " + At(10) + " 1 2 A In\nalarm " + At(20) + " 1 1 A Out\n" +
                "alarm " + At(40) + " 1 2 A Out\nexecute");
            Assert.Equal("ResultSeconds = 2400", Seconds(lines));
        }

        [Fact]
        public void AlarmFilterPassesOnlyAlarmsMatchingEveryCriterion()
        {
            // Load with an empty string yields the config object that the next lines narrow:
            // stations 1 and 2, numbers 5 to 10, an instance of one character other than c, Ack
            // removed from the states, and a Text entry.
            var c = AlarmFilterFunctionBlock.ConfigurationClass.Load("");
            c.StationIdParser.Parse("1;2", CultureInfo.InvariantCulture);
            c.NumberParser.Parse("5-10", CultureInfo.InvariantCulture);
            c.InstanceParser = new AlarmFilterFunctionBlock.WildcardParser("[!c]");
            c.AlarmStates.Remove(Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions.AlarmState.Ack);
            c.Blocks.Add("Text", new AlarmFilterFunctionBlock.WildcardParser("*motor*"));
            // Line breaks of the serialized config become backslash-n so it fits on the config
            // line. The alarms input declares the extra columns Area and Text, so each alarm line
            // ends with those two values, and a quoted value may hold spaces.
            var lines = ScenarioRunner.Run("block \"Alarm Filter\"\nconfig " + c.ToString().Replace("\n", "\\n") + "\n" +
                "alarms Input 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z Area Text\n" +
                "alarm " + At(1) + " 1 7 A In Hall1 \"Pump fault\"\n" +
                "alarm " + At(2) + " 2 7 b Out Hall2 \"Motor fault\"\n" +
                "alarm " + At(3) + " 1 7 C In Hall1 Valve\n" +
                "alarm " + At(4) + " 3 7 A In Hall1 Valve\n" +
                "alarm " + At(5) + " 1 20 A In Hall1 Valve\n" +
                "alarm " + At(6) + " 2 7 A Ack Hall1 Valve\n" +
                "alarm " + At(7) + " 2 10 b Out Hall2 Valve\nexecute");
            // Only two of the seven alarms survive. The Motor fault text matches *motor* ignoring
            // case and is dropped; instance C fails [!c]; station 3, number 20 and the Ack state
            // fall outside their criteria. The last alarm shows that the number range includes 10
            // and that lower-case b passes the instance pattern.
            Assert.Equal(new[] { "Output = alarms 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z",
                "  2026-01-01T08:01:00Z 1 7 A In Hall1 \"Pump fault\"", "  2026-01-01T08:07:00Z 2 10 b Out Hall2 Valve" }, lines.Skip(1));
        }

        // The wildcard rules the Alarm Filter's instance and text-block patterns rest on.
        [Theory]
        [InlineData("[!c]", "a", true)]
        [InlineData("[!c]", "C", false)]
        [InlineData("[ab]x", "Bx", true)]
        [InlineData("A*", "abc", true)]
        [InlineData("?#", "x1", true)]
        [InlineData("?#", "xy", false)]
        [InlineData("bc", "abcd", false)]
        [InlineData("a.b", "axb", false)]
        [InlineData("", "", true)]
        public void WildcardPatternsMatchWholeTextIgnoringCase(string pattern, string text, bool match)
        {
            // The cases show the pattern rules: [!c] is one character other than c, [ab] is one of
            // a or b, * is any run, ? is any single character, # is one digit and a dot is a
            // literal dot. Matching ignores case and must cover the whole text, so bc does not
            // match abcd and an empty pattern matches an empty text.
            Assert.Equal(match, new AlarmFilterFunctionBlock.WildcardParser(pattern).IsMatch(text));
        }

        [Fact]
        public void TopAlarmsCountsPerNumberAndEnablesTopCountPins()
        {
            // Six alarms with repeats come first (7 three times, 9 twice, 3 once), then nine
            // single alarms numbered 11 to 19: fifteen alarms in all, each placed at the minute
            // given by its index.
            var numbers = new[] { 7, 9, 7, 3, 9, 7 }.Concat(Enumerable.Range(11, 9));
            // The config asks for a top count of 2; show pins after execute lists which output
            // pins are enabled.
            var lines = ScenarioRunner.Run("block \"TOP Alarms\"\nconfig Version=1\\n2\n" + Hour +
                string.Concat(numbers.Select((n, i) => "alarm " + At(i) + " 1 " + n + " A In\n")) + "execute\nshow pins");
            // Skip(1) drops the icon line and Take(6) stops before the pin lines. Number 7 with 3
            // alarms and 9 with 2 lead, and Total counts all 15 alarms.
            Assert.Equal(new[] { "Total = 15", "Rest = 2", "Alarm1Number = 7", "Alarm1Count = 3", "Alarm2Number = 9", "Alarm2Count = 2" },
                lines.Skip(1).Take(6));
            // With a top count of 2, the second slot's pins are on and the third slot's are off.
            Assert.Contains("pin Alarm2Count enabled", lines);
            Assert.Contains("pin Alarm3Number disabled", lines);
            Assert.Contains("pin Rest enabled", lines);
        }
    }
}
