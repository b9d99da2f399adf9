/*
 * Lists the logged-in customer's webhard records in progress states 3 and 5 that are neither
 * file-deleted nor garbage-flagged, newest code first. The constructor builds per-user form and
 * grid stores. Loaded checks the login and styles the grid, and the query runs after the first
 * render and on the query button. Closing saves bounds and layout. Two unbound grid columns show
 * the progress state and the size as text derived from the raw fields.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using MjLib.DB;
using MjWpfControls;
using MjWpfForms;
using MySqlConnector;
using MIVAREL.Modules;

namespace MIVAREL
{
    /// <summary>
    /// WebHardBfWindow.xaml에 대한 상호 작용 논리 (이전자료: 작업완료, 취소된 자료)
    /// </summary>
    public partial class WebHardBfWindow : Window
    {
        private readonly IConfigManager m_cfgForm;
        private readonly IConfigManager m_cfgGrid;

        //---------------------------------------------------------------------
        public WebHardBfWindow()
        {
            InitializeComponent();
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            // The grid store key is derived from the form store's ID, so this order is required.
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        //---------------------------------------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Closes at once when no customer is logged in, before the grid is styled or queried.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            dataGrid_main.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.Query);
        }

        //---------------------------------------------------------------------
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Runs after the first render, so the window is on screen during the query.
            RefreshSheet();
        }

        //---------------------------------------------------------------------
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid_main.MjSaveLayout();
        }

        //---------------------------------------------------------------------
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only an unmodified Escape closes the window.
            if (e.Key == Key.Escape && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                Close();
                e.Handled = true;
            }
        }

        //---------------------------------------------------------------------
        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            RefreshSheet();
        }

        //---------------------------------------------------------------------
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 바디 새로고침: 작업완료(3), 취소(5) 자료
        /// </summary>
        private void RefreshSheet()
        {
            string sSql = string.Empty;

            sSql = "SELECT";
            sSql += " a.code, a.filename, a.filesize, a.filetype, a.progresstype, a.dealtime";
            sSql += " FROM mivarel_webhard AS a";
            sSql += " WHERE a.ccode = @ccode";
            // Both flags must be 0, so deleted or garbage-flagged rows are left out even when
            // their state is 3 or 5.
            sSql += " AND a.filedelyn = 0";
            sSql += " AND a.garbageyn = 0";
            sSql += " AND a.progresstype IN (3, 5)";
            // Codes come from LAST_INSERT_ID on insert, so descending code lists the most recently
            // inserted records first.
            sSql += " ORDER BY a.code DESC";

            DataTable dtTable = GVar.Db.GetDataTable(sSql, true, false, new MySqlParameter("@ccode", GVar.LoginUser.CustomerCode));
            // A null table means the query failed; the grid keeps its previous data.
            if (dtTable == null) return;

            dataGrid_main.ItemsSource = dtTable;

            if (dtTable.Rows.Count == 0)
            {
                FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, this);
            }
        }

        //---------------------------------------------------------------------
        private void dataGrid_main_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            string sValue = string.Empty;

            // The grid raises this event for both reading and writing values; only reads are
            // answered.
            if (!e.IsGetData) return;

            if (e.Column == col_progresstype_name)
            {
                // The value is read from the bound data row, so it does not depend on a visible
                // progresstype column.
                object oValue = e.GetListSourceFieldValue("progresstype");
                if (oValue != DBNull.Value)
                {
                    int nProType = Convert.ToInt32(oValue);
                    // Only 3 and 5 map to text; a null or any other value shows an empty string.
                    if (nProType == 3)
                    {
                        sValue = "작업완료";
                    }
                    else if (nProType == 5)
                    {
                        sValue = "취소";
                    }
                }
                e.Value = sValue;
            }
            else if (e.Column == col_filesize_name)
            {
                object oValue = e.GetListSourceFieldValue("filesize");
                if (oValue != DBNull.Value)
                {
                    // Stored bytes are shown in formatted form, for example 2048 becomes 2 KB.
                    sValue = GMod.FormatSize(Convert.ToInt64(oValue));
                }
                e.Value = sValue;
            }
        }
        //---------------------------------------------------------------------
    }
}
