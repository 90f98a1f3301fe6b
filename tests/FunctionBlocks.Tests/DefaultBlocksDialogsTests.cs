/*
 * Opens the Constant Number, Constant Text and Divide configuration dialogs through ScenarioRunner
 * after queuing a DialogDriver action, then compares the whole printout. Divide's saved default
 * value is also checked by executing with a zero divisor.
 */
using System.Linq;
using System.Windows.Forms;
using FunctionBlockHost;
using Xunit;

namespace FunctionBlocks.Tests
{
    // 003's Constant Number, Constant Text and Divide dialogs, opened through ShowConfiguration by the host.
    public class DefaultBlocksDialogsTests
    {
        /// <summary>
        /// Block names with spaces are quoted in the block line but printed bare in the header.
        /// expected is one string, split on newlines into the lines after the header.
        /// </summary>
        static void AssertDialog(string block, string config, string field, string text, string button, string expected)
        {
            DialogDriver.Next(form =>
            {
                DialogDriver.Find<Control>(form, field).Text = text;
                DialogDriver.Click(form, button);
            });
            var printed = ScenarioRunner.Run("block \"" + block + "\"\nconfig " + config + "\ndialog config");
            Assert.Equal(new[] { "block " + block + " icon 16x16" }.Concat(expected.Split('\n')), printed);
        }

        [Theory]
        [InlineData("Constant Number", "2.5", "_ConstantNumberTextBox", "7.25", "_OkButton", "dialog config = true\nconfig = 7.25")]
        [InlineData("Constant Text", "hello", "_ConstantTextTextBox", "hi there", "_OkButton", "dialog config = true\nconfig = hi there")]
        [InlineData("Constant Number", "2.5", "_ConstantNumberTextBox", "7.25", "_CancelButton", "dialog config = false\nconfig = 2.5")]
        public void ConstantDialogEditsTheConstant(string block, string config, string field, string text, string button, string expected)
        {
            AssertDialog(block, config, field, text, button, expected);
        }

        [Fact]
        public void DivideDialogWritesTheDefaultValueBack()
        {
            // The default value box is enabled only while the checkbox is ticked; the form's
            // AcceptButton is pressed instead of a named button.
            DialogDriver.Next(form =>
            {
                var box = DialogDriver.Find<CheckBox>(form, "_WithDefaultValueCheckBox");
                var value = DialogDriver.Find<NumericUpDown>(form, "_DefaultValueUpDown");
                Assert.False(value.Enabled);
                box.Checked = true;
                Assert.True(value.Enabled);
                value.Value = -1.5m;
                ((Button)form.AcceptButton).PerformClick();
            });
            // A bare config line precedes the dialog; dividing 1 by 0 then yields the saved
            // default of -1.5.
            var printed = ScenarioRunner.Run("block Divide\nconfig\ndialog config\nvalue Dividend 1\nvalue Divisor 0\nexecute");
            Assert.Equal(new[] { "block Divide icon 16x16", "dialog config = true", "config = Version=1\\n1\\n-1.5\\n", "Quotient = -1.5" }, printed);
        }
    }
}
