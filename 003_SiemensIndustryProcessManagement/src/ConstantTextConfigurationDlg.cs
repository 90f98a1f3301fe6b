/*
 * Edits one text. ConstantText reads and writes the text box directly and keeps no copy of its
 * own, so what the caller reads after closing is whatever is typed in the box. OK and Cancel only
 * set DialogResult, and the caller decides from it whether to take the text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    /// <summary>
    /// Edits the text of the Constant Text block.
    /// </summary>
    public class ConstantTextConfigurationDlg : System.Windows.Forms.Form
    {
        private IContainer components;
        private Button _OkButton;
        private Button _CancelButton;
        private Label _ConstantTextLabel;
        private TextBox _ConstantTextTextBox;

        public ConstantTextConfigurationDlg()
        {
            InitializeComponent();
        }

        public string ConstantText
        {
            get
            {
                // Returns the current box content even after Cancel.
                return _ConstantTextTextBox.Text;
            }
            set
            {
                _ConstantTextTextBox.Text = value;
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
            this._ConstantTextLabel = new Label();
            this._ConstantTextTextBox = new TextBox();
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
            // _ConstantTextLabel
            // 
            this._ConstantTextLabel.AutoSize = true;
            this._ConstantTextLabel.Location = new Point(16, 16);
            this._ConstantTextLabel.Name = "_ConstantTextLabel";
            this._ConstantTextLabel.Size = new Size(31, 13);
            this._ConstantTextLabel.TabIndex = 0;
            this._ConstantTextLabel.Text = "Text:";
            // 
            // _ConstantTextTextBox
            // 
            this._ConstantTextTextBox.Location = new Point(88, 16);
            this._ConstantTextTextBox.Name = "_ConstantTextTextBox";
            this._ConstantTextTextBox.Size = new Size(200, 20);
            this._ConstantTextTextBox.TabIndex = 1;
            // 
            // ConstantTextConfigurationDlg
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(304, 84);
            this.ControlBox = false;
            this.Controls.Add(this._ConstantTextTextBox);
            this.Controls.Add(this._ConstantTextLabel);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConstantTextConfigurationDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Constant Text";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
