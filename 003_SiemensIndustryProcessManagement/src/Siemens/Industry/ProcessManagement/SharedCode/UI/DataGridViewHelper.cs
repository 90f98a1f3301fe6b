using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Siemens.Industry.ProcessManagement.SharedCode.UI
{
  internal static class DataGridViewHelper
  {
    /// <summary>
    /// Raised by RowChanging.MoveRow when a dragged row is dropped. The handler has to move the row
    /// itself.
    /// </summary>
    public delegate void MoveRowHandler(object sender, RowChangingEventArgs args);

    /// <summary>
    /// Scrolls the grid so that the given row is visible.
    /// </summary>
    /// <param name="gridView"></param>
    /// <param name="row"></param>
    public static void AssureVisibleRow(DataGridView gridView, int row)
    {
      try
      {
        int firstVisibleRowIndex = gridView.FirstDisplayedScrollingRowIndex;
        // Only fully displayed rows are counted, so a partly visible last row is treated as not
        // visible.
        int visibleRows = gridView.DisplayedRowCount(false);
        if (0 == visibleRows)
        {
          gridView.FirstDisplayedScrollingRowIndex = row;
        }
        else if (firstVisibleRowIndex <= row && firstVisibleRowIndex + visibleRows > row)
        {
          // "row" visible already, do nothing
        }
        else if (firstVisibleRowIndex < row)
        {
          // Scrolling down leaves the target as the last fully visible row. With 10 visible rows
          // and row 25, the first displayed row becomes 16, showing rows 16 to 25.
          gridView.FirstDisplayedScrollingRowIndex = Math.Max(0, row - visibleRows + 1);
        }
        else
        {
          gridView.FirstDisplayedScrollingRowIndex = row;
        }
      }
      catch (Exception)
      {
        //the method fails generally when no rows are in the view. just fail gracefully.
      }
    }

    /// <summary>
    /// Fills in the background of the cell in the specified color.
    /// </summary>
    /// <remarks>
    /// Used to change the background colors of stripes for example.
    /// </remarks>
    /// <param name="eventArgs">CellPaintingEventArgs</param>
    /// <param name="backgroundColor">Color to use to fill the background with.</param>
    public static void CellPaintingCustomBackground(System.Windows.Forms.DataGridViewCellPaintingEventArgs eventArgs, Color backgroundColor)
    {
      using (Brush backgroundBrush = new SolidBrush(backgroundColor))
      {
        eventArgs.Graphics.FillRectangle(backgroundBrush, eventArgs.CellBounds);
      }

      // Background parts are left out so the base painting does not cover the fill. Handled stops
      // the grid from painting the cell a second time.
      eventArgs.Paint(eventArgs.ClipBounds,
                      eventArgs.PaintParts & ~(DataGridViewPaintParts.Background | DataGridViewPaintParts.ContentBackground));
      eventArgs.Handled = true;
    }

    /// <summary>
    /// Selects a single row and unselects all other rows if the DataGridViewHelper has allows multiple selects
    /// </summary>
    /// <param name="gridView">The data grid view to select the single row</param>
    /// <param name="index">The index of the data grid view row that should be the single selected row.</param>
    public static void SelectSingleRow(DataGridView gridView, int index)
    {
      gridView.Rows[index].Selected = true;

      // Only the MultiSelect case clears the other rows and moves the current cell here, keeping
      // its column.
      if (gridView.MultiSelect)
      {
        for (int i = 0; i < gridView.Rows.Count; i++)
        {
          if (i != index)
          {
            gridView.Rows[i].Selected = false;
          }
        }

        // move cursor
        if (gridView.CurrentCell != null)
        {
          gridView.CurrentCell = gridView.Rows[index].Cells[gridView.CurrentCell.ColumnIndex];
        }
      }
    }

    /// <summary>
    /// Resorts the data grid view if it was sorted sometime. Else do nothing.
    /// </summary>
    /// <param name="dataGridView"></param>
    public static void Resort(DataGridView dataGridView)
    {
      // SortedColumn is null unless the grid was sorted by a column. A sort done with a comparer
      // is not repeated.
      if( null != dataGridView.SortedColumn )
      {
        dataGridView.Sort(
          dataGridView.SortedColumn, 
          (dataGridView.SortOrder == SortOrder.Ascending) ? ListSortDirection.Ascending : ListSortDirection.Descending);
      }
    }

    /// <summary>
    /// Moves the item at the source index so that it is placed before the item at the destination index.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="rows"></param>
    /// <param name="sourceIndex"></param>
    /// <param name="destinationIndex"></param>
    public static void SwapRows<T>(IList<T> rows, int sourceIndex, int destinationIndex)
    {
      if (sourceIndex == destinationIndex)
      {
        //Swapping is pointless.
        return;
      }

      // The destination index counts positions before removal. Removing an earlier item shifts
      // later ones down, hence the -1. Moving A from 0 to 3 in A B C D gives B C A D. A
      // destination equal to Count moves the item to the end.
      T temp = rows[sourceIndex];

      rows.RemoveAt(sourceIndex);
      rows.Insert(sourceIndex < destinationIndex ? destinationIndex - 1 : destinationIndex, temp);
    }

    /// <summary>
    /// Tells each the grid to update the appropriate cell in the given row if it contains data.
    /// </summary>
    /// <param name="dataGridView"></param>
    /// <param name="rowIndex"></param>
    public static void UpdateRow(DataGridView dataGridView, int rowIndex)
    {
      foreach (DataGridViewColumn item in dataGridView.Columns)
      {
        if (item.Visible)
        {
          // Hidden columns are skipped and keep their old display until they are shown again.
          dataGridView.UpdateCellValue(item.Index, rowIndex);
        }
      }
    }

    /// <summary>
    /// Fill an IList that is usually based on a BindingList into the grid.
    /// </summary>
    /// <typeparam name="T">any type of object able to be used in an IList-based grid</typeparam>
    /// <param name="bindingList">the DataSource of the Grid</param>
    /// <param name="rowsToAdd">the Objects that should fill in the grid as rows</param>
    public static void FillBindingList<T>(BindingList<T> bindingList, IEnumerable<T> rowsToAdd)
    {
      try
      {
        // Events are off so a bound grid does not rebuild on every Add. The finally block always
        // turns them back on and raises one Reset, even if the enumeration throws partway, which
        // leaves the list partly filled.
        bindingList.RaiseListChangedEvents = false;

        bindingList.Clear();
        foreach (T row in rowsToAdd)
        {
          bindingList.Add(row);
        }
      }
      finally
      {
        bindingList.RaiseListChangedEvents = true;
        bindingList.ResetBindings();
      }
    }

    private static void OptimizeColumnWidth(DataGridView dataGridView, DataGridViewAutoSizeColumnMode mode)
    {
      List<DataGridViewColumn> lstColumnsToAutoSize = new List<DataGridViewColumn>();
      foreach (DataGridViewColumn column in dataGridView.Columns)
      {
        // Only visible columns with AutoSizeMode NotSet are measured. The width is set once and is
        // not kept automatic. DisplayedCells measures only the rows on screen.
        if (column.Visible && DataGridViewAutoSizeColumnMode.NotSet == column.AutoSizeMode)
        {
          int width = column.GetPreferredWidth(mode, true);
          column.Width = width;
          lstColumnsToAutoSize.Add(column);
        }
      }

      if (0 != lstColumnsToAutoSize.Count)
      {
        dataGridView.Refresh();
      }
    }

    /// <summary>
    /// Determines how to resize a column. Usually to change the width to be as small as possible.
    /// </summary>
    /// <remarks>
    /// Take into consideration, that only columns get resized, which are set to a automatic size. 
    /// So call this method in the code behind, too, to ensure optimization in each case.
    /// This is not done here, for performance reasons.
    /// </remarks>
    /// <param name="dataGridView"></param>
    public static void OptimizeColumnWidth(DataGridView dataGridView)
    {
      OptimizeColumnWidth(dataGridView, DataGridViewAutoSizeColumnMode.AllCells);
    }

    /// <summary>
    /// Determines how to resize a column. Usually to change the width to as small as possible.
    /// </summary>
    /// <remarks>
    /// Take into consideration, that only columns get resized, which are set to a automatic size. 
    /// So call this method in the code behind, too, to ensure optimization in each case.
    /// This is not done here, for performance reasons.
    /// </remarks>
    /// <param name="dataGridView"></param>
    public static void OptimizeVisibleColumnWidth(DataGridView dataGridView)
    {
      OptimizeColumnWidth(dataGridView, DataGridViewAutoSizeColumnMode.DisplayedCells);
    }

    /// <summary>
    /// Register an Accelerator 'CTRL+Add' to optimize the column width of the provided grid by.
    /// </summary>
    /// <param name="dataGridView"></param>
    public static void RegisterOptimizeColumnWidthAccelerator(DataGridView dataGridView)
    {
      dataGridView.KeyUp += delegate(object sender, KeyEventArgs e) {
        // Keys.Add is the numeric keypad plus. Modifiers must be exactly Control, so
        // Ctrl+Shift+Add is ignored.
        if (e.KeyCode == Keys.Add && e.Modifiers == Keys.Control)
        {
          OptimizeColumnWidth(dataGridView, DataGridViewAutoSizeColumnMode.AllCells);
          e.Handled = true;
        }
      };
    }


    /// <summary>
    /// Determines how to handle keyevents, used to shortcut 
    /// the editing and is named "CopyCell" only as a legacy,
    /// although this method almost no longer just copies.
    /// </summary>
    /// <param name="sender">Sender event handler</param>
    /// <param name="e">KeyEventArguments</param>
    public static void KeyDownEventHandlerUpAndDown(Object sender, KeyEventArgs e)
    {
      DataGridView currView = sender as DataGridView;
      if (currView != null)
      {
        // Plain Ctrl copies the current value one cell further. Ctrl+Shift also counts a trailing
        // number up, or down for Up and Left. When the target cell exists, CopyCell marks the key
        // handled itself.
        if (e.KeyCode == Keys.Down && e.Control)
        {
          if (e.Shift)
          {
            CopyCell(e, currView, 1, 0, 1, true);
            e.Handled = true;
          }
          else
          {
            CopyCell(e, currView, 1, 0, 1, false);
          }
        }

        else if (e.KeyCode == Keys.Up && e.Control)
        {
          if (e.Shift)
          {
            CopyCell(e, currView, -1, 0, -1, true);
            e.Handled = true;
          }
          else
          {
            CopyCell(e, currView, -1, 0, -1, false);
            e.Handled = true;
          }
        }
      }
    }

    /// <summary>
    /// Determines how to handle the keyevents, used to shortcut 
    /// the editing and is named "CopyCell" only as a legacy,
    /// although this method almost no longer just copies.
    /// </summary>
    /// <param name="sender"> Sender Object</param>
    /// <param name="e"> KeyEventArguments</param>
    public static void KeyDownEventHandlerLeftAndRight(Object sender, KeyEventArgs e)
    {
      DataGridView currView = sender as DataGridView;
      if (currView != null)
      {
        if (e.KeyCode == Keys.Right && e.Control)
        {
          if (e.Shift)
          {
            CopyCell(e, currView, 0, 1, 1, true);
            e.Handled = true;
          }
          else
          {
            CopyCell(e, currView, 0, 1, 1, false);
            e.Handled = true;
          }
        }
        else if (e.KeyCode == Keys.Left && e.Control)
        {
          if (e.Shift)
          {
            CopyCell(e, currView, 0, -1, -1, true);
            e.Handled = true;
          }
          else
          {
            CopyCell(e, currView, 0, -1, -1, false);
            e.Handled = true;
          }
        }
      }
    }

    /// <summary>
    /// Copies Cell Helper Function.
    /// </summary>
    /// <param name="dgView"> the grid, where the cell should be copied.</param>
    /// <param name="diffValue"> Difference Value of the Target- and Source-Cell Values.</param>
    /// <param name="diffRow"> Row Position compared to the source cell.</param>
    /// <param name="diffColumn"> Column Position compared to the source cell.</param>
    /// <param name="smart"> Whether to consider the value as a string, and count it up, if the value behind the string is numeric and/or recognizable..</param>
    /// <param name="e"> KeyEventArguments</param>
    private static void CopyCell(KeyEventArgs e, DataGridView dgView, int diffRow, int diffColumn, int diffValue, bool smart)
    {
      // Without a current cell, such as in an empty grid, there is nothing to copy.
      if (dgView.CurrentCell == null)
        return;
      int row = dgView.CurrentCell.RowIndex;
      int col = dgView.CurrentCell.ColumnIndex;

      // If the target lies outside the grid, nothing happens and the key stays unhandled, so the
      // grid's own Ctrl+arrow navigation runs.
      if ((row + diffRow >= 0 && row + diffRow < dgView.RowCount) && (col + diffColumn >= 0 && col + diffColumn < dgView.ColumnCount))
      {
        bool success = false;

        // Both cells must have the same ValueType. For object-typed cells, the runtime types of
        // the two values must also match, unless either value is null.
        if (dgView.CurrentCell.ValueType == dgView.Rows[row + diffRow].Cells[col + diffColumn].ValueType)
        {
          if (dgView.CurrentCell.ValueType != typeof(System.Object))
            success = true;
          else if (dgView.CurrentCell.Value != null)
          {
            if (dgView.Rows[row + diffRow].Cells[col + diffColumn].Value != null)
            {
              if (dgView.CurrentCell.Value.GetType() == dgView.Rows[row + diffRow].Cells[col + diffColumn].Value.GetType())
                success = true;
            }
            else
              success = true;
          }
          else
            success = true;
        }
        else
          success = false;

        // A read-only target cell is not written.
        if (dgView.Rows[row + diffRow].Cells[col + diffColumn].ReadOnly)
          success = false;

        if (success)
        {
          // A null source value is copied as an empty string.
          object value = "";
          if (dgView.CurrentCell.Value != null)
            value = dgView.CurrentCell.Value;

          if (smart)
          {
            string sv = null;
            if (dgView.CurrentCell.ValueType == typeof(System.String))
              sv = System.Convert.ToString(value);
            else
            {
              // Int32.MaxValue marks "not numeric". Conversion failures are swallowed, and a
              // source holding exactly Int32.MaxValue is copied without counting.
              int inv = System.Int32.MaxValue;
              try
              {
                inv = System.Convert.ToInt32(value);
              }
              catch (System.Exception)
              {
              }
              if (inv != System.Int32.MaxValue)
                sv = value.ToString();
            }

            if (sv != null)
            {
              value = RecalcSmartValue(sv, diffValue);
            }
          }

          // The target becomes the current cell before the assignment, so repeated presses
          // continue from it. "Tank_3" with Ctrl+Shift+Down twice gives "Tank_4", then "Tank_5".
          dgView.CurrentCell = dgView.Rows[row + diffRow].Cells[col + diffColumn];
          dgView.CurrentCell.Value = value;
          dgView.InvalidateRow(row + diffRow);
          dgView.EndEdit();
        }

        // The key is consumed whenever the target exists, even if the types did not fit and
        // nothing was copied.
        e.Handled = true;
      }
    }

    /// <summary>
    /// Recalculates the Splitvalue for a given string and a given difference value, 
    /// where the difference value usually gets added.
    /// </summary>
    /// <param name="val"></param>
    /// <param name="diff">DifferenceValue</param>
    /// <returns></returns>
    private static string RecalcSmartValue(string val, int diff)
    {
      if (val.Length > 0)
      {
        char[] splitChar = new char[] { ' ', '_' };
        // Only the text after the last space or underscore is counted. Split always returns at
        // least one part. "Tank_09" +1 gives "Tank_10", "Pump 007" +1 gives "Pump 8", and "41"
        // gives "42".
        string[] parts = val.Split(splitChar);
        int ipos = parts.GetLength(0) - 1;
        if (ipos >= 0)
        {
          string suffix = parts[ipos];
          // A trailing separator leaves an empty suffix, and the value is returned unchanged.
          if (suffix.Length > 0)
          {
            int suf = System.Int32.MaxValue;
            try
            {
              suf = System.Convert.ToInt32(suffix);
            }
            catch (System.Exception)
            {
            }
            if (suf != System.Int32.MaxValue)
            {
              suf += diff;
              val = val.Substring(0, val.Length - suffix.Length);
              val += suf.ToString();
            }
          }
        }
      }

      return val;
    }


    /// <summary>
    /// Method that uses two functions for auto copy cell values in and out a given grid.
    /// </summary>
    /// <param name="dataGridView">Current grid view object</param>
    public static void RegisterCopyCellAcceleratorUpAndDown(DataGridView dataGridView)
    {
      dataGridView.KeyDown += new KeyEventHandler(KeyDownEventHandlerUpAndDown);
    }

    /// <summary>
    /// Method that uses two functions for auto copy cell values in and out a given grid.
    /// </summary>
    /// <param name="dataGridView">Current grid view object</param>
    public static void RegisterCopyCellAcceleratorLeftAndRight(DataGridView dataGridView)
    {
      dataGridView.KeyDown += new KeyEventHandler(KeyDownEventHandlerLeftAndRight);
    }

    /// <summary>
    /// Kept alive only by its subscriptions to the grid's events. It never unsubscribes from the
    /// grid.
    /// </summary>
    private class AutoCloseComboBoxCellHelper
    {
      private DataGridView _DataGridView;
      private ComboBox _ComboBox;

      public AutoCloseComboBoxCellHelper(DataGridView dataGridView)
      {
        _DataGridView = dataGridView;
        _DataGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(_DataGridView_EditingControlShowing);
        _DataGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(_DataGridView_CellBeginEdit);
      }

      private void _DataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
      {
        if (e.Control is ComboBox)
        {
          _ComboBox = (ComboBox)e.Control;
          _ComboBox.DropDownClosed += new EventHandler(_ComboBox_DropDownClosed);
        }
      }

      private void _ComboBox_DropDownClosed(object sender, EventArgs e)
      {
        // EndEdit is posted rather than called, so it runs after the DropDownClosed handling has
        // returned.
        _DataGridView.BeginInvoke(new MethodInvoker(EndEdit));
      }

      private void EndEdit()
      {
        _DataGridView.EndEdit();
      }

      /// <summary>
      /// The grid can hand out the same ComboBox for the next edit. Without unhooking, each edit
      /// would add one more DropDownClosed handler and post EndEdit several times.
      /// </summary>
      private void _DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
      {
        if (null != _ComboBox)
        {
          _ComboBox.DropDownClosed -= new EventHandler(_ComboBox_DropDownClosed);
          _ComboBox = null;
        }
      }
    }


    public static void AutoCloseComboBoxCell(DataGridView dataGridView)
    {
      new AutoCloseComboBoxCellHelper(dataGridView);
    }

    private class AutoEndEditHelper
    {
      private DataGridView _DataGridView;
      private DataGridViewColumn _Column;

      public AutoEndEditHelper(DataGridView dataGridView, DataGridViewColumn column)
      {
        _DataGridView = dataGridView;
        _Column = column;
        _DataGridView.CurrentCellDirtyStateChanged += new EventHandler(_DataGridView_CurrentCellDirtyStateChanged);
      }

      /// <summary>
      /// Commits as soon as a cell of this column turns dirty, so the value reaches the data before
      /// the cell is left.
      /// </summary>
      private void _DataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
      {
        if (_DataGridView.CurrentCell.ColumnIndex == _Column.Index)
        {
          _DataGridView.EndEdit();
        }
      }
    }

    public static void AutoEndEdit(DataGridView dataGridView, DataGridViewColumn column)
    {
      new AutoEndEditHelper(dataGridView, column);
    }

    private class RestoreScrollPosition : IDisposable
    {
      public readonly DataGridView DataGridView;
      public int FirstDisplayedScrollingRowIndex = -1;
      /// <summary>
      /// Wrap a refill in a using block. The saved index is -1 when reading it failed, and then
      /// nothing is restored.
      /// </summary>
      public RestoreScrollPosition(DataGridView dataGridView)
      {
        this.DataGridView = dataGridView;

        try
        {
          this.FirstDisplayedScrollingRowIndex = this.DataGridView.FirstDisplayedScrollingRowIndex;
        }
        catch { }
      }

      public void Dispose()
      {
        try
        {
          if (this.FirstDisplayedScrollingRowIndex != -1)
          {
            int row = this.FirstDisplayedScrollingRowIndex;
            // The saved index is clamped to the new row count. Index 40 with 25 rows left scrolls
            // to row 24.
            row = Math.Min(DataGridView.Rows.Count - 1, row);
            if (row >= 0)
              this.DataGridView.FirstDisplayedScrollingRowIndex = row;
          }
        }
        catch { }
      }
    }

    public static IDisposable StartRestoreScrollPosition(DataGridView dataGridView)
    {
      return new RestoreScrollPosition(dataGridView);
    }

    public class RowChangingEventArgs : EventArgs
    {
      private DragDropEffects _Effect;
      private int _RowIndexSource;
      private int _RowIndexDest;

      /// <summary>
      /// RowIndexDest is an insert-before index counted before the source row is removed, as in
      /// SwapRows.
      /// </summary>
      public RowChangingEventArgs(DragDropEffects effect, int rowIndexSource, int rowIndexDest)
      {
        _Effect = effect;
        _RowIndexDest = rowIndexDest;
        _RowIndexSource = rowIndexSource;
      }

      public DragDropEffects Effect
      {
        get
        {
          return _Effect;
        }
        set
        {
          _Effect = value;
        }
      }

      public int RowIndexSource
      {
        get
        {
          return _RowIndexSource;
        }
        set
        {
          if (_RowIndexSource != value)
          {
            _RowIndexSource = value;
          }
        }
      }

      public int RowIndexDest
      {
        get
        {
          return _RowIndexDest;
        }
        set
        {
          if (_RowIndexDest != value)
          {
            _RowIndexDest = value;
          }
        }
      }
    }

    public class RowChanging
    {
      /// <summary>
      /// Bit values as delivered in DragEventArgs.KeyState.
      /// </summary>
      [Flags]
      public enum KeyStates
      {
        MouseLButton = 0x01,    // Left mouse button
        MouseRButton = 0x02,    // Right mouse button
        MouseMButton = 0x10,    // Middle mouse button
        KeyShift = 0x04,        // SHIFT key
        KeyControl = 0x08,      // CTRL key
        KeyAlt = 0x20           // ALT key
      }

      /// <summary>
      /// Height in pixels of the row divider that marks the drop position below a row.
      /// </summary>
      private const int _DividerHeight = 2;

      public DragDropEffects _Effect;
      public event MoveRowHandler MoveRow;
      private DataGridView _DataGridView;
      private int _InsertBelowRow = -1;
      /// <summary>
      /// Null means no row is armed for dragging.
      /// </summary>
      private int? _MouseDownRowIndex = null;
      public bool Enabled = true;
      public bool AllowDragCell = false;

      public RowChanging(DataGridView dataGridView)
      {
        _Effect = DragDropEffects.Move;
        _DataGridView = dataGridView;

        if (null != _DataGridView)
        {
          _DataGridView.DragEnter += new DragEventHandler(_DragEnter);
          _DataGridView.DragLeave += new EventHandler(_DragLeave);
          _DataGridView.DragOver += new DragEventHandler(_DragOver);
          _DataGridView.DragDrop += new DragEventHandler(_DragDrop);
          _DataGridView.MouseDown += new MouseEventHandler(_MouseDown);
          _DataGridView.MouseMove += new MouseEventHandler(_DataGridView_MouseMove);
        }
      }

      public DataGridView InnerDataGridView
      {
        get
        {
          return _DataGridView;
        }
      }

      private void _DataGridView_MouseMove(object sender, MouseEventArgs e)
      {
        //Have to check if mouse button is pressed - the mouse up event gets lost when the item is dropped outside the grid.
        if (e.Button != MouseButtons.Left)
        {
          _MouseDownRowIndex = null;
        }

        if (!_MouseDownRowIndex.HasValue)
        {
          return;
        }

        if (false == this.Enabled)
        {
          return;
        }

        DataGridView.HitTestInfo hitTestInfo = _DataGridView.HitTest(e.X, e.Y);
        if ((hitTestInfo.Type == DataGridViewHitTestType.RowHeader) ||
            (hitTestInfo.Type == DataGridViewHitTestType.Cell))
        {
          // Moving onto a different row before the drag starts cancels it, so dragging across rows
          // is left to the grid's own handling.
          if (_MouseDownRowIndex != hitTestInfo.RowIndex)
          {
            _MouseDownRowIndex = null;
            return;
          }
        }

        if (_InsertBelowRow != -1)
        {
          _DataGridView.Rows[_InsertBelowRow].DividerHeight = 0;
        }

        // The marker starts below row 0. MouseDown only arms a drag when rows exist.
        _InsertBelowRow = 0;
        _DataGridView.Rows[_InsertBelowRow].DividerHeight = _DividerHeight;

        // DoDragDrop blocks until the drop ends. The data is the source row index as a boxed int.
        _DataGridView.DoDragDrop(_MouseDownRowIndex.Value, _Effect);
      }

      private void _DragEnter(object sender, DragEventArgs e)
      {
        // Copy needs Ctrl held and _Effect including Copy. With the default Move, a drag never
        // copies.
        if ((e.KeyState & ((int)KeyStates.KeyControl)) == ((int)KeyStates.KeyControl) && ((_Effect & DragDropEffects.Copy) == DragDropEffects.Copy))
        {
          e.Effect = DragDropEffects.Copy;
        }
        else
        {
          e.Effect = _Effect;
        }
      }

      private void _DragLeave(object sender, EventArgs e)
      {
        if (_InsertBelowRow != -1)
        {
          _DataGridView.Rows[_InsertBelowRow].DividerHeight = 0;
        }

        _InsertBelowRow = -1;
      }

      private void _MouseDown(object sender, MouseEventArgs e)
      {
        _MouseDownRowIndex = null;

        if (_DataGridView.Rows.Count > 0 && _DataGridView.SelectedRows.Count == 1)
        {
          DataGridView.HitTestInfo hitTestInfo = _DataGridView.HitTest(e.X, e.Y);
          if (hitTestInfo.RowIndex != _DataGridView.NewRowIndex)
          {
            if ((hitTestInfo.Type == DataGridViewHitTestType.RowHeader) ||
                (this.AllowDragCell && (hitTestInfo.Type == DataGridViewHitTestType.Cell)))
            {
              _MouseDownRowIndex = hitTestInfo.RowIndex;
            }
          }
        }
      }

      private void _DragOver(object sender, DragEventArgs e)
      {
        // Drag events give screen coordinates, unlike mouse events.
        Point p = _DataGridView.PointToClient(new Point(e.X, e.Y));
        DataGridView.HitTestInfo hti = _DataGridView.HitTest(p.X, p.Y);

        if ((hti.Type == DataGridViewHitTestType.RowHeader) ||
            (hti.Type == DataGridViewHitTestType.ColumnHeader) ||
            (hti.Type == DataGridViewHitTestType.Cell))
        {
          e.Effect = _Effect;

          // The new row is excluded. With 5 filled rows plus the new row, hovering the new row
          // (index 5) puts the marker below row 4. Over a column header RowIndex is -1, so no
          // marker is drawn.
          int maxRowIndex = _DataGridView.Rows.Count;
          if (-1 != _DataGridView.NewRowIndex)
          {
            maxRowIndex = maxRowIndex - 1;
          }

          int insertBelowRow = Math.Min(hti.RowIndex, maxRowIndex - 1);

          if (_InsertBelowRow != -1)
          {
            _DataGridView.Rows[_InsertBelowRow].DividerHeight = 0;
          }

          _InsertBelowRow = insertBelowRow;

          if (_InsertBelowRow != -1)
          {
            _DataGridView.Rows[_InsertBelowRow].DividerHeight = _DividerHeight;
          }
        }
        else
        {
          e.Effect = DragDropEffects.None;
        }
      }

      private void _DragDrop(object sender, DragEventArgs e)
      {
        _MouseDownRowIndex = null;

        if (_InsertBelowRow != -1)
        {
          _DataGridView.Rows[_InsertBelowRow].DividerHeight = 0;
        }
        _InsertBelowRow = -1;

        Point p = _DataGridView.PointToClient(new Point(e.X, e.Y));
        DataGridView.HitTestInfo hti = _DataGridView.HitTest(p.X, p.Y);

        int maxRowIndex = _DataGridView.Rows.Count;
        if (-1 != _DataGridView.NewRowIndex)
        {
          maxRowIndex = maxRowIndex - 1;
        }
        int rowIndexSource = 0;
        // The destination is the row after the one dropped on, capped at the filled row count. A
        // drop on row 2 gives 3, and a drop on the column header gives 0, the top.
        int rowIndexDest = Math.Min(hti.RowIndex + 1, maxRowIndex);

        // Data without an int leaves the source at row 0.
        if (e.Data.GetData(typeof(int)) != null)
        {
          rowIndexSource = (int)e.Data.GetData(typeof(int));
        }

        // Dropping onto the dragged row itself changes nothing.
        if (hti.RowIndex != rowIndexSource)
        {
          if (null != MoveRow)
          {
            MoveRow(this, new RowChangingEventArgs(e.Effect, rowIndexSource, rowIndexDest));
          }
          else
          {
            // Without a MoveRow subscriber, only unbound grids get their rows moved.
            MoveUnBoundedRow(this, new RowChangingEventArgs(e.Effect, rowIndexSource, rowIndexDest));
          }

          // The selected index uses the same removal shift as SwapRows, so it lands on the moved
          // row.
          SelectSingleRow(_DataGridView, rowIndexSource < rowIndexDest ? rowIndexDest - 1 : rowIndexDest);
        }
      }

      private void MoveUnBoundedRow(object sender, RowChangingEventArgs args)
      {
        //Anyway we have to move Rows if they are Unbounded (if we don't use Datasources).
        if (null == _DataGridView.DataSource)
        {
          if (args.RowIndexSource < args.RowIndexDest)
          {
            // RowIndexDest is changed in place to the post-removal index.
            args.RowIndexDest -= 1;
          }
          if (args.RowIndexSource != args.RowIndexDest)
          {
            DataGridViewRow currRow = _DataGridView.Rows[args.RowIndexSource];
            // The same row object is removed and reinserted, so its cell values move with it.
            _DataGridView.Rows.RemoveAt(args.RowIndexSource);

            bool allowRowAdd = _DataGridView.AllowUserToAddRows;
            _DataGridView.AllowUserToAddRows = true;

            _DataGridView.Rows.Insert(args.RowIndexDest, currRow);

            _DataGridView.AllowUserToAddRows = allowRowAdd;
          }
        }
      }
    }
  }
}
