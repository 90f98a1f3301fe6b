/*
 * A modal form edits the categories of a time-state categorizer configuration: the caller sets
 * StateModelDefinition and Configuration, shows the dialog, and reads Configuration back
 * afterwards. OnLoad parses the configuration string into one bindable Row per category, and the
 * grid shows and edits those rows. Clicking the button column or double-clicking the states cell
 * opens a state picker that replaces a row's state values. On OK, OnClosed writes the rows back by
 * position into a newly parsed configuration and serializes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    public class TimeStateCategorizerConfigurationDlg : Form
    {
        /// <summary>
        /// Must be set before the form loads; when it is null, OnLoad returns early and the grid
        /// stays empty.
        /// </summary>
        public StateModelDefinition StateModelDefinition;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView _DataGridView;
        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.Button _OkButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn _IndexColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn _EnabledColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn _StateValuesColumn;
        private System.Windows.Forms.DataGridViewButtonColumn _SelectStatesColumn;

        /// <summary>
        /// Serialized configuration, used for both input and output; it is replaced in OnClosed
        /// only when the dialog result is OK.
        /// </summary>
        public string Configuration = "";
        /// <summary>
        /// Bound as the grid's data source. Row order follows config.Categories, which matters
        /// because OnClosed writes rows back by position.
        /// </summary>
        private BindingList<Row> _Rows = new BindingList<Row>();
        private class Row : INotifyPropertyChanged
        {
            public StateModelDefinition StateModelDefinition;

            public int Index { get; set; }
            public bool Used { get; set; }
            public List<UInt64> StateValues = new List<UInt64>();
            /// <summary>
            /// Builds the grid text by looking up each stored value in the state model and joining
            /// the names with ", ". For example, values whose states are Run and Stop give "Run,
            /// Stop". A value with no matching state adds no name.
            /// </summary>
            public string States
            {
                get
                {
                    StringBuilder sb = new StringBuilder();
                    StateModelDefinitionState state;
                    foreach (UInt64 sv in StateValues)
                    {
                        if (sb.Length != 0) sb.Append(", ");

                        state = StateModelDefinition.StateByValue(sv);
                        if (state != null)
                        {
                            sb.Append(state.Name);
                        }
                    }
                    return sb.ToString();
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// StateValues is a plain field, so replacing it raises no change event; callers raise
            /// "States" here so the bound grid refreshes the derived text.
            /// </summary>
            public void FireNotifyPropertyChanged(String propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }
        }

        public TimeStateCategorizerConfigurationDlg()
        {
            this.InitializeComponent();
            this._DataGridView.AutoGenerateColumns = false;
            this._DataGridView.DataSource = _Rows;
        }

        private void ShowSelectStatesDialog(Row row)
        {
            using (StateTreeDlg dlg = new StateTreeDlg())
            {
                dlg.StateModelDefinition = this.StateModelDefinition;
                // The picker gets a copy, so cancelling it leaves the row's list untouched.
                dlg.StateValues = new List<ulong>(row.StateValues);

                if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    // On OK, the picker's list replaces the row's list. The notification makes the
                    // grid redraw the read-only States cell.
                    row.StateValues = dlg.StateValues;
                    row.FireNotifyPropertyChanged("States");
                }
            }

        }

        protected override void OnLoad(EventArgs e)
        {
            if (this.StateModelDefinition == null)
            {
                this.StateModelDefinition = null;
                return;
            }

            base.OnLoad(e);

            _Rows.Clear();
            TimeStateCategorizerFunctionBlock.ConfigurationClass config = new TimeStateCategorizerFunctionBlock.ConfigurationClass(this.Configuration);
            // Category labels start at 1, so three categories appear as 1, 2 and 3.
            int idx = 1;
            Row row;
            foreach (TimeStateCategorizerFunctionBlock.Category cat in config.Categories)
            {
                row = new Row();
                row.Index = idx++;
                row.Used = cat.Used;
                row.StateModelDefinition = this.StateModelDefinition;
                // The list is copied so that grid edits do not reach the parsed configuration
                // object.
                row.StateValues = new List<ulong>(cat.StateValues);
                _Rows.Add(row);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Cancel, Escape or any other result leaves Configuration exactly as it was passed in.
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                int idx = 0;
                // Built on the given configuration, so any setting not shown in the grid keeps its
                // value.
                TimeStateCategorizerFunctionBlock.ConfigurationClass config = new TimeStateCategorizerFunctionBlock.ConfigurationClass(this.Configuration);
                // idx moves through the categories in step with the rows. This works because the
                // same unchanged string is parsed here as in OnLoad, giving the same category
                // count and order.
                foreach (Row row in _Rows)
                {
                    config.Categories[idx].Used = row.Used;
                    config.Categories[idx].StateValues = new List<ulong>(row.StateValues);
                    ++idx;
                }
                this.Configuration = config.ToString();
            }

        }

        private void _DataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // RowIndex is -1 for the column header, so header clicks open nothing.
            if (e.RowIndex >= 0 &&
                e.ColumnIndex == _StateValuesColumn.Index)
            {
                Row row = (Row)_DataGridView.Rows[e.RowIndex].DataBoundItem;
                this.ShowSelectStatesDialog(row);
            }
        }

        private void _DataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A single click is enough on the button column, while the read-only text column needs
            // a double click; both paths open the same picker.
            if (e.RowIndex >= 0 &&
                e.ColumnIndex == _SelectStatesColumn.Index)
            {
                Row row = (Row)_DataGridView.Rows[e.RowIndex].DataBoundItem;
                this.ShowSelectStatesDialog(row);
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
            System.Windows.Forms.DataGridViewCellStyle indexCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this._DataGridView = new System.Windows.Forms.DataGridView();
            this._CancelButton = new System.Windows.Forms.Button();
            this._OkButton = new System.Windows.Forms.Button();
            this._IndexColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._EnabledColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this._StateValuesColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._SelectStatesColumn = new System.Windows.Forms.DataGridViewButtonColumn();
            ((System.ComponentModel.ISupportInitialize)(this._DataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // _DataGridView
            // 
            this._DataGridView.AllowUserToAddRows = false;
            this._DataGridView.AllowUserToDeleteRows = false;
            this._DataGridView.AllowUserToOrderColumns = true;
            this._DataGridView.AllowUserToResizeRows = false;
            this._DataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._DataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this._DataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this._DataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._IndexColumn,
            this._EnabledColumn,
            this._StateValuesColumn,
            this._SelectStatesColumn});
            this._DataGridView.Location = new System.Drawing.Point(8, 8);
            this._DataGridView.MultiSelect = false;
            this._DataGridView.Name = "_DataGridView";
            this._DataGridView.RowHeadersVisible = false;
            this._DataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this._DataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this._DataGridView.Size = new System.Drawing.Size(464, 336);
            this._DataGridView.TabIndex = 0;
            this._DataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this._DataGridView_CellMouseClick);
            this._DataGridView.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this._DataGridView_CellMouseDoubleClick);
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Location = new System.Drawing.Point(392, 352);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new System.Drawing.Size(80, 23);
            this._CancelButton.TabIndex = 2;
            this._CancelButton.Text = "&Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _OkButton
            // 
            this._OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._OkButton.Location = new System.Drawing.Point(304, 352);
            this._OkButton.Name = "_OkButton";
            this._OkButton.Size = new System.Drawing.Size(80, 23);
            this._OkButton.TabIndex = 1;
            this._OkButton.Text = "&OK";
            this._OkButton.UseVisualStyleBackColor = true;
            // 
            // _IndexColumn
            // 
            this._IndexColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._IndexColumn.DataPropertyName = "Index";
            indexCellStyle.BackColor = System.Drawing.SystemColors.Control;
            this._IndexColumn.DefaultCellStyle = indexCellStyle;
            this._IndexColumn.HeaderText = "Category";
            this._IndexColumn.Name = "_IndexColumn";
            this._IndexColumn.ReadOnly = true;
            this._IndexColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this._IndexColumn.Width = 74;
            // 
            // _EnabledColumn
            // 
            this._EnabledColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._EnabledColumn.DataPropertyName = "Used";
            this._EnabledColumn.FalseValue = "false";
            this._EnabledColumn.HeaderText = "Enabled";
            this._EnabledColumn.Name = "_EnabledColumn";
            this._EnabledColumn.TrueValue = "true";
            this._EnabledColumn.Width = 52;
            // 
            // _StateValuesColumn
            // 
            this._StateValuesColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._StateValuesColumn.DataPropertyName = "States";
            this._StateValuesColumn.HeaderText = "Required States";
            this._StateValuesColumn.Name = "_StateValuesColumn";
            this._StateValuesColumn.ReadOnly = true;
            // 
            // _SelectStatesColumn
            // 
            this._SelectStatesColumn.HeaderText = "";
            this._SelectStatesColumn.Name = "_SelectStatesColumn";
            this._SelectStatesColumn.Width = 30;
            // 
            // TimeStateCategorizerConfigurationDlg
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new System.Drawing.Size(482, 384);
            this.ControlBox = false;
            this.Controls.Add(this._DataGridView);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TimeStateCategorizerConfigurationDlg";
            this.ShowInTaskbar = false;
            this.Text = "Configuration";
            ((System.ComponentModel.ISupportInitialize)(this._DataGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
