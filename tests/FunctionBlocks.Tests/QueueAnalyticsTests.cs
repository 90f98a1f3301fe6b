/*
 * Runs block scenarios through ScenarioRunner.Run and compares the returned text lines with values
 * worked out by hand from the item times. Each scenario names a block, may configure it, fills a
 * windowed Input queue and executes. Minute and Items only build that scenario text. The
 * RangeParser cases call the parser directly, outside the host.
 */
using System;
using System.Globalization;
using System.Linq;
using FunctionBlockHost;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks;
using Xunit;

namespace FunctionBlocks.Tests
{
    // 003's queue analytics: Statistics, both Time Categorizers and the Sampling Queue, run through the host.
    public class QueueAnalyticsTests
    {
        /// <summary>
        /// The leading space lets it follow "queue Input" directly, giving a one-minute window from
        /// 08:00:00 to 08:01:00 and ending the line.
        /// </summary>
        const string Minute = " 2026-01-01T08:00:00Z 2026-01-01T08:01:00Z\n";

        /// <summary>
        /// Turns alternating second and value arguments into item lines within 08:00. The format
        /// writes 0 as 00 and 2.5 as 02.5, so fractional seconds stay valid times. Arguments must
        /// come in pairs, or the last pair reads past the array.
        /// </summary>
        static string Items(params object[] secondAndValue)
        {
            string s = "";
            for (int i = 0; i < secondAndValue.Length; i += 2)
                s += string.Format(CultureInfo.InvariantCulture, "item 2026-01-01T08:00:{0:00.###}Z {1}\n", secondAndValue[i], secondAndValue[i + 1]);
            return s;
        }

        /// <summary>
        /// Items 4@0, 2@5, 6@10 and 1@15 over 0 to 20 s. The three after Start give Sum 9, mean 3
        /// and Variance (1+9+4) / 2 = 7. Each value holds 5 s, so the Integral is 20+10+30+5 = 65.
        /// </summary>
        [Fact]
        public void StatisticsComputesEveryResultOverTheWindow()
        {
            // A block that was never configured computes every result.
            var lines = ScenarioRunner.Run("block Statistics\nqueue Input 2026-01-01T08:00:00Z 2026-01-01T08:00:20Z\n" +
                Items(0, 4, 5, 2, 10, 6, 15, 1) + "execute");
            // The value on Start counts only for the Integral, whose border values are on by default.
            Assert.Equal(new[] { "N = 3", "Min = 1 @ 2026-01-01T08:00:15Z", "Max = 6 @ 2026-01-01T08:00:10Z", "Range = 5",
                "Sum = 9", "Average = 3", "StdDev = 2.64575131106459", "Variance = 7", "Integral = 65" }, lines.Skip(1));
        }

        [Fact]
        public void StatisticsVarianceOfLargeCloseValues()
        {
            // The exact variance of the three values is 0.01; the assertion pins the double the
            // block produces, rounding residue included.
            var lines = ScenarioRunner.Run("block Statistics\nqueue Input 2026-01-01T08:00:00Z 2026-01-01T08:00:20Z\n" +
                Items(5, 100000000.1, 10, 100000000.2, 15, 100000000.3) + "execute");
            Assert.Contains("Variance = 0.0100000002980232", lines);
        }

        [Fact]
        public void StatisticsSynthesisesBorderValuesFromTheValueInForce()
        {
            // Weighted average over both borders: 10 holds from before Start to 10 s, then 2 until End.
            var lines = ScenarioRunner.Run("block Statistics\nconfig Version=3\\nAverage\\n1\\n3\\n1\\n0\\n1\\n" +
                "Integral\\n1\\n3\\n0\\n0\\n1\\nMax\\n0\\n0\\n0\\n0\\n0\\nMin\\n1\\n1\\n0\\n0\\n1\\nN\\n0\\n0\\n0\\n0\\n0\\n" +
                "Range\\n0\\n0\\n0\\n0\\n0\\nStdDev\\n0\\n0\\n0\\n0\\n0\\nSum\\n0\\n2\\n0\\n0\\n1\\nVariance\\n0\\n0\\n0\\n-1\\n1\n" +
                "queue Input 2026-01-01T08:00:05Z 2026-01-01T08:00:20Z\n" + Items(0, 10, 10, 2) + "execute");
            // 10 holds for 5 s and 2 holds for 10 s, so the Integral is 50+20 = 70 and the Average
            // is 70 / 15. Rows of all zeros give 0, with Max stamped at Start, and Variance
            // reports the -1 its row carries.
            Assert.Equal(new[] { "N = 0", "Min = 2 @ 2026-01-01T08:00:10Z", "Max = 0 @ 2026-01-01T08:00:05Z", "Range = 0", "Sum = 2",
                "Average = 4.66666666666667", "StdDev = 0", "Variance = -1", "Integral = 70" }, lines.Skip(1));
        }

