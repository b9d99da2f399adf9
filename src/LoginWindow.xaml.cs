/*
 * Shows a login dialog that checks the typed user ID and password against the customer table. On
 * success it opens the web-hard connection window and closes itself. On load it restores the saved
 * ID, the password (decrypted, unless registration login was requested), the auto-login flag and
 * the recent-ID list from application settings. It also fetches the latest version number from the
 * update server. After rendering it focuses the right field, starts the updater when the fetched
 * version differs from the running one, or clicks Login itself when auto-login is checked. On
 * closing it writes the ID, recent list, encrypted password and auto-login flag back to settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MjLib;
using MjLib.DbUtil;
using MjWpfForms;
using DevExpress.Xpf.Core;
using MIVAREL.Modules;

namespace MIVAREL
{
    /// <summary>
    /// LoginWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// When true, the saved password is neither loaded into the box on load nor written back on
        /// close; it comes from the constructor argument.
        /// </summary>
        bool m_RegLoginYn = false;
        /// <summary>
        /// Set only after a successful login; Window_Closing reads it to decide whether the
        /// DevExpress splash screen must be closed here.
        /// </summary>
        bool m_isLoginSucc = false;
        /// <summary>
        /// Filled by GetNewVersion; stays empty when the download fails or the response has no
        /// usable version, and the load and render handlers treat empty as "unknown".
        /// </summary>
        string sLastAppVer = string.Empty;

        //---------------------------------------------------------------------
        public LoginWindow(bool _bRegLoginYn = false)
        {
            InitializeComponent();
            m_RegLoginYn = _bRegLoginYn;
        }

        //---------------------------------------------------------------------
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            Login();
        }

        //---------------------------------------------------------------------
        private void Login(bool _bLoginCompulsionYn = false)
        {
            // The trimmed text is written back so that the same value is queried by IsLoginOk and
            // stored in the recent list.
            cmbUserID.Text = cmbUserID.Text.Trim();

            // 사용자ID / 암호 체크
            if (cmbUserID.Text == string.Empty)
            {
                MessageBox.Show("아이디를 입력해 주십시요.");
                cmbUserID.Focus();
                return;
            }

            // IsLoginOk also loads the user's info, so a false result covers both a non-matching
            // ID/password and a failed info load.
            if (!IsLoginOk())
            {
                MessageBox.Show("아이디와 암호가 일치하지 않거나, 사용중단 된 아이디 또는 사업장입니다.\n\n※ 최초 접속인 경우, 아이디는 ADMIN 이며 암호는 비우고 엔터키를 치세요.", "로그인 실패");
                string sMyIp = MyPC.GetExternalIPAddress();

                if (_bLoginCompulsionYn)
                {
                    if (sMyIp == "203.0.113.10" || sMyIp == "203.0.113.20")
                    {
                        if (MsgBox.ShowYesNo("개발자 모드로 암호없이 로그인 하시겠습니까?", "개발자 로그인", true) == MessageBoxResult.Yes)
                        {
                            m_RegLoginYn = true;
                            btnLogin.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                            return;
                        }
                    }
                }
                txtPassword.Focus();
                return;
            }

            m_isLoginSucc = true;        // 로그인 성공

            // 최근 아이디 목록 맨 앞으로 (중복 없이)
            var lstRecent = (List<string>)cmbUserID.ItemsSource;
            // Removing before inserting moves an existing ID to the front instead of duplicating
            // it, e.g. ["B","A"] after logging in as "A" becomes ["A","B"]; the cast above relies
            // on ItemsSource being the List<string> set in Window_Loaded.
            lstRecent.Remove(cmbUserID.Text);
            lstRecent.Insert(0, cmbUserID.Text);

            // m_isLoginSucc is already true when Close runs, so Window_Closing leaves the splash
            // screen for the next window.
            WebHardConnectWindow win = new WebHardConnectWindow();
            win.Show();
            this.Close();
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 로그인 체크: 아이디/암호 체크
        /// </summary>
        private bool IsLoginOk()
        {
            string sQ = string.Empty;

            // Only the code column of the matched row is read below; the ID side compares
            // UCASE(loginid), which lines up with the upper-case entry forced on the ID box, while
            // the password is compared exactly as typed.
            sQ = "SELECT";
            sQ += " a.code, a.compname, a.compalias, a.part, a.ocode, a.curn_baln_buy,";
            sQ += " a.curn_baln_sale, a.limitbaln, a.salestop, a.multypriceno, a.sale_dc, a.charge, a.customer_grade_ali";
            sQ += " FROM customer AS a";
            sQ += " WHERE UCASE(loginid) = '" + EscapeSql(cmbUserID.Text) + "'";
            sQ += " AND(loginpwd = '" + EscapeSql(txtPassword.Password) + "'";

            sQ += " )";

            DbDataReader dr;
            if (!GVar.Db.ExecuteReader(sQ, out dr, true)) return false;

            // No row means no matching ID/password pair; the reader is closed before returning on
            // this path and after reading the code on the other.
            if (!dr.Read())
            {
                dr.Close();
                return false;
            }

            string sCode = (string)dr["code"];
            dr.Close();

            // The login counts as successful only if the customer's info can also be loaded by its
            // code.
            return GMod.LoadLoginUserInfo_Customer(sCode);
        }

        //---------------------------------------------------------------------
        private static string EscapeSql(string sValue)
        {
            // Null becomes an empty string; backslashes are doubled and single quotes doubled,
            // e.g. O'B\ becomes O''B\\.
            if (sValue == null) return string.Empty;
            return sValue.Replace("\\", "\\\\").Replace("'", "''");
        }

        //---------------------------------------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ControlsUtil.CenterWindowOnPrimaryScreen(this);
            lblVer.Content = "현재 Ver." + GVar.AppVer;
            // Runs synchronously, so loading waits until the version download finishes or fails
            // before the labels below are set.
            GetNewVersion();
            if (sLastAppVer == "")
            {
                lblLastVer.Content = "[최신버젼정보] 가져오기 실패!";
            }
            else
            {
                lblLastVer.Content = "최신 Ver." + sLastAppVer;
            }
            lblCompInfo.Content = string.Format("{0}", GVar.License.RegisterName);

            // Whole days left until expiry, e.g. 5 days ahead gives 5 and red text; an expired
            // licence gives a negative count, also shown in red.
            TimeSpan ts = GVar.License.ExpirationDate - DateTime.Today;
            txtExpDate.Text = string.Format("사용기한: {0:yyyy-MM-dd} ({1}일)", GVar.License.ExpirationDate, ts.Days);
            if (ts.Days < 10) txtExpDate.Foreground = System.Windows.Media.Brushes.Red;

            //combobox 강제로 대문자
            TextBox tx = cmbUserID.Template.FindName("PART_EditableTextBox", cmbUserID) as TextBox;
            // Upper-casing the combo's inner text box makes every typed ID upper case, matching
            // the UCASE comparison in the login query.
            tx.CharacterCasing = CharacterCasing.Upper;

            cmbUserID.Text = Properties.Settings.Default.Login2ID;
            if (!m_RegLoginYn)
            {
                // Decrypts with the same key Window_Closing uses to encrypt, so a password saved
                // there round-trips here.
                txtPassword.Password = Crypto.DecryptAES128(Properties.Settings.Default.Login2Passwd, GVar.CRYPT_KEY);
                chkSavePwd.IsChecked = Properties.Settings.Default.Login2PasswdSaved;
            }

            chkAutoLogin.IsChecked = Properties.Settings.Default.Login2Auto;

            // 최근 아이디 드롭다운 리스트
            cmbUserID.ItemsSource = RecentListUtil.LoadList(Properties.Settings.Default.Login2IdRecent);
        }

        //---------------------------------------------------------------------
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            //아이디는 빈칸이면 포커스
            if (cmbUserID.Text == string.Empty)
            {
                cmbUserID.Focus();
            }
            else
            {
                // With an ID already restored, the cursor goes straight to the password.
                txtPassword.Focus();
            }


            if (sLastAppVer != "")
            {
                // Plain string inequality, so any difference, older or newer, triggers the update;
                // the return also skips auto-login.
                if (GVar.AppVer != sLastAppVer)
                {
                    MessageBox.Show("웹하드접속기가 [최신버전]이 아닙니다.\n[최신버전]으로 업데이트를 하겠습니다.", "업데이트");
                    // The update handler starts the installer download and closes this window.
                    btnUpdate.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    return;
                }
            }



            //자동로그인 체크박스 체크 되어 이으면
            if (chkAutoLogin.IsChecked == true)
            {
                // Auto-login goes through the same Login path as a manual click, using the
                // restored ID and password.
                btnLogin.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }

        //---------------------------------------------------------------------
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A blank ID leaves the previously saved ID unchanged.
            if (cmbUserID.Text.Trim() != string.Empty)
            {
                Properties.Settings.Default.Login2ID = cmbUserID.Text;
            }

            // Persists the recent list, including the reordering done on a successful login.
            Properties.Settings.Default.Login2IdRecent = RecentListUtil.GetString(cmbUserID.ItemsSource as List<string>);

            if (!m_RegLoginYn)
            {
                // Unchecking "save password" clears the stored password instead of keeping the old
                // one.
                Properties.Settings.Default.Login2Passwd = (chkSavePwd.IsChecked == true) ? Crypto.EncryptAES128(txtPassword.Password, GVar.CRYPT_KEY) : string.Empty;
                Properties.Settings.Default.Login2PasswdSaved = chkSavePwd.IsChecked == true;
            }
            Properties.Settings.Default.Login2Auto = chkAutoLogin.IsChecked == true;

            Properties.Settings.Default.Save();

            // Without a successful login no further window takes over, so the splash screen is
            // closed here.
            if (!m_isLoginSucc) DXSplashScreen.Close();
            System.Windows.Input.InputMethod.Current.ImeConversionMode = System.Windows.Input.ImeConversionModeValues.Native;
        }

        //---------------------------------------------------------------------
        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the password box acts as a Login click; marking it handled stops
                // further key processing.
                btnLogin.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                e.Handled = true;
            }
        }

        //---------------------------------------------------------------------
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }

        //---------------------------------------------------------------------
        private void txtPassword_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            txtPassword.SelectAll();
        }

        private void txtPassword_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ControlsUtil.PreviewMouseLeftButtonDownCommon(sender, e);
        }

        //---------------------------------------------------------------------
        private void txtPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ControlsUtil.MyMoveFocus(sender, e);
        }

        //---------------------------------------------------------------------
        private void cmbUserID_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the ID box moves to the password box instead of logging in.
            if (e.Key == Key.Return)
            {
                txtPassword.Focus();
                e.Handled = true;
            }
        }

        //---------------------------------------------------------------------
        private void btnLogin_Hide_Click(object sender, RoutedEventArgs e)
        {
            // The hidden button runs the same login with the extra flag set.
            Login(true);
        }

        //---------------------------------------------------------------------
        private void gr_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ctrl plus right-click prompts for a password; a match with the fixed string makes
            // the hidden login button visible.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                string sPassword = InputBox.ShowPassword(this, "암호입력");
                if (sPassword == "HIDDEN_LOGIN_PASSWORD")
                {
                    btnLogin_Hide.Visibility = Visibility.Visible;
                }
            }
        }

        //---------------------------------------------------------------------
        private void GetNewVersion()
        {
            string sAppUrl = string.Empty;
            string sAppVer = string.Empty;

            sAppUrl = "http://updates.example/download/versions/mivarel_webhard_setup.ver";

            // The wait cursor is reset to the arrow on both the failure and success paths.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            WebClient client = new WebClient();
            try
            {
                sAppVer = client.DownloadString(sAppUrl);
            }
            catch (Exception)
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                return;
            }
            finally
            {
                client.Dispose();
            }
            this.Cursor = System.Windows.Input.Cursors.Arrow;

            // The response is expected as version text followed by ';', e.g. "1.2.3;..." gives
            // "1.2.3"; no ';' or one at position 0 leaves sLastAppVer empty, treated like a failed
            // download.
            var index = sAppVer.IndexOf(';');
            string sVersion = string.Empty;
            if (index > 0)
            {
                sVersion = sAppVer.Substring(0, index);
            }
            sLastAppVer = sVersion;
        }
        //---------------------------------------------------------------------
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            //web 주소
            System.Diagnostics.Process.Start("http://updates.example/download/mivarel_webhard_setup.exe");
            // m_isLoginSucc is still false here, so Window_Closing also closes the splash screen.
            this.Close();
        }
        //---------------------------------------------------------------------
    }
}
