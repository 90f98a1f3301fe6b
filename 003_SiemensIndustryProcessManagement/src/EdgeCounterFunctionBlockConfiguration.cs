/*
 * Lets the user choose, in a modal dialog, which edge an edge counter reacts to. The caller sets
 * Configuration, shows the form and reads Configuration back after OK. The list holds the three
 * Edge values themselves, so the getter casts the selected item straight back to Edge.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    /// <summary>
    /// Picks the edge an EdgeCounterFunctionBlock counts: Rising, Falling or Both.
    /// </summary>
    public class EdgeCounterFunctionBlockConfiguration : System.Windows.Forms.Form
    {
        private IContainer components;
        private Button _OkButton;
        private Button _CancelButton;
        private Label _EdgeLabel;
        /// <summary>
        /// DropDownList allows no typed text, so the selection is one of the three listed items or
        /// none.
        /// </summary>
        private ComboBox _EdgeComboBox;
        private EdgeCounterFunctionBlock.ConfigurationData _Configuration;

        public EdgeCounterFunctionBlockConfiguration()
        {
            InitializeComponent();
        }

        public EdgeCounterFunctionBlock.ConfigurationData Configuration
        {
            get
            {
                _Configuration.Edge = (EdgeCounterFunctionBlock.Edge)_EdgeComboBox.SelectedItem;
                return _Configuration;
            }
            set
            {
                _Configuration = value;
                _EdgeComboBox.SelectedItem = value.Edge;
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
            this._EdgeLabel = new Label();
            this._EdgeComboBox = new ComboBox();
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
            // _EdgeLabel
            // 
            this._EdgeLabel.AutoSize = true;
            this._EdgeLabel.Location = new Point(16, 19);
            this._EdgeLabel.Name = "_EdgeLabel";
            this._EdgeLabel.Size = new Size(35, 13);
            this._EdgeLabel.TabIndex = 0;
            this._EdgeLabel.Text = "Edge:";
            // 
            // _EdgeComboBox
            // 
            this._EdgeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this._EdgeComboBox.Items.AddRange(new object[] {
                EdgeCounterFunctionBlock.Edge.Rising,
                EdgeCounterFunctionBlock.Edge.Falling,
                EdgeCounterFunctionBlock.Edge.Both});
            this._EdgeComboBox.Location = new Point(120, 16);
            this._EdgeComboBox.Name = "_EdgeComboBox";
            this._EdgeComboBox.Size = new Size(200, 21);
            this._EdgeComboBox.TabIndex = 1;
            // 
            // EdgeCounterFunctionBlockConfiguration
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new Size(332, 88);
            this.ControlBox = false;
            this.Controls.Add(this._EdgeComboBox);
            this.Controls.Add(this._EdgeLabel);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EdgeCounterFunctionBlockConfiguration";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
