/*
 * Opens the configuration dialogs of the analytics blocks through the script's dialog config
 * command and drives them with callbacks queued by DialogDriver.Next before ScenarioRunner.Run
 * starts. Each callback finds controls by name with DialogDriver.Find, sets values as a user would
 * and presses OK through the form's accept button. The script then prints the dialog's result and
 * the config or pins that follow from it. Where one dialog opens another, the callback queues the
 * next callback before the action that opens it. Several tests compare the config printed before
 * the dialog with the one after it to show that OK left it unchanged.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FunctionBlockHost;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;
using Xunit;

namespace FunctionBlocks.Tests
{
    // 003's analytics dialogs, opened through ShowConfiguration in the host: edit a field, press OK, check the result.
    public class AnalyticsDialogsTests
    {
        /// <summary>
        /// Four states, each given by value and name, for the state tree. They reach a dialog only
        /// when the script also connects a state queue, as the tests below do before dialog config.
        /// </summary>
        const string States = "state 0x1 Run\nstate 0x10002 Fast discrete\nstate 0x10003 Slow discrete\nstate 0x4 Stop\n";
        /// <summary>
        /// A one-minute window with a leading space and the line break, so it can follow a queue or
        /// alarms name directly. TrimEnd removes the break when more columns must follow.
        /// </summary>
        const string Minute = " 2026-01-01T08:00:00Z 2026-01-01T08:01:00Z\n";

        /// <summary>
        /// Clicking the accept button runs the dialog's OK path; the cast fails if the form has no
        /// AcceptButton or if it is not a Button.
        /// </summary>
        static void Ok(Form form)
        {
            ((Button)form.AcceptButton).PerformClick();
        }

        static DataGridViewCell Cell(Form form, int row, int column)
        {
            // Every grid test reads the grid named _DataGridView; row and column are zero-based
            // indexes into it.
            return DialogDriver.Find<DataGridView>(form, "_DataGridView").Rows[row].Cells[column];
        }

        [Fact]
        public void AlarmDurationDialogSetsNumberInstanceAndRequiredStates()
        {
            // The callback runs on the dialog that dialog config opens in the script below.
            DialogDriver.Next(f =>
            {
                DialogDriver.Find<NumericUpDown>(f, "_AlarmNumberUpDown").Value = 9;
                DialogDriver.Find<CheckBox>(f, "_AlarmInstanceCheckBox").Checked = true;
                DialogDriver.Find<TextBox>(f, "_AlarmInstanceTextBox").Text = "B";
                // Selecting state 0x4 makes it the one required state. The dialog can offer it
                // only because the script supplies the States lines and the States queue.
                DialogDriver.Find<StateTreeView>(f, "_StateTreeView").SetSelectedStateValue(0x4, true);
                Ok(f);
            });
            // The starting config has number 7, no states and no instance.
            var lines = ScenarioRunner.Run("block \"Alarm Duration\"\n" + States + "queue States" + Minute +
                "config Version=1\\n7\\n0\\n0\\n\\n\ndialog config");
            // The printed config reads number 9, one state written as decimal 4, then 1 and B for
            // the instance.
            Assert.Equal(new[] { "dialog config = true", "config = Version=1\\n9\\n1\\n4\\n1\\nB\\n" }, lines.Skip(1));
        }

        [Fact]
        public void AlarmFilterDialogEditsEveryCriterion()
        {
            DialogDriver.Next(f =>
            {
                DialogDriver.Find<TextBox>(f, "_StationTextBox").Text = "1;2";
                DialogDriver.Find<TextBox>(f, "_NumberTextBox").Text = "5-10";
                DialogDriver.Find<TextBox>(f, "_InstanceTextBox").Text = "[!c]";
                // Unchecking Ack keeps acknowledged alarms out of the filter's output.
                DialogDriver.Find<CheckBox>(f, "_AckCheckBox").Checked = false;
                // A row in the blocks grid pairs a column name with a pattern; here alarms whose
                // Text matches *motor* are removed.
                DialogDriver.Find<DataGridView>(f, "_BlocksDataGridView").Rows.Add("Text", "*motor*");
                Ok(f);
            });
            // The alarms input declares only the Text column, so each alarm line ends with its
            // text. Every alarm after the first breaks one setting: station 3, number 11, instance
            // c, state Ack, and text Motor.
            var lines = ScenarioRunner.Run("block \"Alarm Filter\"\ndialog config\n" +
                "alarms Input" + Minute.TrimEnd() + " Text\n" +
                "alarm 2026-01-01T08:00:01Z 1 7 A In Pump\nalarm 2026-01-01T08:00:02Z 3 7 A In Pump\n" +
                "alarm 2026-01-01T08:00:03Z 2 11 A In Pump\nalarm 2026-01-01T08:00:04Z 2 7 c In Pump\n" +
                "alarm 2026-01-01T08:00:05Z 2 7 A Ack Pump\nalarm 2026-01-01T08:00:06Z 2 7 A Out Motor\nexecute");
            Assert.Equal("dialog config = true", lines[1]);
            // Only the first alarm remains in the output queue.
            Assert.Equal(new[] { "Output = alarms 2026-01-01T08:00:00Z 2026-01-01T08:01:00Z", "  2026-01-01T08:00:01Z 1 7 A In Pump" },
                lines.Skip(3));
        }

        [Fact]
        public void TopAlarmsDialogSetsTopCount()
        {
            DialogDriver.Next(f =>
            {
                // Raising the top count from 3 to 5 is the only change the printed config shows.
                DialogDriver.Find<NumericUpDown>(f, "_TopCountUpDown").Value = 5;
                Ok(f);
            });
            var lines = ScenarioRunner.Run("block \"TOP Alarms\"\nconfig Version=1\\n3\ndialog config");
            Assert.Equal(new[] { "dialog config = true", "config = Version=1\\n5\\n" }, lines.Skip(1));
        }

        [Fact]
        public void StatisticsDialogDisablesAResult()
        {
            DialogDriver.Next(f =>
            {
                // Row 4 of the grid is the N result, and column 1 holds its enable check box.
                Assert.Equal("N", Cell(f, 4, 0).Value);
                Cell(f, 4, 1).Value = false;
                Ok(f);
            });
            var lines = ScenarioRunner.Run("block Statistics\nconfig\ndialog config\nshow pins");
            Assert.Equal("dialog config = true", lines[1]);
            // show pins after the dialog reports N off, while Sum, left untouched, stays on.
            Assert.Contains("pin N disabled", lines);
            Assert.Contains("pin Sum enabled", lines);
        }

        // Ctrl+Down copies a cell down: not without a current cell, and not into Integral's read-only processing cell.
        [Fact]
        public void StatisticsDialogCopyKeysSkipAMissingOrReadOnlyCell()
        {
            // Holds any exception the first key press throws; it is checked after the run.
            Exception error = null;
            DialogDriver.Next(f =>
            {
                var grid = DialogDriver.Find<DataGridView>(f, "_DataGridView");
                // OnKeyDown is protected, so reflection calls it with Ctrl+Down. A throw inside it
                // arrives wrapped in TargetInvocationException.
                Action ctrlDown = () => typeof(DataGridView).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(grid, new object[] { new KeyEventArgs(Keys.Control | Keys.Down) });
                // With no current cell, the copy must do nothing instead of throwing.
                grid.CurrentCell = null;
                try
                {
                    ctrlDown();
                }
                catch (TargetInvocationException e)
                {
                    error = e.InnerException;
                }
                // Ctrl+Down from cell (0, 2) targets the cell below it, which the note above says
                // is read-only for Integral and must stay as it is.
                grid.CurrentCell = Cell(f, 0, 2);
                ctrlDown();
                Ok(f);
            });
            var lines = ScenarioRunner.Run("block Statistics\nshow config\ndialog config");
            Assert.Null(error);
            // The config printed after OK must equal the one from show config, so neither key
            // press changed anything.
            Assert.Equal(new[] { "dialog config = true", lines[1] }, lines.Skip(2));
        }

        // Without a connected state input there is no state model: OK keeps the configured states.
        [Theory]
        [InlineData("\"Alarm Duration\"", "Version=1\\n7\\n1\\n4\\n0\\n\\n")]
        [InlineData("\"Time Categorizer (States)\"", "Version=1\\n2\\n1\\n1\\n1\\n1\\n1\\n4")]
        public void StateDialogsWithoutAStateInputKeepTheConfiguration(string block, string config)
        {
            // OK is pressed without touching any control.
            DialogDriver.Next(Ok);
            // No queue is connected here, so the state dialogs see no state model. show config
            // prints the config first so it can be compared with the one after the dialog.
            var lines = ScenarioRunner.Run("block " + block + "\nconfig " + config + "\nshow config\ndialog config");
            Assert.Equal(new[] { "dialog config = true", lines[1] }, lines.Skip(2));
        }

        [Fact]
        public void TimeCategorizerDialogKeepsHexRangesWhenItsTextIsCommittedAgain()
        {
            DialogDriver.Next(f =>
            {
                // Row 2 is the third category, whose config entry is off|25|35. This switches it
                // on and replaces its range with hexadecimal 0x10 to 0x20, that is 16 to 32.
                Cell(f, 2, 1).Value = true;
                Cell(f, 2, 2).Value = "0x10;0x20";
                Ok(f);
                // Queued inside the first callback so that it answers the second dialog config
                // line, which reopens the dialog with the saved config.
                DialogDriver.Next(g =>
                {
                    // Writing the cell's own value back commits the hex text a second time, and
                    // the range must still read as 16 to 32.
                    Cell(g, 2, 2).Value = Cell(g, 2, 2).Value;
                    Ok(g);
                });
            });
            var lines = ScenarioRunner.Run("block \"Time Categorizer (Value Range)\"\nconfig on|10|20;on|0|9;off|25|35\n" +
                "dialog config\ndialog config\nqueue Input" + Minute + "item 2026-01-01T08:00:30Z 32\nexecute");
            Assert.Equal(new[] { "dialog config = true", "dialog config = true" }, lines.Where(l => l.StartsWith("dialog")));
            // The value 32 equals the upper bound 0x20, and read as decimal 10 to 20 it would
            // miss. Category_3 = 60 therefore shows that the hex range, with its inclusive upper
            // end, survived the second commit.
            Assert.Contains("Category_3 = 60", lines);
        }

        [Fact]
        public void TimeStateCategorizerDialogPicksStatesInTheStateTree()
        {
            DialogDriver.Next(f =>
            {
                var grid = DialogDriver.Find<DataGridView>(f, "_DataGridView");
                // Row 2 is category 3; checking column 1 switches it on.
                grid.Rows[2].Cells[1].Value = true;
                // Queued before the click, because clicking the cell opens the state tree dialog
                // that this callback answers.
                DialogDriver.Next(tree =>
                {
                    DialogDriver.Find<StateTreeView>(tree, "_StateTreeView").SetSelectedStateValue(0x10003, true);
                    Ok(tree);
                });
                // OnCellMouseClick is protected, so reflection sends a left click at column 3 of
                // row 2, which opens the state tree.
                typeof(DataGridView).GetMethod("OnCellMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid,
                    new object[] { new DataGridViewCellMouseEventArgs(3, 2, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)) });
                // After 0x10003 is chosen, the category's state column shows that state's name.
                Assert.Equal("Slow", grid.Rows[2].Cells[2].Value);
                Ok(f);
            });
            // The first, empty Input queue connects the state input so the dialog has a state
            // model. The second queue carries Fast at 10 s, Stop at 20 s and Slow at 30 s. The
            // totals show Fast counting from 0 to 20 in category 1, Stop from 20 to 30 in category
            // 2 and Slow from 30 to 60 in category 3.
            var lines = ScenarioRunner.Run("block \"Time Categorizer (States)\"\n" + States + "queue Input" + Minute +
                "config Version=1\\n2\\n1\\n1\\n1\\n1\\n1\\n4\ndialog config\nqueue Input" + Minute +
                "item 2026-01-01T08:00:10Z 0x10002\nitem 2026-01-01T08:00:20Z 0x4\nitem 2026-01-01T08:00:30Z 0x10003\nexecute");
            // Slow is in Run (category 1) and now in category 3: the higher category takes it.
            Assert.Equal(new[] { "Category_1 = 20", "Category_2 = 10", "Category_3 = 30" }, lines.Skip(3).Take(3));
        }

        [Fact]
        public void SamplingQueueDialogSetsModeAndRaster()
        {
            DialogDriver.Next(f =>
            {
                // The mode is chosen by its enum value; the printed config writes it by name after
                // Version=1, followed by the raster 500.
                DialogDriver.Find<ComboBox>(f, "_ModeComboBox").SelectedItem = SampleQueueFunctionBlock.Mode.WeightedAverage;
                DialogDriver.Find<NumericUpDown>(f, "_RasterUpDown").Value = 500;
                Ok(f);
            });
            var lines = ScenarioRunner.Run("block \"Sampling Queue\"\ndialog config");
            Assert.Equal(new[] { "dialog config = true", "config = Version=1\\nWeightedAverage\\n500\\n" }, lines.Skip(1));
        }
    }
}
