/*
 * A modal Windows Forms dialog for editing an alarm number, an optional alarm instance string and
 * a set of required state values. Callers set the public properties before showing the dialog and
 * read them back afterwards; each property reads or writes its control directly. The OK and Cancel
 * buttons close the dialog with their DialogResult, and the form stores nothing outside its
 * controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    public class AlarmDurationFunctionBlockConfiguration : System.Windows.Forms.Form
    {
        private IContainer components;
        private Button _OkButton;
        private Button _CancelButton;
        private Label _StateLabel;
        private Label _AlarmNumberLabel;
        private NumericUpDown _AlarmNumberUpDown;
        private CheckBox _AlarmInstanceCheckBox;
        private TextBox _AlarmInstanceTextBox;
        private StateTreeView _StateTreeView;

        public AlarmDurationFunctionBlockConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The up-down runs from 0 to uint.MaxValue (the Maximum's low 32 bits are all set) with no
        /// decimals, so the cast back to uint cannot overflow.
        /// </summary>
        public uint AlarmNumber
        {
            get
            {
                return (uint)_AlarmNumberUpDown.Value;
            }
            set
            {
                _AlarmNumberUpDown.Value = value;
            }
        }

        public bool WithAlarmInstance
        {
            get
            {
                return _AlarmInstanceCheckBox.Checked;
            }
            // The explicit SetButtonStates call handles an unchanged value: CheckedChanged does
            // not fire then, so the text box's Enabled state would otherwise not be synced.
            set
            {
                _AlarmInstanceCheckBox.Checked = value;
                SetButtonStates();
            }
        }

        public string AlarmInstance
        {
            // Returns the text even when the check box is unchecked; callers should check
            // WithAlarmInstance first.
            get
            {
                return _AlarmInstanceTextBox.Text;
            }
            set
            {
                _AlarmInstanceTextBox.Text = value;
            }
        }

        public StateModelDefinition StateModelDefinition
        {
            get
            {
                return _StateTreeView.StateModelDefinition;
            }
            set
            {
                _StateTreeView.StateModelDefinition = value;
            }
        }

        public IEnumerable<ulong> RequiredStateValues
        {
            get
            {
                return _StateTreeView.SelectedStateValues;
            }
            // Clears all selections first, so the result holds only the given values; a null
            // sequence throws in the foreach.
            set
            {
                _StateTreeView.ResetSelectedStates();
                foreach (ulong requiredStateValue in value)
                {
                    _StateTreeView.SetSelectedStateValue(requiredStateValue, true);
                }
            }
        }

        /// <summary>
        /// The text box is editable only while the alarm instance check box is ticked.
        /// </summary>
        private void SetButtonStates()
        {
            _AlarmInstanceTextBox.Enabled = _AlarmInstanceCheckBox.Checked;
        }

        private void _AlarmInstanceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            SetButtonStates();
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
            this._StateLabel = new Label();
            this._AlarmNumberLabel = new Label();
            this._AlarmNumberUpDown = new NumericUpDown();
            this._AlarmInstanceCheckBox = new CheckBox();
            this._AlarmInstanceTextBox = new TextBox();
            this._StateTreeView = new StateTreeView();
            ((ISupportInitialize)(this._AlarmNumberUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _OkButton
            // 
            this._OkButton.DialogResult = DialogResult.OK;
            this._OkButton.Location = new Point(232, 320);
            this._OkButton.Name = "_OkButton";
            this._OkButton.Size = new Size(80, 23);
            this._OkButton.TabIndex = 6;
            this._OkButton.Text = "Ok";
            this._OkButton.UseVisualStyleBackColor = true;
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Location = new Point(320, 320);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new Size(80, 23);
            this._CancelButton.TabIndex = 7;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _StateLabel
            // 
            this._StateLabel.AutoSize = true;
            this._StateLabel.Location = new Point(16, 80);
            this._StateLabel.Name = "_StateLabel";
            this._StateLabel.Size = new Size(86, 13);
            this._StateLabel.TabIndex = 4;
            this._StateLabel.Text = "Required States:";
            // 
            // _AlarmNumberLabel
            // 
            this._AlarmNumberLabel.AutoSize = true;
            this._AlarmNumberLabel.Location = new Point(16, 16);
            this._AlarmNumberLabel.Name = "_AlarmNumberLabel";
            this._AlarmNumberLabel.Size = new Size(76, 13);
            this._AlarmNumberLabel.TabIndex = 0;
            this._AlarmNumberLabel.Text = "Alarm Number:";
            // 
            // _AlarmNumberUpDown
            // 
            this._AlarmNumberUpDown.Location = new Point(120, 16);
            this._AlarmNumberUpDown.Maximum = new decimal(new int[] { -1, 0, 0, 0 });
            this._AlarmNumberUpDown.Name = "_AlarmNumberUpDown";
            this._AlarmNumberUpDown.Size = new Size(280, 20);
            this._AlarmNumberUpDown.TabIndex = 1;
            // 
            // _AlarmInstanceCheckBox
            // 
            this._AlarmInstanceCheckBox.AutoSize = true;
            this._AlarmInstanceCheckBox.Location = new Point(16, 48);
            this._AlarmInstanceCheckBox.Name = "_AlarmInstanceCheckBox";
            this._AlarmInstanceCheckBox.Size = new Size(99, 17);
            this._AlarmInstanceCheckBox.TabIndex = 2;
            this._AlarmInstanceCheckBox.Text = "Alarm Instance:";
            this._AlarmInstanceCheckBox.UseVisualStyleBackColor = true;
            this._AlarmInstanceCheckBox.CheckedChanged += new EventHandler(this._AlarmInstanceCheckBox_CheckedChanged);
            // 
            // _AlarmInstanceTextBox
            // 
            this._AlarmInstanceTextBox.Location = new Point(120, 48);
            this._AlarmInstanceTextBox.Name = "_AlarmInstanceTextBox";
            this._AlarmInstanceTextBox.Size = new Size(280, 20);
            this._AlarmInstanceTextBox.TabIndex = 3;
            // 
            // _StateTreeView
            // 
            this._StateTreeView.Location = new Point(16, 96);
            this._StateTreeView.Name = "_StateTreeView";
            this._StateTreeView.Size = new Size(384, 216);
            this._StateTreeView.StateModelDefinition = null;
            this._StateTreeView.TabIndex = 5;
            // 
            // AlarmDurationFunctionBlockConfiguration
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(412, 350);
            this.ControlBox = false;
            this.Controls.Add(this._StateTreeView);
            this.Controls.Add(this._AlarmInstanceTextBox);
            this.Controls.Add(this._AlarmInstanceCheckBox);
            this.Controls.Add(this._AlarmNumberUpDown);
            this.Controls.Add(this._AlarmNumberLabel);
            this.Controls.Add(this._StateLabel);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AlarmDurationFunctionBlockConfiguration";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Configuration";
            ((ISupportInitialize)(this._AlarmNumberUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
