/*
 * Runs the arithmetic, logic, bypass, constant and limit blocks through ScenarioRunner.Run and
 * compares every printed line with the expected ones. AssertRun wraps a block name and pin lines
 * into a script that ends with one execute, and it expects the icon line first. The theories cover
 * normal results, divide-by-zero settings, pin rules and a rerun after a null value. The pin rules
 * are a non-Ok TagState, an unset pin and a null value. The queue form of Limit Monitoring is
 * checked line by line against the strings Queue builds.
 */
using System.Linq;
using FunctionBlockHost;
using Xunit;

namespace FunctionBlocks.Tests
{
    // 003's arithmetic, logic, bypass, constant and limit blocks, run through the host's scenario runner.
    public class ArithmeticBlocksTests
    {
        /// <summary>
        /// A ten-second window shared by the queue and alarms inputs.
        /// </summary>
        const string Window = "2026-01-01T00:00:00Z 2026-01-01T00:00:10Z";
        /// <summary>
        /// The limits are ordered LL 5 &lt; L 10 &lt; H 90 &lt; HH 99, so 3 crosses both low limits
        /// while 95 crosses only H.
        /// </summary>
        const string Limits = "value LimitL 10\nvalue LimitLL 5\nvalue LimitH 90\nvalue LimitHH 99";

        // Runs `block`, the pin lines and one execute; checks the icon line and the printed outputs.
        static void AssertRun(string block, string lines, string expected)
        {
            // The block name is quoted in the script but printed bare in the icon line.
            var printed = ScenarioRunner.Run("block \"" + block + "\"\n" + lines + "\nexecute");
            // The whole printed list must match in order, so an extra error line or a missing
            // output fails the test.
            Assert.Equal(new[] { "block " + block + " icon 16x16" }.Concat(expected.Split('\n')), printed);
        }

        [Theory]
        [InlineData("Add", "value Summand 1.5\nvalue Summand 2\nvalue Summand 3", "Result = 6.5")]
        [InlineData("Subtract", "value Minuend 7\nvalue Subtrahend 3", "Difference = 4")]
        [InlineData("Multiply", "value Factor 2\nvalue Factor 3.5", "Result = 7")]
        [InlineData("Power", "value X 2\nvalue Y 10", "Power = 1024")]
        [InlineData("Average", "queue Input " + Window + "\nitem 2026-01-01T00:00:00Z 4\nitem 2026-01-01T00:00:06Z 8", "Result = 5.6")]
        [InlineData("Compare", "value Input1 5\nvalue Input2 3", "Greater = true\nEqual = false\nGreaterOrEqual = true")]
        [InlineData("And (Binary)", "value Operand true\nvalue Operand false", "Result = false")]
        [InlineData("Or (Binary)", "value Operand true\nvalue Operand false", "Result = true")]
        [InlineData("Not (Binary)", "value Operand true", "Result = false")]
        [InlineData("And (Bitwise)", "value Operand 12\nvalue Operand 10", "Result = 8")]
        [InlineData("Or (Bitwise)", "value Operand 12\nvalue Operand 3", "Result = 15")]
        [InlineData("Not (Bitwise)", "value Operand 65535", "Result = 4294901760")]
        [InlineData("Extract Bit", "value Input 6\nvalue Bit 1", "Output = true")]
        [InlineData("Shift Left", "value Input 3\nvalue Operand 4", "Output = 48")]
        [InlineData("Shift Right", "value Input -2\nvalue Operand 1", "Output = 2147483647")]
        [InlineData("Bypass Number", "value Input 42", "Output = 42")]
        [InlineData("Bypass Text", "value Input \"a b\"", "Output = \"a b\"")]
        [InlineData("Bypass Bit", "value Input 1", "Output = true")]
        [InlineData("Bypass Bitmask", "value Input -1", "Output = 4294967295")]
        [InlineData("Bypass Queue", "queue Input " + Window + "\nitem 2026-01-01T00:00:02Z 4.5 Timeout",
            "Output = queue 2026-01-01T00:00:00Z 2026-01-01T00:00:10Z\n  2026-01-01T00:00:02Z 4.5 Timeout")]
        [InlineData("Bypass Alarms", "alarms Input " + Window + " Text\nalarm 2026-01-01T00:00:01Z 1 100 Tank1 In \"Level high\"",
            "Output = alarms 2026-01-01T00:00:00Z 2026-01-01T00:00:10Z\n  2026-01-01T00:00:01Z 1 100 Tank1 In \"Level high\"")]
        [InlineData("Constant Number", "config 2.5", "DoubleOutput = 2.5\nDWordOutput = 2")]
        [InlineData("Constant Text", "config hello", "Output = hello")]
        [InlineData("Limit Monitoring", "value Value 3\n" + Limits,
            "InLimit = false\nOffLimitL = true\nOffLimitLL = true\nOffLimitH = false\nOffLimitHH = false\nArea = -2")]
        public void BlockComputesItsResult(string block, string lines, string expected)
        {
            // Worked cases follow. Average weights 4 for 6 s and 8 for 4 s over the 10 s window:
            // (24 + 32) / 10 = 5.6. Bitwise results are 32-bit unsigned, so Not 65535 gives
            // 4294901760, -1 bypasses as 4294967295 and -2 shifted right by 1 gives 2147483647.
            // Bit 1 of 6 (binary 110) is true. A value of 3 is under both 10 and 5, so L and LL
            // are set and Area is -2.
            AssertRun(block, lines, expected);
        }

