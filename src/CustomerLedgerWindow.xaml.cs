/*
 * Shows the logged-in customer's ledger in date order with a running balance. The constructor
 * creates per-user form and grid config stores. Loaded restores window bounds and grid style, or
 * closes when no customer is logged in. After the first render and on each query click the data
 * reloads, and closing saves bounds and grid layout.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using MjLib.DB;
using MjWpfControls;
using MjWpfForms;
using MySqlConnector;
using MIVAREL.Modules;

namespace MIVAREL
{
    /// <summary>
    /// CustomerLedgerWindow.xaml에 대한 상호 작용 논리 (거래원장)
    /// </summary>
    public partial class CustomerLedgerWindow : Window
    {
        private readonly IConfigManager m_cfgForm;
        private readonly IConfigManager m_cfgGrid;

        //---------------------------------------------------------------------
        public CustomerLedgerWindow()
        {
            InitializeComponent();
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            // The grid store's key is built from the form store's ID, so the form store must be
            // created first.
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
        }

        //---------------------------------------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // WindowLoadedCommon returns false before login; closing here keeps the query from
            // running with an empty customer code.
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
            // Runs after the first render, so the window is already on screen while the query
            // executes.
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
            // Only a bare Escape closes; with Ctrl, Shift or Alt held the key passes through.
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
        /// 바디 새로고침: 일자순 원장, 잔액 = 이전잔액 + 매출액 - 입금액
        /// </summary>
        private void RefreshSheet()
        {
            string sSql = string.Empty;

            sSql = "SELECT";
            sSql += " a.code, DATE_FORMAT(a.ldate, '%Y-%m-%d') AS ldate, a.summary, a.sale_amt, a.recv_amt";
            sSql += " FROM customer_ledger AS a";
            sSql += " WHERE a.ccode = @ccode";
            // Ordering by date and then code fixes the order of rows within one day, which the
            // running balance depends on.
            sSql += " ORDER BY a.ldate, a.code";

            DataTable dtTable = GVar.Db.GetDataTable(sSql, true, false, new MySqlParameter("@ccode", GVar.LoginUser.CustomerCode));
            // A null table means the query failed; the grid keeps whatever it showed before.
            if (dtTable == null) return;

            // 잔액 계산
            dtTable.Columns.Add("balance", typeof(decimal));
            // The balance starts at zero and accumulates over every returned row: a sale of 1000
            // gives 1000, then a receipt of 300 gives 700.
            decimal nBalance = 0;
            foreach (DataRow dr in dtTable.Rows)
            {
                nBalance += GetAmt(dr["sale_amt"]) - GetAmt(dr["recv_amt"]);
                dr["balance"] = nBalance;
            }
            // Marks the computed balance values as unchanged so the table holds no pending edits.
            dtTable.AcceptChanges();

            dataGrid_main.ItemsSource = dtTable;

            // An empty result is still bound, so the grid is cleared before the message appears.
            if (dtTable.Rows.Count == 0)
            {
                FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, this);
            }
        }

        //---------------------------------------------------------------------
        private static decimal GetAmt(object _value)
        {
            // A null amount counts as zero, so a row with only a sale or only a receipt still
            // updates the balance.
            return (_value == DBNull.Value) ? 0 : Convert.ToDecimal(_value);
        }
        //---------------------------------------------------------------------
    }
}
