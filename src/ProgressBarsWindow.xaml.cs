/*
 * Transfers the rows of a given table one file at a time, uploading or downloading by mode. It
 * shows a bar and status line per file plus an overall bar. Loaded builds the rows from each row's
 * filesize. ContentRendered starts TransferAll on a worker thread, which posts every UI change
 * through the Dispatcher and finally queues TransferDone. While m_bRunning is true, the close
 * button is disabled and Closing is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MjLib.DB;
using MIVAREL.Modules;

namespace MIVAREL
{
    /// <summary>
    /// ProgressBarsWindow.xaml에 대한 상호 작용 논리 (업로드/다운로드 진행)
    /// </summary>
    public partial class ProgressBarsWindow : Window
    {
        private readonly IConfigManager m_cfgForm;
        private readonly DataTable m_dtTable;
        private readonly int m_nMode;      // 0: 업로드, 1: 다운로드

        /// <summary>
        /// Both lists are filled in table-row order, so index i in each matches m_dtTable.Rows[i]
        /// in the transfer loop.
        /// </summary>
        private readonly List<ProgressBar> m_listBar = new List<ProgressBar>();
        private readonly List<TextBlock> m_listStatus = new List<TextBlock>();
        /// <summary>
        /// Set on the UI thread when work starts and cleared in TransferDone; it also keeps a
        /// second ContentRendered from starting the transfer again.
        /// </summary>
        private bool m_bRunning = false;

        //---------------------------------------------------------------------
        public ProgressBarsWindow(DataTable _dtTable, int _nMode = 0)
        {
            InitializeComponent();
            m_dtTable = _dtTable;
            m_nMode = _nMode;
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

            Title = (m_nMode == 0) ? "업로드" : "다운로드";

            // 파일마다 한줄: 파일명, 진행바, 상태
            double fTotal = 0;
            foreach (DataRow row in m_dtTable.Rows)
            {
                // The bar's maximum is the recorded filesize, so a null size gives a zero-range
                // bar.
                double fSize = GetFileSize(row);
                fTotal += fSize;

                var bar = new ProgressBar() { Minimum = 0, Maximum = fSize, Height = 16 };
                var status = new TextBlock() { Text = "대기", Margin = new Thickness(0, 0, 0, 6) };
                // Example: file a.zip with size 1,572,864 is labelled a.zip (1.5 MB).
                pnlRows.Children.Add(new TextBlock() { Text = string.Format("{0} ({1})", row["filename"], GMod.FormatSize((long)fSize)) });
                pnlRows.Children.Add(bar);
                pnlRows.Children.Add(status);
                m_listBar.Add(bar);
                m_listStatus.Add(status);
            }
            // The overall bar's maximum is the sum of all sizes, so it advances in bytes, while
            // the counter text counts files.
            progTotal.Maximum = fTotal;
            txtTotal.Text = string.Format("0 / {0}", m_dtTable.Rows.Count);
        }

        //---------------------------------------------------------------------
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // With no rows nothing starts, and the close button stays enabled.
            if (m_bRunning || m_listBar.Count == 0) return;
            m_bRunning = true;
            btnClose.IsEnabled = false;
            // The loop runs off the UI thread to keep the window responsive, which is why each
            // control update below goes through the Dispatcher.
            Task.Run(() => TransferAll());
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 작업 스레드: 한 파일씩 차례로 전송. 실패한 파일은 해당 줄에 오류 표시하고 다음 파일 진행
        /// </summary>
        private void TransferAll()
        {
            double fDone = 0;

            for (int i = 0; i < m_dtTable.Rows.Count; i++)
            {
                DataRow row = m_dtTable.Rows[i];
                ProgressBar bar = m_listBar[i];
                TextBlock status = m_listStatus[i];
                double fSize = GetFileSize(row);
                // fBase holds the bytes counted before this file and is copied per file because
                // fDone keeps changing. After files of 100 and 200 bytes, 50 bytes sent of the
                // third shows 350 overall.
                double fBase = fDone;
                string sResult;

                // A row without a code has no database record, so it is reported and not
                // transferred.
                if (row["code"] == DBNull.Value || row["code"].ToString() == "")
                {
                    sResult = "자료 등록 실패로 전송하지 않았습니다.";
                }
                else
                {
                    // BeginInvoke queues the update without waiting, so the worker never blocks on
                    // the UI thread.
                    Dispatcher.BeginInvoke(new Action(() => status.Text = (m_nMode == 0) ? "업로드중..." : "다운로드중..."));
                    try
                    {
                        Action<long> onProgress = n => Dispatcher.BeginInvoke(new Action(() =>
                        {
                            bar.Value = n;
                            progTotal.Value = fBase + n;
                        }));

                        if (m_nMode == 0)
                        {
                            ModFile.Upload_Mivarel_File(row, onProgress);
                        }
                        else
                        {
                            ModFile.Download_Mivarel_File(row, onProgress);
                        }
                        sResult = "완료";
                    }
                    catch (Exception ex)
                    {
                        // Catching per file lets the loop continue with the next row.
                        sResult = "실패: " + ex.Message;
                    }
                }

                // fDone grows by the recorded size whether the file succeeded, failed or was
                // skipped, so the overall bar reaches its maximum at the end.
                fDone += fSize;
                // Copying i + 1 here means the queued update shows this file's count, not a later
                // value of i.
                int nCnt = i + 1;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Only a successful file is snapped to a full bar; a failed one keeps its last
                    // reported value.
                    if (sResult == "완료") bar.Value = bar.Maximum;
                    status.Text = sResult;
                    progTotal.Value = fBase + fSize;
                    txtTotal.Text = string.Format("{0} / {1}", nCnt, m_dtTable.Rows.Count);
                }));
            }

            // Queued after every row update, so it runs on the UI thread once they have all been
            // applied.
            Dispatcher.BeginInvoke(new Action(TransferDone));
        }

        //---------------------------------------------------------------------
        private void TransferDone()
        {
            m_bRunning = false;
            btnClose.IsEnabled = true;

            // 메인화면의 자동닫기가 체크되어 있으면 바로 닫기
            if ((Owner as WebHardConnectWindow)?.chkAutoClose.IsChecked == true)
            {
                Close();
            }
        }

        //---------------------------------------------------------------------
        private static double GetFileSize(DataRow _row)
        {
            // A null filesize counts as 0.
            return (_row["filesize"] == DBNull.Value) ? 0 : Convert.ToDouble(_row["filesize"]);
        }

        //---------------------------------------------------------------------
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 전송중에는 닫지 않음
            if (m_bRunning)
            {
                e.Cancel = true;
                return;
            }

            GMod.WindowClosingCommon(this, m_cfgForm);
        }

        //---------------------------------------------------------------------
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any Escape tries to close, but Closing refuses while a transfer is running.
            if (e.Key == Key.Escape)
            {
                Close();
                e.Handled = true;
            }
        }

        //---------------------------------------------------------------------
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        //---------------------------------------------------------------------
    }
}
