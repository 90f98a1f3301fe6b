/*
 * Drives each sample block through ScenarioRunner.Run with short scripts and compares the output
 * lines. Times written into runtime state come out in local time, and short date outputs follow
 * the current culture. The expected text is therefore built with the same conversions. The checks
 * cover outputs across several executes, saving and reloading runtime state, and the catalog
 * listing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FunctionBlockHost;
using Xunit;

namespace FunctionBlocks.Tests
{
    // The 006 sample blocks, each run through the host stand-in's scenario runner.
    public class SampleBlocksTests
    {
        /// <summary>
        /// Joins the given lines with newlines into one scenario script.
        /// </summary>
        internal static List<string> Run(params string[] lines)
        {
            return ScenarioRunner.Run(string.Join("\n", lines));
        }

        // The blocks print times in local time; the expected text is built the same way.
        internal static string Local(string utc)
        {
            // Parsing a Z time yields local time, and the round trip through UTC keeps it. The "o"
            // format adds the local offset, so the text depends on the machine's time zone.
            return DateTime.Parse(utc).ToUniversalTime().ToLocalTime().ToString("o");
        }

        [Theory]
        [InlineData("2.5", "0", "Result = 2")] // halves round to even
        [InlineData("1.26", "1", "Result = 1.3")]
        [InlineData("1.26", "16", "Result = 0")] // Math.Round takes at most 15 digits
        public void RoundRoundsValueToDigits(string value, string digits, string expected)
        {
            var lines = Run("block \"Sample Round\"", "value Value " + value, "value Digits " + digits, "execute");
            Assert.Equal(expected, lines.Last());
        }

        [Fact]
        public void MinSkipsValuesWithoutBitZeroAndThrowsWhenNoneIsValid()
        {
            var lines = Run("block \"Sample Min\"", "value Input 5", "value Input 1 Timeout", "value Input 3", "execute",
                "value Input 1 Timeout", "value Input 2 Invalid", "execute");
            // The Timeout value is skipped, so the first result is the smaller of 5 and 3. With
            // only Timeout and Invalid values the block throws, and Result then reads 0.
            Assert.Equal(new[] { "block Sample Min icon none", "Result = 3",
                "error: ArgumentException: No valid values Parameter name: Input", "Result = 0" }, lines);
        }

        [Theory]
        [InlineData("Result = 40", "item 2026-01-01T08:00:00Z 2", "item 2026-01-01T08:00:10Z 4")] // 2*10 s + 4*5 s
        [InlineData("Result = 45", "item 2026-01-01T08:00:05Z 3")] // one value holds over the whole queue
        [InlineData("Result = 45", "item 2026-01-01T08:00:05Z 3", "item 2026-01-01T08:00:10Z 3")] // the first from Start
        [InlineData("Result = 0")]
        public void IntegralSumsSampleAndHoldValueSeconds(string expected, params string[] items)
        {
            // Builds the script from the header, the item lines (which may be none) and execute.
            var lines = Run(new[] { "block \"Sample Integral\"", "queue Input 2026-01-01T08:00:00Z 2026-01-01T08:00:15Z" }
                .Concat(items).Concat(new[] { "execute" }).ToArray());
            Assert.Equal(expected, lines.Last());
        }

        [Fact]
        public void QueueDataWritesScheduleAndQueueToRuntimeState()
        {
            // The schedule fields are, in order: start, end, query start, query end, trigger,
            // final flag and info text.
            var lines = Run("block \"Sample Queue Data\"",
                "schedule 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z 2026-01-01T07:00:00Z 2026-01-01T09:30:00Z 2026-01-01T09:00:05Z false night",
                "queue Queue 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z", "item 2026-01-01T08:10:00Z 7", "item 2026-01-01T08:20:00Z null Timeout",
                "execute", "show runtime", "execute", "show runtime");
            // The backslash-n in the expected text matches the host's escaped newlines. The item
            // with value null prints an empty field between its tabs.
            string expected = string.Join("\\n", "Start: " + Local("2026-01-01T08:00:00Z"), "End: " + Local("2026-01-01T09:00:00Z"),
                "QueryStart: " + Local("2026-01-01T07:00:00Z"), "QueryEnd: " + Local("2026-01-01T09:30:00Z"),
                "Trigger: " + Local("2026-01-01T09:00:05Z"), "Info: night", "Final: False", "", "Value Data",
                "Start: " + Local("2026-01-01T08:00:00Z"), "End: " + Local("2026-01-01T09:00:00Z"), "", "Values",
                Local("2026-01-01T08:10:00Z") + "\t7\tOk", Local("2026-01-01T08:20:00Z") + "\t\tTimeout", "");
            Assert.Equal("Result = 0", lines[1]);
            Assert.Equal("runtime = " + expected, lines[2]);
            // The schedule data is given for one execute only.
            Assert.StartsWith("runtime = No Schedule Data\\nValue Data", lines[5]);
        }

        [Fact]
        public void OutputScheduleDataOutputsTheScheduleAndKeepsOutputsWithoutOne()
        {
            var lines = Run("block \"Sample Output Schedule Data\"",
                "schedule 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z 2026-01-01T07:00:00Z 2026-01-01T09:30:00Z 2026-01-01T09:00:05Z true early",
                "execute", "show runtime", "execute", "show runtime");
            // ToShortDateString and ToShortTimeString follow the current culture, and parsing a Z
            // time gives local time, so the expectations match the block on any machine.
            DateTime start = DateTime.Parse("2026-01-01T08:00:00Z"), end = DateTime.Parse("2026-01-01T09:00:00Z");
            var outputs = new[] { "Start = \"" + start.ToShortDateString() + " " + start.ToShortTimeString() + "\"",
                "End = \"" + end.ToShortDateString() + " " + end.ToShortTimeString() + "\"", "Info = early", "Final = true" };
            Assert.Equal(outputs, lines.Skip(1).Take(4));
            Assert.Equal("runtime = Start: " + Local("2026-01-01T08:00:00Z") + "\\nEnd: " + Local("2026-01-01T09:00:00Z")
                + "\\nQueryStart: " + Local("2026-01-01T07:00:00Z") + "\\nQueryEnd: " + Local("2026-01-01T09:30:00Z")
                + "\\nTrigger: " + Local("2026-01-01T09:00:05Z") + "\\nInfo: early\\nFinal: True\\n", lines[5]);
            // The second execute has no schedule: the outputs keep their values while the runtime
            // state is empty.
            Assert.Equal(outputs, lines.Skip(7).Take(4));
            Assert.Equal("runtime = ", lines[11]);
        }

        [Fact]
        public void AlarmDataWritesEachAlarmWithItsTextBlocks()
        {
            var lines = Run("block \"Sample Alarm Data\"", "alarms Alarms 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z Text1 Text2",
                "alarm 2026-01-01T08:05:00Z 1 100 pump1 In \"Motor hot\" Hall", "alarm 2026-01-01T08:07:00Z 1 100 pump1 Out", "execute", "show runtime");
            // Each alarm becomes its time, 100, pump1, In or Out, then Blocks: followed by each
            // text block with a trailing comma. The second alarm has no text blocks.
            Assert.Equal("runtime = No Schedule Data\\nValues\\n" + Local("2026-01-01T08:05:00Z") + ",100,pump1,In,Blocks:Motor hot,Hall,\\n"
                + Local("2026-01-01T08:07:00Z") + ",100,pump1,Out,Blocks:\\n", lines[2]);
        }

        [Fact]
        public void StringFormatFormatsInputsWithTheConfiguration()
        {
            var lines = Run("block \"Sample StringFormat\"", "value Input 7", "execute", "config {0}|{1:F1}|{2}",
                "value Input abc", "value Input 2.25", "value Input 3 Timeout", "execute", "value Input 1", "execute");
            // With no config the value passes through as 7. F1 turns 2.25 into 2.3, and the
            // Timeout value leaves {2} empty. The last execute gets only the value 1, so {1} and
            // {2} have no argument and formatting throws FormatException. After that, Formatted is
            // an empty string.
            Assert.Equal("Formatted = 7", lines[1]);
            Assert.Equal("Formatted = abc|2.3|", lines[2]);
            Assert.StartsWith("error: FormatException:", lines[3]);
            Assert.Equal("Formatted = \"\"", lines[4]);
        }

        [Fact]
        public void CounterCountsRisingEdgesAndKeepsItsRuntimeState()
        {
            var lines = Run("block \"Sample Counter with Runtime State\"", "value Input 0", "execute", "value Input 5", "execute",
                "value Input 7", "execute", "value Input 0", "execute", "value Input 3 Timeout", "execute", "value Input 3", "execute",
                "show runtime", "runtime Version=1\\n10\\n0\\n", "value Input 4", "execute", "show runtime",
                "runtime Version=2\\n1\\n1\\n", "show runtime", "runtime", "show runtime");
            // Edges traced: 0 to 5 counts 1, and 7 stays non-zero. The drop to 0 changes nothing.
            // The Timeout 3 is skipped and leaves LastValue at 0, so the next 3 counts 2.
            Assert.Equal(new[] { "Result = 0", "Result = 1", "Result = 1", "Result = 1", "Result = 1", "Result = 2" }, lines.Skip(1).Take(6));
            // Loading 10 and 0 and feeding 4 gives 11. A Version=2 state throws and leaves 11 and
            // 4 in place. An empty runtime line resets both to 0.
            Assert.Equal(new[] { "runtime = Version=1\\n2\\n3\\n", "display = Counter = 2; LastValue = 3", "Result = 11",
                "runtime = Version=1\\n11\\n4\\n", "display = Counter = 11; LastValue = 4",
                "error: FormatException: The Runtime State's version is not supported",
                "runtime = Version=1\\n11\\n4\\n", "display = Counter = 11; LastValue = 4",
                "runtime = Version=1\\n0\\n0\\n", "display = Counter = 0; LastValue = 0" }, lines.Skip(7));
        }

        [Theory]
        [InlineData("1", "error: Exception: Test Exception condition")]
        [InlineData("2", null)]
        public void TestExceptionThrowsForOne(string value, string error)
        {
            var lines = Run("block \"Test Exception\"", "value Input " + value, "execute");
            // SingleOrDefault yields null when execute writes nothing after the header.
            Assert.Equal(error, lines.Skip(1).SingleOrDefault());
        }

        [Fact]
        public void TraceWritesThroughTheHostsTracer()
        {
            // The traced text reaches the output as a trace: line.
            Assert.Equal(new[] { "block Sample Trace icon none", "trace: Execute called" }, Run("block \"Sample Trace\"", "execute"));
        }

        [Theory]
        [InlineData("value Binary true", "Result = 10")]
        [InlineData("value Binary 0", "Result = 20")]
        [InlineData("unset Binary", "error: ArgumentException: No Input set Parameter name: Binary")]
        public void ValueDispatcherPassesTheValueTheBinaryChooses(string binary, string expected)
        {
            // true chooses ValueForTrue and 0 chooses ValueForFalse; an unset Binary throws
            // ArgumentException naming it.
            var lines = Run("block \"Sample Value Dispatcher\"", "value ValueForTrue 10", "value ValueForFalse 20", binary, "execute");
            Assert.Equal(expected, lines[1]);
        }

        [Fact]
        public void ValueDispatcherLeavesNoResultWithoutTheChosenValue()
        {
            // Binary 1 picks ValueForTrue, which is not set, so Result comes out null rather than
            // 20.
            var lines = Run("block \"Sample Value Dispatcher\"", "value ValueForFalse 20", "value Binary 1", "execute");
            Assert.Equal("Result = null", lines[1]);
        }

        [Theory]
        [InlineData("true", "FinalSchedule = true")]
        [InlineData("false", "FinalSchedule = false")]
        public void ScheduleTriggerIsOnOnlyWithScheduleData(string final, string finalOutput)
        {
            var lines = Run("block \"Sample Schedule Trigger\"",
                "schedule 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z 2026-01-01T09:00:05Z " + final,
                "execute", "execute");
            // With schedule data, Schedule is true and FinalSchedule mirrors the final flag. The
            // second execute has none, so both are false.
            Assert.Equal(new[] { "Schedule = true", finalOutput, "Schedule = false", "FinalSchedule = false" }, lines.Skip(1));
        }

        [Fact]
        public void OutputShiftDataOutputsTheShift()
        {
            var lines = Run("block \"Sample Output Shift Data\"", "execute", "shift 2026-01-01T06:00:00Z 2026-01-01T14:00:00Z Early", "execute");
            DateTime start = DateTime.Parse("2026-01-01T06:00:00Z"), end = DateTime.Parse("2026-01-01T14:00:00Z");
            // Before any shift is given, the three outputs are empty strings.
            Assert.Equal(new[] { "Start = \"\"", "End = \"\"", "Name = \"\"",
                "Start = \"" + start.ToShortDateString() + " " + start.ToShortTimeString() + "\"",
                "End = \"" + end.ToShortDateString() + " " + end.ToShortTimeString() + "\"", "Name = Early" }, lines.Skip(1));
        }

        /// <summary>
        /// Four states; the dialog tests show 0x10003 and 0x10004 as children of Running.
        /// SampleDialogsTests uses this through using static.
        /// </summary>
        internal const string StateModel = "state 1 Running\nstate 2 Stopped discrete\nstate 0x10003 Fast discrete\nstate 0x10004 Slow";

        [Fact]
        public void TestStateValueFormatsTheStateNameThroughTheModel()
        {
            var lines = Run("block \"Test State Value\"", StateModel, "value Input 0x10003", "execute", "unset Input", "execute");
            Assert.Equal(new[] { "Text = \"Running / Fast\"", "Text = \"\"" }, lines.Skip(1));
        }

        [Fact]
        public void TestStateQueueKeepsTheChosenStateValues()
        {
            var lines = Run("block \"Test State Queue\"", "config Version=1\\n2\\n1\\n65539\\n", "show config", "config", "show config");
            // The config round-trips unchanged. An empty config line leaves Version=1 with a count
            // of 0.
            Assert.Equal(new[] { "config = Version=1\\n2\\n1\\n65539\\n", "config = Version=1\\n0\\n" }, lines.Skip(1));
        }

        // Test Aggregation needs an SQL Server; here it is only loaded and listed.
        [Fact]
        public void TestAggregationIsListedAndLoads()
        {
            var list = BlockCatalog.List().ToList();
            // The catalog line carries the block name and its type name, and its two input lines
            // follow it directly. Loading the block alone writes only its header line.
            int at = list.IndexOf("block Test Aggregation SampleFunctionBlocks.TestAggregationFunctionBlock");
            Assert.True(at >= 0);
            Assert.Equal(new[] { "  in Name InputValue TagSingle None", "  in Values InputQueue Queue None" }, list.Skip(at + 1).Take(2));
            Assert.Equal(new[] { "block Test Aggregation icon none" }, Run("block \"Test Aggregation\""));
        }
    }
}
