/*
 * Shows a dialog with one grid row per statistic of a statistics function block. Each row lets the
 * user enable the statistic, choose how border values are processed, decide whether synthetic
 * border values are generated, and set a calculation type and a default value. OnLoad wraps each
 * CalculationConfiguration of the public Configuration in a Row, AverageRow or IntegralRow and
 * binds the list to the grid, so every edit is written into those configuration objects as it
 * happens. The Row setters call one another to keep the columns consistent. The grid's formatting
 * and painting handlers read the same Row flags to lock or blank cells.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System;
using Siemens.Industry.ProcessManagement.SharedCode.UI;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    /// <summary>
    /// The OK and Cancel buttons only set DialogResult; nothing is copied on close, because the
    /// rows have already written their values into Configuration.
    /// </summary>
    public class StatisticsFunctionBlockConfiguration : Form
    {
        /// Required designer variable.
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Pairs an enum value with its display text for the combo box columns, which use Value as
        /// ValueMember and Name as DisplayMember.
        /// </summary>
        private class ComboBoxItem<T>
        {
            private T _Value;
            private string _Name;

            public ComboBoxItem(T value, string name)
            {
                _Value = value;
                _Name = name;
            }

            public T Value
            {
                get { return _Value; }
            }

            public string Name
            {
                get { return _Name; }
            }

            /// <summary>
            /// Compares by Value only, so two items built separately for the same enum value are
            /// equal even if their names differ; GetHashCode hashes the same Value to match.
            /// </summary>
            public override bool Equals(Object obj)
            {
                ComboBoxItem<T> p = obj as ComboBoxItem<T>;

                if (p == null)
                    return false;
                else
                    return Value.Equals(p.Value);
            }

            public override int GetHashCode()
            {
                return Value.GetHashCode();
            }

            public override string ToString()
            {
                return _Name;
            }
        }

        /// <summary>
        /// Adapts one CalculationConfiguration to the grid: each property reads and writes Data and
        /// raises PropertyChanged with the property name that a column binds to, so the bound list
        /// refreshes the row.
        /// </summary>
        private class Row : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// Shared with Configuration, not copied, so the setters change the object the caller
            /// reads back.
            /// </summary>
            public readonly StatisticsFunctionBlock.CalculationConfiguration Data;
            /// <summary>
            /// When false the row can never turn GenerateBorderValues on, and the grid shows that
            /// cell read-only and paints it as a disabled check box.
            /// </summary>
            private bool _IsEnabledGenerateBorderValues = true;
            /// <summary>
            /// When false the grid makes the ProcessingType cell read-only; among the rows built in
            /// OnLoad only IntegralRow clears it.
            /// </summary>
            private bool _IsEnabledProcessingType = true;
            private string _Name;

            public Row(string name, StatisticsFunctionBlock.CalculationConfiguration data, bool isEnabledGenerateBorderValues)
            {
                _Name = name;
                Data = data;
                _IsEnabledGenerateBorderValues = isEnabledGenerateBorderValues;
            }

            public string Name
            {
                get { return _Name; }
            }

            public bool Enabled
            {
                get { return Data.Enabled; }
                set
                {
                    Data.Enabled = value;
                    FireNotifyPropertyChanged("Enabled");
                }
            }

            public virtual bool GenerateBorderValues
            {
                get { return Data.GenerateBorderValues; }
                set
                {
                    // The requested value is ANDed with the enabling flag, so on a row built with
                    // false, setting true stores false.
                    Data.GenerateBorderValues = value && _IsEnabledGenerateBorderValues;
                    FireNotifyPropertyChanged("GenerateBorderValues");

                    // Turning generation on forces ProcessingType to WithBorderValues when the
                    // current type shares no bit with it; this goes through the virtual setter, so
                    // AverageRow's rules run as well.
                    if (Data.GenerateBorderValues && (Data.ProcessingType & StatisticsFunctionBlock.ProcessingType.WithBorderValues) == 0)
                    {
                        this.ProcessingType = StatisticsFunctionBlock.ProcessingType.WithBorderValues;
                    }

                }
            }

            public bool IsEnabledGenerateBorderValues
            {
                get { return _IsEnabledGenerateBorderValues; }
                set
                {
                    _IsEnabledGenerateBorderValues = value;
                    // Raises the change for GenerateBorderValues rather than for this flag, so the
                    // grid re-formats and repaints the border value cell, whose read-only state
                    // and look depend on the flag.
                    FireNotifyPropertyChanged("GenerateBorderValues");
                }
            }

            public bool IsEnabledProcessingType
            {
                get { return _IsEnabledProcessingType; }
                set
                {
                    _IsEnabledProcessingType = value;
                    // Notifies ProcessingType for the same reason: the read-only state of that
                    // cell is derived from this flag.
                    FireNotifyPropertyChanged("ProcessingType");
                }
            }

            public virtual StatisticsFunctionBlock.ProcessingType ProcessingType
            {
                get { return Data.ProcessingType; }
                set
                {
                    Data.ProcessingType = value;
                    FireNotifyPropertyChanged("ProcessingType");

                    // Choosing NoBorderValues clears GenerateBorderValues, the reverse of the rule
                    // in that setter; the pair stops after one round because WithBorderValues and
                    // NoBorderValues are distinct values.
                    if (Data.ProcessingType == StatisticsFunctionBlock.ProcessingType.NoBorderValues && this.GenerateBorderValues)
                    {
                        this.GenerateBorderValues = false;
                    }
                }
            }

            public virtual StatisticsFunctionBlock.CalculationType CalculationType
            {
                get { return Data.CalculationType; }
                set
                {
                    Data.CalculationType = value;                    
                    FireNotifyPropertyChanged("CalculationType");
                }
            }

            /// <summary>
            /// Null means the row uses the column-wide calculation type list; OnLoad gives a cell
            /// its own list only when an override returns one.
            /// </summary>
            public virtual StatisticsFunctionBlock.CalculationType[] CalculationTypes()
            {
                return null;
            }

            public Double DefaultValue
            {
                get { return Data.DefaultValue; }
                set
                {
                    Data.DefaultValue = value;
                    FireNotifyPropertyChanged("DefaultValue");
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises nothing while no handler is attached, as is the case before the list is
            /// bound.
            /// </summary>
            protected void FireNotifyPropertyChanged(String propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Ties the average's calculation type to the border settings: Weighted needs border values
        /// both generated and processed on both sides, and leaving that state falls back to
        /// Unweighted.
        /// </summary>
        private class AverageRow : Row
        {
            public AverageRow(string name, StatisticsFunctionBlock.CalculationConfiguration data)
                : base(name, data, true)
            { }

            public override StatisticsFunctionBlock.CalculationType CalculationType
            {
                get
                {
                    return base.CalculationType;
                }

                set
                {
                    base.CalculationType = value;

                    // Trace from None: choosing Weighted sets base.GenerateBorderValues to true,
                    // and Row's logic moves ProcessingType to WithBorderValues through this
                    // class's override. The explicit assignment after that step ensures
                    // WithBorderValues even when the earlier type shared a bit with it.
                    if (base.CalculationType == StatisticsFunctionBlock.CalculationType.Weighted)
                    {
                        base.GenerateBorderValues = true;
                        this.ProcessingType = StatisticsFunctionBlock.ProcessingType.WithBorderValues;
                    }
                }
            }

            public override StatisticsFunctionBlock.ProcessingType ProcessingType
            {
                get
                {
                    return base.ProcessingType;
                }

                set
                {
                    base.ProcessingType = value;

                    // Any type other than WithBorderValues, for example Left, resets the
                    // calculation type to Unweighted. The reset writes through base, so this
                    // class's CalculationType setter is not re-entered.
                    if (base.ProcessingType != StatisticsFunctionBlock.ProcessingType.WithBorderValues)
                    {
                        base.CalculationType = StatisticsFunctionBlock.CalculationType.Unweighted;
                    }
                }
            }

            public override bool GenerateBorderValues
            {
                get
                {
                    return base.GenerateBorderValues;
                }

                set
                {
                    base.GenerateBorderValues = value;

                    // Clearing generation, whether directly or through Row's ProcessingType setter
                    // choosing NoBorderValues, also drops the average back to Unweighted.
                    if (!base.GenerateBorderValues)
                    {
                        base.CalculationType = StatisticsFunctionBlock.CalculationType.Unweighted;
                    }
                }
            }

            /// <summary>
            /// Narrows this row's calculation type cell to Unweighted and Weighted, leaving out
            /// NotApplicable.
            /// </summary>
            public override StatisticsFunctionBlock.CalculationType[] CalculationTypes()
            {
                return new StatisticsFunctionBlock.CalculationType[] {
                    StatisticsFunctionBlock.CalculationType.Unweighted, StatisticsFunctionBlock.CalculationType.Weighted
                };
            }
        }

        /// <summary>
        /// Gives the grid the properties of Row itself, so one descriptor serves every row type
        /// (Mono's binding would otherwise take them from the first row, an AverageRow).
        /// </summary>
        private class RowList : BindingList<Row>, ITypedList
        {
            public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
            {
                return TypeDescriptor.GetProperties(typeof(Row));
            }

            public string GetListName(PropertyDescriptor[] listAccessors)
            {
                return "";
            }
        }

        /// <summary>
        /// Border value generation and the processing type are fixed for the integral: both flags
        /// end up false, so the grid locks those cells and paints the check box as disabled.
        /// </summary>
        private class IntegralRow : Row
        {
            public IntegralRow(string name, StatisticsFunctionBlock.CalculationConfiguration data)
                : base(name, data, false)
            {
                // The base constructor already stored false here; assigning again only raises a
                // notification, and nothing listens yet.
                this.IsEnabledGenerateBorderValues = false;
                this.IsEnabledProcessingType = false;
            }

            public override bool GenerateBorderValues
            {
                get
                {
                    return base.GenerateBorderValues;
                }

                set
                {
                    value = true;
                }
            }
        }

        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.Button _OkButton;
        private System.Windows.Forms.DataGridView _DataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn _NameColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn _EnabledColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn _ProcessingColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn _BorderValuesColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn _CalculationTypeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn _DefaultValueColumn;

        /// <summary>
        /// Read by OnLoad to build the rows and then edited in place by them; a caller that wants
        /// to supply other values must assign this before the form loads.
        /// </summary>
        public StatisticsFunctionBlock.ConfigurationClass Configuration = new StatisticsFunctionBlock.ConfigurationClass();

        public StatisticsFunctionBlockConfiguration()
        {
            InitializeComponent();

            // The column-wide list includes NotApplicable so that every stored calculation type
            // has a matching item; rows offering a narrower list get their own cell in OnLoad.
            _CalculationTypeColumn.DataSource = GetComboBoxItems(new StatisticsFunctionBlock.CalculationType[] {
                    StatisticsFunctionBlock.CalculationType.NotApplicable,
                    StatisticsFunctionBlock.CalculationType.Unweighted,
                    StatisticsFunctionBlock.CalculationType.Weighted,
                });
            _CalculationTypeColumn.ValueMember = "Value";
            _CalculationTypeColumn.DisplayMember = "Name";

            // The processing types are the same for every row, so one list serves the whole
            // column.
            _ProcessingColumn.DataSource = GetComboBoxItems(new StatisticsFunctionBlock.ProcessingType[] {
                    StatisticsFunctionBlock.ProcessingType.NoBorderValues,
                    StatisticsFunctionBlock.ProcessingType.WithLeftBorderValues,
                    StatisticsFunctionBlock.ProcessingType.WithRightBorderValues,
                    StatisticsFunctionBlock.ProcessingType.WithBorderValues,
                });
            _ProcessingColumn.ValueMember = "Value";
            _ProcessingColumn.DisplayMember = "Name";

            // The helper behaviours are attached after InitializeComponent, once the grid and its
            // columns exist.
            DataGridViewHelper.AutoCloseComboBoxCell(_DataGridView);
            DataGridViewHelper.AutoEndEdit(_DataGridView, _BorderValuesColumn);
            DataGridViewHelper.RegisterCopyCellAcceleratorUpAndDown(_DataGridView);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Row order here becomes the grid's row order. For plain rows the third argument
            // decides whether synthetic border values may be generated: Maximum, Minimum and Range
            // may; N, StdDev, Sum and Variance may not.
            var list = new RowList();
            list.Add(new AverageRow("Average", Configuration.AvgCalculation));
            list.Add(new IntegralRow("Integral", Configuration.IntegralCalculation));
            list.Add(new Row("Maximum", Configuration.MaxCalculation, true));
            list.Add(new Row("Minimum", Configuration.MinCalculation, true));
            list.Add(new Row("N", Configuration.NCalculation, false));
            list.Add(new Row("Range", Configuration.RangeCalculation, true));
            list.Add(new Row("StdDev", Configuration.StdDevCalculation, false));
            list.Add(new Row("Sum", Configuration.SumCalculation, false));
            list.Add(new Row("Variance", Configuration.VarianceCalculation, false));

            // Set before binding so the grid keeps only the designer columns, each bound by
            // DataPropertyName, instead of adding a column for every Row property.
            _DataGridView.AutoGenerateColumns = false;
            _DataGridView.DataSource = list;

            foreach (DataGridViewRow rowItem in _DataGridView.Rows)
            {
                Row rowData = (Row) rowItem.DataBoundItem;
                
                // Only rows whose CalculationTypes returns a list (here the AverageRow) get a
                // cloned combo cell that uses that list as its own data source and replaces the
                // row's cell; the other rows keep the column's full list.
                if (rowData.CalculationTypes() != null)
                {
                    DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)rowItem.Cells[_CalculationTypeColumn.Index];
                    cell = (DataGridViewComboBoxCell)cell.Clone();
                    cell.DataSource = GetComboBoxItems(rowData.CalculationTypes());                    
                    rowItem.Cells[_CalculationTypeColumn.Index] = cell;
                }
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        private void _DataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
        }

        private void _DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The bounds check skips header cells, whose RowIndex is negative.
            if (e.RowIndex >= 0 && e.RowIndex < _DataGridView.Rows.Count)
            {
                Row row = (Row)_DataGridView.Rows[e.RowIndex].DataBoundItem;
                DataGridViewCell cell = _DataGridView[e.ColumnIndex, e.RowIndex];

                if (e.ColumnIndex == _BorderValuesColumn.Index)
                {
                    cell.ReadOnly = !row.IsEnabledGenerateBorderValues;
                }
                else if (e.ColumnIndex == _ProcessingColumn.Index)
                {
                    cell.ReadOnly = !row.IsEnabledProcessingType;
                }
                else if (e.ColumnIndex == _CalculationTypeColumn.Index)
                {
                    // NotApplicable marks a statistic without calculation types, so its cell
                    // becomes read-only; CellPainting also blanks it.
                    cell.ReadOnly = row.Data.CalculationType == StatisticsFunctionBlock.CalculationType.NotApplicable;
                }
            }
        }

        private void _DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex >= 0 && e.RowIndex < _DataGridView.Rows.Count)
            {
                Row row = (Row)_DataGridView.Rows[e.RowIndex].DataBoundItem;

                // Draws the check box in a disabled state so a locked cell looks locked, centred
                // in the cell. For example, a 184 px wide cell at X 0 with a 13 px glyph gives
                // (184 - 13) / 2 = 85.5, truncated to X 85.
                if (e.ColumnIndex == _BorderValuesColumn.Index && row.IsEnabledGenerateBorderValues == false)
                {
                    e.PaintBackground(e.ClipBounds, true);

                    System.Windows.Forms.VisualStyles.CheckBoxState state = (row.GenerateBorderValues)
                        ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled
                        : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled;

                    Size s = CheckBoxRenderer.GetGlyphSize(e.Graphics, state);
                    Point p = new Point();
                    p.X = (int)(e.CellBounds.X + ((e.CellBounds.Width - s.Width) / 2.0));
                    p.Y = (int)(e.CellBounds.Y + ((e.CellBounds.Height - s.Height) / 2.0));

                    System.Windows.Forms.CheckBoxRenderer.DrawCheckBox(e.Graphics, p, state);

                    // Handled stops the grid from painting its own content over this drawing.
                    e.Handled = true;
                }

                // Fills the cell with its normal or selected background, so no combo box is drawn
                // for NotApplicable rows.
                if (e.ColumnIndex == _CalculationTypeColumn.Index && row.Data.CalculationType == StatisticsFunctionBlock.CalculationType.NotApplicable)
                {
                    System.Drawing.Color c = ((e.State & DataGridViewElementStates.Selected) != 0)
                        ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor;

                    using (System.Drawing.Brush b = new System.Drawing.SolidBrush(c))
                    {
                        e.Graphics.FillRectangle(b, e.CellBounds);
                    }

                    e.PaintBackground(e.ClipBounds, true);

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Maps each calculation type to its display text; any value outside the three handled
        /// throws ArgumentException and stops the list from being built.
        /// </summary>
        private ComboBoxItem<StatisticsFunctionBlock.CalculationType> GetComboBoxItem(StatisticsFunctionBlock.CalculationType t)
        {
            switch (t)
            {
                case StatisticsFunctionBlock.CalculationType.NotApplicable:
                    return new ComboBoxItem<StatisticsFunctionBlock.CalculationType>(t, "");

                case StatisticsFunctionBlock.CalculationType.Weighted:
                    return new ComboBoxItem<StatisticsFunctionBlock.CalculationType>(t, "Weighted");

                case StatisticsFunctionBlock.CalculationType.Unweighted:
                    return new ComboBoxItem<StatisticsFunctionBlock.CalculationType>(t, "Unweighted");

                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Keeps the order of the sequence passed in, which becomes the drop-down order.
        /// </summary>
        private List<ComboBoxItem<StatisticsFunctionBlock.CalculationType>> GetComboBoxItems(IEnumerable<StatisticsFunctionBlock.CalculationType> e)
        {
            List<ComboBoxItem<StatisticsFunctionBlock.CalculationType>> list = new List<ComboBoxItem<StatisticsFunctionBlock.CalculationType>>();
            foreach (var t in e)
            {
                list.Add(GetComboBoxItem(t));
            }
            return list;
        }


        /// <summary>
        /// Gives each processing type its drop-down text, for example WithBorderValues shows as
        /// Left and Right; unknown values throw ArgumentException.
        /// </summary>
        private ComboBoxItem<StatisticsFunctionBlock.ProcessingType> GetComboBoxItem(StatisticsFunctionBlock.ProcessingType t)
        {
            switch (t)
            {
                case StatisticsFunctionBlock.ProcessingType.NoBorderValues:
                    return new ComboBoxItem<StatisticsFunctionBlock.ProcessingType>(t, "None");

                case StatisticsFunctionBlock.ProcessingType.WithLeftBorderValues:
                    return new ComboBoxItem<StatisticsFunctionBlock.ProcessingType>(t, "Left");

                case StatisticsFunctionBlock.ProcessingType.WithRightBorderValues:
                    return new ComboBoxItem<StatisticsFunctionBlock.ProcessingType>(t, "Right");

                case StatisticsFunctionBlock.ProcessingType.WithBorderValues:
                    return new ComboBoxItem<StatisticsFunctionBlock.ProcessingType>(t, "Left and Right");

                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Same as the calculation type overload; C# picks the overload by the element type of the
        /// sequence.
        /// </summary>
        private List<ComboBoxItem<StatisticsFunctionBlock.ProcessingType>> GetComboBoxItems(IEnumerable<StatisticsFunctionBlock.ProcessingType> e)
        {
            List<ComboBoxItem<StatisticsFunctionBlock.ProcessingType>> list = new List<ComboBoxItem<StatisticsFunctionBlock.ProcessingType>>();
            foreach (var t in e)
            {
                list.Add(GetComboBoxItem(t));
            }
            return list;
        }

        private void _DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
        }

        /// <summary>
        /// Disposes the designer's component container when there is one, then lets the base class
        /// dispose the form and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        //
        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        //
        private void InitializeComponent()
        {
            this._CancelButton = new System.Windows.Forms.Button();
            this._OkButton = new System.Windows.Forms.Button();
            this._DataGridView = new System.Windows.Forms.DataGridView();
            this._NameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._EnabledColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this._ProcessingColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this._BorderValuesColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this._CalculationTypeColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this._DefaultValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this._DataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Location = new System.Drawing.Point(548, 310);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new System.Drawing.Size(80, 23);
            this._CancelButton.TabIndex = 5;
            this._CancelButton.Text = "&Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _OkButton
            // 
            this._OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._OkButton.Location = new System.Drawing.Point(460, 310);
            this._OkButton.Name = "_OkButton";
            this._OkButton.Size = new System.Drawing.Size(80, 23);
            this._OkButton.TabIndex = 4;
            this._OkButton.Text = "&OK";
            this._OkButton.UseVisualStyleBackColor = true;
            // 
            // _DataGridView
            // 
            this._DataGridView.AllowUserToAddRows = false;
            this._DataGridView.AllowUserToDeleteRows = false;
            this._DataGridView.AllowUserToResizeRows = false;
            this._DataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._DataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this._DataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this._DataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._NameColumn,
            this._EnabledColumn,
            this._ProcessingColumn,
            this._BorderValuesColumn,
            this._CalculationTypeColumn,
            this._DefaultValueColumn});
            this._DataGridView.Location = new System.Drawing.Point(8, 8);
            this._DataGridView.Name = "_DataGridView";
            this._DataGridView.RowHeadersVisible = false;
            this._DataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._DataGridView.Size = new System.Drawing.Size(620, 294);
            this._DataGridView.TabIndex = 6;
            this._DataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this._DataGridView_CellFormatting);
            this._DataGridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this._DataGridView_RowsAdded);
            this._DataGridView.CellPainting += new DataGridViewCellPaintingEventHandler(this._DataGridView_CellPainting);
            this._DataGridView.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this._DataGridView_DataBindingComplete);
            // 
            // _NameColumn
            // 
            this._NameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._NameColumn.DataPropertyName = "Name";
            this._NameColumn.HeaderText = "Name";
            this._NameColumn.Name = "_NameColumn";
            this._NameColumn.ReadOnly = true;
            this._NameColumn.Width = 60;
            // 
            // _EnabledColumn
            // 
            this._EnabledColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._EnabledColumn.DataPropertyName = "Enabled";
            this._EnabledColumn.HeaderText = "Enabled";
            this._EnabledColumn.Name = "_EnabledColumn";
            this._EnabledColumn.Width = 52;
            // 
            // _ProcessingColumn
            // 
            this._ProcessingColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._ProcessingColumn.DataPropertyName = "ProcessingType";
            this._ProcessingColumn.HeaderText = "Process Border Values";
            this._ProcessingColumn.Name = "_ProcessingColumn";
            this._ProcessingColumn.Width = 120;
            // 
            // _BorderValuesColumn
            // 
            this._BorderValuesColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._BorderValuesColumn.DataPropertyName = "GenerateBorderValues";
            this._BorderValuesColumn.HeaderText = "Synthetic Values on Interval Borders";
            this._BorderValuesColumn.Name = "_BorderValuesColumn";
            this._BorderValuesColumn.Width = 184;
            // 
            // _CalculationTypeColumn
            // 
            this._CalculationTypeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._CalculationTypeColumn.DataPropertyName = "CalculationType";
            this._CalculationTypeColumn.HeaderText = "Calculation Type";
            this._CalculationTypeColumn.Name = "_CalculationTypeColumn";
            this._CalculationTypeColumn.Width = 92;
            // 
            // _DefaultValueColumn
            // 
            this._DefaultValueColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._DefaultValueColumn.DataPropertyName = "DefaultValue";
            this._DefaultValueColumn.HeaderText = "Default Value";
            this._DefaultValueColumn.Name = "_DefaultValueColumn";
            this._DefaultValueColumn.Width = 96;
            // 
            // StatisticsFunctionBlockConfiguration
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new System.Drawing.Size(637, 339);
            this.ControlBox = false;
            this.Controls.Add(this._DataGridView);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._OkButton);
            this.Name = "StatisticsFunctionBlockConfiguration";
            this.ShowInTaskbar = false;
            this.Text = "Configuration";
            ((System.ComponentModel.ISupportInitialize)(this._DataGridView)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
