/*
 * Shows a grid of TableSize by TableSize cells (4 by default) for picking a viewer layout. Moving
 * the mouse records the hovered cell and repaints every cell from the top-left corner up to it.
 * Releasing the button hides the control and reports the chosen number of columns and rows through
 * the ResetSeriesLayout delegate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DICOMViewControlLibrary
{
    public partial class SeriesLayoutSelector : UserControl
    {
        /// <summary>
        /// Zero-based indices of the hovered cell, or -1 after the pointer moves over no cell;
        /// Columns and Rows add one, so hovering column 2, row 1 means a 3 by 2 layout.
        /// </summary>
        private int _SelectedColumn;
        private int _SelectedRow;

        private int _TableSize = 4;
        public int TableSize
        {
            get
            {
                return _TableSize;
            }
            // GetCellByLocation divides the grid width by this value, so changing it also changes
            // the hit-test cell size.
            set
            {
                _TableSize = value;
                tblLayouts.ColumnCount = value;
                tblLayouts.RowCount = value;
            }
        }

        public int Columns
        {
            get
            {
                return _SelectedColumn + 1;
            }
        }
        public int Rows
        {
            get
            {
                return _SelectedRow + 1;
            }
        }

        private ResetSeriesLayout _ResetSeriesLayout;
        public ResetSeriesLayout ResetSeriesLayout
        {
            get
            {
                return _ResetSeriesLayout;
            }
            set
            {
                _ResetSeriesLayout = value;
            }
        }

        public SeriesLayoutSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With SetToZero true both indices become 0. Otherwise only a -1 index is replaced by 0,
        /// which keeps a pointer that left the grid from being reported as zero columns or rows.
        /// </summary>
        public void ResetSelected(bool SetToZero)
        {
            if (_SelectedColumn == -1 | SetToZero)
            {
                _SelectedColumn = 0;
            }
            if (_SelectedRow == -1 | SetToZero)
            {
                _SelectedRow = 0;
            }
        }

        /// <summary>
        /// Hides first, then reports one-based counts; a -1 index left over from a move outside the
        /// grid reports 0.
        /// </summary>
        private void tblLayouts_MouseUp(object sender, MouseEventArgs e)
        {
            Visible = false;
            if (_ResetSeriesLayout != null)
            {
                _ResetSeriesLayout(_SelectedColumn + 1, _SelectedRow + 1);
            }
        }

        /// <summary>
        /// Repaints only when the hovered cell changes, not on every mouse move.
        /// </summary>
        private void tblLayouts_MouseMove(object sender, MouseEventArgs e)
        {
            TableLayoutPanelCellPosition cell = GetCellByLocation(e.Location);
            if (_SelectedColumn != cell.Column || _SelectedRow != cell.Row)
            {
                _SelectedColumn = cell.Column;
                _SelectedRow = cell.Row;
                tblLayouts.Refresh();
            }
        }

        /// <summary>
        /// Cells are treated as squares of width / TableSize pixels, using integer division. For an
        /// 80-pixel grid and size 4, each cell is 20 pixels, so point (45, 10) falls in column 2,
        /// row 0. A point outside every square returns (-1, -1).
        /// </summary>
        private TableLayoutPanelCellPosition GetCellByLocation(Point Location)
        {
            int Size = tblLayouts.Width / _TableSize;
            TableLayoutPanelCellPosition cell;
            Rectangle r;
            for (int i = 0; i < tblLayouts.ColumnCount; i++)
            {
                for (int j = 0; j < tblLayouts.RowCount; j++)
                {
                    cell = new TableLayoutPanelCellPosition(i, j);
                    r = new Rectangle(cell.Column * Size, cell.Row * Size, Size, Size);
                    if (r.Contains(Location))
                    {
                        return cell;
                    }
                }
            }
            return new TableLayoutPanelCellPosition(-1, -1);
        }

        /// <summary>
        /// Fills the top-left block up to the selection. With selection column 2, row 1, six cells
        /// are filled, and a -1 index fills none.
        /// </summary>
        private void tblLayouts_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            if (e.Row <= _SelectedRow && e.Column <= _SelectedColumn)
            {
                e.Graphics.FillRectangle(Brushes.LightBlue, e.CellBounds);
            }
        }
    }
}
