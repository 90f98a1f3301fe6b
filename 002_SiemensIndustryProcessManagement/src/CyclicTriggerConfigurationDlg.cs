/*
 * Edits the WithGliding flag of a CyclicTriggerConfiguration through one check box. The object
 * given to Configuration is kept by reference, so OK changes the caller's own instance.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks
{
    /// <summary>
    /// Modal editor for a CyclicTriggerConfiguration. The check box is filled from Configuration in
    /// OnLoad and written back only when the dialog closes with OK.
    /// </summary>
    internal class CyclicTriggerConfigurationDlg : System.Windows.Forms.Form
    {
        private CheckBox _WithGlidingCheckBox;
        private Button _OkButton;
        private Button _CancelButton;
        /// <summary>
        /// Lets the dialog open without Configuration being set first.
        /// </summary>
        private CyclicTriggerConfiguration _Configuration = new CyclicTriggerConfiguration();

        public CyclicTriggerConfigurationDlg()
        {
            InitializeComponent();
        }

        public CyclicTriggerConfiguration Configuration
        {
            get
            {
                return _Configuration;
            }

            set
            {
                // No copy is made, and the check box is not touched here, only in OnLoad.
                _Configuration = value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Filled at load time, so a Configuration set after the form has loaded does not show
            // in the box.
            _WithGlidingCheckBox.Checked = _Configuration.WithGliding;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Cancel leaves _Configuration untouched.
            if (DialogResult == DialogResult.OK)
            {
                // The OK and Cancel buttons set DialogResult themselves, and with no control box
                // Escape is the only other way to close, and it maps to Cancel.
                _Configuration.WithGliding = _WithGlidingCheckBox.Checked;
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

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this._WithGlidingCheckBox = new System.Windows.Forms.CheckBox();
            this._OkButton = new System.Windows.Forms.Button();
            this._CancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _WithGlidingCheckBox
            // 
            this._WithGlidingCheckBox.AutoSize = true;
            this._WithGlidingCheckBox.Location = new System.Drawing.Point(16, 16);
            this._WithGlidingCheckBox.Name = "_WithGlidingCheckBox";
            this._WithGlidingCheckBox.Size = new System.Drawing.Size(240, 17);
            this._WithGlidingCheckBox.TabIndex = 0;
            this._WithGlidingCheckBox.Text = "Trigger on gliding (not final) schedule results";
            this._WithGlidingCheckBox.UseVisualStyleBackColor = true;
            // 
            // _OkButton
            // 
            this._OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._OkButton.Location = new System.Drawing.Point(104, 56);
            this._OkButton.Name = "_OkButton";
            this._OkButton.Size = new System.Drawing.Size(80, 23);
            this._OkButton.TabIndex = 1;
            this._OkButton.Text = "OK";
            this._OkButton.UseVisualStyleBackColor = true;
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Location = new System.Drawing.Point(192, 56);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new System.Drawing.Size(80, 23);
            this._CancelButton.TabIndex = 2;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // CyclicTriggerConfigurationDlg
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new System.Drawing.Size(288, 95);
            this.ControlBox = false;
            this.Controls.Add(this._WithGlidingCheckBox);
            this.Controls.Add(this._OkButton);
            this.Controls.Add(this._CancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CyclicTriggerConfigurationDlg";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.ShowInTaskbar = false;
            this.Text = "Cyclic Schedule Trigger Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