        [Theory]
        [InlineData("", "error: ArithmeticException: Result is infinity\nQuotient = 0")]
        [InlineData("Version=1\\n1\\n-1\\n", "Quotient = -1")]
        public void DivideByZeroGivesTheDefaultValueOrThrows(string config, string expected)
        {
            // With an empty config, division by zero throws, and Quotient 0 prints after the
            // error. With a config whose third value is -1, the block returns -1 instead.
            AssertRun("Divide", "config " + config + "\nvalue Dividend 5\nvalue Divisor 0", expected);
        }

        // Low values must not report H/HH and high values not L/LL: flags as the single-value block gives them.
        [Fact]
        public void LimitMonitoringQueueFlagsOnlyTheSideThatIsCrossed()
        {
            // Three values, 3, 95 and 50, at seconds 1 to 3; only 95 carries a Timeout state.
            var printed = ScenarioRunner.Run("block \"Limit Monitoring (Queue)\"\nqueue Values " + Window +
                "\nitem 2026-01-01T00:00:01Z 3\nitem 2026-01-01T00:00:02Z 95 Timeout\nitem 2026-01-01T00:00:03Z 50\n" + Limits + "\nexecute");
            // Per item: 3 is below L and LL (Area -2), 95 is above H but not HH (Area 1) and 50 is
            // within limits (Area 0). Each output queue keeps the item times and states.
            var expected = new[]
            {
                "InLimit = " + Queue("false", "false", "true"),
                "OffLimitL = " + Queue("true", "false", "false"),
                "OffLimitLL = " + Queue("true", "false", "false"),
                "OffLimitH = " + Queue("false", "true", "false"),
                "OffLimitHH = " + Queue("false", "false", "false"),
                "Area = " + Queue("-2", "1", "0"),
            };
            Assert.Equal("block Limit Monitoring (Queue) icon 16x16\n" + string.Join("\n", expected), string.Join("\n", printed));
        }

        static string Queue(string at1, string at2, string at3)
        {
            // Items given without a state print as Ok, while the second item keeps the input's
            // Timeout.
            return "queue 2026-01-01T00:00:00Z 2026-01-01T00:00:10Z\n  2026-01-01T00:00:01Z " + at1 +
                " Ok\n  2026-01-01T00:00:02Z " + at2 + " Timeout\n  2026-01-01T00:00:03Z " + at3 + " Ok";
        }

        // Rules the blocks rest on: a TagState without Ok, an unset pin, a connected pin with a null value.
        [Theory]
        [InlineData("Add", "value Summand 1\nvalue Summand 2 Timeout",
            "error: ArgumentException: Tag State Invalid Parameter name: Summand\nResult = 0")]
        [InlineData("Bypass Number", "value Input 42 Timeout",
            "error: ArgumentException: Tag State Invalid Parameter name: Input\nOutput = null")]
        [InlineData("Compare", "value Input1 5\nvalue Input2 5 Timeout", "Greater = false\nEqual = false\nGreaterOrEqual = false")]
        [InlineData("Extract Bit", "value Input 6 Timeout\nvalue Bit 1",
            "error: ArgumentException: Invalid TagState Parameter name: Input\nOutput = null")]
        [InlineData("Limit Monitoring (Queue)", "queue Values " + Window + "\nvalue LimitH 9 Timeout",
            "error: ArgumentException: Tag State Invalid Parameter name: LimitH\nInLimit = null\nOffLimitL = null\nOffLimitLL = null\nOffLimitH = null\nOffLimitHH = null\nArea = null")]
        [InlineData("Power", "value X 2", "error: ArgumentException: No Input set Parameter name: Y\nPower = null")]
        [InlineData("Not (Binary)", "", "error: ArgumentException: No Input set Parameter name: Operand\nResult = null")]
        [InlineData("Or (Bitwise)", "", "error: ArgumentException: No Input set Parameter name: Operand\nResult = null")]
        [InlineData("Limit Monitoring", Limits,
            "error: ArgumentException: No Input set Parameter name: Value\nInLimit = null\nOffLimitL = null\nOffLimitLL = null\nOffLimitH = null\nOffLimitHH = null\nArea = null")]
        [InlineData("Subtract", "value Subtrahend 3", "Difference = -3")]
        [InlineData("Divide", "value Divisor 4", "Quotient = 0.25")]
        [InlineData("Average", "queue Input " + Window, "Result = NaN")]
        [InlineData("Bypass Alarms", "", "Output = null")]
        [InlineData("Shift Left", "value Input 3\nvalue Operand null", "Output = null")]
        [InlineData("Bypass Bit", "value Input null", "Output = null")]
        public void BlockFollowsItsPinRules(string block, string lines, string expected)
        {
            // A non-Ok TagState throws ArgumentException naming the pin, after which the outputs
            // print 0 or null, though Compare just gives all false. An unset required pin throws
            // No Input set. An unset Minuend counts as 0 (0 - 3 = -3) and an unset Dividend as 1
            // (1 / 4 = 0.25). An empty Average queue gives NaN, and a connected null value gives
            // null with no error.
            AssertRun(block, lines, expected);
        }

        // A connected pin whose value is still null skips the run and keeps the earlier result.
        [Theory]
        [InlineData("Multiply", "value Factor 2\nvalue Factor 3", "value Factor 2\nvalue Factor null", "Result = 6")]
        [InlineData("Compare", "value Input1 5\nvalue Input2 3", "value Input1 null", "Greater = true\nEqual = false\nGreaterOrEqual = true")]
        public void NullValueKeepsTheEarlierResult(string block, string first, string second, string expected)
        {
            // The second run sets one pin to null and executes again. The printed result must
            // repeat the first run's lines, 2 × 3 = 6 and 5 > 3.
            AssertRun(block, first + "\nexecute\n" + second, expected + "\n" + expected);
        }
    }
}
