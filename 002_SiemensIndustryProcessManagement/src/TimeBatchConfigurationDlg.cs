/*
 * Edits a TimeBatchConfiguration in a modal WinForms dialog. OnLoad copies _Value into the
 * controls, and OnClosed writes the controls back into that same object only when the dialog ends
 * with OK. In between, each user edit regenerates sample names through PmqNameFormatter and then
 * calls SetControlStates, so the OK button stays disabled while either pattern fails to format.
 * Programmatic updates raise the _SuppressEvents counter so the handlers skip re-entrant work.
 * Month and day names live in BindingLists shown in two grids; the day grid lists Monday first,
 * while the stored arrays are indexed by DayOfWeek, so Sunday is at index 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks
{
    internal class TimeBatchConfigurationDlg : System.Windows.Forms.Form
    {
        private RadioButton _DayIntervalRadioButton;
        private GroupBox _IntervalGroupBox;
        private RadioButton _MonthIntervalRadioButton;
        private RadioButton _WeekIntervalRadioButton;
        private GroupBox _BatchStartGroupBox;
        private CheckBox _UtcCheckBox;
        private NumericUpDown _OffsetUpDown;
        private Label _OffsetLabel;
        private GroupBox _PatternGroupBox;
        private TextBox _JobNameSampleTextBox;
        private TextBox _JobNamePatternTextBox;
        private Label _JobNamePatternLabel;
        private TextBox _BatchNameSampleTextBox;
        private TextBox _BatchNamePatternTextBox;
        private Label _BatchNamePatternLabel;
        private Button _OkButton;
        private Button _CancelButton;
        private Button _JobNameExpressionButton;
        private Button _BatchNameExpressionButton;
        private GroupBox _MonthNamesGroupBox;
        private DataGridView _MonthNamesDataGridView;
        private GroupBox _DayNamesGroupBox;
        private DataGridView _DayNamesDataGridView;
        private DataGridViewTextBoxColumn _MonthTitleColumn;
        private DataGridViewTextBoxColumn _MonthNameColumn;
        private DataGridViewTextBoxColumn _DayTitleColumn;
        private DataGridViewTextBoxColumn _DayNameColumn;
        private ToolTip _ToolTip;
        /// <summary>
        /// Starts as an empty configuration so the dialog works even if Value is never set;
        /// OnClosed mutates this instance in place.
        /// </summary>
        private TimeBatchConfiguration _Value = new TimeBatchConfiguration();
        /// <summary>
        /// A counter rather than a flag, so nested guarded sections (OnLoad calling the Update
        /// methods) do not lift the guard early; handlers act only when it is zero.
        /// </summary>
        private int _SuppressEvents = 0;
        private ContextMenuStrip _PlaceHolderContextMenu;
        private RadioButton _ShiftIntervalRadioButton;
        private GroupBox _BatchEndGroupBox;
        private NumericUpDown _MaxWaitUpDown;
        private CheckBox _MaxWaitCheckBox;
        /// <summary>
        /// Grid rows: Title is a read-only English label and Name is the editable value that gets
        /// written back.
        /// </summary>
        private BindingList<Row> _MonthList = new BindingList<Row>();
        private BindingList<Row> _DayList = new BindingList<Row>();
        /// <summary>
        /// Target for placeholder insertion, set by the Enter events or by the expression buttons;
        /// null until one of those happens.
        /// </summary>
        private TextBox _LastPatternTextBox = null;
        /// <summary>
        /// Both flags start true and are cleared by a failed format, and SetControlStates ANDs them
        /// to enable OK.
        /// </summary>
        private bool _BatchNamePatternValid = true;
        private bool _JobNamePatternValid = true;

        public TimeBatchConfigurationDlg()
        {
            InitializeComponent();

            // With auto-generation off, only the designer columns appear, bound by
            // DataPropertyName to Row.Title and Row.Name.
            _MonthNamesDataGridView.AutoGenerateColumns = false;
            _MonthNamesDataGridView.DataSource = _MonthList;
            _DayNamesDataGridView.AutoGenerateColumns = false;
            _DayNamesDataGridView.DataSource = _DayList;

            // Each menu item's Name holds the literal token that gets inserted, while its Text is
            // only the caption.
            ToolStripItem item;
            item = _PlaceHolderContextMenu.Items.Add("Day");
            item.Name = "@d@";
            AddPlaceHolderToTitle(item);
            item = _PlaceHolderContextMenu.Items.Add("Day (2-digits)");
            item.Name = "@dd@";
            AddPlaceHolderToTitle(item);
            item = _PlaceHolderContextMenu.Items.Add("Day name");
            item.Name = "@ddd@";
            AddPlaceHolderToTitle(item);
            item = _PlaceHolderContextMenu.Items.Add("Month");
            item.Name = "@M@";
            AddPlaceHolderToTitle(item);
            item = _PlaceHolderContextMenu.Items.Add("Month (2-digits)");
            item.Name = "@MM@";
            AddPlaceHolderToTitle(item);
            item = _PlaceHolderContextMenu.Items.Add("Month name");
            item.Name = "@MMM@";
            AddPlaceHolderToTitle(item);
            item = _PlaceHolderContextMenu.Items.Add("Year (2-digits)");
            item.Name = "@yy@";
            AddPlaceHolderToTitle(item);
            item = _PlaceHolderContextMenu.Items.Add("Year (4-digits)");
            item.Name = "@yyyy@";
            AddPlaceHolderToTitle(item);
            item = _PlaceHolderContextMenu.Items.Add("Week");
            item.Name = "@w@";
            AddPlaceHolderToTitle(item);
            item = _PlaceHolderContextMenu.Items.Add("Week (2-digits)");
            item.Name = "@ww@";
            AddPlaceHolderToTitle(item);
            item = _PlaceHolderContextMenu.Items.Add("Hour");
            item.Name = "@H@";
            AddPlaceHolderToTitle(item);
            item = _PlaceHolderContextMenu.Items.Add("Hour (2-digits)");
            item.Name = "@HH@";
            AddPlaceHolderToTitle(item);
            item = _PlaceHolderContextMenu.Items.Add("Minute");
            item.Name = "@m@";
            AddPlaceHolderToTitle(item);
            item = _PlaceHolderContextMenu.Items.Add("Minute (2-digits)");
            item.Name = "@mm@";
            AddPlaceHolderToTitle(item);
            item = _PlaceHolderContextMenu.Items.Add("Shift Name");
            item.Name = "@Shift@";
            AddPlaceHolderToTitle(item);
        }

        /// <summary>
        /// Must be set before the form loads, because OnLoad reads it; after an OK close the same
        /// object holds the edited values.
        /// </summary>
        public TimeBatchConfiguration Value
        {
            get
            {
                return _Value;
            }

            set
            {
                _Value = value;
            }
        }

        private void AddPlaceHolderToTitle(ToolStripItem item)
        {
            item.Text = string.Format("{0} - {1}", item.Name, item.Text);
        }

        /// <summary>
        /// Formats the pattern against the current time with the fixed shift name "Day-Shift" and
        /// the edited names. On success it shows the result and clears the error styling; any
        /// exception turns the box red, puts the message in the tooltip and marks the pattern
        /// invalid.
        /// </summary>
        private void UpdateBatchNameSample()
        {
            _SuppressEvents++;

            try
            {
                string sBatchName = PmqNameFormatter.Format(
                    DateTime.Now,
                    "Day-Shift",
                    _ShiftIntervalRadioButton.Checked,
                    _BatchNamePatternTextBox.Text,
                    CultureInfo.CurrentCulture,
                    GetDayNames(),
                    GetMonthNames());
                _BatchNameSampleTextBox.Text = sBatchName;
                // Color.Empty restores the control's default background after an earlier red error
                // state.
                _BatchNamePatternTextBox.BackColor = Color.Empty;
                _ToolTip.SetToolTip(_BatchNamePatternTextBox, "");
                _BatchNamePatternValid = true;
            }
            catch (Exception e)
            {
                _BatchNamePatternTextBox.BackColor = Color.Red;
                _ToolTip.SetToolTip(_BatchNamePatternTextBox, e.Message);
                _BatchNamePatternValid = false;
            }

            _SuppressEvents--;
        }

        /// <summary>
        /// Mirrors UpdateBatchNameSample for the job name pattern and its own validity flag.
        /// </summary>
        private void UpdateJobNameSample()
        {
            _SuppressEvents++;

            try
            {
                string sJobName = PmqNameFormatter.Format(
                    DateTime.Now,
                    "Day-Shift",
                    _ShiftIntervalRadioButton.Checked,
                    _JobNamePatternTextBox.Text,
                    CultureInfo.CurrentCulture,
                    GetDayNames(),
                    GetMonthNames());
                _JobNameSampleTextBox.Text = sJobName;
                _JobNamePatternTextBox.BackColor = Color.Empty;
                _ToolTip.SetToolTip(_JobNamePatternTextBox, "");
                _JobNamePatternValid = true;
            }
            catch (Exception e)
            {
                _JobNamePatternTextBox.BackColor = Color.Red;
                _ToolTip.SetToolTip(_JobNamePatternTextBox, e.Message);
                _JobNamePatternValid = false;
            }

            _SuppressEvents--;
        }

        /// <summary>
        /// Copies the Name of each row in display order, so index 0 is January when the list was
        /// loaded from a twelve-entry array.
        /// </summary>
        private string[] GetMonthNames()
        {
            string[] ret = new string[_MonthList.Count];
            for (int i = 0; i < _MonthList.Count; i++)
                ret[i] = _MonthList[i].Name;
            return ret;
        }

        /// <summary>
        /// Reverses the rotation done in OnLoad. With seven rows, row 0 (Monday) goes to index 1,
        /// row 5 (Saturday) to index 6 and row 6 (Sunday) to index 0, which yields an array indexed
        /// by DayOfWeek.
        /// </summary>
        private string[] GetDayNames()
        {
            string[] ret = new string[_DayList.Count];
            for (int i = 0; i < _DayList.Count; i++)
            {
                int idx = (i + 1) % 7;
                ret[idx] = _DayList[i].Name;
            }
            return ret;
        }

        private void AddPlaceHolder(TextBox textBox, string placeHolder)
        {
            string s = textBox.Text;
            string before = s.Substring(0, textBox.SelectionStart);
            string after = s.Substring(textBox.SelectionStart + textBox.SelectionLength);
            string newText = before + placeHolder + after;
            textBox.Text = newText;
            textBox.Focus();
            textBox.Select(before.Length + placeHolder.Length, 0);
        }

        /// <summary>
        /// The start settings do not apply to shift batches, the wait value only matters when its
        /// box is ticked, and OK requires both patterns to format without error.
        /// </summary>
        private void SetControlStates()
        {
            _BatchStartGroupBox.Enabled = !_ShiftIntervalRadioButton.Checked;
            _MaxWaitUpDown.Enabled = _MaxWaitCheckBox.Checked;
            _OkButton.Enabled = _BatchNamePatternValid && _JobNamePatternValid;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Titles come from the fixed en-US culture, so the label column reads the same
            // whatever the user's locale is.
            CultureInfo ci = CultureInfo.CreateSpecificCulture("en-US");

            _SuppressEvents++;

            // If Interval matches none of the four values, no radio button is checked, and
            // OnClosed then leaves Interval unchanged.
            _DayIntervalRadioButton.Checked = _Value.Interval == TimeBatchInterval.Day;
            _WeekIntervalRadioButton.Checked = _Value.Interval == TimeBatchInterval.Week;
            _MonthIntervalRadioButton.Checked = _Value.Interval == TimeBatchInterval.Month;
            _ShiftIntervalRadioButton.Checked = _Value.Interval == TimeBatchInterval.Shift;
            _UtcCheckBox.Checked = _Value.UseUtc;
            // A NumericUpDown throws ArgumentOutOfRangeException for a value outside its Minimum
            // and Maximum, which the designer sets to plus or minus 312480 here.
            _OffsetUpDown.Value = (decimal)_Value.Offset;
            _MaxWaitCheckBox.Checked = _Value.MaxWaitSeconds > 0;
            // Zero means no limit. The check box carries that state, and the up-down shows at
            // least 1 so that it starts from a usable value when enabled.
            _MaxWaitUpDown.Value = (decimal)Math.Max(1, _Value.MaxWaitSeconds);
            _BatchNamePatternTextBox.Text = _Value.BatchNamePattern;
            _JobNamePatternTextBox.Text = _Value.JobNamePattern;
            for (int i = 0; i < _Value.MonthNames.Length; i++)
            {
                Row row = new Row(ci.DateTimeFormat.GetMonthName(i + 1), _Value.MonthNames[i]);
                _MonthList.Add(row);
            }
            for (int i = 0; i < _Value.DayNames.Length; i++)
            {
                // Rotates the rows so the grid starts at Monday. Row i shows DayOfWeek (i+1)%7 and
                // its stored name, so i=6 maps to Sunday at index 0.
                int idx = (i + 1) % 7;
                Row row = new Row(ci.DateTimeFormat.GetDayName((DayOfWeek)idx), _Value.DayNames[idx]);
                _DayList.Add(row);
            }

            // These run inside the suppressed section so that the initial flags and OK state
            // reflect the loaded patterns.
            UpdateBatchNameSample();
            UpdateJobNameSample();
            SetControlStates();

            _SuppressEvents--;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Cancel leaves _Value untouched. The radio checks are independent ifs, but the
            // buttons share one group box, so at most one of them is checked.
            if (DialogResult == DialogResult.OK)
            {
                if (_DayIntervalRadioButton.Checked)
                    _Value.Interval = TimeBatchInterval.Day;
                if (_WeekIntervalRadioButton.Checked)
                    _Value.Interval = TimeBatchInterval.Week;
                if (_MonthIntervalRadioButton.Checked)
                    _Value.Interval = TimeBatchInterval.Month;
                if (_ShiftIntervalRadioButton.Checked)
                    _Value.Interval = TimeBatchInterval.Shift;
                _Value.UseUtc = _UtcCheckBox.Checked;
                _Value.Offset = Convert.ToInt32(_OffsetUpDown.Value);
                // Reset to zero first, so an unticked box stores "no limit" regardless of the
                // up-down's value.
                _Value.MaxWaitSeconds = 0;
                if (_MaxWaitCheckBox.Checked)
                {
                    _Value.MaxWaitSeconds = Convert.ToInt32(_MaxWaitUpDown.Value);
                }
                _Value.BatchNamePattern = _BatchNamePatternTextBox.Text;
                _Value.JobNamePattern = _JobNamePatternTextBox.Text;
                _Value.MonthNames = GetMonthNames();
                _Value.DayNames = GetDayNames();
            }
        }

        private void _DayIntervalRadioButton_Click(object sender, EventArgs e)
        {
            if (_SuppressEvents != 0)
                return;

            UpdateBatchNameSample();
            UpdateJobNameSample();
            SetControlStates();
        }

        private void _WeekIntervalRadioButton_Click(object sender, EventArgs e)
        {
            if (_SuppressEvents != 0)
                return;

            UpdateBatchNameSample();
            UpdateJobNameSample();
            SetControlStates();
        }

        private void _MonthIntervalRadioButton_Click(object sender, EventArgs e)
        {
            if (_SuppressEvents != 0)
                return;

            UpdateBatchNameSample();
            UpdateJobNameSample();
            SetControlStates();
        }

        private void _ShiftIntervalRadioButton_Click(object sender, EventArgs e)
        {
            if (_SuppressEvents != 0)
                return;

            UpdateBatchNameSample();
            UpdateJobNameSample();
            SetControlStates();
        }

        /// <summary>
        /// Re-evaluates the control states on every click so the up-down follows the box at once.
        /// </summary>
        private void _MaxWaitCheckBox_Click(object sender, EventArgs e)
        {
            SetControlStates();
        }

        private void _BatchNamePatternTextBox_TextChanged(object sender, EventArgs e)
        {
            if (_SuppressEvents != 0)
                return;

            UpdateBatchNameSample();
            SetControlStates();
        }

        private void _JobNamePatternTextBox_TextChanged(object sender, EventArgs e)
        {
            if (_SuppressEvents != 0)
                return;

            UpdateJobNameSample();
            SetControlStates();
        }

        /// <summary>
        /// Refreshes both samples after a month cell edit so that name placeholders reflect the new
        /// text.
        /// </summary>
        private void _MonthNamesDataGridView_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            if (_SuppressEvents != 0)
                return;

            UpdateBatchNameSample();
            UpdateJobNameSample();
            SetControlStates();
        }

        private void _DayNamesDataGridView_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            if (_SuppressEvents != 0)
                return;

            UpdateBatchNameSample();
            UpdateJobNameSample();
            SetControlStates();
        }

        /// <summary>
        /// Points insertion at the batch pattern box before opening the menu at the button's
        /// top-left corner.
        /// </summary>
        private void _BatchNameExpressionButton_Click(object sender, EventArgs e)
        {
            _LastPatternTextBox = _BatchNamePatternTextBox;
            _PlaceHolderContextMenu.Show((Control)sender, 0, 0);
        }

        private void _JobNameExpressionButton_Click(object sender, EventArgs e)
        {
            _LastPatternTextBox = _JobNamePatternTextBox;
            _PlaceHolderContextMenu.Show((Control)sender, 0, 0);
        }

        private void _PlaceHolderContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            AddPlaceHolder(_LastPatternTextBox, e.ClickedItem.Name);
        }

        private void _BatchNamePatternTextBox_Enter(object sender, EventArgs e)
        {
            _LastPatternTextBox = (TextBox)sender;
        }

        private void _JobNamePatternTextBox_Enter(object sender, EventArgs e)
        {
            _LastPatternTextBox = (TextBox)sender;
        }

        /// <summary>
        /// Cancels the menu while no pattern box is targeted, because ItemClicked would otherwise
        /// pass null to AddPlaceHolder.
        /// </summary>
        private void _PlaceHolderContextMenu_Opening(object sender, CancelEventArgs e)
        {
            if (_LastPatternTextBox == null)
                e.Cancel = true;
        }

        /// <summary>
        /// Disposes the designer container, which owns the context menu and the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            this._DayIntervalRadioButton = new System.Windows.Forms.RadioButton();
            this._IntervalGroupBox = new System.Windows.Forms.GroupBox();
            this._ShiftIntervalRadioButton = new System.Windows.Forms.RadioButton();
            this._MonthIntervalRadioButton = new System.Windows.Forms.RadioButton();
            this._WeekIntervalRadioButton = new System.Windows.Forms.RadioButton();
            this._BatchStartGroupBox = new System.Windows.Forms.GroupBox();
            this._UtcCheckBox = new System.Windows.Forms.CheckBox();
            this._OffsetUpDown = new System.Windows.Forms.NumericUpDown();
            this._OffsetLabel = new System.Windows.Forms.Label();
            this._PatternGroupBox = new System.Windows.Forms.GroupBox();
            this._BatchNameExpressionButton = new System.Windows.Forms.Button();
            this._JobNameExpressionButton = new System.Windows.Forms.Button();
            this._JobNameSampleTextBox = new System.Windows.Forms.TextBox();
            this._JobNamePatternTextBox = new System.Windows.Forms.TextBox();
            this._PlaceHolderContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._JobNamePatternLabel = new System.Windows.Forms.Label();
            this._BatchNameSampleTextBox = new System.Windows.Forms.TextBox();
            this._BatchNamePatternTextBox = new System.Windows.Forms.TextBox();
            this._BatchNamePatternLabel = new System.Windows.Forms.Label();
            this._OkButton = new System.Windows.Forms.Button();
            this._CancelButton = new System.Windows.Forms.Button();
            this._MonthNamesGroupBox = new System.Windows.Forms.GroupBox();
            this._MonthNamesDataGridView = new System.Windows.Forms.DataGridView();
            this._MonthTitleColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._MonthNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._DayNamesGroupBox = new System.Windows.Forms.GroupBox();
            this._DayNamesDataGridView = new System.Windows.Forms.DataGridView();
            this._DayTitleColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._DayNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this._BatchEndGroupBox = new System.Windows.Forms.GroupBox();
            this._MaxWaitCheckBox = new System.Windows.Forms.CheckBox();
            this._MaxWaitUpDown = new System.Windows.Forms.NumericUpDown();
            this._IntervalGroupBox.SuspendLayout();
            this._BatchStartGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._OffsetUpDown)).BeginInit();
            this._PatternGroupBox.SuspendLayout();
            this._MonthNamesGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._MonthNamesDataGridView)).BeginInit();
            this._DayNamesGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._DayNamesDataGridView)).BeginInit();
            this._BatchEndGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._MaxWaitUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _DayIntervalRadioButton
            // 
            this._DayIntervalRadioButton.AutoSize = true;
            this._DayIntervalRadioButton.Location = new System.Drawing.Point(8, 24);
            this._DayIntervalRadioButton.Name = "_DayIntervalRadioButton";
            this._DayIntervalRadioButton.Size = new System.Drawing.Size(68, 17);
            this._DayIntervalRadioButton.TabIndex = 0;
            this._DayIntervalRadioButton.TabStop = true;
            this._DayIntervalRadioButton.Text = "Day-wise";
            this._DayIntervalRadioButton.UseVisualStyleBackColor = true;
            this._DayIntervalRadioButton.Click += new System.EventHandler(this._DayIntervalRadioButton_Click);
            // 
            // _IntervalGroupBox
            // 
            this._IntervalGroupBox.Controls.Add(this._ShiftIntervalRadioButton);
            this._IntervalGroupBox.Controls.Add(this._MonthIntervalRadioButton);
            this._IntervalGroupBox.Controls.Add(this._WeekIntervalRadioButton);
            this._IntervalGroupBox.Controls.Add(this._DayIntervalRadioButton);
            this._IntervalGroupBox.Location = new System.Drawing.Point(8, 8);
            this._IntervalGroupBox.Name = "_IntervalGroupBox";
            this._IntervalGroupBox.Size = new System.Drawing.Size(584, 56);
            this._IntervalGroupBox.TabIndex = 0;
            this._IntervalGroupBox.TabStop = false;
            this._IntervalGroupBox.Text = "Batch Interval";
            // 
            // _ShiftIntervalRadioButton
            // 
            this._ShiftIntervalRadioButton.AutoSize = true;
            this._ShiftIntervalRadioButton.Location = new System.Drawing.Point(264, 24);
            this._ShiftIntervalRadioButton.Name = "_ShiftIntervalRadioButton";
            this._ShiftIntervalRadioButton.Size = new System.Drawing.Size(70, 17);
            this._ShiftIntervalRadioButton.TabIndex = 3;
            this._ShiftIntervalRadioButton.TabStop = true;
            this._ShiftIntervalRadioButton.Text = "Shift-wise";
            this._ShiftIntervalRadioButton.UseVisualStyleBackColor = true;
            this._ShiftIntervalRadioButton.Click += new System.EventHandler(this._ShiftIntervalRadioButton_Click);
            // 
            // _MonthIntervalRadioButton
            // 
            this._MonthIntervalRadioButton.AutoSize = true;
            this._MonthIntervalRadioButton.Location = new System.Drawing.Point(176, 24);
            this._MonthIntervalRadioButton.Name = "_MonthIntervalRadioButton";
            this._MonthIntervalRadioButton.Size = new System.Drawing.Size(79, 17);
            this._MonthIntervalRadioButton.TabIndex = 2;
            this._MonthIntervalRadioButton.TabStop = true;
            this._MonthIntervalRadioButton.Text = "Month-wise";
            this._MonthIntervalRadioButton.UseVisualStyleBackColor = true;
            this._MonthIntervalRadioButton.Click += new System.EventHandler(this._MonthIntervalRadioButton_Click);
            // 
            // _WeekIntervalRadioButton
            // 
            this._WeekIntervalRadioButton.AutoSize = true;
            this._WeekIntervalRadioButton.Location = new System.Drawing.Point(88, 24);
            this._WeekIntervalRadioButton.Name = "_WeekIntervalRadioButton";
            this._WeekIntervalRadioButton.Size = new System.Drawing.Size(78, 17);
            this._WeekIntervalRadioButton.TabIndex = 1;
            this._WeekIntervalRadioButton.TabStop = true;
            this._WeekIntervalRadioButton.Text = "Week-wise";
            this._WeekIntervalRadioButton.UseVisualStyleBackColor = true;
            this._WeekIntervalRadioButton.Click += new System.EventHandler(this._WeekIntervalRadioButton_Click);
            // 
            // _BatchStartGroupBox
            // 
            this._BatchStartGroupBox.Controls.Add(this._UtcCheckBox);
            this._BatchStartGroupBox.Controls.Add(this._OffsetUpDown);
            this._BatchStartGroupBox.Controls.Add(this._OffsetLabel);
            this._BatchStartGroupBox.Location = new System.Drawing.Point(8, 72);
            this._BatchStartGroupBox.Name = "_BatchStartGroupBox";
            this._BatchStartGroupBox.Size = new System.Drawing.Size(584, 88);
            this._BatchStartGroupBox.TabIndex = 1;
            this._BatchStartGroupBox.TabStop = false;
            this._BatchStartGroupBox.Text = "Batch Start";
            // 
            // _UtcCheckBox
            // 
            this._UtcCheckBox.AutoSize = true;
            this._UtcCheckBox.Location = new System.Drawing.Point(16, 24);
            this._UtcCheckBox.Name = "_UtcCheckBox";
            this._UtcCheckBox.Size = new System.Drawing.Size(175, 17);
            this._UtcCheckBox.TabIndex = 0;
            this._UtcCheckBox.Text = "Internal batch start at 0:00 UTC";
            this._UtcCheckBox.UseVisualStyleBackColor = true;
            // 
            // _OffsetUpDown
            // 
            this._OffsetUpDown.Location = new System.Drawing.Point(128, 56);
            this._OffsetUpDown.Maximum = new decimal(new int[] {
            312480,
            0,
            0,
            0});
            this._OffsetUpDown.Minimum = new decimal(new int[] {
            312480,
            0,
            0,
            -2147483648});
            this._OffsetUpDown.Name = "_OffsetUpDown";
            this._OffsetUpDown.Size = new System.Drawing.Size(120, 20);
            this._OffsetUpDown.TabIndex = 2;
            // 
            // _OffsetLabel
            // 
            this._OffsetLabel.AutoSize = true;
            this._OffsetLabel.Location = new System.Drawing.Point(16, 56);
            this._OffsetLabel.Name = "_OffsetLabel";
            this._OffsetLabel.Size = new System.Drawing.Size(95, 13);
            this._OffsetLabel.TabIndex = 1;
            this._OffsetLabel.Text = "Offset (in Minutes):";
            // 
            // _PatternGroupBox
            // 
            this._PatternGroupBox.Controls.Add(this._BatchNameExpressionButton);
            this._PatternGroupBox.Controls.Add(this._JobNameExpressionButton);
            this._PatternGroupBox.Controls.Add(this._JobNameSampleTextBox);
            this._PatternGroupBox.Controls.Add(this._JobNamePatternTextBox);
            this._PatternGroupBox.Controls.Add(this._JobNamePatternLabel);
            this._PatternGroupBox.Controls.Add(this._BatchNameSampleTextBox);
            this._PatternGroupBox.Controls.Add(this._BatchNamePatternTextBox);
            this._PatternGroupBox.Controls.Add(this._BatchNamePatternLabel);
            this._PatternGroupBox.Location = new System.Drawing.Point(8, 416);
            this._PatternGroupBox.Name = "_PatternGroupBox";
            this._PatternGroupBox.Size = new System.Drawing.Size(584, 160);
            this._PatternGroupBox.TabIndex = 4;
            this._PatternGroupBox.TabStop = false;
            this._PatternGroupBox.Text = "Pattern";
            // 
            // _BatchNameExpressionButton
            // 
            this._BatchNameExpressionButton.Location = new System.Drawing.Point(552, 24);
            this._BatchNameExpressionButton.Name = "_BatchNameExpressionButton";
            this._BatchNameExpressionButton.Size = new System.Drawing.Size(24, 20);
            this._BatchNameExpressionButton.TabIndex = 2;
            this._BatchNameExpressionButton.UseVisualStyleBackColor = true;
            this._BatchNameExpressionButton.Click += new System.EventHandler(this._BatchNameExpressionButton_Click);
            // 
            // _JobNameExpressionButton
            // 
            this._JobNameExpressionButton.Location = new System.Drawing.Point(552, 96);
            this._JobNameExpressionButton.Name = "_JobNameExpressionButton";
            this._JobNameExpressionButton.Size = new System.Drawing.Size(24, 20);
            this._JobNameExpressionButton.TabIndex = 6;
            this._JobNameExpressionButton.UseVisualStyleBackColor = true;
            this._JobNameExpressionButton.Click += new System.EventHandler(this._JobNameExpressionButton_Click);
            // 
            // _JobNameSampleTextBox
            // 
            this._JobNameSampleTextBox.Location = new System.Drawing.Point(128, 128);
            this._JobNameSampleTextBox.Name = "_JobNameSampleTextBox";
            this._JobNameSampleTextBox.ReadOnly = true;
            this._JobNameSampleTextBox.Size = new System.Drawing.Size(448, 20);
            this._JobNameSampleTextBox.TabIndex = 7;
            // 
            // _JobNamePatternTextBox
            // 
            this._JobNamePatternTextBox.ContextMenuStrip = this._PlaceHolderContextMenu;
            this._JobNamePatternTextBox.Location = new System.Drawing.Point(128, 96);
            this._JobNamePatternTextBox.Name = "_JobNamePatternTextBox";
            this._JobNamePatternTextBox.Size = new System.Drawing.Size(424, 20);
            this._JobNamePatternTextBox.TabIndex = 5;
            this._JobNamePatternTextBox.TextChanged += new System.EventHandler(this._JobNamePatternTextBox_TextChanged);
            this._JobNamePatternTextBox.Enter += new System.EventHandler(this._JobNamePatternTextBox_Enter);
            // 
            // _PlaceHolderContextMenu
            // 
            this._PlaceHolderContextMenu.Name = "_PlaceHolderContextMenu";
            this._PlaceHolderContextMenu.Size = new System.Drawing.Size(61, 4);
            this._PlaceHolderContextMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this._PlaceHolderContextMenu_ItemClicked);
            this._PlaceHolderContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this._PlaceHolderContextMenu_Opening);
            // 
            // _JobNamePatternLabel
            // 
            this._JobNamePatternLabel.AutoSize = true;
            this._JobNamePatternLabel.Location = new System.Drawing.Point(16, 96);
            this._JobNamePatternLabel.Name = "_JobNamePatternLabel";
            this._JobNamePatternLabel.Size = new System.Drawing.Size(58, 13);
            this._JobNamePatternLabel.TabIndex = 4;
            this._JobNamePatternLabel.Text = "Job Name:";
            // 
            // _BatchNameSampleTextBox
            // 
            this._BatchNameSampleTextBox.Location = new System.Drawing.Point(128, 56);
            this._BatchNameSampleTextBox.Name = "_BatchNameSampleTextBox";
            this._BatchNameSampleTextBox.ReadOnly = true;
            this._BatchNameSampleTextBox.Size = new System.Drawing.Size(448, 20);
            this._BatchNameSampleTextBox.TabIndex = 3;
            // 
            // _BatchNamePatternTextBox
            // 
            this._BatchNamePatternTextBox.ContextMenuStrip = this._PlaceHolderContextMenu;
            this._BatchNamePatternTextBox.Location = new System.Drawing.Point(128, 24);
            this._BatchNamePatternTextBox.Name = "_BatchNamePatternTextBox";
            this._BatchNamePatternTextBox.Size = new System.Drawing.Size(424, 20);
            this._BatchNamePatternTextBox.TabIndex = 1;
            this._BatchNamePatternTextBox.TextChanged += new System.EventHandler(this._BatchNamePatternTextBox_TextChanged);
            this._BatchNamePatternTextBox.Enter += new System.EventHandler(this._BatchNamePatternTextBox_Enter);
            // 
            // _BatchNamePatternLabel
            // 
            this._BatchNamePatternLabel.AutoSize = true;
            this._BatchNamePatternLabel.Location = new System.Drawing.Point(16, 24);
            this._BatchNamePatternLabel.Name = "_BatchNamePatternLabel";
            this._BatchNamePatternLabel.Size = new System.Drawing.Size(69, 13);
            this._BatchNamePatternLabel.TabIndex = 0;
            this._BatchNamePatternLabel.Text = "Batch Name:";
            // 
            // _OkButton
            // 
            this._OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._OkButton.Location = new System.Drawing.Point(424, 584);
            this._OkButton.Name = "_OkButton";
            this._OkButton.Size = new System.Drawing.Size(80, 23);
            this._OkButton.TabIndex = 5;
            this._OkButton.Text = "OK";
            this._OkButton.UseVisualStyleBackColor = true;
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Location = new System.Drawing.Point(512, 584);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new System.Drawing.Size(80, 23);
            this._CancelButton.TabIndex = 6;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // _MonthNamesGroupBox
            // 
            this._MonthNamesGroupBox.Controls.Add(this._MonthNamesDataGridView);
            this._MonthNamesGroupBox.Location = new System.Drawing.Point(8, 256);
            this._MonthNamesGroupBox.Name = "_MonthNamesGroupBox";
            this._MonthNamesGroupBox.Size = new System.Drawing.Size(288, 152);
            this._MonthNamesGroupBox.TabIndex = 3;
            this._MonthNamesGroupBox.TabStop = false;
            this._MonthNamesGroupBox.Text = "Month Names";
            // 
            // _MonthNamesDataGridView
            // 
            this._MonthNamesDataGridView.AllowUserToAddRows = false;
            this._MonthNamesDataGridView.AllowUserToDeleteRows = false;
            this._MonthNamesDataGridView.AllowUserToResizeRows = false;
            this._MonthNamesDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this._MonthNamesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this._MonthNamesDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._MonthTitleColumn,
            this._MonthNameColumn});
            this._MonthNamesDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._MonthNamesDataGridView.Location = new System.Drawing.Point(3, 16);
            this._MonthNamesDataGridView.MultiSelect = false;
            this._MonthNamesDataGridView.Name = "_MonthNamesDataGridView";
            this._MonthNamesDataGridView.RowHeadersVisible = false;
            this._MonthNamesDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this._MonthNamesDataGridView.Size = new System.Drawing.Size(282, 133);
            this._MonthNamesDataGridView.StandardTab = true;
            this._MonthNamesDataGridView.TabIndex = 0;
            this._MonthNamesDataGridView.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this._MonthNamesDataGridView_CellValidated);
            // 
            // _MonthTitleColumn
            // 
            this._MonthTitleColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._MonthTitleColumn.DataPropertyName = "Title";
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            this._MonthTitleColumn.DefaultCellStyle = dataGridViewCellStyle1;
            this._MonthTitleColumn.HeaderText = "Month";
            this._MonthTitleColumn.Name = "_MonthTitleColumn";
            this._MonthTitleColumn.ReadOnly = true;
            this._MonthTitleColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this._MonthTitleColumn.Width = 43;
            // 
            // _MonthNameColumn
            // 
            this._MonthNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._MonthNameColumn.DataPropertyName = "Name";
            this._MonthNameColumn.HeaderText = "Name";
            this._MonthNameColumn.Name = "_MonthNameColumn";
            this._MonthNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // _DayNamesGroupBox
            // 
            this._DayNamesGroupBox.Controls.Add(this._DayNamesDataGridView);
            this._DayNamesGroupBox.Location = new System.Drawing.Point(304, 256);
            this._DayNamesGroupBox.Name = "_DayNamesGroupBox";
            this._DayNamesGroupBox.Size = new System.Drawing.Size(288, 152);
            this._DayNamesGroupBox.TabIndex = 3;
            this._DayNamesGroupBox.TabStop = false;
            this._DayNamesGroupBox.Text = "Day Names";
            // 
            // _DayNamesDataGridView
            // 
            this._DayNamesDataGridView.AllowUserToAddRows = false;
            this._DayNamesDataGridView.AllowUserToDeleteRows = false;
            this._DayNamesDataGridView.AllowUserToResizeRows = false;
            this._DayNamesDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this._DayNamesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this._DayNamesDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._DayTitleColumn,
            this._DayNameColumn});
            this._DayNamesDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._DayNamesDataGridView.Location = new System.Drawing.Point(3, 16);
            this._DayNamesDataGridView.MultiSelect = false;
            this._DayNamesDataGridView.Name = "_DayNamesDataGridView";
            this._DayNamesDataGridView.RowHeadersVisible = false;
            this._DayNamesDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this._DayNamesDataGridView.Size = new System.Drawing.Size(282, 133);
            this._DayNamesDataGridView.StandardTab = true;
            this._DayNamesDataGridView.TabIndex = 0;
            this._DayNamesDataGridView.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this._DayNamesDataGridView_CellValidated);
            // 
            // _DayTitleColumn
            // 
            this._DayTitleColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this._DayTitleColumn.DataPropertyName = "Title";
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            this._DayTitleColumn.DefaultCellStyle = dataGridViewCellStyle2;
            this._DayTitleColumn.HeaderText = "Day";
            this._DayTitleColumn.Name = "_DayTitleColumn";
            this._DayTitleColumn.ReadOnly = true;
            this._DayTitleColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this._DayTitleColumn.Width = 32;
            // 
            // _DayNameColumn
            // 
            this._DayNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this._DayNameColumn.DataPropertyName = "Name";
            this._DayNameColumn.HeaderText = "Name";
            this._DayNameColumn.Name = "_DayNameColumn";
            this._DayNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // _ToolTip
            // 
            this._ToolTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Error;
            this._ToolTip.ToolTipTitle = "Error while creating name";
            // 
            // _BatchEndGroupBox
            // 
            this._BatchEndGroupBox.Controls.Add(this._MaxWaitCheckBox);
            this._BatchEndGroupBox.Controls.Add(this._MaxWaitUpDown);
            this._BatchEndGroupBox.Location = new System.Drawing.Point(8, 168);
            this._BatchEndGroupBox.Name = "_BatchEndGroupBox";
            this._BatchEndGroupBox.Size = new System.Drawing.Size(584, 80);
            this._BatchEndGroupBox.TabIndex = 2;
            this._BatchEndGroupBox.TabStop = false;
            this._BatchEndGroupBox.Text = "End Condition";
            // 
            // _MaxWaitCheckBox
            // 
            this._MaxWaitCheckBox.AutoSize = true;
            this._MaxWaitCheckBox.Location = new System.Drawing.Point(16, 24);
            this._MaxWaitCheckBox.Name = "_MaxWaitCheckBox";
            this._MaxWaitCheckBox.Size = new System.Drawing.Size(409, 17);
            this._MaxWaitCheckBox.TabIndex = 0;
            this._MaxWaitCheckBox.Text = "Max wait for end conditions (calculation triggers and end trigger state) in secon" +
                "ds:";
            this._MaxWaitCheckBox.UseVisualStyleBackColor = true;
            this._MaxWaitCheckBox.Click += new System.EventHandler(this._MaxWaitCheckBox_Click);
            // 
            // _MaxWaitUpDown
            // 
            this._MaxWaitUpDown.Location = new System.Drawing.Point(16, 48);
            this._MaxWaitUpDown.Maximum = new decimal(new int[] {
            312480,
            0,
            0,
            0});
            this._MaxWaitUpDown.Name = "_MaxWaitUpDown";
            this._MaxWaitUpDown.Size = new System.Drawing.Size(120, 20);
            this._MaxWaitUpDown.TabIndex = 1;
            // 
            // TimeBatchConfigurationDlg
            // 
            this.AcceptButton = this._OkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new System.Drawing.Size(717, 704);
            this.ControlBox = false;
            this.Controls.Add(this._BatchEndGroupBox);
            this.Controls.Add(this._MonthNamesGroupBox);
            this.Controls.Add(this._DayNamesGroupBox);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._BatchStartGroupBox);
            this.Controls.Add(this._IntervalGroupBox);
            this.Controls.Add(this._OkButton);
            this.Controls.Add(this._PatternGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TimeBatchConfigurationDlg";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.ShowInTaskbar = false;
            this.Text = "PM-QUALITY Time Batch Configuration";
            this._IntervalGroupBox.ResumeLayout(false);
            this._IntervalGroupBox.PerformLayout();
            this._BatchStartGroupBox.ResumeLayout(false);
            this._BatchStartGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._OffsetUpDown)).EndInit();
            this._PatternGroupBox.ResumeLayout(false);
            this._PatternGroupBox.PerformLayout();
            this._MonthNamesGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._MonthNamesDataGridView)).EndInit();
            this._DayNamesGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._DayNamesDataGridView)).EndInit();
            this._BatchEndGroupBox.ResumeLayout(false);
            this._BatchEndGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._MaxWaitUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// A bindable grid row. The title is fixed at construction, and only Name can be changed,
        /// both by grid edits and in code.
        /// </summary>
        public class Row
        {
            private string _Title;
            private string _Name;

            public Row(string title, string name)
            {
                _Title = title;
                _Name = name;
            }

            public string Title
            {
                get
                {
                    return _Title;
                }
            }

            public string Name
            {
                get
                {
                    return _Name;
                }
                set
                {
                    _Name = value;
                }
            }
        }
    }
}
