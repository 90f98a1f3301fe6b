namespace Siemens.Industry.ProcessManagement.SharedCode.UI
{
  using System;
  using System.Windows.Forms;

  /// <summary>
  /// Represents a DataGridView the Cells and columns of which can be customized.
  /// </summary>
  internal class CustomDataGridView : System.Windows.Forms.DataGridView
  {
    bool _NoTabToNewRow = false;
    /// <summary>
    /// Indicates whether Tabbing away from the last filled row moves the focus to the next control instead of entering the new row.
    /// </summary>
    public bool NoTabToNewRow
    {
      get { return _NoTabToNewRow; }
      set { _NoTabToNewRow = value; }
    }

    /// <summary>
    /// Overridden.
    /// </summary>
    /// <param name="e">Instructions about the key that was pressed.</param>
    /// <returns>Whether the base class handled the event or not.</returns>
    protected override bool ProcessDataGridViewKey(KeyEventArgs e)
    {
      if (this._NoTabToNewRow && this.CurrentCell != null)
      {
        if (!e.Shift && e.KeyCode == Keys.Tab)
        {
          if (this.CurrentCell.ColumnIndex + 1 < this.Columns.Count)
          {
            // there is a column after the current one.
            return base.ProcessDataGridViewKey(e);
          }
          else
          {
            // The new row is counted. With 6 rows (new row at index 5) and the current row at 3, a
            // filled row 4 still follows.
            if ((this.CurrentCell.RowIndex + 2 < this.Rows.Count))
            {
              // there is a row after the current one.
              return base.ProcessDataGridViewKey(e);
            }
            else
            {
              // On the last filled row with the new row present, Tab moves focus to the next
              // control instead of entering the new row. This requires a Parent on a form.
              if (this.CurrentCell.RowIndex + 2 == this.Rows.Count && this.Rows[this.Rows.Count - 1].IsNewRow && this.AllowUserToAddRows)
              {
                // our user has reached the final empty row. by default he would advance to the next control behind us.
                this.Parent.FindForm().SelectNextControl(this, true, true, true, true);
                return true;
              }
            }
          }
        }
      }
      return base.ProcessDataGridViewKey(e);
    }

    /// <summary>
    /// Overridden.
    /// </summary>
    /// <param name="keyData">Esc key or no key</param>
    /// <returns>Whether the Esc key press got handled or whether the base class handled the event.</returns>
    protected override bool ProcessDialogKey(Keys keyData)
    {
      if (keyData == Keys.Escape)
      {
        if (this.CurrentCell != null && this.CurrentCell.IsInEditMode)
        {
          // Escape in edit mode only cancels the edit and is consumed, so the form's cancel button
          // does not also fire.
          this.ProcessEscapeKey(Keys.Escape);
          return true;
        }
      }
      return base.ProcessDialogKey(keyData);
    }
  }
}
