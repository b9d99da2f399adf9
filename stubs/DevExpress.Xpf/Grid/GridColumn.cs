// Stand-in for DevExpress's GridColumn and GridColumnCollection: the column description that
// GridControl turns into a DataGrid column. A FrameworkContentElement, so x:Name works on it.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
    public enum UnboundColumnType
    {
        Bound,
        String,
        Object,
        Integer,
        Decimal,
        DateTime,
        Boolean
    }

    public class GridColumn : FrameworkContentElement
    {
        private double m_width = double.NaN;
        private DataGridColumn m_viewColumn;

        public GridColumn()
        {
            Visible = true;
        }

        public string FieldName { get; set; }
        public object Header { get; set; }
        public bool Visible { get; set; }
        public UnboundColumnType UnboundType { get; set; }
        public BaseEditSettings EditSettings { get; set; }
        public HorizontalAlignment HorizontalHeaderContentAlignment { get; set; }
        public object HeaderToolTip { get; set; }

        // Pixels, NaN for automatic. While shown, the shown column's width (as the user dragged it).
        public double Width
        {
            get
            {
                if (m_viewColumn != null && m_viewColumn.Width.IsAbsolute)
                {
                    return m_viewColumn.Width.Value;
                }
                return m_width;
            }
            set
            {
                m_width = value;
                if (m_viewColumn != null)
                {
                    m_viewColumn.Width = ToLength(value);
                }
            }
        }

        // Sets the DataGrid column showing this column (null: not shown), keeping the width.
        internal void SetViewColumn(DataGridColumn viewColumn)
        {
            m_width = Width;
            m_viewColumn = viewColumn;
            if (viewColumn != null)
            {
                viewColumn.Width = ToLength(m_width);
            }
        }

        private static DataGridLength ToLength(double width)
        {
            bool bPixels = !double.IsNaN(width) && !double.IsInfinity(width) && width >= 0;
            return bPixels ? new DataGridLength(width) : DataGridLength.Auto;
        }
    }

    // An Add, RemoveAt or the last EndUpdate makes the grid rebuild its DataGrid columns.
    public class GridColumnCollection : Collection<GridColumn>
    {
        private int m_updateCount;

        internal event EventHandler Changed;

        // The first column with this FieldName, or null.
        public GridColumn this[string fieldName]
        {
            get
            {
                foreach (GridColumn column in this)
                {
                    if (column.FieldName == fieldName)
                    {
                        return column;
                    }
                }
                return null;
            }
        }

        public void BeginUpdate()
        {
            m_updateCount++;
        }

        public void EndUpdate()
        {
            if (m_updateCount > 0)
            {
                m_updateCount--;
            }
            OnChanged();
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged();
        }

        private void OnChanged()
        {
            if (m_updateCount == 0 && Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
    }
}
