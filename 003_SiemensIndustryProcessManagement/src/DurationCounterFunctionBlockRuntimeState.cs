/*
 * Shows a duration counter's runtime state in a modal dialog and reads it back. The caller sets
 * RuntimeState before showing the form, the setter fills the controls, and the getter writes the
 * controls back into the last assigned state. The time stamp travels as text in one fixed format.
 * On OK, the closing handler keeps the dialog open until that text parses.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    /// <summary>
    /// Edits a DurationCounterFunctionBlock.RuntimeStateData: the counted seconds, the last input
    /// value and its time stamp, which is shown and entered in UTC.
    /// </summary>
    public class DurationCounterFunctionBlockRuntimeState : System.Windows.Forms.Form
    {
        /// <summary>
        /// Formatting, parsing and the warning all use this format, so any stamp the form writes
        /// parses back; the format has no fractions of a second.
        /// </summary>
        private const string TimeStampFormat = "yyyy-MM-dd HH:mm:ss";

        private IContainer components;
        private Button _OkButton;
        private Button _CancelButton;
        private Label _CounterSecondsLabel;
        private NumericUpDown _CounterSecondsUpDown;
        private CheckBox _LastValueCheckBox;
        private Label _LastValueTimeStampLabel;
        private TextBox _LastValueTimeStampTextBox;
        private DurationCounterFunctionBlock.RuntimeStateData _RuntimeState;

        public DurationCounterFunctionBlockRuntimeState()
        {
            InitializeComponent();
        }

        public DurationCounterFunctionBlock.RuntimeStateData RuntimeState
        {
            get
            {
                DateTime timeStamp;
                // The up-down keeps its default minimum of zero, so the cast never sees a negative
                // value.
                _RuntimeState.CounterSeconds = (uint)_CounterSecondsUpDown.Value;
                _RuntimeState.LastValue = _LastValueCheckBox.Checked;
                // An unchanged text keeps the stored time stamp with its fractions of a second.
                if (_LastValueTimeStampTextBox.Text != FormatTimeStamp(_RuntimeState.LastValueTimeStamp) && TryParseTimeStamp(out timeStamp))
                {
                    _RuntimeState.LastValueTimeStamp = timeStamp;
                }
                return _RuntimeState;
            }
            set
            {
                _RuntimeState = value;
                _CounterSecondsUpDown.Value = value.CounterSeconds;
                _LastValueCheckBox.Checked = value.LastValue;
                _LastValueTimeStampTextBox.Text = FormatTimeStamp(value.LastValueTimeStamp);
            }
        }

        /// <summary>
        /// Writes the value as stored, with no conversion to UTC.
        /// </summary>
        private static string FormatTimeStamp(DateTime timeStamp)
        {
            return timeStamp.ToString(TimeStampFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads the text as UTC and returns a stamp of kind Utc; text not in the exact format
        /// fails.
        /// </summary>
        private bool TryParseTimeStamp(out DateTime timeStamp)
        {
            return DateTime.TryParseExact(_LastValueTimeStampTextBox.Text, TimeStampFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out timeStamp);
        }

        /// <summary>
        /// Only an OK close is checked, so Cancel or Escape closes even with bad text; setting
        /// Cancel keeps the dialog open for correction.
        /// </summary>
        private void DurationCounterFunctionBlockRuntimeState_FormClosing(object sender, FormClosingEventArgs e)
        {
            DateTime timeStamp;
            if (DialogResult == DialogResult.OK && !TryParseTimeStamp(out timeStamp))
            {
                MessageBox.Show(this, "The time stamp must be written as " + TimeStampFormat + " (UTC).", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this._OkButton = new Button();
            this._CancelButton = new Button();
            this._CounterSecondsLabel = new Label();
            this._CounterSecondsUpDown = new NumericUpDown();
            this._LastValueCheckBox = new CheckBox();
            this._LastValueTimeStampLabel = new Label();
            this._LastValueTimeStampTextBox = new TextBox();
            ((ISupportInitialize)(this._CounterSecondsUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _OkButton
            // 
            this._OkButton.DialogResult = DialogResult.OK;
            this._OkButton.Location = new Point(192, 120);
            this._OkButton.Name = "_OkButton";
            this._OkButton.Size = new Size(80, 23);
            this._OkButton.TabIndex = 5;
            this._OkButton.Text = "Ok";
            this._OkButton.UseVisualStyleBackColor = true;
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Location = new Point(280, 120);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new Size(80, 23);
            this._CancelButton.TabIndex = 6;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _CounterSecondsLabel
            // 
            this._CounterSecondsLabel.AutoSize = true;
            this._CounterSecondsLabel.Location = new Point(16, 18);
            this._CounterSecondsLabel.Name = "_CounterSecondsLabel";
            this._CounterSecondsLabel.Size = new Size(92, 13);
            this._CounterSecondsLabel.TabIndex = 0;
            this._CounterSecondsLabel.Text = "Counter (seconds):";
            // 
            // _CounterSecondsUpDown
            // 
            this._CounterSecondsUpDown.Location = new Point(160, 16);
            this._CounterSecondsUpDown.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
            this._CounterSecondsUpDown.Name = "_CounterSecondsUpDown";
            this._CounterSecondsUpDown.Size = new Size(200, 20);
            this._CounterSecondsUpDown.TabIndex = 1;
            // 
            // _LastValueCheckBox
            // 
            this._LastValueCheckBox.AutoSize = true;
            this._LastValueCheckBox.Location = new Point(16, 48);
            this._LastValueCheckBox.Name = "_LastValueCheckBox";
            this._LastValueCheckBox.Size = new Size(77, 17);
            this._LastValueCheckBox.TabIndex = 2;
            this._LastValueCheckBox.Text = "Last Value";
            this._LastValueCheckBox.UseVisualStyleBackColor = true;
            // 
            // _LastValueTimeStampLabel
            // 
            this._LastValueTimeStampLabel.AutoSize = true;
            this._LastValueTimeStampLabel.Location = new Point(16, 82);
            this._LastValueTimeStampLabel.Name = "_LastValueTimeStampLabel";
            this._LastValueTimeStampLabel.Size = new Size(132, 13);
            this._LastValueTimeStampLabel.TabIndex = 3;
            this._LastValueTimeStampLabel.Text = "Last Time Stamp (UTC):";
            // 
            // _LastValueTimeStampTextBox
            // 
            this._LastValueTimeStampTextBox.Location = new Point(160, 80);
            this._LastValueTimeStampTextBox.Name = "_LastValueTimeStampTextBox";
            this._LastValueTimeStampTextBox.Size = new Size(200, 20);
            this._LastValueTimeStampTextBox.TabIndex = 4;
            // 
            // DurationCounterFunctionBlockRuntimeState
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(372, 152);
            this.ControlBox = false;
            this.Controls.Add(this._LastValueTimeStampTextBox);
            this.Controls.Add(this._LastValueTimeStampLabel);
            this.Controls.Add(this._LastValueCheckBox);
            this.Controls.Add(this._CounterSecondsUpDown);
            this.Controls.Add(this._CounterSecondsLabel);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DurationCounterFunctionBlockRuntimeState";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Runtime State";
            this.FormClosing += new FormClosingEventHandler(this.DurationCounterFunctionBlockRuntimeState_FormClosing);
            ((ISupportInitialize)(this._CounterSecondsUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
