/*
 * Edits an alarm filter configuration: station and number range texts, an instance pattern, three
 * alarm-state boxes and a grid of name/pattern rows. The Configuration setter fills the controls
 * at once, so it relies on the constructor having run InitializeComponent. On OK, OnFormClosing
 * builds a new configuration from the controls through ReadConfiguration and replaces
 * _Configuration, so the object the caller passed in is never changed. After Cancel the getter
 * returns that same object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    /// <summary>
    /// Edits the Alarm Filter criteria. The caller sets Configuration before showing the dialog;
    /// on OK the texts are parsed into a new configuration, and a text that does not parse keeps
    /// the dialog open.
    /// </summary>
    public class AlarmFilterFunctionBlockConfigurationDlg : Form
    {
        private IContainer components = null;
        private Button _OkButton;
        private Button _CancelButton;
        private Label _StationLabel;
        private TextBox _StationTextBox;
        private Label _NumberLabel;
        private TextBox _NumberTextBox;
        private Label _InstanceLabel;
        private TextBox _InstanceTextBox;
        private Label _StatesLabel;
        private CheckBox _InCheckBox;
        private CheckBox _OutCheckBox;
        private CheckBox _AckCheckBox;
        private Label _BlocksLabel;
        private DataGridView _BlocksDataGridView;
        private DataGridViewTextBoxColumn _BlockNameColumn;
        private DataGridViewTextBoxColumn _BlockPatternColumn;

        /// <summary>
        /// Gives a non-null result when Configuration is never set.
        /// </summary>
        private AlarmFilterFunctionBlock.ConfigurationClass _Configuration = new AlarmFilterFunctionBlock.ConfigurationClass();

        public AlarmFilterFunctionBlockConfigurationDlg()
        {
            InitializeComponent();
        }

        public AlarmFilterFunctionBlock.ConfigurationClass Configuration
        {
            get
            {
                return _Configuration;
            }
            set
            {
                _Configuration = value;
                // CurrentCulture is used both here and in ReadConfiguration, so the texts read
                // back the same way.
                _StationTextBox.Text = value.StationIdParser.ToString(CultureInfo.CurrentCulture);
                _NumberTextBox.Text = value.NumberParser.ToString(CultureInfo.CurrentCulture);
                _InstanceTextBox.Text = value.InstanceParser.Pattern;
                _InCheckBox.Checked = value.AlarmStates.Contains(AlarmState.In);
                _OutCheckBox.Checked = value.AlarmStates.Contains(AlarmState.Out);
                _AckCheckBox.Checked = value.AlarmStates.Contains(AlarmState.Ack);
                // Clearing first keeps a second set from doubling the rows.
                _BlocksDataGridView.Rows.Clear();
                foreach (KeyValuePair<string, AlarmFilterFunctionBlock.WildcardParser> block in value.Blocks)
                {
                    _BlocksDataGridView.Rows.Add(block.Key, block.Value.Pattern);
                }
            }
        }

        /// <summary>
        /// Starts from a new object, so nothing from the old configuration is carried over. Parse
        /// errors are left for OnFormClosing to catch.
        /// </summary>
        private AlarmFilterFunctionBlock.ConfigurationClass ReadConfiguration()
        {
            AlarmFilterFunctionBlock.ConfigurationClass result = new AlarmFilterFunctionBlock.ConfigurationClass();
            result.StationIdParser.Parse(_StationTextBox.Text, CultureInfo.CurrentCulture);
            result.NumberParser.Parse(_NumberTextBox.Text, CultureInfo.CurrentCulture);
            result.InstanceParser = new AlarmFilterFunctionBlock.WildcardParser(_InstanceTextBox.Text);
            if (_InCheckBox.Checked) result.AlarmStates.Add(AlarmState.In);
            if (_OutCheckBox.Checked) result.AlarmStates.Add(AlarmState.Out);
            if (_AckCheckBox.Checked) result.AlarmStates.Add(AlarmState.Ack);
            foreach (DataGridViewRow row in _BlocksDataGridView.Rows)
            {
                // Convert.ToString turns an empty cell's null into "", so the length test also
                // skips unfilled rows.
                string name = Convert.ToString(row.Cells[_BlockNameColumn.Index].Value);
                if (!row.IsNewRow && name.Length > 0)
                {
                    // Assigning through the indexer means a name given twice keeps the pattern of
                    // its last row.
                    result.Blocks[name] = new AlarmFilterFunctionBlock.WildcardParser(Convert.ToString(row.Cells[_BlockPatternColumn.Index].Value));
                }
            }
            return result;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Only OK is checked. Cancel closes without reading the controls.
            if (DialogResult == DialogResult.OK)
            {
                // A range text that does not parse throws FormatException, a broken pattern
                // ArgumentException from the regex.
                try
                {
                    _Configuration = ReadConfiguration();
                }
                catch (Exception ex) when (ex is FormatException || ex is ArgumentException)
                {
                    MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // The dialog stays open and _Configuration keeps its old value, because the
                    // throw came before the assignment. Other exception types are not caught here.
                    e.Cancel = true;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._OkButton = new Button();
            this._CancelButton = new Button();
            this._StationLabel = new Label();
            this._StationTextBox = new TextBox();
            this._NumberLabel = new Label();
            this._NumberTextBox = new TextBox();
            this._InstanceLabel = new Label();
            this._InstanceTextBox = new TextBox();
            this._StatesLabel = new Label();
            this._InCheckBox = new CheckBox();
            this._OutCheckBox = new CheckBox();
            this._AckCheckBox = new CheckBox();
            this._BlocksLabel = new Label();
            this._BlocksDataGridView = new DataGridView();
            this._BlockNameColumn = new DataGridViewTextBoxColumn();
            this._BlockPatternColumn = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)(this._BlocksDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // _OkButton
            // 
            this._OkButton.DialogResult = DialogResult.OK;
            this._OkButton.Location = new Point(232, 320);
            this._OkButton.Name = "_OkButton";
            this._OkButton.Size = new Size(80, 23);
            this._OkButton.TabIndex = 13;
            this._OkButton.Text = "&OK";
            this._OkButton.UseVisualStyleBackColor = true;
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Location = new Point(320, 320);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new Size(80, 23);
            this._CancelButton.TabIndex = 14;
            this._CancelButton.Text = "&Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _StationLabel
            // 
            this._StationLabel.AutoSize = true;
            this._StationLabel.Location = new Point(16, 19);
            this._StationLabel.Name = "_StationLabel";
            this._StationLabel.Size = new Size(57, 13);
            this._StationLabel.TabIndex = 0;
            this._StationLabel.Text = "Station ID:";
            // 
            // _StationTextBox
            // 
            this._StationTextBox.Location = new Point(120, 16);
            this._StationTextBox.Name = "_StationTextBox";
            this._StationTextBox.Size = new Size(280, 20);
            this._StationTextBox.TabIndex = 1;
            // 
            // _NumberLabel
            // 
            this._NumberLabel.AutoSize = true;
            this._NumberLabel.Location = new Point(16, 51);
            this._NumberLabel.Name = "_NumberLabel";
            this._NumberLabel.Size = new Size(76, 13);
            this._NumberLabel.TabIndex = 2;
            this._NumberLabel.Text = "Alarm Number:";
            // 
            // _NumberTextBox
            // 
            this._NumberTextBox.Location = new Point(120, 48);
            this._NumberTextBox.Name = "_NumberTextBox";
            this._NumberTextBox.Size = new Size(280, 20);
            this._NumberTextBox.TabIndex = 3;
            // 
            // _InstanceLabel
            // 
            this._InstanceLabel.AutoSize = true;
            this._InstanceLabel.Location = new Point(16, 83);
            this._InstanceLabel.Name = "_InstanceLabel";
            this._InstanceLabel.Size = new Size(82, 13);
            this._InstanceLabel.TabIndex = 4;
            this._InstanceLabel.Text = "Alarm Instance:";
            // 
            // _InstanceTextBox
            // 
            this._InstanceTextBox.Location = new Point(120, 80);
            this._InstanceTextBox.Name = "_InstanceTextBox";
            this._InstanceTextBox.Size = new Size(280, 20);
            this._InstanceTextBox.TabIndex = 5;
            // 
            // _StatesLabel
            // 
            this._StatesLabel.AutoSize = true;
            this._StatesLabel.Location = new Point(16, 115);
            this._StatesLabel.Name = "_StatesLabel";
            this._StatesLabel.Size = new Size(70, 13);
            this._StatesLabel.TabIndex = 6;
            this._StatesLabel.Text = "Alarm States:";
            // 
            // _InCheckBox
            // 
            this._InCheckBox.AutoSize = true;
            this._InCheckBox.Location = new Point(120, 114);
            this._InCheckBox.Name = "_InCheckBox";
            this._InCheckBox.Size = new Size(35, 17);
            this._InCheckBox.TabIndex = 7;
            this._InCheckBox.Text = "In";
            this._InCheckBox.UseVisualStyleBackColor = true;
            // 
            // _OutCheckBox
            // 
            this._OutCheckBox.AutoSize = true;
            this._OutCheckBox.Location = new Point(200, 114);
            this._OutCheckBox.Name = "_OutCheckBox";
            this._OutCheckBox.Size = new Size(43, 17);
            this._OutCheckBox.TabIndex = 8;
            this._OutCheckBox.Text = "Out";
            this._OutCheckBox.UseVisualStyleBackColor = true;
            // 
            // _AckCheckBox
            // 
            this._AckCheckBox.AutoSize = true;
            this._AckCheckBox.Location = new Point(280, 114);
            this._AckCheckBox.Name = "_AckCheckBox";
            this._AckCheckBox.Size = new Size(45, 17);
            this._AckCheckBox.TabIndex = 9;
            this._AckCheckBox.Text = "Ack";
            this._AckCheckBox.UseVisualStyleBackColor = true;
            // 
            // _BlocksLabel
            // 
            this._BlocksLabel.AutoSize = true;
            this._BlocksLabel.Location = new Point(16, 144);
            this._BlocksLabel.Name = "_BlocksLabel";
            this._BlocksLabel.Size = new Size(128, 13);
            this._BlocksLabel.TabIndex = 10;
            this._BlocksLabel.Text = "Exclude by Text Blocks:";
            // 
            // _BlocksDataGridView
            // 
            this._BlocksDataGridView.AllowUserToResizeRows = false;
            this._BlocksDataGridView.BackgroundColor = SystemColors.Window;
            this._BlocksDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this._BlocksDataGridView.Columns.AddRange(new DataGridViewColumn[] {
            this._BlockNameColumn,
            this._BlockPatternColumn});
            this._BlocksDataGridView.Location = new Point(16, 160);
            this._BlocksDataGridView.Name = "_BlocksDataGridView";
            this._BlocksDataGridView.RowHeadersVisible = false;
            this._BlocksDataGridView.Size = new Size(384, 152);
            this._BlocksDataGridView.TabIndex = 11;
            // 
            // _BlockNameColumn
            // 
            this._BlockNameColumn.HeaderText = "Text Block";
            this._BlockNameColumn.Name = "_BlockNameColumn";
            this._BlockNameColumn.Width = 140;
            // 
            // _BlockPatternColumn
            // 
            this._BlockPatternColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this._BlockPatternColumn.HeaderText = "Pattern";
            this._BlockPatternColumn.Name = "_BlockPatternColumn";
            // 
            // AlarmFilterFunctionBlockConfigurationDlg
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(416, 352);
            this.ControlBox = false;
            this.Controls.Add(this._BlocksDataGridView);
            this.Controls.Add(this._BlocksLabel);
            this.Controls.Add(this._AckCheckBox);
            this.Controls.Add(this._OutCheckBox);
            this.Controls.Add(this._InCheckBox);
            this.Controls.Add(this._StatesLabel);
            this.Controls.Add(this._InstanceTextBox);
            this.Controls.Add(this._InstanceLabel);
            this.Controls.Add(this._NumberTextBox);
            this.Controls.Add(this._NumberLabel);
            this.Controls.Add(this._StationTextBox);
            this.Controls.Add(this._StationLabel);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AlarmFilterFunctionBlockConfigurationDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Configuration";
            ((ISupportInitialize)(this._BlocksDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
