// Part of the stand-in for DevExpress's GridControl: the DataGrid column showing one GridColumn.
// Bound cells bind to the row's field, unbound ones show what CustomUnboundColumnData gives;
// ImageEditSettings cells show an image, the rest text.
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
    internal class GridCellColumn : DataGridColumn
    {
        private readonly GridControl m_grid;
        private readonly GridColumn m_column;

        public GridCellColumn(GridControl grid, GridColumn column)
        {
            m_grid = grid;
            m_column = column;
            Header = column.Header;
            if (column.UnboundType == UnboundColumnType.Bound)
            {
                // Only bound columns get a sort path, so clicking the header of an unbound column
                // does not sort it in this stub, unlike DevExpress's grid, which can sort by
                // unbound values.
                SortMemberPath = column.FieldName;
            }

            Style headerStyle = new Style(typeof(DataGridColumnHeader));
            headerStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, column.HorizontalHeaderContentAlignment));
            if (column.HeaderToolTip != null)
            {
                headerStyle.Setters.Add(new Setter(FrameworkElement.ToolTipProperty, column.HeaderToolTip));
            }
            HeaderStyle = headerStyle;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            ImageEditSettings imageSettings = m_column.EditSettings as ImageEditSettings;
            TextEditSettings textSettings = m_column.EditSettings as TextEditSettings;
            FrameworkElement element = imageSettings != null ? (FrameworkElement)new Image { Stretch = imageSettings.Stretch } : new TextBlock();
            DependencyProperty property = imageSettings != null ? Image.SourceProperty : TextBlock.TextProperty;
            if (textSettings != null)
            {
                element.HorizontalAlignment = textSettings.HorizontalContentAlignment;
            }
            element.VerticalAlignment = VerticalAlignment.Center;

            DataRowView row = dataItem as DataRowView;
            if (m_column.UnboundType == UnboundColumnType.Bound)
            {
                element.SetBinding(property, new Binding(m_column.FieldName) { ConverterCulture = CultureInfo.CurrentCulture });
            }
            else if (row != null)
            {
                // Asked again whenever a field of the row changes while the cell is shown.
                PropertyChangedEventHandler update = delegate
                {
                    object value = m_grid.GetUnboundValue(m_column, row);
                    element.SetValue(property, imageSettings != null ? value as ImageSource : (object)Convert.ToString(value, CultureInfo.CurrentCulture));
                };
                update(row, null);
                element.Loaded += delegate { row.PropertyChanged -= update; row.PropertyChanged += update; };
                element.Unloaded += delegate { row.PropertyChanged -= update; };
            }
            return element;
        }

        /// <summary>
        /// The editing element is the same read-only display element, so a cell never gets an
        /// editor in this stub, even with AllowEditing on, unlike DevExpress's grid, which edits
        /// cells in place.
        /// </summary>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }
    }
}
