/*
 * Shows an edge counter's runtime state in a modal dialog: the counter in an up-down and the last
 * input value as a check box. The caller sets RuntimeState, shows the form and, after OK, reads
 * RuntimeState back. The getter writes the two control values into the last assigned state and
 * returns it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    /// <summary>
    /// Edits the counter and the last input value of an EdgeCounterFunctionBlock.RuntimeStateData.
    /// </summary>
    public class EdgeCounterFunctionBlockRuntimeState : System.Windows.Forms.Form
    {
        private IContainer components;
        private Button _OkButton;
        private Button _CancelButton;
        private Label _CounterLabel;
        private NumericUpDown _CounterUpDown;
        private CheckBox _LastValueCheckBox;
        /// <summary>
        /// Holds the state last assigned; any field without a control here is returned as it was
        /// set.
        /// </summary>
        private EdgeCounterFunctionBlock.RuntimeStateData _RuntimeState;

        public EdgeCounterFunctionBlockRuntimeState()
        {
            InitializeComponent();
        }

        public EdgeCounterFunctionBlock.RuntimeStateData RuntimeState
        {
            get
            {
                _RuntimeState.Counter = (int)_CounterUpDown.Value;
                _RuntimeState.LastValue = _LastValueCheckBox.Checked;
                return _RuntimeState;
            }
            set
            {
                _RuntimeState = value;
                // Setting Value outside the up-down's minimum and maximum throws
                // ArgumentOutOfRangeException.
                _CounterUpDown.Value = value.Counter;
                _LastValueCheckBox.Checked = value.LastValue;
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
            this._CounterLabel = new Label();
            this._CounterUpDown = new NumericUpDown();
            this._LastValueCheckBox = new CheckBox();
            ((ISupportInitialize)(this._CounterUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _OkButton
            // 
            this._OkButton.DialogResult = DialogResult.OK;
            this._OkButton.Location = new Point(152, 88);
            this._OkButton.Name = "_OkButton";
            this._OkButton.Size = new Size(80, 23);
            this._OkButton.TabIndex = 3;
            this._OkButton.Text = "Ok";
            this._OkButton.UseVisualStyleBackColor = true;
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Location = new Point(240, 88);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new Size(80, 23);
            this._CancelButton.TabIndex = 4;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _CounterLabel
            // 
            this._CounterLabel.AutoSize = true;
            this._CounterLabel.Location = new Point(16, 18);
            this._CounterLabel.Name = "_CounterLabel";
            this._CounterLabel.Size = new Size(47, 13);
            this._CounterLabel.TabIndex = 0;
            this._CounterLabel.Text = "Counter:";
            // 
            // _CounterUpDown
            // 
            this._CounterUpDown.Location = new Point(120, 16);
            this._CounterUpDown.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
            this._CounterUpDown.Minimum = new decimal(new int[] { -2147483648, 0, 0, -2147483648 });
            this._CounterUpDown.Name = "_CounterUpDown";
            this._CounterUpDown.Size = new Size(200, 20);
            this._CounterUpDown.TabIndex = 1;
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
            // EdgeCounterFunctionBlockRuntimeState
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(332, 120);
            this.ControlBox = false;
            this.Controls.Add(this._LastValueCheckBox);
            this.Controls.Add(this._CounterUpDown);
            this.Controls.Add(this._CounterLabel);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EdgeCounterFunctionBlockRuntimeState";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Runtime State";
            ((ISupportInitialize)(this._CounterUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
