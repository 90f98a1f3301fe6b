/*
 * Holds one ConfigurationData: the Configuration setter spreads its mode and raster into a
 * drop-down list of three modes and a numeric box, and the getter writes both controls back into
 * it before returning it. Enter and Esc act as OK and Cancel, each closing the dialog with its
 * DialogResult.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    /// <summary>
    /// Edits the sampling mode and the raster of the Sampling Queue block. The raster's minimum of
    /// 1 ms keeps it above 0, which Execute divides by.
    /// </summary>
    public class SampleQueueFunctionBlockConfiguration : Form
    {
        private IContainer components = null;
        private Button _OkButton;
        private Button _CancelButton;
        private Label _ModeLabel;
        private ComboBox _ModeComboBox;
        private Label _RasterLabel;
        private NumericUpDown _RasterUpDown;

        private SampleQueueFunctionBlock.ConfigurationData _Configuration = new SampleQueueFunctionBlock.ConfigurationData();

        public SampleQueueFunctionBlockConfiguration()
        {
            InitializeComponent();
        }

        public SampleQueueFunctionBlock.ConfigurationData Configuration
        {
            get
            {
                // SelectedItem stays null until the setter has selected one of the listed modes,
                // and unboxing null to the enum throws, so Configuration must be set before it is
                // read.
                _Configuration.Mode = (SampleQueueFunctionBlock.Mode)_ModeComboBox.SelectedItem;
                _Configuration.Raster = (int)_RasterUpDown.Value;
                return _Configuration;
            }
            set
            {
                _Configuration = value;
                _ModeComboBox.SelectedItem = value.Mode;
                // NumericUpDown throws ArgumentOutOfRangeException for a value outside 1 to
                // int.MaxValue, so a raster of 0 or less fails here.
                _RasterUpDown.Value = value.Raster;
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
            this._ModeLabel = new Label();
            this._ModeComboBox = new ComboBox();
            this._RasterLabel = new Label();
            this._RasterUpDown = new NumericUpDown();
            ((ISupportInitialize)(this._RasterUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _OkButton
            // 
            this._OkButton.DialogResult = DialogResult.OK;
            this._OkButton.Location = new Point(120, 80);
            this._OkButton.Name = "_OkButton";
            this._OkButton.Size = new Size(80, 23);
            this._OkButton.TabIndex = 4;
            this._OkButton.Text = "&OK";
            this._OkButton.UseVisualStyleBackColor = true;
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Location = new Point(208, 80);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new Size(80, 23);
            this._CancelButton.TabIndex = 5;
            this._CancelButton.Text = "&Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _ModeLabel
            // 
            this._ModeLabel.AutoSize = true;
            this._ModeLabel.Location = new Point(16, 16);
            this._ModeLabel.Name = "_ModeLabel";
            this._ModeLabel.Size = new Size(37, 13);
            this._ModeLabel.TabIndex = 0;
            this._ModeLabel.Text = "Mode:";
            // 
            // _ModeComboBox
            // 
            this._ModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this._ModeComboBox.Items.AddRange(new object[] {
            SampleQueueFunctionBlock.Mode.Stairs,
            SampleQueueFunctionBlock.Mode.Linear,
            SampleQueueFunctionBlock.Mode.WeightedAverage});
            this._ModeComboBox.Location = new Point(128, 14);
            this._ModeComboBox.Name = "_ModeComboBox";
            this._ModeComboBox.Size = new Size(160, 21);
            this._ModeComboBox.TabIndex = 1;
            // 
            // _RasterLabel
            // 
            this._RasterLabel.AutoSize = true;
            this._RasterLabel.Location = new Point(16, 48);
            this._RasterLabel.Name = "_RasterLabel";
            this._RasterLabel.Size = new Size(60, 13);
            this._RasterLabel.TabIndex = 2;
            this._RasterLabel.Text = "Raster (ms):";
            // 
            // _RasterUpDown
            // 
            this._RasterUpDown.Location = new Point(128, 46);
            this._RasterUpDown.Maximum = new decimal(new int[] { int.MaxValue, 0, 0, 0 });
            this._RasterUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this._RasterUpDown.Name = "_RasterUpDown";
            this._RasterUpDown.Size = new Size(160, 20);
            this._RasterUpDown.TabIndex = 3;
            this._RasterUpDown.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            // 
            // SampleQueueFunctionBlockConfiguration
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(304, 116);
            this.ControlBox = false;
            this.Controls.Add(this._RasterUpDown);
            this.Controls.Add(this._RasterLabel);
            this.Controls.Add(this._ModeComboBox);
            this.Controls.Add(this._ModeLabel);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SampleQueueFunctionBlockConfiguration";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Configuration";
            ((ISupportInitialize)(this._RasterUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
