/*
 * Shows an overflow counter's configuration in a modal dialog. The caller sets Configuration,
 * shows the form and reads Configuration back after OK, when the getter writes the up-down value
 * into the last assigned data.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    /// <summary>
    /// Edits the overflow value of an OverflowCounterFunctionBlock.ConfigurationData; closed only
    /// through OK or Cancel (or Enter and Escape), since the control box is hidden.
    /// </summary>
    public class OverflowCounterFunctionBlockConfiguration : System.Windows.Forms.Form
    {
        private IContainer components;
        private Button _OkButton;
        private Button _CancelButton;
        private Label _OverflowValueLabel;
        /// <summary>
        /// Minimum stays at its default of zero, so only non-negative overflow values can be
        /// entered, and the setter throws ArgumentOutOfRangeException for a negative one.
        /// </summary>
        private NumericUpDown _OverflowValueUpDown;
        /// <summary>
        /// Holds the data last assigned; fields other than the overflow value pass back unchanged.
        /// </summary>
        private OverflowCounterFunctionBlock.ConfigurationData _Configuration;

        public OverflowCounterFunctionBlockConfiguration()
        {
            InitializeComponent();
        }

        public OverflowCounterFunctionBlock.ConfigurationData Configuration
        {
            get
            {
                _Configuration.OverflowValue = (int)_OverflowValueUpDown.Value;
                return _Configuration;
            }
            set
            {
                _Configuration = value;
                _OverflowValueUpDown.Value = value.OverflowValue;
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
            this._OverflowValueLabel = new Label();
            this._OverflowValueUpDown = new NumericUpDown();
            ((ISupportInitialize)(this._OverflowValueUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _OkButton
            // 
            this._OkButton.DialogResult = DialogResult.OK;
            this._OkButton.Location = new Point(152, 56);
            this._OkButton.Name = "_OkButton";
            this._OkButton.Size = new Size(80, 23);
            this._OkButton.TabIndex = 2;
            this._OkButton.Text = "Ok";
            this._OkButton.UseVisualStyleBackColor = true;
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Location = new Point(240, 56);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new Size(80, 23);
            this._CancelButton.TabIndex = 3;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _OverflowValueLabel
            // 
            this._OverflowValueLabel.AutoSize = true;
            this._OverflowValueLabel.Location = new Point(16, 18);
            this._OverflowValueLabel.Name = "_OverflowValueLabel";
            this._OverflowValueLabel.Size = new Size(81, 13);
            this._OverflowValueLabel.TabIndex = 0;
            this._OverflowValueLabel.Text = "Overflow Value:";
            // 
            // _OverflowValueUpDown
            // 
            this._OverflowValueUpDown.Location = new Point(120, 16);
            this._OverflowValueUpDown.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
            this._OverflowValueUpDown.Name = "_OverflowValueUpDown";
            this._OverflowValueUpDown.Size = new Size(200, 20);
            this._OverflowValueUpDown.TabIndex = 1;
            // 
            // OverflowCounterFunctionBlockConfiguration
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(332, 88);
            this.ControlBox = false;
            this.Controls.Add(this._OverflowValueUpDown);
            this.Controls.Add(this._OverflowValueLabel);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OverflowCounterFunctionBlockConfiguration";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Configuration";
            ((ISupportInitialize)(this._OverflowValueUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
