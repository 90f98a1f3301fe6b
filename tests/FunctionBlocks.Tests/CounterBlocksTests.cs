/*
 * Runs the duration, edge and overflow counter blocks through ScenarioRunner scripts and compares
 * the printed lines by position or as whole lists. Back makes UTC timestamps a number of minutes
 * in the past or future, which places the duration counter's stored last-call time relative to
 * now. The last two tests check that config and runtime texts read back unchanged, and that
 * unknown versions or names are rejected with the expected message.
 */
using System;
using System.Globalization;
using System.Linq;
using FunctionBlockHost;
using Xunit;

namespace FunctionBlocks.Tests
{
    // 003's Duration, Edge and Overflow Counters, run through the host's scenario runner.
    public class CounterBlocksTests
    {
        /// <summary>
        /// Round-trip "o" text in invariant culture; a negative count gives a time in the future.
        /// </summary>
        static string Back(double minutes)
        {
            return DateTime.UtcNow.AddMinutes(-minutes).ToString("o", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void DurationCounterAddsTheSecondsInputWasTrueAndResets()
        {
            // The stored state is 100 s with a true last value five minutes back. The execute adds
            // about 300 s for 400, and the range allows for the time the test itself takes.
            var lines = ScenarioRunner.Run("block DurationCounterFunctionBlock\nruntime Version=1\\n100\\nTrue\\n" + Back(5) +
                "\nvalue Reset false\nvalue Input false\nexecute\nvalue Reset true\nexecute");
            Assert.Equal("block Duration Counter icon 16x16", lines[0]);
            int seconds = int.Parse(lines[1].Substring("ResultSeconds = ".Length));
            Assert.InRange(seconds, 400, 402);
            // Skip(4) passes the header and the first execute's three results; the reset execute
            // then prints the trace and zeros.
            Assert.Equal(new[] { "trace: Resetting counter", "ResultSeconds = 0", "ResultMinutes = 0", "ResultHours = 0" }, lines.Skip(4));
        }

        [Theory]
        [InlineData("False", 5.0, false)]    // the interval counts only when the previous value was true
        [InlineData("True", 25 * 60.0, true)] // a gap of more than a day is dropped
        [InlineData("True", -5.0, true)]      // so is one from the future
        public void DurationCounterLeavesTheTotalForAnUncountedInterval(string lastValue, double minutesBack, bool traced)
        {
            // In each case the 120 stored seconds are kept, shown as ResultMinutes 2. The runtime
            // text then stores the new true value with a timestamp on today's UTC date. A back of
            // 25 * 60 minutes is a 25-hour gap.
            var lines = ScenarioRunner.Run("block DurationCounterFunctionBlock\nruntime Version=1\\n120\\n" + lastValue + "\\n" +
                Back(minutesBack) + "\nvalue Input true\nexecute\nshow runtime");
            Assert.Equal(traced, lines.Contains("trace: Last call is too long in the past (>24h) or was in future ==> ignoring"));
            Assert.Contains("ResultMinutes = 2", lines);
            Assert.StartsWith(@"runtime = Version=1\n120\nTrue\n" + DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), lines.Last(l => l.StartsWith("runtime")));
        }

        [Theory]
        [InlineData("Rising", "1 1 2")]
        [InlineData("Falling", "0 1 1")]
        [InlineData("Both", "1 2 3")]
        public void EdgeCounterCountsTheConfiguredEdgesAndResets(string edge, string counts)
        {
            // Inputs true, false, true give two rising edges and one falling edge, and the first
            // true counts as rising. So Rising gives 1 1 2, Falling 0 1 1 and Both 1 2 3, and the
            // last execute with Reset true prints 0 whatever the edge.
            var lines = ScenarioRunner.Run("block EdgeCounterFunctionBlock\nconfig Version=1\\n" + edge + "\\n\nvalue Reset false\n" +
                "value Input true\nexecute\nvalue Input false\nexecute\nvalue Input true\nexecute\nvalue Reset true\nvalue Input false\nexecute");
            Assert.Equal(counts.Split(' ').Select(c => "Result = " + c)
                .Concat(new[] { "trace: Resetting counter", "Result = 0" }), lines.Skip(1));
        }

        [Fact]
        public void EdgeCounterSkipsAnInvalidInputAndCountsAnEdgeInTheResetCycle()
        {
            // The invalid false is skipped, so the next true is not an edge from the stored true,
            // and the count stays 1.
            var lines = ScenarioRunner.Run("block EdgeCounterFunctionBlock\nvalue Input true\nexecute\nvalue Input false Invalid\nexecute\n" +
                "value Input true\nexecute\nvalue Reset true\nexecute\nvalue Reset false\nvalue Input false\nexecute\n" +
                "value Reset null\nvalue Input true\nexecute\nshow runtime");
            // Every execute reports 1, the Reset true one included. The runtime text ends with
            // counter 1 and last value False, although the last input was true with Reset null.
            Assert.Equal(new[] { "Result = 1", "Result = 1", "Result = 1", "trace: Resetting counter", "Result = 1", "Result = 1",
                "Result = 1", @"runtime = Version=1\n1\nFalse\n" }, lines.Skip(1).Take(8));
        }

        [Fact]
        public void OverflowCounterTotalsAWrappingCounterAndResets()
        {
            // Under the default config, the first reading 32760 becomes the total. The drop to 5
            // counts as a wrap and gives 32772, which is 12 above 32760.
            var lines = ScenarioRunner.Run("block OverflowCounterFunctionBlock\nvalue Reset false\nvalue Input 32760\nexecute\n" +
                "value Input 5\nexecute\nvalue Reset true\nvalue Input 7\nexecute");
            Assert.Equal(new[] { "block Overflow Counter icon 16x16", "Result = 32760",
                "trace: Overflow: Value 5 is lower than the last value 32760", "Result = 32772",
                "trace: Resetting counter", "Result = 7" }, lines);
        }

        [Fact]
        public void OverflowCounterIgnoresOutOfRangeReadingsAndWrapsAtALoweredOverflowValue()
        {
            // Overflow value 100, stored total 50, last value 90. The readings 101 and -3 are
            // ignored, and 95 adds 5 for 55. After the overflow value is lowered to 80, the wrap
            // to 4 adds only 4, for 59.
            var lines = ScenarioRunner.Run("block OverflowCounterFunctionBlock\nconfig Version=1\\n100\\n\nruntime Version=1\\n50\\n90\\n\n" +
                "value Input 101\nexecute\nvalue Input -3\nexecute\nvalue Input 95\nexecute\n" +
                "config Version=1\\n80\\n\nvalue Input 4\nexecute");
            Assert.Equal(new[] { "trace: Ignoring: Value 101 is higher than the overflow value 100", "Result = 50",
                "trace: Ignoring: Value -3 is less than 0", "Result = 50", "Result = 55",
                "trace: Overflow: Value 4 is lower than the last value 95", "Result = 59" }, lines.Skip(1));
        }

        [Theory]
        [InlineData("DurationCounterFunctionBlock", "runtime", @"Version=1\n100\nTrue\n2026-01-01T08:00:00.0000000Z\n")]
        [InlineData("EdgeCounterFunctionBlock", "config", @"Version=1\nFalling\n")]
        [InlineData("EdgeCounterFunctionBlock", "runtime", @"Version=1\n4\nTrue\n")]
        [InlineData("OverflowCounterFunctionBlock", "config", @"Version=1\n65535\n")]
        [InlineData("OverflowCounterFunctionBlock", "runtime", @"Version=1\n-12\n5\n")]
        public void CounterStatesReadBackAsWritten(string block, string what, string text)
        {
            // lines[1] is the show line right after the header. The duration timestamp is given
            // with seven fraction digits so that it matches the round-trip form.
            var lines = ScenarioRunner.Run("block " + block + "\n" + what + " " + text + "\nshow " + what);
            Assert.Equal(what + " = " + text, lines[1]);
        }

        [Theory]
        [InlineData("DurationCounterFunctionBlock", "runtime", @"Version=2\n100\nTrue\n", "error: FormatException: The Runtime State's version is not supported")]
        [InlineData("EdgeCounterFunctionBlock", "config", @"Version=1\nSideways\n", "error: ArgumentException: Requested value 'Sideways' was not found.")]
        [InlineData("OverflowCounterFunctionBlock", "config", @"Version=0\n100\n", "error: FormatException: The Configuration's version is not supported")]
        public void CounterStatesRejectAnUnknownVersionOrName(string block, string what, string text, string error)
        {
            // The error takes the place right after the header.
            Assert.Equal(error, ScenarioRunner.Run("block " + block + "\n" + what + " " + text)[1]);
        }
    }
}
