/*
 * Opens each counter's configuration or runtime window through a ScenarioRunner dialog line, after
 * queuing a DialogDriver action that edits controls and presses a button. Edit runs the setup line
 * before the dialog, so the window starts from that state. The two lines after the header hold the
 * dialog result and the state printed afterwards. Timestamps are compared as exact text, so the
 * seven fraction digits and the Z suffix matter.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using FunctionBlockHost;
using Xunit;

namespace FunctionBlocks.Tests
{
    // The counters' five windows, opened by ShowConfiguration / ShowRuntimeState through the host.
    public class CounterDialogsTests
    {
        static List<string> Edit(string block, string setup, string dialog, System.Action<Form> act, string button = "_OkButton")
        {
            // Queued before Run so that the action is waiting when the window opens; the button
            // defaults to Ok.
            DialogDriver.Next(form => { act(form); DialogDriver.Click(form, button); });
            return ScenarioRunner.Run("block " + block + "\n" + setup + "\ndialog " + dialog);
        }

        [Fact]
        public void DurationCounterRuntimeWindowEditsCounterValueAndUtcTimeStamp()
        {
            var lines = Edit("DurationCounterFunctionBlock", @"runtime Version=1\n100\nTrue\n2026-01-01T08:00:00.1234567Z\n", "runtime", form =>
            {
                DialogDriver.Find<NumericUpDown>(form, "_CounterSecondsUpDown").Value = 250;
                DialogDriver.Find<CheckBox>(form, "_LastValueCheckBox").Checked = false;
                // Typed without a zone, the time comes back with Z and unchanged hours, so the box
                // is read as UTC.
                DialogDriver.Find<TextBox>(form, "_LastValueTimeStampTextBox").Text = "2026-01-02 03:04:05";
            });
            Assert.Equal(new[] { "dialog runtime = true", @"runtime = Version=1\n250\nFalse\n2026-01-02T03:04:05.0000000Z\n" }, lines.GetRange(1, 2));
        }

        [Fact]
        public void DurationCounterRuntimeWindowKeepsAnUneditedTimeStampAndCancelKeepsAll()
        {
            var lines = Edit("DurationCounterFunctionBlock", @"runtime Version=1\n100\nTrue\n2026-01-01T08:00:00.1234567Z\n", "runtime",
                form => DialogDriver.Find<NumericUpDown>(form, "_CounterSecondsUpDown").Value = 7);
            // The timestamp box was left untouched, so the stored 1234567 fraction digits survive
            // the save.
            Assert.Equal(@"runtime = Version=1\n7\nTrue\n2026-01-01T08:00:00.1234567Z\n", lines[2]);
            lines = Edit("DurationCounterFunctionBlock", @"runtime Version=1\n100\nTrue\n2026-01-01T08:00:00Z\n", "runtime",
                form => DialogDriver.Find<NumericUpDown>(form, "_CounterSecondsUpDown").Value = 7, "_CancelButton");
            // Cancel keeps every stored value; the timestamp loaded without fraction digits is
            // printed with seven zeros.
            Assert.Equal(new[] { "dialog runtime = false", @"runtime = Version=1\n100\nTrue\n2026-01-01T08:00:00.0000000Z\n" }, lines.GetRange(1, 2));
        }

        [Fact]
        public void EdgeCounterConfigurationWindowPicksTheEdge()
        {
            var lines = Edit("EdgeCounterFunctionBlock", @"config Version=1\nBoth\n", "config", form =>
            {
                var edge = DialogDriver.Find<ComboBox>(form, "_EdgeComboBox");
                Assert.Equal("Both", edge.Text);
                // Index 1 is expected to be Falling, as the saved config shows.
                edge.SelectedIndex = 1;
            });
            Assert.Equal(new[] { "dialog config = true", @"config = Version=1\nFalling\n" }, lines.GetRange(1, 2));
        }

        [Fact]
        public void EdgeCounterRuntimeWindowEditsCounterAndLastValue()
        {
            var lines = Edit("EdgeCounterFunctionBlock", "runtime", "runtime", form =>
            {
                DialogDriver.Find<NumericUpDown>(form, "_CounterUpDown").Value = 9;
                DialogDriver.Find<CheckBox>(form, "_LastValueCheckBox").Checked = true;
            });
            Assert.Equal(new[] { "dialog runtime = true", @"runtime = Version=1\n9\nTrue\n" }, lines.GetRange(1, 2));
        }

        [Fact]
        public void OverflowCounterConfigurationWindowEditsTheOverflowValue()
        {
            // No config is loaded; the setup only sets the Reset input, and the dialog supplies
            // 65535.
            var lines = Edit("OverflowCounterFunctionBlock", "value Reset false", "config",
                form => DialogDriver.Find<NumericUpDown>(form, "_OverflowValueUpDown").Value = 65535);
            Assert.Equal(new[] { "dialog config = true", @"config = Version=1\n65535\n" }, lines.GetRange(1, 2));
        }

        [Fact]
        public void OverflowCounterRuntimeWindowEditsCounterAndLastValue()
        {
            var lines = Edit("OverflowCounterFunctionBlock", @"runtime Version=1\n12\n5\n", "runtime", form =>
            {
                DialogDriver.Find<NumericUpDown>(form, "_CounterUpDown").Value = 40;
                DialogDriver.Find<NumericUpDown>(form, "_LastValueUpDown").Value = 7;
            });
            Assert.Equal(new[] { "dialog runtime = true", @"runtime = Version=1\n40\n7\n" }, lines.GetRange(1, 2));
        }
    }
}
