/*
 * Edits a flag and a number of a DivideFunctionBlock.ConfigurationClass. The setter copies both
 * values into the controls, and the number box is enabled only while the check box is ticked, kept
 * in step by CheckedChanged. The OK Click handler writes both back into the same object the caller
 * passed in, so Cancel leaves that object as it was.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    /// <summary>
    /// Edits the division-by-zero fallback of the Divide block; OK writes both fields back into
    /// Configuration.
    /// </summary>
    public class DivideFunctionBlockConfiguration : System.Windows.Forms.Form
    {
        private IContainer components;
        private Button _OkButton;
        private Button _CancelButton;
        private CheckBox _WithDefaultValueCheckBox;
        private NumericUpDown _DefaultValueUpDown;
        private DivideFunctionBlock.ConfigurationClass _Configuration = new DivideFunctionBlock.ConfigurationClass();

        public DivideFunctionBlockConfiguration()
        {
            InitializeComponent();
        }

        public DivideFunctionBlock.ConfigurationClass Configuration
        {
            get
            {
                return _Configuration;
            }
            set
            {
                _Configuration = value;
                _WithDefaultValueCheckBox.Checked = value.WithDefaultValue;
                // The double is converted to decimal. InitializeComponent sets the up-down range
                // to the whole decimal range, so the setter accepts any such value.
                _DefaultValueUpDown.Value = (decimal)value.DefaultValue;
                SetButtonStates();
            }
        }

        /// <summary>
        /// Only enables or disables the number box. A disabled box keeps its value.
        /// </summary>
        private void SetButtonStates()
        {
            _DefaultValueUpDown.Enabled = _WithDefaultValueCheckBox.Checked;
        }

        private void _WithDefaultValueCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            SetButtonStates();
        }

        /// <summary>
        /// Runs for a mouse click and for Enter through AcceptButton, before the button's
        /// DialogResult closes the form.
        /// </summary>
        private void _OkButton_Click(object sender, EventArgs e)
        {
            _Configuration.WithDefaultValue = _WithDefaultValueCheckBox.Checked;
            // Written even when the check box is off, so the last number is kept for later.
            _Configuration.DefaultValue = (double)_DefaultValueUpDown.Value;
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
            this._WithDefaultValueCheckBox = new CheckBox();
            this._DefaultValueUpDown = new NumericUpDown();
            ((ISupportInitialize)(this._DefaultValueUpDown)).BeginInit();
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
            this._OkButton.Click += new EventHandler(this._OkButton_Click);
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
            // _WithDefaultValueCheckBox
            // 
            this._WithDefaultValueCheckBox.AutoSize = true;
            this._WithDefaultValueCheckBox.Location = new Point(16, 16);
            this._WithDefaultValueCheckBox.Name = "_WithDefaultValueCheckBox";
            this._WithDefaultValueCheckBox.Size = new Size(96, 17);
            this._WithDefaultValueCheckBox.TabIndex = 0;
            this._WithDefaultValueCheckBox.Text = "Default Value:";
            this._WithDefaultValueCheckBox.UseVisualStyleBackColor = true;
            this._WithDefaultValueCheckBox.CheckedChanged += new EventHandler(this._WithDefaultValueCheckBox_CheckedChanged);
            // 
            // _DefaultValueUpDown
            // 
            this._DefaultValueUpDown.DecimalPlaces = 6;
            this._DefaultValueUpDown.Location = new Point(120, 16);
            this._DefaultValueUpDown.Maximum = decimal.MaxValue;
            this._DefaultValueUpDown.Minimum = decimal.MinValue;
            this._DefaultValueUpDown.Name = "_DefaultValueUpDown";
            this._DefaultValueUpDown.Size = new Size(168, 20);
            this._DefaultValueUpDown.TabIndex = 1;
            // 
            // DivideFunctionBlockConfiguration
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(304, 84);
            this.ControlBox = false;
            this.Controls.Add(this._DefaultValueUpDown);
            this.Controls.Add(this._WithDefaultValueCheckBox);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DivideFunctionBlockConfiguration";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Divide";
            ((ISupportInitialize)(this._DefaultValueUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
