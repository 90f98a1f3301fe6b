/*
 * Checks configuration dialogs by queuing a DialogDriver action before ScenarioRunner runs a
 * dialog config line. The action edits the modal form and closes it with a button. The printed
 * dialog result and the config shown afterwards tell whether the edits were kept.
 */
using System.Linq;
using System.Windows.Forms;
using FunctionBlockHost;
using Xunit;

namespace FunctionBlocks.Tests
{
    // 002's configuration dialogs, opened through ShowConfiguration by the host stand-in.
    public class BatchDialogsTests
    {
        [Fact]
        public void TimeBatchDialogBlocksBadJobPatternAndSavesEdits()
        {
            // Starts true so that the assertion fails if the dialog action never ran.
            bool okWithBadPattern = true;
            DialogDriver.Next(form =>
            {
                var job = DialogDriver.Find<TextBox>(form, "_JobNamePatternTextBox");
                job.Text = "@x@";
                okWithBadPattern = DialogDriver.Find<Button>(form, "_OkButton").Enabled;
                job.Text = "J@yyyy@";
                DialogDriver.Find<RadioButton>(form, "_WeekIntervalRadioButton").PerformClick();
                DialogDriver.Click(form, "_OkButton");
            });
            // The action was queued first, so its timer is already polling for the form while the
            // dialog is open.
            var lines = ScenarioRunner.Run("block TimeBatchFunctionBlock\ndialog config");
            Assert.False(okWithBadPattern);
            Assert.Equal("dialog config = true", lines[1]);
            Assert.Contains("\\nInterval=Week\\n", lines[2]);
            Assert.Contains("\\nJobNamePattern=J@yyyy@\\n", lines[2]);
        }

        [Theory]
        [InlineData("_OkButton", "true", "True")]
        [InlineData("_CancelButton", "false", "False")]
        public void CyclicTriggerDialogSavesOnOkOnly(string button, string result, string gliding)
        {
            DialogDriver.Next(form =>
            {
                DialogDriver.Find<CheckBox>(form, "_WithGlidingCheckBox").Checked = true;
                DialogDriver.Click(form, button);
            });
            var lines = ScenarioRunner.Run("block CyclicTriggerFunctionBlock\ndialog config");
            // Ok stores the ticked WithGliding as True; Cancel prints false and the default False
            // remains.
            Assert.Equal(new[] { "dialog config = " + result, "config = Version=1\\nWithGliding=" + gliding + "\\n" }, lines.Skip(1));
        }
    }
}
