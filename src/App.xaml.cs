/*
 * Builds the shared database connection from the server address setting plus the stored connection
 * string. It then creates the config store and license objects and opens the login window. If the
 * connection fails, it shows the error and shuts the application down.
 */
using System;
using System.Windows;
using MjLib;
using MjLib.DB;
using MjLib.DbUtil;
using MIVAREL.Modules;

namespace MIVAREL
{
    /// <summary>
    /// App.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class App : Application
    {
        //---------------------------------------------------------------------
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // The ServerIP setting supplies the Server part, so the DbConnection setting holds
                // the remaining connection-string keys.
                GVar.Db = new DbManager("Server=" + MIVAREL.Properties.Settings.Default.ServerIP + ";" + MIVAREL.Properties.Settings.Default.DbConnection);
            }
            catch (Exception ex)
            {
                MessageBox.Show("데이터베이스에 연결할 수 없습니다.\n\n" + ex.Message, "DB 연결 실패");
                Shutdown();
                // Shutdown only requests the exit, so returning here keeps the config and login
                // setup from running without a database.
                return;
            }

            GVar.ConfigDB = new ConfigManager(GVar.Db, "MIVAREL");
            GVar.License = new License();

            new LoginWindow().Show();
        }
    }
}
