// Stand-in for DevExpress's TableView: a GridControl's view settings, focused row and row
// double-click. A DependencyObject, so x:Name and the event attribute work on it in XAML.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace DevExpress.Xpf.Grid
{
    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);

    public class RowDoubleClickEventArgs : EventArgs
    {
        public RowDoubleClickEventArgs(MouseButton changedButton)
        {
            ChangedButton = changedButton;
        }

        public MouseButton ChangedButton { get; private set; }
    }

    public class TableView : DependencyObject
    {
        private bool m_allowEditing = true;
        private readonly List<object> m_formatConditions = new List<object>();

        public event RowDoubleClickEventHandler RowDoubleClick;

        public bool AllowEditing
        {
            get { return m_allowEditing; }
            set
            {
                m_allowEditing = value;
                if (Grid != null)
                {
                    Grid.ApplyView();
                }
            }
        }

        // Kept for the callers only: there is no group panel and no conditional formatting.
        public bool ShowGroupPanel { get; set; }

        public List<object> FormatConditions
        {
            get { return m_formatConditions; }
        }

        // Index of the grid's current row among the shown rows, -1 when none.
        public int FocusedRowHandle
        {
            get { return Grid == null ? -1 : Grid.FocusedRowHandle; }
        }

        internal GridControl Grid { get; set; }

        public void Focus()
        {
            if (Grid != null)
            {
                Grid.FocusGrid();
            }
        }

        internal void OnRowDoubleClick(MouseButton changedButton)
        {
            if (RowDoubleClick != null)
            {
                RowDoubleClick(this, new RowDoubleClickEventArgs(changedButton));
            }
        }
    }
}
