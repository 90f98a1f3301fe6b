/*
 * Edits TopCount of a public Configuration object: OnLoad copies it into a numeric box limited to
 * 1 to 10, and OnClosed writes the box back only after OK, so Cancel leaves the object unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    /// <summary>
    /// Edits how many alarm number/count pin pairs the TOP Alarms block shows; the caller loads
    /// Configuration before showing the dialog and reads it back after OK.
    /// </summary>
    public class TopAlarmsFunctionBlockConfigurationDlg : Form
    {
        private IContainer components = null;
        private Button _OkButton;
        private Button _CancelButton;
        private Label _TopCountLabel;
        private NumericUpDown _TopCountUpDown;

        public TopAlarmsFunctionBlock.ConfigurationClass Configuration = new TopAlarmsFunctionBlock.ConfigurationClass();

        public TopAlarmsFunctionBlockConfigurationDlg()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // A TopCount outside 1 to 10 makes NumericUpDown throw ArgumentOutOfRangeException
            // when the form loads; this value also replaces the designer's starting value of 1.
            _TopCountUpDown.Value = Configuration.TopCount;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (DialogResult == DialogResult.OK)
            {
                // The box only holds 1 to 10, so the cast to short cannot overflow.
                Configuration.TopCount = (short)_TopCountUpDown.Value;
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
            this._TopCountLabel = new Label();
            this._TopCountUpDown = new NumericUpDown();
            ((ISupportInitialize)(this._TopCountUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _OkButton
            // 
            this._OkButton.DialogResult = DialogResult.OK;
            this._OkButton.Location = new Point(80, 48);
            this._OkButton.Name = "_OkButton";
            this._OkButton.Size = new Size(80, 23);
            this._OkButton.TabIndex = 2;
            this._OkButton.Text = "&OK";
            this._OkButton.UseVisualStyleBackColor = true;
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Location = new Point(168, 48);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new Size(80, 23);
            this._CancelButton.TabIndex = 3;
            this._CancelButton.Text = "&Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _TopCountLabel
            // 
            this._TopCountLabel.AutoSize = true;
            this._TopCountLabel.Location = new Point(16, 16);
            this._TopCountLabel.Name = "_TopCountLabel";
            this._TopCountLabel.Size = new Size(112, 13);
            this._TopCountLabel.TabIndex = 0;
            this._TopCountLabel.Text = "Number of Top Alarms:";
            // 
            // _TopCountUpDown
            // 
            this._TopCountUpDown.Location = new Point(168, 14);
            this._TopCountUpDown.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this._TopCountUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this._TopCountUpDown.Name = "_TopCountUpDown";
            this._TopCountUpDown.Size = new Size(80, 20);
            this._TopCountUpDown.TabIndex = 1;
            this._TopCountUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // TopAlarmsFunctionBlockConfigurationDlg
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(264, 84);
            this.ControlBox = false;
            this.Controls.Add(this._TopCountUpDown);
            this.Controls.Add(this._TopCountLabel);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TopAlarmsFunctionBlockConfigurationDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Configuration";
            ((ISupportInitialize)(this._TopCountUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
