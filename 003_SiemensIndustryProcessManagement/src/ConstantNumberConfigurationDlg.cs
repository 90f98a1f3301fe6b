/*
 * Edits one number written as text in the invariant culture. The caller sets ConstantNumber before
 * showing the dialog and reads it after OK. The FormClosing handler keeps the dialog open while
 * the text fails to parse, so a read after OK does not throw.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    /// <summary>
    /// Edits the number of the Constant Number block; the text uses the invariant culture.
    /// </summary>
    public class ConstantNumberConfigurationDlg : System.Windows.Forms.Form
    {
        private IContainer components;
        private Button _OkButton;
        private Button _CancelButton;
        private Label _ConstantNumberLabel;
        private TextBox _ConstantNumberTextBox;

        public ConstantNumberConfigurationDlg()
        {
            InitializeComponent();
        }

        public double ConstantNumber
        {
            get
            {
                // Double.Parse with a provider allows the same Float and AllowThousands styles as
                // the closing check. For example, "1,234.5" gives 1234.5.
                return Double.Parse(_ConstantNumberTextBox.Text, CultureInfo.InvariantCulture);
            }
            set
            {
                // The invariant culture keeps the decimal point regardless of the user's locale.
                // For example, 12.5 shows as "12.5".
                _ConstantNumberTextBox.Text = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        private void ConstantNumberConfigurationDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            double number;
            // Cancel and Escape skip the check.
            if (DialogResult == DialogResult.OK && !Double.TryParse(_ConstantNumberTextBox.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number))
            {
                MessageBox.Show(this, "The number must be written with a decimal point, for example 12.5.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Keeps the dialog open so the text can be corrected.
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
            this._ConstantNumberLabel = new Label();
            this._ConstantNumberTextBox = new TextBox();
            this.SuspendLayout();
            // 
            // _OkButton
            // 
            this._OkButton.DialogResult = DialogResult.OK;
            this._OkButton.Location = new Point(120, 48);
            this._OkButton.Name = "_OkButton";
            this._OkButton.Size = new Size(80, 23);
            this._OkButton.TabIndex = 2;
            this._OkButton.Text = "Ok";
            this._OkButton.UseVisualStyleBackColor = true;
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Location = new Point(208, 48);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new Size(80, 23);
            this._CancelButton.TabIndex = 3;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _ConstantNumberLabel
            // 
            this._ConstantNumberLabel.AutoSize = true;
            this._ConstantNumberLabel.Location = new Point(16, 16);
            this._ConstantNumberLabel.Name = "_ConstantNumberLabel";
            this._ConstantNumberLabel.Size = new Size(47, 13);
            this._ConstantNumberLabel.TabIndex = 0;
            this._ConstantNumberLabel.Text = "Number:";
            // 
            // _ConstantNumberTextBox
            // 
            this._ConstantNumberTextBox.Location = new Point(88, 16);
            this._ConstantNumberTextBox.Name = "_ConstantNumberTextBox";
            this._ConstantNumberTextBox.Size = new Size(200, 20);
            this._ConstantNumberTextBox.TabIndex = 1;
            // 
            // ConstantNumberConfigurationDlg
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(304, 84);
            this.ControlBox = false;
            this.Controls.Add(this._ConstantNumberTextBox);
            this.Controls.Add(this._ConstantNumberLabel);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConstantNumberConfigurationDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Constant Number";
            this.FormClosing += new FormClosingEventHandler(this.ConstantNumberConfigurationDlg_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
