/*
 * Checks the rounding demo block through ScenarioRunner, the state model's id and value lookups,
 * the StateWriter and StateReader text pair, and the tri-state tree view. Model builds one Run
 * state with two substates. As the lookups and formatting expect, a substate's value puts the
 * parent id in the upper 16 bits and its own id in the lower 16.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FunctionBlockHost;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;
using Xunit;

namespace FunctionBlocks.Tests
{
    // 001's demo block, 004's state model and 005's state tools, as the host joins them.
    public class FoundationTests
    {
        [Fact]
        public void SampleRoundVBRoundsThroughTheHost()
        {
            // 2.71828 to 3 digits gives 2.718. With Digits unset the result is 3; with Value unset
            // there is an error and then 0.
            var lines = ScenarioRunner.Run("block SampleRoundVB\nvalue Value 2.71828\nvalue Digits 3\nexecute\n" +
                "unset Digits\nexecute\nunset Value\nexecute");
            Assert.Equal(new[] { "block SampleRoundVB icon none", "Result = 2.718", "Result = 3",
                "error: ArgumentException: No Input set Parameter name: Value", "Result = 0" }, lines);
            // The catalog listing shows Digits as a number input.
            Assert.Contains("  in Digits InputValue TagSingle Number", BlockCatalog.List());
        }

        static StateModelDefinition Model()
        {
            return new StateModelDefinition("M", "", new[]
            {
                new StateModelDefinition.State(0x1, "Run", "", false, false, false),
                new StateModelDefinition.State(0x10002, "Fast", "", true, false, false),
                new StateModelDefinition.State(0x10003, "Slow", "", true, false, false),
            });
        }

        [Fact]
        public void StateModelLooksUpAndFormatsPaths()
        {
            var model = Model();
            // StateById takes the 16-bit id and StateByValue the full value; 0x7 matches no state.
            Assert.Equal("Fast", model.StateById(2).Name);
            Assert.Null(model.StateByValue(0x7));
            Assert.Equal(1, model.StateByValue(0x10002).GetParentState().Id);
            Assert.Equal(new ushort[] { 2, 3 }, model.StateById(1).SubStates.Select(s => s.Id).OrderBy(i => i));
            // Each part prints as four digits, and an unknown child 9 under Run prints as ???.
            Assert.Equal("0001 / 0002", model.FormatStateValue(0x10002));
            Assert.Equal("Run / ???", model.FormatStateName(0x10009));
            // A substate's value counts as its parent Run being active.
            Assert.True(model.IsStateValueActive(0x10002, 0x1));
        }

        [Fact]
        public void StateWriterTextReadsBackInOrder()
        {
            // Reads must follow the write order; the version 3 is read back before any value.
            var w = new StateWriter(3);
            var time = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            w.WriteDouble(1.5);
            w.WriteBool(true);
            // A literal backslash-n next to a real newline must come back as the same text.
            w.WriteString("a\\n\nb");
            w.WriteDateTime(time);
            w.WriteUInt64(ulong.MaxValue);
            w.WriteInt64(long.MinValue);
            using (var r = new StateReader(w.ToString()))
            {
                Assert.Equal(3, r.Version);
                Assert.Equal(1.5, r.ReadDouble());
                Assert.True(r.ReadBool());
                Assert.Equal("a\\n\nb", r.ReadString());
                Assert.Equal(time, r.ReadDateTime());
                Assert.Equal(ulong.MaxValue, r.ReadUInt64());
                Assert.Equal(long.MinValue, r.ReadInt64());
            }
            // Text without a Version header is rejected by the constructor.
            Assert.Throws<ArgumentException>(() => new StateReader("State=1"));
        }

        [Fact]
        public void StateTreeViewShowsACheckedStateAndReadsItBack()
        {
            using (var form = new Form())
            {
                var tree = new StateTreeView { StateModelDefinition = Model() };
                // The value is set before the tree is shown, and it is accepted.
                Assert.True(tree.SetSelectedStateValue(0x10003, true));
                form.Controls.Add(tree);
                form.Show();
                var run = (TriStateTreeNode)tree.Nodes.Cast<TreeNode>().Single();
                // With one of Run's two children checked, Run shows Indeterminate.
                Assert.Equal(CheckState.Indeterminate, run.CheckState);
                Assert.True(run.Nodes.Cast<TriStateTreeNode>().Single(n => n.Text == "Slow").Checked);
                Assert.Equal(new ulong[] { 0x10003 }, tree.SelectedStateValues);
                // A new model on the shown tree keeps the selection checked.
                tree.StateModelDefinition = Model();
                run = (TriStateTreeNode)tree.Nodes.Cast<TreeNode>().Single();
                Assert.True(run.Nodes.Cast<TriStateTreeNode>().Single(n => n.Text == "Slow").Checked);
            }
        }
    }
}
