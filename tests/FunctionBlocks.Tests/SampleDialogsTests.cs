/*
 * Opens the sample blocks' editors and runtime windows through the host's dialog commands and
 * checks what they show and what they store. Each test first hands DialogDriver.Next a callback,
 * which receives the form when the scenario reaches its dialog line. The callback reads or edits
 * the controls and closes the form. Run then reports the dialog's result and the config or runtime
 * line that follows. The callback must be registered before Run, since the dialog opens inside it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;
using Xunit;
using static FunctionBlocks.Tests.SampleBlocksTests;

namespace FunctionBlocks.Tests
{
    // The 006 dialogs, opened through the host's `dialog config` / `dialog runtime` under Xvfb. They have no OK
    // button: the user closes the window, and each dialog takes what its fields then hold.
    public class SampleDialogsTests
    {
        /// <summary>
        /// Flattens the control tree depth first, each control before its children, so nested boxes
        /// and trees are found.
        /// </summary>
        private static List<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c))).ToList();
        }

        [Theory]
        [InlineData("Sample Queue Data", "queue Queue 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z")]
        [InlineData("Sample Output Schedule Data", "schedule 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z 2026-01-01T09:00:00Z true")]
        [InlineData("Sample Alarm Data", "alarms Alarms 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z")]
        public void RuntimeWindowShowsTheRuntimeState(string block, string input)
        {
            string shown = null;
            // Each runtime window holds exactly one text box, which Single enforces.
            DialogDriver.Next(f => { shown = All(f).OfType<TextBox>().Single().Text; f.Close(); });
            var lines = Run("block \"" + block + "\"", input, "execute", "show runtime", "dialog runtime");
            string runtime = lines.First(l => l.StartsWith("runtime = "));
            Assert.False(string.IsNullOrEmpty(shown));
            // The box shows real line breaks; turning CRLF and LF into the escaped \n reproduces
            // the host's runtime line.
            Assert.Equal(runtime, "runtime = " + shown.Replace("\r\n", "\n").Replace("\n", "\\n"));
            // These windows report false, and the runtime state after them is unchanged.
            Assert.Equal(new[] { "dialog runtime = false", runtime }, lines.Skip(lines.Count - 2));
        }

        [Fact]
        public void StringFormatEditorSetsTheFormat()
        {
            string shown = null;
            DialogDriver.Next(f =>
            {
                var box = All(f).OfType<TextBox>().Single();
                shown = box.Text;
                box.Text = "<{0}>";
                f.Close();
            });
            var lines = Run("block \"Sample StringFormat\"", "config [{0}]", "dialog config", "value Input 5", "execute");
            // The editor opens on the current config, and the text left in the box on close
            // becomes the new format.
            Assert.Equal("[{0}]", shown);
            Assert.Equal(new[] { "dialog config = true", "config = <{0}>", "Formatted = <5>" }, lines.Skip(1));
        }

        [Fact]
        public void CounterRuntimeWindowEditsCounterAndLastValue()
        {
            string[] shown = null;
            DialogDriver.Next(f =>
            {
                var boxes = All(f).OfType<TextBox>().ToList();
                shown = boxes.Select(b => b.Text).ToArray();
                // The first box holds the counter, the second the last value.
                boxes[0].Text = "7";
                boxes[1].Text = "1.5";
                f.Close();
            });
            var lines = Run("block \"Sample Counter with Runtime State\"", "runtime Version=1\\n3\\n2\\n", "dialog runtime",
                "value Input 0", "execute");
            Assert.Equal(new[] { "3", "2" }, shown);
            // Falling from LastValue 1.5 to 0 is no rising edge, so Result is the edited counter
            // 7.
            Assert.Equal(new[] { "dialog runtime = true", "runtime = Version=1\\n7\\n1.5\\n", "Result = 7" }, lines.Skip(1));
        }

        [Fact]
        public void TestStateValueDialogShowsTheModelAsATree()
        {
            string[] shown = null;
            DialogDriver.Next(f =>
            {
                var tree = All(f).OfType<TreeView>().Single();
                // Roots and children are sorted, so the assertion does not depend on tree order.
                shown = tree.Nodes.Cast<TreeNode>().OrderBy(n => n.Text)
                    .Select(n => n.Text + "(" + string.Join(",", n.Nodes.Cast<TreeNode>().Select(c => c.Text).OrderBy(t => t)) + ")").ToArray();
                f.Close();
            });
            var lines = Run("block \"Test State Value\"", StateModel, "value Input 1", "dialog config");
            Assert.Equal(new[] { "Running(Fast,Slow)", "Stopped()" }, shown);
            // Viewing the model leaves the config empty.
            Assert.Equal(new[] { "dialog config = true", "config = " }, lines.Skip(1));
        }

        [Fact]
        public void TestStateQueueDialogStoresTheCheckedStates()
        {
            int[] combos = null;
            bool fastChecked = false;
            DialogDriver.Next(f =>
            {
                combos = All(f).OfType<StateComboBox>().Select(c => c.Items.Count).ToArray();
                var tree = All(f).OfType<StateTreeView>().Single();
                var running = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Running");
                var fast = running.Nodes.Cast<TreeNode>().Single(n => n.Text == "Fast");
                // The loaded config holds 65539, which is 0x10003, so Fast starts checked.
                fastChecked = ((TriStateTreeNode)fast).Checked;
                // A click on Stopped's check box.
                var stopped = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Stopped");
                // Aims 24 pixels left of the label at mid-height to hit the check box.
                // OnNodeMouseClick is protected, so reflection calls it.
                var at = new System.Drawing.Point(stopped.Bounds.Left - 24, stopped.Bounds.Top + stopped.Bounds.Height / 2);
                typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(stopped, MouseButtons.Left, 1, at.X, at.Y) });
                f.Close();
            });
            var lines = Run("block \"Test State Queue\"", StateModel, "queue Input 2026-01-01T08:00:00Z 2026-01-01T09:00:00Z",
                "config Version=1\\n1\\n65539\\n", "dialog config");
            Assert.Equal(new[] { 2, 4, 4 }, combos); // discrete states only; all states; states with at most one parent
            Assert.True(fastChecked);
            Assert.Equal("dialog config = true", lines[1]);
            // Strips the version and the count of 2, then splits the stored values. Their order is
            // not fixed, so they are sorted before comparing: Stopped (2) joins Fast (65539).
            var values = lines[2].Replace("config = Version=1\\n2\\n", "").Split(new[] { "\\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "2", "65539" }, values.OrderBy(v => v));
        }
    }
}
