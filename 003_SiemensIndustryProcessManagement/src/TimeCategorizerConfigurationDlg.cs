/*
 * Lets the user edit the Time Categorizer configuration string as a grid with one row per
 * category. On load, the Configuration string is parsed into categories, and each one becomes a
 * bindable Row holding a 1-based index, an enabled flag and a range parser. The grid is bound to
 * that list of rows. When the dialog closes with OK, a fresh configuration is reset, filled from
 * the rows in order and serialized back into Configuration. Callers set Configuration before
 * showing the dialog and read it after an OK close.
 */
namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Forms;


    /// <summary>
    /// A dialog for configurationg the Time Categorizer function block
    /// </summary>
    public class TimeCategorizerConfigurationDlg : Form
    {
        private IContainer components = null;
        private Button _OkButton;
        private Button _CancelButton;
        private DataGridView _DataGridView;
        private DataGridViewTextBoxColumn _IndexColumn;
        private DataGridViewCheckBoxColumn _EnabledColumn;
        private DataGridViewTextBoxColumn _RangeDefinitionValueColumn;

        /// <summary>
        /// Returns the configuration when the dialog was closed with "Ok"
        /// </summary>
        public string Configuration = string.Empty;

        public TimeCategorizerConfigurationDlg()
        {
            this.InitializeComponent();
            // Only the three designer columns are shown, each bound through its DataPropertyName,
            // so no extra columns are generated from Row's properties.
            this._DataGridView.AutoGenerateColumns = false;
            this._DataGridView.DataSource = this._Rows;
        }

        private readonly BindingList<Row> _Rows = new BindingList<Row>();

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Clearing first stops rows from an earlier load from piling up if the dialog is
            // loaded again.
            this._Rows.Clear();

            var configData = new TimeCategorizerFunctionBlock.ConfigurationClass(Configuration);

            // The displayed category number is 1-based, so the third category shows 3.
            var index = 1;
            foreach (TimeCategorizerFunctionBlock.Category category in configData.Categories)
            {
                var row = new Row();
                row.Index = index++;
                row.Used = category.Used;
                row.RangeParser = category.RangeParser;
                this._Rows.Add(row);
            }

        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (DialogResult == DialogResult.OK)
            {
                var index = 0;
                var configData = new TimeCategorizerFunctionBlock.ConfigurationClass();
                // Rows are copied back by position, so row k fills Categories[k] and each row
                // returns to the category it was loaded from.
                configData.Reset();
                foreach (var row in this._Rows)
                {
                    configData.Categories[index].Used = row.Used;
                    configData.Categories[index].RangeParser = row.RangeParser;
                    index++;
                }
                // Configuration is replaced only on OK; on Cancel it keeps the value the caller
                // set.
                this.Configuration = configData.ToString();
            }
        }

        private void _DataGridView_DataError(
            object sender, 
            DataGridViewDataErrorEventArgs e)
        {
            // Any exception raised while the grid commits a cell, for example if Parse throws in
            // the RangeDefinition setter, is swallowed, and the failed operation is cancelled.
            e.ThrowException = false;
            e.Cancel = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var dataGridViewCellStyle = new DataGridViewCellStyle();
            this._OkButton = new System.Windows.Forms.Button();
            this._CancelButton = new System.Windows.Forms.Button();
            this._DataGridView = new System.Windows.Forms.DataGridView();
            this._IndexColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._EnabledColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this._RangeDefinitionValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this._DataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // _OkButton
            // 
            this._OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._OkButton.Location = new System.Drawing.Point(280, 416);
            this._OkButton.Name = "_OkButton";
            this._OkButton.Size = new System.Drawing.Size(80, 23);
            this._OkButton.TabIndex = 1;
            this._OkButton.Text = "&OK";
            this._OkButton.UseVisualStyleBackColor = true;
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Location = new System.Drawing.Point(368, 416);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new System.Drawing.Size(80, 23);
            this._CancelButton.TabIndex = 2;
            this._CancelButton.Text = "&Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _DataGridView
            // 
            this._DataGridView.AllowUserToAddRows = false;
            this._DataGridView.AllowUserToDeleteRows = false;
            this._DataGridView.AllowUserToOrderColumns = true;
            this._DataGridView.AllowUserToResizeRows = false;
            this._DataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this._DataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this._DataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._IndexColumn,
            this._EnabledColumn,
            this._RangeDefinitionValueColumn});
            this._DataGridView.Location = new System.Drawing.Point(8, 8);
            this._DataGridView.MultiSelect = false;
            this._DataGridView.Name = "_DataGridView";
            this._DataGridView.RowHeadersVisible = false;
            this._DataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this._DataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this._DataGridView.Size = new System.Drawing.Size(440, 400);
            this._DataGridView.TabIndex = 0;
            this._DataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this._DataGridView_DataError);
            // 
            // _IndexColumn
            // 
            this._IndexColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._IndexColumn.DataPropertyName = "Index";
            dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.Control;
            this._IndexColumn.DefaultCellStyle = dataGridViewCellStyle;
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
            // _RangeDefinitionValueColumn
            // 
            this._RangeDefinitionValueColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._RangeDefinitionValueColumn.DataPropertyName = "RangeDefinition";
            this._RangeDefinitionValueColumn.HeaderText = "Range Definition";
            this._RangeDefinitionValueColumn.Name = "_RangeDefinitionValueColumn";
            // 
            // TimeCategorizerConfigurationDlg
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new System.Drawing.Size(453, 448);
            this.ControlBox = false;
            this.Controls.Add(this._DataGridView);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TimeCategorizerConfigurationDlg";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Configuration";
            ((System.ComponentModel.ISupportInitialize)(this._DataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// One grid line per category. The grid binds to Index, Used and RangeDefinition;
        /// RangeParser is a field, so the grid only sees it through RangeDefinition.
        /// </summary>
        private class Row : INotifyPropertyChanged
        {
            public int Index
            {
                get;
                set;
            }

            public bool Used
            {
                get;
                set;
            }

            public RangeParser RangeParser = new RangeParser();

            /// <summary>
            /// The range definition displayed in the data grid view
            /// </summary>
            public string RangeDefinition
            {
                get
                {
                    // The current culture is used both here and when parsing, so the text shown
                    // can be parsed back.
                    return this.RangeParser.ToString(CultureInfo.CurrentCulture);
                }
                set
                {
                    // The replacement parser is assigned only after Parse returns, so if Parse
                    // throws, the row keeps its old parser.
                    var rangeParser = new RangeParser();
                    rangeParser.Parse(value, CultureInfo.CurrentCulture);
                    this.RangeParser = rangeParser;
                    // Raising the event lets the bound grid refresh the cell with the parser's own
                    // formatting of the entered text.
                    FireNotifyPropertyChanged ("RangeDefinition");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void FireNotifyPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
