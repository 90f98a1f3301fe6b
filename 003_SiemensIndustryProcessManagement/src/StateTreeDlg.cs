/*
 * Wraps a StateTreeView between OK and Cancel: StateModelDefinition passes straight through to the
 * tree, OnLoad marks each value of StateValues in it, and OnClosed copies the tree's selection
 * back only when the dialog closed with OK, so Cancel leaves StateValues as the caller set it.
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
    /// <summary>
    /// Selects states of a state model; the caller sets StateModelDefinition and StateValues
    /// before showing it and reads StateValues back after OK.
    /// </summary>
    public class StateTreeDlg : Form
    {
        private IContainer components = null;
        private Button _OkButton;
        private Button _CancelButton;
        private StateTreeView _StateTreeView;

        public StateTreeDlg()
        {
            InitializeComponent();
        }

        public StateModelDefinition StateModelDefinition
        {
            get
            {
                // InitializeComponent leaves this null until the caller sets it.
                return _StateTreeView.StateModelDefinition;
            }
            set
            {
                _StateTreeView.StateModelDefinition = value;
            }
        }

        public List<ulong> StateValues { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _StateTreeView.ResetSelectedStates();
            // A null StateValues throws NullReferenceException here when the form loads.
            foreach (ulong stateValue in StateValues)
            {
                _StateTreeView.SetSelectedStateValue(stateValue, true);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (DialogResult == DialogResult.OK)
            {
                // The selection is copied into a new list, so the caller's earlier list object is
                // replaced rather than changed.
                StateValues = new List<ulong>(_StateTreeView.SelectedStateValues);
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
            this._StateTreeView = new StateTreeView();
            this.SuspendLayout();
            // 
            // _OkButton
            // 
            this._OkButton.DialogResult = DialogResult.OK;
            this._OkButton.Location = new Point(144, 288);
            this._OkButton.Name = "_OkButton";
            this._OkButton.Size = new Size(80, 23);
            this._OkButton.TabIndex = 1;
            this._OkButton.Text = "&OK";
            this._OkButton.UseVisualStyleBackColor = true;
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = DialogResult.Cancel;
            this._CancelButton.Location = new Point(232, 288);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new Size(80, 23);
            this._CancelButton.TabIndex = 2;
            this._CancelButton.Text = "&Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _StateTreeView
            // 
            this._StateTreeView.Location = new Point(8, 8);
            this._StateTreeView.Name = "_StateTreeView";
            this._StateTreeView.Size = new Size(304, 272);
            this._StateTreeView.StateModelDefinition = null;
            this._StateTreeView.TabIndex = 0;
            // 
            // StateTreeDlg
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(320, 320);
            this.ControlBox = false;
            this.Controls.Add(this._StateTreeView);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StateTreeDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Select States";
            this.ResumeLayout(false);
        }
    }
}
