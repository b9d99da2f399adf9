/*
 * Edits the request text of a webhard record. In ADDNEW mode the typed text is only handed back
 * through m_sCustRequest with a true DialogResult. In EDIT mode the current text for Code is
 * loaded and saved with an UPDATE before closing, so Code must be set before the window loads.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MjLib.DB;
using MySqlConnector;
using MIVAREL.BaseClasses;
using MIVAREL.Modules;

namespace MIVAREL
{
    /// <summary>
    /// WebHardBigoWindow.xaml에 대한 상호 작용 논리 (요청사항)
    /// </summary>
    public partial class WebHardBigoWindow : Window
    {
        private readonly IConfigManager m_cfgForm;
        private readonly SaveMode m_SaveMode;

        /// <summary>
        /// Public so the caller can read the text after ShowDialog returns true.
        /// </summary>
        public string m_sCustRequest = string.Empty;

        /// <summary>
        /// EDIT 일때 수정할 mivarel_webhard.code
        /// </summary>
        public string Code { get; set; }

        //---------------------------------------------------------------------
        public WebHardBigoWindow(SaveMode _saveMode)
        {
            InitializeComponent();
            m_SaveMode = _saveMode;
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
        }

        //---------------------------------------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            // 수정이면 현재 요청사항 표시
            if (m_SaveMode == SaveMode.EDIT)
            {
                // ExecuteScalar's string result goes straight into the text box.
                txtCustRequest.Text = GVar.Db.ExecuteScalar("SELECT custrequest FROM mivarel_webhard WHERE code = @code", true,
                    new MySqlParameter("@code", Code));
            }

            // The caret moves to the end so typing continues after any existing text.
            txtCustRequest.Focus();
            txtCustRequest.CaretIndex = txtCustRequest.Text.Length;
        }

        //---------------------------------------------------------------------
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        //---------------------------------------------------------------------
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes with any modifiers held, and nothing is saved.
            if (e.Key == Key.Escape)
            {
                Close();
                e.Handled = true;
            }
        }

        //---------------------------------------------------------------------
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // 신규: 요청사항을 돌려주고 업로드 진행 (빈 요청사항도 허용)
            if (m_SaveMode == SaveMode.ADDNEW)
            {
                m_sCustRequest = txtCustRequest.Text;
                // Nothing is written to the database in this mode; setting DialogResult closes the
                // dialog and returns the text to the caller.
                DialogResult = true;
                return;
            }

            // 수정: 바로 저장
            int nRet = GVar.Db.ExecuteNonQuery("UPDATE mivarel_webhard SET custrequest = @custrequest WHERE code = @code",
                new MySqlParameter("@custrequest", txtCustRequest.Text),
                new MySqlParameter("@code", Code));
            // On failure the window stays open with the typed text, so the user can retry or
            // cancel.
            if (nRet == -1)
            {
                MessageBox.Show("요청사항 저장에 실패하였습니다.", "확인");
                return;
            }

            // m_sCustRequest is updated only after the UPDATE has run without failing.
            m_sCustRequest = txtCustRequest.Text;
            DialogResult = true;
        }

        //---------------------------------------------------------------------
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, so the caller
            // sees a cancel.
            Close();
        }
        //---------------------------------------------------------------------
    }
}
