/*
 * Drives the time batch, batch-end deferral and trigger blocks through ScenarioRunner scripts and
 * checks the printed pin values. Each test builds a script of block, config, runtime, value,
 * schedule, shift and execute lines. Run joins them into one text, and Out pulls one pin's values
 * back out, one per execute in order. Shift turns a local shift start into the UTC text a shift
 * line takes, so name placeholders can be checked against local time. Expected values that depend
 * on the current day are computed from DateTime.Now in the test itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FunctionBlockHost;
using Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks;
using Xunit;

namespace FunctionBlocks.Tests
{
    // 002's batch and trigger blocks, run through the host stand-in.
    public class BatchBlocksTests
    {
        /// <summary>
        /// Script line that selects the time batch block; every TimeBatch test opens with it.
        /// </summary>
        const string TimeBatch = "block TimeBatchFunctionBlock";
        /// <summary>
        /// Five timestamps that head every schedule line; the tests only vary the ready flag and
        /// the optional batch name that follow them.
        /// </summary>
        const string Hour = "2026-12-14T08:00:00Z 2026-12-14T09:00:00Z 2026-12-14T08:00:00Z 2026-12-14T09:00:00Z 2026-12-14T09:00:00Z";

        /// <summary>
        /// Joins the script lines with real newlines. The \\n sequences inside config and runtime
        /// lines stay a literal backslash and n, so each payload remains on one script line.
        /// </summary>
        static List<string> Run(params string[] lines)
        {
            return ScenarioRunner.Run(string.Join("\n", lines));
        }

        /// <summary>
        /// Keeps one pin's output lines in execute order, minus the "pin = " prefix; the +3 covers
        /// the space, equals sign and space. Requiring " = " after the name keeps the pin Trigger
        /// from also matching a line such as "TriggerBatchName = B1".
        /// </summary>
        static string[] Out(List<string> lines, string pin)
        {
            return lines.Where(l => l.StartsWith(pin + " = ")).Select(l => l.Substring(pin.Length + 3)).ToArray();
        }

        // A shift starting at this local time on day `day` of January 2026 (0 and below reach back into December), as
        // the host's UTC time text.
        static string Shift(int day, int hour, string name)
        {
            // Converts to UTC before formatting, so the block receives UTC text while the expected
            // names are built from local time.
            Func<DateTime, string> utc = t => t.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
            // Starts on the first of January at hour:05 local and moves by day - 1 days. Day 5
            // gives the fifth, and day -2 moves three days back into December.
            var start = new DateTime(2026, 1, 1, hour, 5, 0, DateTimeKind.Local).AddDays(day - 1);
            // A shift line carries the start, the start plus eight hours, and the shift name.
            return "shift " + utc(start) + " " + utc(start.AddHours(8)) + " " + name;
        }

        [Theory]
        [InlineData("Day")]
        [InlineData("Week")]
        [InlineData("Month")]
        public void TimeBatchStartsTheCurrentPeriod(string interval)
        {
            // The expected period is computed from local midnight today, matching the Local kind
            // the runtime text is expected to carry.
            var today = DateTime.Now.Date;
            // Weeks start on Monday, since (DayOfWeek + 6) % 7 counts the days since Monday:
            // Sunday 0 gives 6 and Wednesday 3 gives 2. Months subtract Day - 1, so the 14th goes
            // back 13 days to the 1st.
            var start = interval == "Day" ? today : interval == "Week" ? today.AddDays(-(((int)today.DayOfWeek + 6) % 7)) : today.AddDays(1 - today.Day);
            // The end is one interval after the start, and AddMonths handles months of any length.
            var end = interval == "Day" ? start.AddDays(1) : interval == "Week" ? start.AddDays(7) : start.AddMonths(1);
            // Here @@ closes one placeholder and opens the next, so B@yyyy@@MM@@dd@ yields B
            // followed by the start as yyyyMMdd.
            var lines = Run(TimeBatch, "config Version=3\\nInterval=" + interval + "\\nBatchNamePattern=B@yyyy@@MM@@dd@\\nJobNamePattern=J@yy@",
                "value State 0", "execute", "show runtime");
            Assert.Equal(new[] { "1" }, Out(lines, "BatchActive"));
            Assert.Equal(new[] { start.ToString("'B'yyyyMMdd") }, Out(lines, "BatchName"));
            Assert.Equal(new[] { start.ToString("'J'yy") }, Out(lines, "JobName"));
            // The runtime text is expected to hold the period start and end as sortable local
            // times, each after a Local line.
            Assert.Contains("\\nLocal\\n" + start.ToString("s") + "\\nLocal\\n" + end.ToString("s") + "\\n", Out(lines, "runtime")[0]);
        }

        [Fact]
        public void TimeBatchShiftBatchWaitsForShiftDataAndNamesTheShift()
        {
            // The shift line arrives only after the first execute, so that execute has no shift to
            // name a batch after and is expected to leave BatchActive at 0.
            var lines = Run(TimeBatch, "config Version=3\\nInterval=Shift\\nBatchNamePattern=@Shift@-@dd@\\nJobNamePattern=J@HH@",
                "value State 0", "execute", Shift(5, 6, "Early"), "execute");
            // Shift(5, 6, ...) starts at 06:05 local on day 5, which gives Early-05 and J06 from
            // local rather than UTC time. The empty names print as "".
            Assert.Equal(new[] { "0", "1" }, Out(lines, "BatchActive"));
            Assert.Equal(new[] { "\"\"", "Early-05" }, Out(lines, "BatchName"));
            Assert.Equal(new[] { "\"\"", "J06" }, Out(lines, "JobName"));
        }

        [Fact]
        public void TimeBatchPeriodChangeWaitsForCalculationsAndEndTrigger()
        {
            // The runtime text describes a batch named Old whose stored period lies long in the
            // past, so the first execute already faces a period change.
            var lines = Run(TimeBatch,
                "runtime Version=4\\n1\\n\\nLocal\\n2020-01-01T00:00:00\\nLocal\\n2020-01-02T00:00:00\\nOld\\nOldJob\\n1\\n0\\n0\\n",
                "value State 2", "value EndTriggerState 0", "value CalculationTriggers 0", "value CalculationTriggers 1", "execute",
                "value CalculationTriggers 1", "value CalculationTriggers 1", "execute",
                "value EndTriggerState 1", "execute", "value State 0", "execute");
            // Traced per execute: the old batch stays active while calculations are pending, and
            // EndTrigger rises on the second execute. The batch ends once EndTriggerState reads 1.
            // After State 0, a new batch starts named Batch- plus today's date, since no name
            // pattern is configured.
            Assert.Equal(new[] { "1", "1", "0", "1" }, Out(lines, "BatchActive"));
            Assert.Equal(new[] { "0", "1", "0", "0" }, Out(lines, "EndTrigger"));
            Assert.Equal(new[] { "Old", "Old", "\"\"", "Batch-" + DateTime.Now.ToString("yyyy-MM-dd") }, Out(lines, "BatchName"));
        }

        // After a naming change the old batch is still output: the wait for its calculations ends at MaxWaitSeconds too.
        [Fact]
        public void TimeBatchNamingChangeStillEndsTheWaitAfterMaxWaitSeconds()
        {
            // Local midnight today and tomorrow bound the stored period, so no period change is
            // pending; the expected end rests on the one-second MaxWaitSeconds.
            var today = DateTime.Now.Date.ToString("s");
            var lines = Run(TimeBatch, "config Version=3\\nMaxWaitSeconds=1",
                "runtime Version=4\\n0\\n\\nLocal\\n" + today + "\\nLocal\\n" + DateTime.Now.Date.AddDays(1).ToString("s") +
                "\\nOld\\nOldJob\\n1\\n0\\n1\\n2020-01-01T00:00:00\\n",
                "value State 2", "value CalculationTriggers 0", "execute");
            Assert.Equal(new[] { "0" }, Out(lines, "BatchActive"));
        }

        [Fact]
        public void TimeBatchRuntimeStateRoundTripKeepsTheBatchRunning()
        {
            // Runtime text captured from one run seeds a fresh run, and the batch started there
            // must keep running without any trace line.
            var runtime = Out(Run(TimeBatch, "value State 0", "execute", "show runtime"), "runtime")[0];
            var lines = Run(TimeBatch, "runtime " + runtime, "value State 2", "execute");
            Assert.Equal(new[] { "1" }, Out(lines, "BatchActive"));
            Assert.DoesNotContain(lines, l => l.StartsWith("trace:"));
        }

        // Shift mode formats the shift's local start, here Sunday 2026-01-04 07:05 (ISO week 1), or Monday 2025-12-29,
        // which ISO counts in week 1 of 2026 too.
        [Theory]
        [InlineData("@yyyy@-@yy@-@MM@-@M@-@dd@-@d@", "2026-26-01-1-04-4")]
        [InlineData("@HH@:@mm@/@H@h@m@", "07:05/7h5")]
        [InlineData("W@w@/@ww@", "W1/01")]
        [InlineData("W@w@/@ww@", "W1/01", -2)]
        [InlineData("@ddd@_@MMM@", "Sun*_Jan*")]
        [InlineData("@Shift@ 100@@", "\"Early 100@\"")]
        public void NamePlaceholders(string pattern, string expected, int day = 4)
        {
            // @Shift@ needs Interval=Shift. DayName0 and MonthName0 replace the names that @ddd@
            // and @MMM@ print for index 0, which the expected Sun* and Jan* tie to Sunday and
            // January.
            var lines = Run(TimeBatch, "config Version=3\\nInterval=Shift\\nDayName0=Sun*\\nMonthName0=Jan*\\nBatchNamePattern=" + pattern,
                "value State 0", Shift(day, 7, "Early"), "execute");
            // Expected values are written as the runner prints them: the name holding a space is
            // quoted, and @@ with nothing between prints a single @.
            Assert.Equal(new[] { expected }, Out(lines, "BatchName"));
        }

        [Theory]
        [InlineData("B@x@", "Format specifier 'x' not supported")]
        [InlineData("B@yyyy", "Place holder is not closed")]
        [InlineData("@Shift@", "The current mode doesn't allow shifts as format specifier.")]
        public void NamePatternErrors(string pattern, string message)
        {
            // The third pattern fails because no Interval=Shift is configured; StartsWith lets the
            // exception message carry more text after the expected part.
            var lines = Run(TimeBatch, "config Version=3\\nBatchNamePattern=" + pattern, "value State 0", "execute");
            Assert.Contains(lines, l => l.StartsWith("error: ArgumentException: " + message));
        }

        [Fact]
        public void DeferBatchEndHoldsBatchUntilEndSnapshotTaken()
        {
            // Eight executes give eight values per pin. The output stays true into the end while
            // EndTrigger is raised, and drops on the execute where EndTriggerState reads 1. A
            // restarted input passes straight through, and State 6 gives false.
            var lines = Run("block DeferBatchEndFunctionBlock",
                "value InputBatchActive 1", "value State 0", "value EndTriggerState 0", "execute",
                "value State 2", "execute", "value InputBatchActive 0", "execute", "execute",
                "value EndTriggerState 1", "execute", "value State 0", "execute",
                "value InputBatchActive 1", "execute", "value State 6", "execute");
            Assert.Equal(new[] { "true", "true", "true", "true", "false", "false", "true", "false" }, Out(lines, "OutputBatchActive"));
            Assert.Equal(new[] { "0", "0", "1", "1", "0", "0", "0", "0" }, Out(lines, "EndTrigger"));
        }

        [Fact]
        public void DeferBatchEndWithoutEndTriggerPinPassesBatchEndOn()
        {
            // With no end trigger pin, the end still passes on one execute after InputBatchActive
            // drops: true, true, true, then false.
            var lines = Run("block DeferBatchEndFunctionBlock", "unset EndTriggerState",
                "value InputBatchActive 1", "value State 2", "execute", "execute", "value InputBatchActive 0", "execute", "execute",
                "value State 0", "execute");
            Assert.Equal(new[] { "true", "true", "true", "false", "false" }, Out(lines, "OutputBatchActive"));
        }

        [Fact]
        public void TimeBatchConfigurationCloneKeepsItsOwnNames()
        {
            var original = new TimeBatchConfiguration();
            // Deserializing into the clone must leave the original's names alone, so the original
            // still serializes like a fresh configuration.
            var clone = original.Clone();
            clone.Deserialize("Version=3\nMonthName0=Jan*\nDayName0=Sun*");
            Assert.Equal(new[] { "Jan*", "Sun*" }, new[] { clone.MonthNames[0], clone.DayNames[0] });
            Assert.Equal(new TimeBatchConfiguration().Serialize(), original.Serialize());
        }

        [Fact]
        public void CyclicTriggerPulsesOncePerReadyResult()
        {
            // Traced per execute: a false schedule gives 0, and the first ready result gives 1,
            // held for two executes. TriggerState 1 clears it, and the same result does not pulse
            // again once TriggerState returns to 0. With WithGliding on, a false schedule pulses
            // once more, and State 0 ends at 0.
            var lines = Run("block CyclicTriggerFunctionBlock", "value State 2", "value TriggerState 0",
                "schedule " + Hour + " false", "execute",
                "schedule " + Hour + " true", "execute", "execute", "value TriggerState 1", "execute", "execute",
                "value TriggerState 0", "execute", "config Version=1\\nWithGliding=True", "schedule " + Hour + " false", "execute",
                "value State 0", "execute");
            Assert.Equal(new[] { "0", "1", "1", "0", "0", "0", "1", "0" }, Out(lines, "Trigger"));
        }

        [Theory]
        [InlineData("Version=2\\nWithGliding=True", "Configuration Data's version is not supported")]
        [InlineData("Version=1\\nGliding=True", "Could not deserialize - the input has not the expected format")]
        public void CyclicTriggerConfigurationErrors(string config, string message)
        {
            // Skip(1) drops the block header; after a rejected config the block still shows
            // WithGliding=False.
            var lines = Run("block CyclicTriggerFunctionBlock", "config " + config, "show config");
            Assert.Equal(new[] { "error: FormatException: " + message, "config = Version=1\\nWithGliding=False\\n" }, lines.Skip(1));
        }

        [Fact]
        public void TimeBatchCalculationLatchesFinalEventWhileRequested()
        {
            // The trigger holds while State stays 2 and drops with State 1. A State carrying
            // Timeout is reported as an error, and the trigger stays 0.
            var lines = Run("block TriggerFunctionBlock", "value State 2",
                "schedule " + Hour + " false", "execute", "schedule " + Hour + " true", "execute", "execute",
                "value State 1", "execute", "value State 2 Timeout", "execute");
            Assert.Equal(new[] { "0", "1", "1", "0", "0" }, Out(lines, "Trigger"));
            Assert.Contains("error: ArgumentException: Invalid TagState Parameter name: State", lines);
        }

        [Fact]
        public void DynamicScheduleTriggerFiresWithTheScheduleInfo()
        {
            // Each ready schedule sets the batch name, so B2 replaces B1 while the trigger stays
            // 1; an acknowledging TriggerState clears both.
            var lines = Run("block TriggerAfterBatchFunctionBlock", "value TriggerState false", "execute",
                "schedule " + Hour + " true B1", "execute", "schedule " + Hour + " true B2", "execute",
                "value TriggerState true", "execute");
            Assert.Equal(new[] { "0", "1", "1", "0" }, Out(lines, "Trigger"));
            Assert.Equal(new[] { "\"\"", "B1", "B2", "\"\"" }, Out(lines, "TriggerBatchName"));
        }

        [Fact]
        public void DynamicScheduleTriggerWaitsForTheLastAcknowledgmentToClear()
        {
            // B2 arrives while TriggerState is still true, so it is held at 0 over two executes
            // and fires only once TriggerState is false again, naming B2.
            var lines = Run("block TriggerAfterBatchFunctionBlock", "value TriggerState false",
                "schedule " + Hour + " true B1", "execute", "value TriggerState true", "execute",
                "schedule " + Hour + " true B2", "execute", "execute", "value TriggerState false", "execute");
            Assert.Equal(new[] { "1", "0", "0", "0", "1" }, Out(lines, "Trigger"));
            Assert.Equal("B2", Out(lines, "TriggerBatchName").Last());
        }
    }
}
