/*
 * Shared helpers for the windows: loading the logged-in customer into GVar.LoginUser, creating
 * per-user config stores, restoring and saving window bounds and state, and formatting byte sizes.
 * WindowLoadedCommon and WindowClosingCommon are used as a pair on the same store: one reads the
 * WindowBounds and WindowState keys that the other writes.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows;
using MjLib.DB;
using MySqlConnector;

namespace MIVAREL.Modules
{
    /// <summary>
    /// 공통 모듈
    /// </summary>
    public static class GMod
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// 거래처 로그인 정보: 없는 거래처나 거래중지(salestop) 거래처는 false
        /// </summary>
        public static bool LoadLoginUserInfo_Customer(string sCode)
        {
            DataRow row = GVar.Db.GetDataRow("SELECT a.loginid, a.compname, a.ocode, a.salestop FROM customer AS a WHERE a.code = @code",
                new MySqlParameter("@code", sCode));
            if (row == null)
            {
                return false;
            }

            // A null salestop counts as active, and any nonzero value rejects the login.
            if (row["salestop"] != DBNull.Value && Convert.ToInt32(row["salestop"]) != 0)
            {
                return false;
            }

            // The global user fields are written only after both checks pass, so a rejected login
            // leaves the previous values in place.
            GVar.LoginUser.UserID = row["loginid"].ToString();
            GVar.LoginUser.UserName = row["compname"].ToString();
            GVar.LoginUser.CustomerCode = sCode;
            GVar.LoginUser.OfficeCode = row["ocode"].ToString();
            return true;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 사용자별, 폼별 설정
        /// </summary>
        public static IConfigManager GetUserConfig(string sName, int nNo)
        {
            // Example: user ID u1, name CustomerLedgerWindow and number 1 give the key
            // u1.CustomerLedgerWindow.1. The key uses UserID, so call this only after login.
            return new ConfigManager(GVar.Db, string.Format("{0}.{1}.{2}", GVar.LoginUser.UserID, sName, nNo));
        }

        public static IConfigManager GetUserGridConfig(string sFormID)
        {
            // Appending .Grid to the form store's ID gives each form's grid its own settings key.
            return new ConfigManager(GVar.Db, sFormID + ".Grid");
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 로그인 전이면 false. 저장된 창 위치, 크기, 상태 복원
        /// </summary>
        public static bool WindowLoadedCommon(Window win, IConfigManager cfg)
        {
            // CustomerCode is set only by a successful customer login, so an empty value means
            // nobody has logged in yet.
            if (GVar.LoginUser.CustomerCode == string.Empty)
            {
                return false;
            }

            string[] arr = cfg.GetValue("WindowBounds", "").Split(',');
            // A missing value splits into one part and a malformed one into another count, so the
            // window keeps its default placement unless exactly four parts come back.
            if (arr.Length == 4)
            {
                // Each part is parsed with invariant culture, and an unparsable part becomes 0.
                win.Left = ConvertToDouble(arr[0]);
                win.Top = ConvertToDouble(arr[1]);
                win.Width = ConvertToDouble(arr[2]);
                win.Height = ConvertToDouble(arr[3]);
            }

            if (cfg.GetValue("WindowState", "") == WindowState.Maximized.ToString())
            {
                win.WindowState = WindowState.Maximized;
            }
            return true;
        }

        public static void WindowClosingCommon(Window win, IConfigManager cfg)
        {
            // When the window is maximized or minimized, RestoreBounds supplies the normal-state
            // rectangle, so the size saved is the restored size and not the maximized one.
            Rect rc = win.WindowState == WindowState.Normal ? new Rect(win.Left, win.Top, win.ActualWidth, win.ActualHeight) : win.RestoreBounds;
            // Invariant culture keeps the decimal point from clashing with the comma separator
            // when ConvertToDouble reads the value back.
            cfg.SetValue("WindowBounds", string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", rc.Left, rc.Top, rc.Width, rc.Height));
            // A minimized window is saved as Normal, so the window never reopens minimized.
            cfg.SetValue("WindowState", (win.WindowState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal).ToString());
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 바이트 크기 표시: 512 B, 1.5 KB, 2.3 MB, 1.2 GB
        /// </summary>
        public static string FormatSize(long nBytes)
        {
            string[] units = { "B", "KB", "MB", "GB" };
            double fSize = nBytes;
            int nUnit = 0;
            // Divides by 1024 until the value is below 1024 or the unit is GB. For example,
            // 1,572,864 bytes becomes 1536, then 1.5 MB. Larger sizes stay in GB, so 2048 GB
            // prints as 2048 GB.
            while (fSize >= 1024 && nUnit < units.Length - 1)
            {
                fSize /= 1024;
                nUnit++;
            }
            // The 0.# format keeps at most one decimal and drops a trailing .0, so 512 prints as
            // 512 B.
            return string.Format(CultureInfo.InvariantCulture, "{0:0.#} {1}", fSize, units[nUnit]);
        }

        /// <summary>
        /// 한 단위 위로 환산 (바이트 → KB, KB → MB)
        /// </summary>
        public static double GetFileSizeTrans(double fSize)
        {
            return fSize / 1024;
        }

        public static double ConvertToDouble(string sValue)
        {
            double fValue;
            // NumberStyles.Any accepts signs, separators and exponents; if parsing fails, the
            // result is 0.
            return double.TryParse(sValue, NumberStyles.Any, CultureInfo.InvariantCulture, out fValue) ? fValue : 0;
        }
    }
}