        [Fact]
        public void TimeCategorizerSumsSecondsPerValueRange()
        {
            // Each ;-separated entry switches a category on or off and gives its bounds. Category
            // 1 gets 15 for 20 s plus 16 from 30 to 40 s, which is 30. Category 2 gets 5 from 40 s
            // to End, which is 20. Other gets 30 from 20 to 30 s.
            var lines = ScenarioRunner.Run("block \"Time Categorizer (Value Range)\"\nconfig on|10|20;on|0|9;off|25|35\nqueue Input" + Minute +
                Items(10, 15, 20, 30, 30, 16, 40, 5) + "execute\nshow pins");
            // 15 holds from Start to 20 s; 30 falls only in the unused category 3, so it is Other.
            Assert.Equal(new[] { "Category_1 = 30", "Category_2 = 20", "Category_3 = 0", "Category_4 = 0", "Category_5 = 0",
                "Other = 10", "Total = 60" }, lines.Skip(1).Take(7));
            Assert.Contains("pin Category_2 enabled", lines);
            Assert.Contains("pin Category_3 disabled", lines);
        }

        [Fact]
        public void TimeStateCategorizerSumsSecondsPerStateGroup()
        {
            // Fast from Start to 20 s plus Slow from 30 to 40 s give category 1 its 30 s. Stop
            // holds from 20 to 30 s, and 0x5 from 40 s to End is Other.
            var lines = ScenarioRunner.Run("block \"Time Categorizer (States)\"\n" +
                "state 0x1 Run\nstate 0x10002 Fast discrete\nstate 0x10003 Slow discrete\nstate 0x4 Stop\n" +
                "config Version=1\\n2\\n1\\n1\\n1\\n1\\n1\\n4\nqueue Input" + Minute +
                Items(10, "0x10002", 20, "0x4", 30, "0x10003", 40, "0x5") + "execute");
            // Fast and Slow are in Run (category 1); 0x5 is in no group.
            Assert.Equal(new[] { "Category_1 = 30", "Category_2 = 10", "Category_3 = 0", "Category_4 = 0", "Category_5 = 0",
                "Other = 20", "Total = 60" }, lines.Skip(1));
        }

        [Theory]
        [InlineData("Stairs", "00 10|01 10|02 10|03 20|04 20")]
        [InlineData("Linear", "00 10|01 14|02 18|03 20|04 20")]
        [InlineData("WeightedAverage", "00.5 10|01.5 10|02.5 15|03.5 20|04.5 20")]
        public void SamplingQueueResamplesOnTheRaster(string mode, string expected)
        {
            var lines = ScenarioRunner.Run("block \"Sampling Queue\"\nconfig Version=1\\n" + mode + "\\n1000\n" +
                "queue Input 2026-01-01T08:00:00Z 2026-01-01T08:00:04Z\n" + Items(0, 10, 2.5, 20) + "execute");
            // Samples start at the third output line, and every sample carries Ok|Synthetic.
            Assert.Equal(expected.Split('|').Select(e => "  2026-01-01T08:00:" + e.Replace(" ", "Z ") + " Ok|Synthetic"), lines.Skip(2));
        }

        // The range rules the Time Categorizer and the Alarm Filter rest on.
        [Theory]
        [InlineData("10-20", 20, true)]
        [InlineData("10 - 20", 20.5, false)]
        [InlineData("-5", -5, true)]
        [InlineData("<>5;7", 5, false)]
        [InlineData(">=0x1F", 31, true)]
        [InlineData("<0x1F", 31, false)]
        [InlineData("0x80000000", 2147483648.0, true)]
        [InlineData("&0x6", 3, true)]
        [InlineData("=&0x6", 3, false)]
        [InlineData("=&0x6", 4, true)]
        [InlineData("*", -1e9, true)]
        [InlineData("", 0, false)]
        public void RangeParserMatchesAnyOfItsTerms(string expression, double value, bool match)
        {
            // Worked rows: 10-20 includes 20, and -5 reads as one negative number. 0x80000000
            // reads as 2147483648, above Int32.MaxValue. With mask 0x6, '&' accepts 3 (3 & 6 = 2),
            // while '=&' rejects 3 and accepts 4 (4 & 6 = 4). '*' accepts even -1e9, and an empty
            // expression accepts nothing.
            var parser = new RangeParser();
            parser.Parse(expression, CultureInfo.InvariantCulture);
            Assert.Equal(match, parser.Match(value));
        }

        [Fact]
        public void RangeParserPrintsTextThatParsesBackToTheSameRanges()
        {
            var parser = new RangeParser();
            parser.Parse("0x10;0x20-0x2F", CultureInfo.InvariantCulture);
            var text = parser.ToString(CultureInfo.InvariantCulture);
            var again = new RangeParser();
            again.Parse(text, CultureInfo.InvariantCulture);
            // Printing keeps hex as lower-case hex and spaces the dash. The reparsed ranges match
            // 16 and 47 but not the decimal 10 or 20.
            Assert.Equal("0x10;0x20 - 0x2f", text);
            Assert.True(again.Match(16) && again.Match(47) && !again.Match(10) && !again.Match(20));
            // A dangling dash throws FormatException, and the next check shows the ranges parsed
            // before the failed call still match.
            Assert.Throws<FormatException>(() => again.Parse("5-", CultureInfo.InvariantCulture));
            Assert.True(again.Match(16));
        }
    }
}
