// Stand-in for DevExpress's GridControl: shows a DataTable in a WPF DataGrid built from its
// GridColumns, with row selection, unbound columns filled by CustomUnboundColumnData, and a
// TableView for the focused row and row double-clicks.
using System;
using System.Collections;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DevExpress.Xpf.Grid
{
    public enum MultiSelectMode
    {
        None,
        Row
    }

    public delegate void GridColumnDataEventHandler(object sender, GridColumnDataEventArgs e);

    public class GridColumnDataEventArgs : EventArgs
    {
        private readonly DataRowView m_row;

        internal GridColumnDataEventArgs(GridColumn column, DataRowView row)
        {
            Column = column;
            m_row = row;
            IsGetData = true;   // cells are only read, never written back
        }

        public GridColumn Column { get; private set; }
        public bool IsGetData { get; private set; }
        public object Value { get; set; }

        // The row's value of fieldName, DBNull.Value where it is null.
        public object GetListSourceFieldValue(string fieldName)
        {
            return m_row[fieldName];
        }
    }

    public class GridControl : ContentControl
    {
        private readonly DataGrid m_dataGrid = new DataGrid();
        private readonly GridColumnCollection m_columns = new GridColumnCollection();
        private TableView m_view;
        private object m_itemsSource;

        public GridControl()
        {
            m_dataGrid.AutoGenerateColumns = false;
            m_dataGrid.CanUserAddRows = false;
            m_dataGrid.CanUserDeleteRows = false;
            m_dataGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
            m_dataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            // Rows are not recycled, so each shown row builds its cells for its own item.
            VirtualizingPanel.SetVirtualizationMode(m_dataGrid, VirtualizationMode.Standard);
            m_dataGrid.MouseDoubleClick += DataGrid_MouseDoubleClick;

            Focusable = false;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            Content = m_dataGrid;

            m_columns.Changed += delegate { RebuildColumns(); };
            SelectionMode = MultiSelectMode.None;
            View = new TableView();
        }

        // Raised for each shown cell of an unbound column, and again when its row changes.
        public event GridColumnDataEventHandler CustomUnboundColumnData;

        public GridColumnCollection Columns
        {
            get { return m_columns; }
        }

        public TableView View
        {
            get { return m_view; }
            set
            {
                m_view = value;
                m_view.Grid = this;
                ApplyView();
            }
        }

        // A DataTable (shown through its DefaultView) or null.
        public object ItemsSource
        {
            get { return m_itemsSource; }
            set
            {
                m_itemsSource = value;
                RebuildColumns();
                DataTable table = value as DataTable;
                m_dataGrid.ItemsSource = table != null ? table.DefaultView : value as IEnumerable;
            }
        }

        // Row selects any number of rows; None selects one.
        public MultiSelectMode SelectionMode
        {
            get { return m_dataGrid.SelectionMode == DataGridSelectionMode.Extended ? MultiSelectMode.Row : MultiSelectMode.None; }
            set
            {
                m_dataGrid.SelectionMode = value == MultiSelectMode.Row ? DataGridSelectionMode.Extended : DataGridSelectionMode.Single;
            }
        }

        // Setting it selects only that row and makes it the current row.
        public object SelectedItem
        {
            get { return m_dataGrid.SelectedItem; }
            set
            {
                m_dataGrid.SelectedItem = value;
                if (value != null)
                {
                    m_dataGrid.CurrentItem = value;
                    m_dataGrid.ScrollIntoView(value);
                }
            }
        }

        // The selected rows (DataRowView objects).
        public IList SelectedItems
        {
            get { return m_dataGrid.SelectedItems; }
        }

        internal int FocusedRowHandle
        {
            get
            {
                object item = m_dataGrid.CurrentItem;
                return item == null ? -1 : m_dataGrid.Items.IndexOf(item);
            }
        }

        // The row shown at index rowHandle, or null.
        public object GetRow(int rowHandle)
        {
            if (rowHandle < 0 || rowHandle >= m_dataGrid.Items.Count)
            {
                return null;
            }
            return m_dataGrid.Items[rowHandle];
        }

        // The shown DataRowView of the DataTable row at listIndex, or null.
        public object GetRowByListIndex(int listIndex)
        {
            DataTable table = m_itemsSource as DataTable;
            if (table == null || listIndex < 0 || listIndex >= table.Rows.Count)
            {
                return null;
            }

            DataRow row = table.Rows[listIndex];
            foreach (object item in m_dataGrid.Items)
            {
                DataRowView rowView = item as DataRowView;
                if (rowView != null && rowView.Row == row)
                {
                    return rowView;
                }
            }
            return null;
        }

        internal void ApplyView()
        {
            m_dataGrid.IsReadOnly = !m_view.AllowEditing;
        }

        internal void FocusGrid()
        {
            m_dataGrid.Focus();
        }

        internal object GetUnboundValue(GridColumn column, DataRowView row)
        {
            GridColumnDataEventArgs e = new GridColumnDataEventArgs(column, row);
            if (CustomUnboundColumnData != null)
            {
                CustomUnboundColumnData(this, e);
            }
            return e.Value;
        }

        private void RebuildColumns()
        {
            m_dataGrid.Columns.Clear();
            foreach (GridColumn column in m_columns)
            {
                DataGridColumn viewColumn = column.Visible ? new GridCellColumn(this, column) : null;
                column.SetViewColumn(viewColumn);
                if (viewColumn != null)
                {
                    m_dataGrid.Columns.Add(viewColumn);
                }
            }
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click on a row counts, not on a header or a scroll bar.
            DependencyObject d = e.OriginalSource as DependencyObject;
            while (d != null && !(d is DataGridRow))
            {
                d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            }
            if (d != null)
            {
                m_view.OnRowDoubleClick(e.ChangedButton);
            }
        }
    }
}
