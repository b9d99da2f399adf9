// Stand-in for the maker's MjDataGrid: a GridControl with the shop's grid presets and column
// widths kept in a per-user grid config (key "width_" + FieldName).
using System.Globalization;
using System.Windows;
using DevExpress.Xpf.Grid;
using MjLib.DB;

namespace MjWpfControls
{
    public class MjDataGrid : GridControl
    {
        private IConfigManager m_cfgGrid;

        public enum MjDataGridStyle
        {
            Query
        }

        // Query: read-only rows. Every style: column widths as last saved in cfgGrid.
        public void SetMjStyle(IConfigManager cfgGrid, Window owner, MjDataGridStyle style)
        {
            m_cfgGrid = cfgGrid;
            if (style == MjDataGridStyle.Query)
            {
                View.AllowEditing = false;
            }

            Columns.BeginUpdate();
            foreach (GridColumn column in Columns)
            {
                double width;
                string sWidth = cfgGrid.GetValue("width_" + column.FieldName, "");
                if (double.TryParse(sWidth, NumberStyles.Float, CultureInfo.InvariantCulture, out width) && width > 0)
                {
                    column.Width = width;
                }
            }
            Columns.EndUpdate();
        }

        // Saves each column's current width into the grid config given to SetMjStyle.
        public void MjSaveLayout()
        {
            foreach (GridColumn column in Columns)
            {
                if (m_cfgGrid != null && !double.IsNaN(column.Width))
                {
                    m_cfgGrid.SetValue("width_" + column.FieldName, column.Width.ToString(CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
