/*
 * Gives the logged-in customer a window for moving files between local folders and the
 * mivarel_webhard table, with rotating adverts and notices alongside. Local folders are browsed
 * through a lazily filled drive tree and a file list. Selected or dropped files are staged in
 * m_dtTable_Save, checked against a storage quota, inserted row by row and handed to
 * ProgressBarsWindow. Selected grid rows are copied and sent the same way, stamped with
 * m_sCurrentFolderPath as the destination. Two 3-second DispatcherTimers cycle advert images and
 * notice titles from tables loaded once. m_dtTable_Work holds work types, and each one adds a pair
 * of worker columns to every grid query.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MIVAREL.BaseClasses;
using MIVAREL.DbObject;
using MIVAREL.Modules;
using DevExpress.Xpf.Grid;
using MjLib;
using MjLib.DB;
using MjWpfControls;
using MjWpfForms;
using Brushes = System.Windows.Media.Brushes;
using Button = System.Windows.Controls.Button;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using StackPanel = System.Windows.Controls.StackPanel;
using TextBlock = System.Windows.Controls.TextBlock;
using TreeViewItem = System.Windows.Controls.TreeViewItem;
using UserControl = System.Windows.Controls.UserControl;

#endregion

namespace MIVAREL
{
    /// <summary>
    ///     WebHardConnectWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class WebHardConnectWindow : Window
    {

        /// <summary>
        /// Built once, when the type is initialised, from the ServerIP setting. GetFtpFileSize
        /// appends "?id=file" to it to read the used storage size.
        /// </summary>
        static string m_sFtpCheck = "http://" + Properties.Settings.Default.ServerIP + "/ws/du.php";
        /// <summary>
        /// Root folder for advert images. Each image is expected at
        /// m_sLocalFilePath\&lt;code&gt;\&lt;pic&gt;, and both ImageDownYn and GetImgFileList build
        /// that path.
        /// </summary>
        string m_sLocalFilePath = AppDomain.CurrentDomain.BaseDirectory + @"\광고이미지";

        /// <summary>
        /// Form settings hold chkAutoClose and the cdf_2 splitter height. The grid settings are
        /// looked up by the form config's ID.
        /// </summary>
        private readonly IConfigManager m_cfgForm;
        private readonly IConfigManager m_cfgGrid;
        private readonly MivarelWebhardTable m_dbObject;

        /// <summary>
        /// Grid data source. RefreshSheet rebuilds it and disposes the previous table.
        /// RefreshSheetRow, DataDelete and SetWorkerRow modify it in place.
        /// </summary>
        private DataTable m_dtTable;
        /// <summary>
        /// Upload staging table. Window_Loaded creates it with the webhard schema plus path and
        /// proname, and each upload clears it before staging new rows.
        /// </summary>
        private DataTable m_dtTable_Save;
        /// <summary>
        /// Advert rows read from mivarel_webhard_pic. Only the code and pic fields are used here.
        /// </summary>
        private DataTable m_dtTable_Pic;
        /// <summary>
        /// Visible work types ordered by code. Each row adds one "&lt;code&gt;_worker" column to
        /// the query and to the grid.
        /// </summary>
        private DataTable m_dtTable_Work;

        /// <summary>
        /// The folder last opened in the tree or list. It is the download destination and the
        /// recorded path of list uploads, and stays null until a folder is opened.
        /// </summary>
        private string m_sCurrentFolderPath;

        /// <summary>
        /// While m_bFindingFile is true, adverList is being rebuilt, so tmr_Tick and SetAdver
        /// return without touching it.
        /// </summary>
        DispatcherTimer m_tmr;
        private bool m_bFindingFile = false;
        /// <summary>
        /// Full local image paths, with no duplicates. m_nImageIndex indexes into this list.
        /// </summary>
        List<string> adverList = new List<string>();
        private int m_nImageIndex = 0;

        /// <summary>
        /// Mirrors the advert fields for notice titles, using m_bFindingNotice, noticeList and
        /// m_nNoticeIndex.
        /// </summary>
        DispatcherTimer m_tmr_notice;
        private bool m_bFindingNotice = false;
        List<string> noticeList = new List<string>();
        private int m_nNoticeIndex = 0;
        private DataTable m_dtTable_Notice;

        public WebHardConnectWindow()
        {
            InitializeComponent();

            // One webhard table helper serves key lookups, inserts, deletes and new-row creation
            // for the life of the window.
            m_dbObject = new MivarelWebhardTable(GVar.Db);
            m_cfgForm = GMod.GetUserConfig(GetType().Name, 1);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());
            m_nImageIndex = 0;
            m_nNoticeIndex = 0;

            // The drop handler is attached in code, so files dropped from Explorer onto the grid
            // go through dataGrid_main_Drop instead of the file list.
            dataGrid_main.AllowDrop = true;
            dataGrid_main.Drop += new DragEventHandler(dataGrid_main_Drop);
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // If the shared load step fails, the window closes before any table or control is set
            // up.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm))
            {
                Close();
                return;
            }

            txtCustName.Text = string.Format("{0} 님", GVar.LoginUser.UserName);

            // m_dtTable_Save takes its columns from the webhard table's schema. GetUploadFileTable
            // fills those columns, along with the two extra ones added below.
            m_dtTable_Save = GVar.Db.GetEmptyDataTable(m_dbObject.TableName);

            // A default of "" means rows created later get an empty string here, not DBNull.
            var dc_path = new DataColumn("path", typeof(string));
            dc_path.DefaultValue = "";
            m_dtTable_Save.Columns.Add(dc_path);

            var dc_proname = new DataColumn("proname", typeof(string));
            dc_proname.DefaultValue = "";
            m_dtTable_Save.Columns.Add(dc_proname);

            // The setting is compared as text. Only the stored value "False" unchecks the box, so
            // a missing key (default "True") or an empty value leaves it checked.
            if (m_cfgForm.GetValue("chkAutoClose", true.ToString()) == false.ToString())
            {
                chkAutoClose.IsChecked = false;
            }
            else
            {
                chkAutoClose.IsChecked = true;
            }

            InitSpread();

            GridLengthConverter gridLengthConverter = new GridLengthConverter();
            // Restores the splitter height, defaulting to "200". Window_Closing writes
            // GridLength.ToString back, and GridLengthConverter reads the same format here.
            cdf_2.Height = (GridLength)gridLengthConverter.ConvertFromString(m_cfgForm.GetValue("cdf_2", "200"));
        }

        private void InitSpread()
        {
            dataGrid_main.SetMjStyle(m_cfgGrid, this, MjDataGrid.MjDataGridStyle.Query);
        }

        /// <summary>
        /// Runs after the first render so the wait dialog has a visible owner. SetWorkCol must come
        /// before the query click, because GetSqlSelect and SetGridHeaderAF read m_dtTable_Work.
        /// Otherwise the first query would have no worker columns.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            WaitDialog wait = new WaitDialog(this, "파일시스템 가져오는중...");
            InitRootTreeView();
            wait.Close();

            InitPicView();
            InitNoticeView();

            SetWorkCol();
            DisplayImageDB();

            // Opens the portal's popup page in the default browser every time the window is shown.
            Process.Start("http://webhard-portal.example/user/adapter_popup.php");

            // Raising Click runs btnQuery_Click, which loads the grid through RefreshSheet.
            btnQuery.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        /// <summary>
        /// Shows used storage against the "웹하드용량" config value. The server figure goes through
        /// GMod.GetFileSizeTrans before it is compared. GetFtpFileSize returns 0 on any failure, so
        /// the bar then shows empty.
        /// </summary>
        private void DisplayImageDB()
        {
            double fileSizeDb = 0;
            double totalDb = double.Parse(GVar.ConfigDB.GetValue("웹하드용량", "52428800"));

            progDB.Maximum = totalDb;
            fileSizeDb = GMod.GetFileSizeTrans(GetFtpFileSize());

            // Usage above capacity pins the bar at its maximum, so the bar never overflows.
            if (fileSizeDb > totalDb)
            {
                progDB.Value = totalDb;
                txtDbStatus.Text = string.Format("용량:{0:0.#}MB/{0:0.#}MB", GMod.GetFileSizeTrans(totalDb));
            }
            else
            {
                progDB.Value = fileSizeDb;
                txtDbStatus.Text = string.Format("용량:{0:0.#}MB/{1:0.#}MB", GMod.GetFileSizeTrans(fileSizeDb), GMod.GetFileSizeTrans(totalDb));
            }

            // The bar turns red at 90% of capacity. For example, 950 of 1000 gives 0.95, which
            // turns it red. With a capacity of 0, the division yields NaN or Infinity, and totalDb
            // > 0 keeps the colour unchanged.
            if (fileSizeDb / totalDb >= 0.9 && totalDb > 0)
            {
                progDB.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// Loads the visible order types. Their order by code fixes the order of the worker columns
        /// added to each query and grid.
        /// </summary>
        private void SetWorkCol()
        {
            string sSql = string.Empty;

            sSql = "SELECT a.code, a.ordername";
            sSql += " FROM mivarel_webhard_orderstype AS a";
            sSql += " WHERE";
            sSql += " a.hidden = 0";
            sSql += " ORDER BY a.code";

            m_dtTable_Work = GVar.Db.GetDataTable(sSql, true, false);
        }

        /// <summary>
        /// Closes the ledger and previous-data windows first so they do not outlive this window,
        /// stops the advert and notice timers, then saves the grid layout and splitter height.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CloseAllWindows();

            if (m_tmr != null)
            {
                m_tmr.Stop();
            }

            if (m_tmr_notice != null)
            {
                m_tmr_notice.Stop();
            }

            GMod.WindowClosingCommon(this, m_cfgForm);
            dataGrid_main.MjSaveLayout();
            // Stored as text, then parsed back by GridLengthConverter in Window_Loaded.
            m_cfgForm.SetValue("cdf_2", cdf_2.Height.ToString());
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only a bare Escape closes the window. It goes through btnClose so the Close path
            // matches the button, and Handled stops the key from reaching other controls.
            if (e.Key == Key.Escape && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                ControlsUtil.PerformClick(btnClose);
                e.Handled = true;
            }
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            RefreshSheet();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            UploadFile();
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            DownloadFile();
        }

        /// <summary>
        /// The second upload button runs the same path as btnUpload.
        /// </summary>
        private void btnUpload2_Click(object sender, RoutedEventArgs e)
        {
            UploadFile();
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Refreshes the file list only when a folder is shown. The text box and
            // m_sCurrentFolderPath are set together in OpenFolder.
            if(txtCurrentFolderPath.Text != "")
                LoadFilesAndFolders(txtCurrentFolderPath.Text);
        }

        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            ViewFile();
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the handler stops before DataDelete, so the confirmation
            // dialog never appears.
            if (dataGrid_main.SelectedItems.Count == 0)
            {
                MessageBox.Show("삭제할 자료를 선택하여 주십시오.");
                return;
            }

            Cursor = Cursors.Wait;
            // DataDelete reports its own messages, so its return value is not needed here.
            DataDelete();
            Cursor = Cursors.Arrow;

            dataGrid_main.View.Focus();
        }

        private void btnBfSearch_Click(object sender, RoutedEventArgs e)
        {
            // Keeps one instance. An existing WebHardBfWindow is brought forward instead of
            // opening a second one.
            Window win = ControlsUtil.GetExistWindow(typeof(WebHardBfWindow));
            if (win == null)
            {
                var win2 = new WebHardBfWindow();
                win2.Show();
                win2.Activate();
            }
            else
            {
                win.Activate();
            }
        }

        private void btnLedgerReport_Click(object sender, RoutedEventArgs e)
        {
            // The same single-instance rule, applied to CustomerLedgerWindow.
            Window win = ControlsUtil.GetExistWindow(typeof(CustomerLedgerWindow));
            if (win == null)
            {
                var win2 = new CustomerLedgerWindow();
                win2.Show();
                win2.Activate();
            }
            else
            {
                win.Activate();
            }
        }

        /// <summary>
        /// Supplies values for three unbound columns from each row's underlying fields. The handler
        /// only acts on reads (IsGetData), not on writes.
        /// </summary>
        private void dataGrid_main_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            string sValue = string.Empty;

            if (e.IsGetData)
            {
                // progresstype values 0 through 6 map to fixed labels. DBNull and any other number
                // show as an empty string.
                if (e.Column == col_progresstype_name)
                {
                    if (e.GetListSourceFieldValue("progresstype") != DBNull.Value)
                    {
                        int nProType = Convert.ToInt32(e.GetListSourceFieldValue("progresstype"));
                        if (nProType == 0)
                        {
                            sValue = "접수전";
                        }
                        else if (nProType == 1)
                        {
                            sValue = "접수확인";
                        }
                        else if (nProType == 2)
                        {
                            sValue = "작업진행";
                        }
                        else if (nProType == 3)
                        {
                            sValue = "작업완료";
                        }
                        else if (nProType == 4)
                        {
                            sValue = "보류";
                        }
                        else if (nProType == 5)
                        {
                            sValue = "취소";
                        }
                        else if( nProType == 6)
                        {
                            sValue = "접수에러";
                        }
                    }

                    e.Value = sValue;
                }
                else if (e.Column == col_filesize_name)
                {
                    // filesize is parsed as a long from its text form and shown through
                    // GMod.FormatSize. DBNull leaves the cell empty.
                    if (e.GetListSourceFieldValue("filesize") != DBNull.Value)
                    {
                        sValue = GMod.FormatSize(long.Parse(e.GetListSourceFieldValue("filesize").ToString()));
                    }

                    e.Value = sValue;
                }
                else if (e.Column == col_custrequest_img)
                {
                    // The memo icon is "ON" only when custrequest holds non-empty text. DBNull and
                    // "" both show the "OFF" icon.
                    if (e.GetListSourceFieldValue("custrequest") != DBNull.Value)
                    {
                        sValue = e.GetListSourceFieldValue("custrequest").ToString();

                        if (sValue == "")
                        {
                            BitmapImage bitmap = new BitmapImage(new Uri(@"pack://application:,,,/Images/메모OFF.png"));
                            e.Value = bitmap;
                        }
                        else
                        {
                            BitmapImage bitmap = new BitmapImage(new Uri(@"pack://application:,,,/Images/메모ON.png"));
                            e.Value = bitmap;
                        }
                    }
                    else
                    {
                        BitmapImage bitmap = new BitmapImage(new Uri(@"pack://application:,,,/Images/메모OFF.png"));
                        e.Value = bitmap;
                    }
                }
            }
        }

        private void dataview_main_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // Only a left-button double-click opens the request editor.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            RequestEdit();
        }

        /// <summary>
        /// Loads advert rows and starts the rotation. With no rows, the method returns early, so no
        /// advert timer is ever created. Missing images are downloaded first, the path list is
        /// built next, the first image is shown at once, and the timer then handles the rest.
        /// </summary>
        private void InitPicView()
        {
            m_dtTable_Pic = null;
            string sSql = string.Empty;

            sSql = "SELECT * FROM mivarel_webhard_pic AS a WHERE a.hidden = 0 ORDER BY a.code";

            m_dtTable_Pic = GVar.Db.GetDataTable(sSql, true, false);

            if (m_dtTable_Pic == null)
            {
                return;
            }

            if (m_dtTable_Pic.Rows.Count == 0)
            {
                return;
            }

            PicImageDownLoad();

            GetImgFileList();

            if (adverList.Count > 0)
            {
                SetAdver();
            }

            SetTimer();
        }

        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so the tick can set img_Advert directly.
        /// </summary>
        private void SetTimer()
        {
            m_tmr = new DispatcherTimer();
            m_tmr.Interval = TimeSpan.FromSeconds(3);
            m_tmr.Tick += new EventHandler(tmr_Tick);
            m_tmr.Start();
        }

        private void tmr_Tick(object sender, System.EventArgs e)
        {
            if (m_bFindingFile == true)
            {
                return;
            }

            // An empty list clears the image and rebuilds the list from the already loaded
            // m_dtTable_Pic. It does not query again, and the next tick tries to show an image.
            if (adverList.Count == 0)//재검색
            {
                img_Advert.Source = null;
                GetImgFileList();
                return;
            }

            SetAdver();
        }

        /// <summary>
        /// 광고 이미지 다운로드
        /// </summary>
        private void PicImageDownLoad()
        {
            // Downloads happen only when ModFile.FtpConnectionYn returns true. Otherwise the
            // rotation uses whatever files already exist locally.
            if (ModFile.FtpConnectionYn()) // 웹하드 사용시만
            {
                WaitDialog wait = new WaitDialog(this, "광고이미지 다운로드 중..");

                foreach (DataRow row in m_dtTable_Pic.Rows)
                {
                    // Only rows whose image file is missing locally are downloaded, so images
                    // already on disk are not fetched again.
                    if (ImageDownYn(row))
                    {
                        ImageDownload(row);
                    }
                }

                wait.Close();
            }

        }

        /// <summary>
        /// 광고 이미지 다운로드 유무
        /// </summary>
        /// <param name="_nRow"></param>
        /// <returns></returns>
        private bool ImageDownYn(DataRow _nRow)
        {
            // Returns true only when pic is non-empty and the file is absent. For example, code
            // "7" and pic "a.png" check m_sLocalFilePath\7\a.png.
            bool bYn = false;
            string sPic = string.Empty;

            string code = _nRow["code"].ToString();

            if (_nRow["pic"].ToString() != "")
            {
                sPic = _nRow["pic"].ToString();
                if (!File.Exists(m_sLocalFilePath + @"\" + code + @"\" + sPic))
                {
                    bYn = true;
                }
            }

            return bYn;
        }

        /// <summary>
        /// 광고 이미지 다운로드
        /// </summary>
        /// <param name="_nRow"></param>
        private void ImageDownload(DataRow _nRow)
        {
            // The whole row goes to ModFile.Download_Mivarel_Pic, which reads the fields it needs.
            ModFile.Download_Mivarel_Pic(_nRow);
        }

        /// <summary>
        /// 이미지 파일목록 가져오기
        /// </summary>
        private void GetImgFileList()
        {
            // The flag and the stopped timer keep tmr_Tick and SetAdver away from adverList during
            // the rebuild.
            m_bFindingFile = true;

            if (m_tmr != null)
            {
                m_tmr.Stop();
            }

            // The root folder is created if absent. The list holds paths only, so files missing
            // under it are skipped later by SetAdver's File.Exists check.
            if (!Directory.Exists(m_sLocalFilePath))
            {
                Directory.CreateDirectory(m_sLocalFilePath);
            }

            adverList.Clear();

            foreach (DataRow dr in m_dtTable_Pic.Rows)
            {
                string sPic = dr["pic"].ToString();

                // The extension test is a substring check on the lowercased name. "A.PNG" passes,
                // and so does any name containing ".jpg" anywhere.
                if (sPic.ToLower().Contains(".jpg") || sPic.ToLower().Contains(".bmp") ||
                    sPic.ToLower().Contains(".gif") || sPic.ToLower().Contains(".png"))
                {
                    // A code and pic pair already in the list is skipped, so repeated rows show
                    // once per cycle.
                    if (!adverList.Contains(m_sLocalFilePath + @"\" + dr["code"].ToString() + @"\" + dr["pic"].ToString()))
                    {
                        adverList.Add(m_sLocalFilePath + @"\" + dr["code"].ToString() + @"\" + dr["pic"].ToString());
                    }
                }
            }

            m_bFindingFile = false;

            // On the first call from InitPicView, m_tmr is still null and SetTimer starts it
            // later. Later calls restart it, so the next tick is a full interval away.
            if (m_tmr != null)
            {
                m_tmr.Start();
            }
        }

        /// <summary>
        /// 광고 이미지 설정
        /// </summary>
        private void SetAdver()
        {
            // m_nImageIndex is the index of the image to show next. With three paths it goes 0, 1,
            // 2, then back to 0, and the list is rebuilt from m_dtTable_Pic at that point. A
            // missing file leaves the previous image on screen, but the index still advances.
            if (m_bFindingFile == true)
            {
                return;
            }

            // A path whose file is missing is skipped without an error.
            if (File.Exists(adverList[m_nImageIndex]))
            {
                BitmapImage oBitmap = new BitmapImage();
                oBitmap.BeginInit();
                oBitmap.UriSource = new Uri(adverList[m_nImageIndex], UriKind.Absolute);
                // OnLoad reads the whole file during EndInit, so the file is not kept open after
                // the image is shown.
                oBitmap.CacheOption = BitmapCacheOption.OnLoad;
                oBitmap.EndInit();

                img_Advert.Source = oBitmap;
            }

            if (adverList.Count - 1 == m_nImageIndex)
            {
                m_nImageIndex = 0;
                GetImgFileList();
            }
            else
            {
                m_nImageIndex = m_nImageIndex + 1;
            }
        }

        private void InitNoticeView()
        {
            m_dtTable_Notice = null;
            string sSql = string.Empty;

            // Takes at most the three newest notices by idx and formats each title as "[idx] :
            // title". For example, idx 12 and title "Hours" give "[12] : Hours".
            sSql = "SELECT CONCAT('[',a.idx,'] : ', a.title) AS title FROM board_notice AS a ORDER BY a.idx DESC LIMIT 3";

            m_dtTable_Notice = GVar.Db.GetDataTable(sSql, true, false);

            if (m_dtTable_Notice == null)
            {
                return;
            }

            if (m_dtTable_Notice.Rows.Count == 0)
            {
                return;
            }

            // Builds the title list and shows the first title at once; the timer then rotates
            // through the rest.
            GetNoticeList();

            if (noticeList.Count > 0)
            {
                SetNotice();
            }

            SetTimer_Notice();
        }

        /// <summary>
        /// Rebuilds noticeList from m_dtTable_Notice with duplicate titles removed. It never
        /// queries again, so the notices stay fixed for the life of the window.
        /// </summary>
        private void GetNoticeList()
        {
            m_bFindingNotice = true;

            if (m_tmr_notice != null)
            {
                m_tmr_notice.Stop();
            }

            noticeList.Clear();

            foreach (DataRow dr in m_dtTable_Notice.Rows)
            {
                string sTitle = dr["title"].ToString();

                if (!noticeList.Contains(sTitle))
                {
                    noticeList.Add(sTitle);
                }
            }

            m_bFindingNotice = false;

            if (m_tmr_notice != null)
            {
                m_tmr_notice.Start();
            }
        }

        private void SetNotice()
        {
            if (m_bFindingNotice == true)
            {
                return;
            }

            // An empty title leaves the previous text on screen, but the index still advances.
            if (noticeList[m_nNoticeIndex] != "")
            {
                noticeTextBlock.Text = noticeList[m_nNoticeIndex];
            }

            // After the last title, the index returns to 0 and the list is rebuilt. With three
            // titles, the order is 0, 1, 2, then 0 again.
            if (noticeList.Count - 1 == m_nNoticeIndex)
            {
                m_nNoticeIndex = 0;
                GetNoticeList();
            }
            else
            {
                m_nNoticeIndex = m_nNoticeIndex + 1;
            }
        }

        private void SetTimer_Notice()
        {
            m_tmr_notice = new DispatcherTimer();
            m_tmr_notice.Interval = TimeSpan.FromSeconds(3);
            m_tmr_notice.Tick += new EventHandler(tmr_Tick_Notice);
            m_tmr_notice.Start();
        }

        private void tmr_Tick_Notice(object sender, System.EventArgs e)
        {
            if (m_bFindingNotice == true)
            {
                return;
            }

            // An empty list clears the text and rebuilds the list, then waits for the next tick to
            // show anything.
            if (noticeList.Count == 0)//재검색
            {
                noticeTextBlock.Text = "";
                GetNoticeList();
                return;
            }

            SetNotice();
        }

        private void RequestEdit()
        {
            // Uses the focused row, not the selection. GetRowKey returns null when no row is
            // focused.
            string sKey = GetRowKey(dataGrid_main.View.FocusedRowHandle);
            if (sKey == null)
            {
                MessageBox.Show("요청내역을 수정할 자료를 먼저 선택하여 주십시오.");
                return;
            }

            // The editor receives the row's key. Only a dialog result of true refreshes that
            // single row from the database.
            var frm = new WebHardBigoWindow(SaveMode.EDIT) { Owner = this, Code = sKey };
            if (frm.ShowDialog() != true) return;

            RefreshSheetRow(sKey, SaveMode.EDIT);
        }

        private string GetRowKey(int _rowHandle)
        {
            // Negative handles mean no data row is focused, so the caller is told there is nothing
            // to edit.
            if (_rowHandle < 0)
            {
                return null;
            }

            return (dataGrid_main.GetRow(_rowHandle) as DataRowView).Row[m_dbObject.KeyField].ToString();
        }

        /// <summary>
        /// 바디 새로고침
        /// </summary>
        private void RefreshSheet()
        {
            // The columns are reset and the source detached before the query, so the worker
            // columns from the last load are dropped before new ones are added.
            SetGridHeaderBf();

            string sSql = GetSqlSelect();
            string sWhere = string.Empty;

            // Limits the grid to this customer's rows that are not file-deleted, not in the
            // garbage, and have a progresstype other than 3 or 5. The customer code is escaped
            // because it sits inside quotes.
            sWhere += string.Format(" AND a.ccode = '{0}'", EscapeSql(GVar.LoginUser.CustomerCode));
            sWhere += " AND a.filedelyn = 0";
            sWhere += " AND a.garbageyn = 0";
            sWhere += " AND a.progresstype <> 3";
            sWhere += " AND a.progresstype <> 5";

            if (sWhere != string.Empty)
            {
                // Substring(4) removes the leading " AND", so " AND a.ccode = 'X' AND ..." becomes
                // " a.ccode = 'X' AND ...", which follows "WHERE".
                sSql += " WHERE" + sWhere.Substring(4);
            }

            sSql += " ORDER BY a.code DESC";

            if (m_dtTable != null)
            {
                m_dtTable.Dispose();
            }
            m_dtTable = GVar.Db.GetDataTable(sSql, true, false);
            // Keys the table by code so later row-level updates can find rows by their code.
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new[] { "code" });
            dataGrid_main.ItemsSource = m_dtTable;

            if (m_dtTable.Rows.Count == 0)
            {
                FloatMsg.Show(Properties.Resources.MSG_ROWS_ZERO, this);
            }

            // Worker columns are added only after ItemsSource is set. SetWorkerRow then fills
            // their cells.
            SetGridHeaderAF();

            if (m_dtTable.Rows.Count > 0)
            {
                SetWorkerRow();
            }
        }

        /// <summary>
        /// Returns a SELECT with no WHERE clause, so callers append their own filter. The empty
        /// path and proname columns give grid rows the same extra fields as m_dtTable_Save, and
        /// DownloadFile writes path into copies of them.
        /// </summary>
        private string GetSqlSelect()
        {
            string sSql = string.Empty;

            sSql = "SELECT";
            sSql += " a.code, a.filename, a.filesize, a.filetype, a.custrequest, a.dealtime,";
            sSql += " a.filedelyn, a.progresstype";
            sSql += ", '' AS path, '' AS proname";
            if (m_dtTable_Work != null && m_dtTable_Work.Rows.Count > 0)
            {
                foreach (DataRow dr in m_dtTable_Work.Rows)
                {
                    // Each work type adds two placeholder columns. For code 1, these are
                    // "1_worker", defaulting to '-', and "1_worker_num", defaulting to ''.
                    sSql += " , '-' AS " + dr["code"].ToString() + "_worker";
                    sSql += " , '' AS " + dr["code"].ToString() + "_worker_num";
                }
            }
            sSql += " FROM mivarel_webhard AS a";

            return sSql;
        }

        private void SetGridHeaderBf()
        {
            dataGrid_main.ItemsSource = null;
            dataview_main.FormatConditions.Clear();

            dataGrid_main.Columns.BeginUpdate();
            // Keeps the first seven columns (indexes 0–6) and removes the rest from the end, so
            // earlier indexes stay valid. For example, 10 columns lose indexes 9, 8 and 7.
            for (int nCol = dataGrid_main.Columns.Count - 1; nCol > 6; nCol--)
            {
                dataGrid_main.Columns.RemoveAt(nCol);
            }
            dataGrid_main.Columns.EndUpdate();
        }

        private void SetGridHeaderAF()
        {
            if (m_dtTable_Work == null)
            {
                return;
            }
            if (m_dtTable_Work.Rows.Count == 0)
            {
                return;
            }

            dataview_main.FormatConditions.Clear();

            dataGrid_main.Columns.BeginUpdate();
            // Adds one column per work type, bound to "<code>_worker". It borrows the filetype
            // column's EditSettings so these columns display the same way.
            foreach (DataRow dr in m_dtTable_Work.Rows)
            {
                GridColumn column = new GridColumn();
                column.Header = dr["ordername"].ToString() + "작업자";
                column.Name = "col_" + dr["code"].ToString() + "_worker";
                column.FieldName = dr["code"].ToString() + "_worker";
                column.HorizontalHeaderContentAlignment = HorizontalAlignment.Center;
                column.Width = 90;
                column.EditSettings = dataGrid_main.Columns["filetype"].EditSettings;

                // Only work-type codes 1, 3 and 4 get a header tooltip, and each tooltip is fixed
                // text.
                if(dr["code"].ToString() == "1")
                {
                    column.HeaderToolTip = "실사출력 : 000.000.0001";
                }
                else if(dr["code"].ToString() == "3")
                {
                    column.HeaderToolTip = "채널 : 000.000.0002";
                }
                else if(dr["code"].ToString() == "4")
                {
                    column.HeaderToolTip = "갈바 : 000.000.0003";
                }

                dataGrid_main.Columns.Add(column);
            }
            dataGrid_main.Columns.EndUpdate();
        }

        /// <summary>
        /// Fills the worker cells for every grid row from one query over all of this customer's
        /// assignments. The inner join on local_user drops assignments with no matching user, and
        /// those cells keep their '-' default.
        /// </summary>
        private void SetWorkerRow()
        {
            int iNum = 0;
            string sUser = string.Empty;
            string sSql = string.Empty;
            DataTable dtTable = null;
            

            sSql = "SELECT";
            sSql += " b.code, b.order_code, l.name AS username";
            sSql += " FROM mivarel_webhard AS a";
            sSql += " INNER JOIN mivarel_webhard_order AS b ON a.code = b.code";
            sSql += " INNER JOIN mivarel_webhard_orderstype AS c ON b.order_code = c.code";
            sSql += " INNER JOIN local_user AS l ON b.worker = l.code";
            sSql += " WHERE";
            sSql += " a.ccode = '" + EscapeSql(GVar.LoginUser.CustomerCode) + "'";
            // Uses the same hidden = 0 filter as SetWorkCol, so each order_code should name a
            // column that SetGridHeaderAF has added.
            sSql += " AND c.hidden = 0";
            sSql += " ORDER BY b.code, b.order_code";

            dtTable = GVar.Db.GetDataTable(sSql, true, false);

            if (dtTable == null)
            {
                return;
            }

            if (dtTable.Rows.Count == 0)
            {
                return;
            }

            foreach (DataRow dr_temp in m_dtTable.Rows)
            {
                // The code is placed unquoted in the DataTable filter, so this expression relies
                // on codes being numeric.
                DataRow[] dr = dtTable.Select(" code = " + dr_temp["code"].ToString());

                if (dr.Length > 0)
                {
                    for (iNum = 0; iNum < dr.Length; iNum++)
                    {
                        sUser = dr[iNum]["username"].ToString();
                        // An empty user name is shown as a fixed placeholder label instead of a
                        // blank cell.
                        if (sUser == "")
                        {
                            sUser = "미지정";
                        }
                        dr_temp[dr[iNum]["order_code"].ToString() + "_worker"] =sUser;
                    }
                }


                // Commits the filled values so the row does not count as modified.
                dr_temp.AcceptChanges();
            }
        }

        /// <summary>
        /// Deletes only the selected rows whose progresstype is 0. Other selected rows are skipped
        /// without a message. Returns true only if at least one row was deleted and no delete
        /// failed.
        /// </summary>
        private bool DataDelete()
        {
            bool bOk = true;
            string code = string.Empty;
            string upcode = string.Empty;
            int nCnt = 0;
            int nDelRow = 0;

            foreach (DataRowView drv in dataGrid_main.SelectedItems)
            {
                if (drv.Row["progresstype"].ToString() == "0")
                {
                    nCnt++;
                }
            }

            if (nCnt == 0)
            {
                MessageBox.Show("접수전 자료만 삭제 가능합니다.", "확인");
                return false;
            }

            // The confirmation shows only the count of deletable rows, and answering No changes
            // nothing.
            if (MsgBox.ShowYesNo("정말로 " + nCnt + "개의 파일을 삭제하시겠습니까?\n접수전 자료인 경우에만 삭제되며,\n해당 파일은 영구 삭제되므로 복구할 수 없습니다.", "삭제") == MessageBoxResult.No)
            {
                return false;
            }

            ProgressDialog dialog = new ProgressDialog();
            dialog.Show(this.Owner, "자료삭제중...", dataGrid_main.SelectedItems.Count);

            foreach (DataRowView drv in dataGrid_main.SelectedItems)
            {
                code = drv.Row["code"].ToString();

                if (drv.Row["progresstype"].ToString() == "0")
                {
                    // The first failed delete closes the dialog and ends the loop. Rows deleted
                    // before it stay deleted and are still removed from the grid below.
                    if (!m_dbObject.DeleteRow(code, false))
                    {
                        Cursor = Cursors.Arrow;
                        dialog.Close();
                        bOk = false;
                        break;
                    }
                    nDelRow++;
                    // Deleted codes are collected with a leading comma. For example, deleting 5
                    // and then 9 gives ",5,9".
                    upcode += string.Format(",{0}", code);
                }

                dialog.Increase();
            }
            dialog.Close();

            if (upcode != string.Empty)
            {
                // Substring(1) drops the leading comma, so ",5,9" becomes ["5", "9"]. Rows leave
                // m_dtTable only after the loop over SelectedItems has finished.
                string[] dArray = upcode.Substring(1).Split(',');
                dialog = new ProgressDialog();
                dialog.Show(this.Owner, "자료삭제 그리드에 적용중...", dArray.Length);
                for (int i = 0; i < dArray.Length; i++)
                {
                    dialog.Increase();
                    GVar.Db.DataRowDelete(m_dtTable, dArray[i]);
                }
                dialog.Close();
            }

            if (nDelRow > 0)
            {
                // The stored upload count is recounted only when something was actually deleted.
                SaveUpLoadCnt();
                FloatMsg.Show("총" + nCnt + "건 중" + nDelRow + "건이 삭제되었습니다.", this);
                dataGrid_main.View.Focus();
            }
            else
            {
                return false;
            }

            return bOk;
        }

        /// <summary>
        /// 파일시스템 트리 초기화
        /// </summary>
        private void InitRootTreeView_Header()
        {
            // Adds the Desktop as the first tree node. Tag holds the real path, which
            // GetSubDirectories and OpenFolder read. The text header is then replaced by an
            // icon-and-label panel.
            string sDesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            TreeViewItem item = new TreeViewItem();
            item.Header = sDesktopPath;
            item.Tag = sDesktopPath;

            Image img = new Image();
            img.Source = IconHelper.GetFolderIcon(sDesktopPath);
            img.Width = 24;
            img.Height = 24;

            item.Header = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Children = { img, new TextBlock() { Text = "바탕화면", VerticalAlignment = System.Windows.VerticalAlignment.Center } }
            };

            item.Expanded += new RoutedEventHandler(item_Expanded);
            FileTreeView.Items.Add(item);

            // Loads one level of children now so the node shows an expander before it is opened.
            GetSubDirectories(item);
        }

        private void InitRootTreeView()
        {
            InitRootTreeView_Header();

            foreach (string strDrive in Directory.GetLogicalDrives())
            {
                // Each drive has its own try block, so a drive that cannot be read is skipped and
                // the rest are still added.
                try
                {
                    TreeViewItem item = new TreeViewItem();
                    item.Header = strDrive;
                    item.Tag = strDrive;

                    Image img = new Image();
                    img.Source = IconHelper.GetFolderIcon(strDrive);
                    img.Width = 24;
                    img.Height = 24;

                    item.Header = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        Children = { img, new TextBlock() { Text = strDrive, VerticalAlignment = System.Windows.VerticalAlignment.Center } }
                    };

                    item.Expanded += new RoutedEventHandler(item_Expanded);
                    FileTreeView.Items.Add(item);

                    GetSubDirectories(item);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Loads a node's direct subfolders one time. A node that already has children is left
        /// alone. Access errors are swallowed, leaving that node without children.
        /// </summary>
        private void GetSubDirectories(TreeViewItem itemParent)
        {
            if (itemParent == null)
            {
                return;
            }

            if (itemParent.Items.Count != 0)
            {
                return;
            }

            try
            {
                DirectoryInfo di = new DirectoryInfo(itemParent.Tag as string);
                foreach (DirectoryInfo subdir in di.GetDirectories())
                {
                    TreeViewItem item = new TreeViewItem();
                    item.Header = subdir.Name;
                    item.Tag = subdir.FullName;

                    Image img = new Image();
                    img.Source = IconHelper.GetFolderIcon(subdir.FullName);
                    img.Width = 24;
                    img.Height = 24;

                    item.Header = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        Children = { img, new TextBlock() { Text = subdir.Name, VerticalAlignment = System.Windows.VerticalAlignment.Center } }
                    };

                    item.Expanded += new RoutedEventHandler(item_Expanded);
                    itemParent.Items.Add(item);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When a node opens, each child loads its own subfolders, which keeps the tree one level
        /// ahead and gives children their expanders. Expanded bubbles up, so ancestors run this
        /// too. GetSubDirectories returns early for children that are already filled.
        /// </summary>
        private void item_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (item == null)
            {
                return;
            }

            if (item.Items.Count == 0)
            {
                return;
            }

            foreach (var subItem in item.Items)
            {
                GetSubDirectories(subItem as TreeViewItem);
            }
        }

        private void FileTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem item = FileTreeView.SelectedItem as TreeViewItem;

            // Tag holds the folder path set when the node was built.
            OpenFolder(item.Tag.ToString());
        }

        private void OpenFolder(string folderPath)
        {
            // The field and the text box are set together, and btnRefresh relies on that.
            m_sCurrentFolderPath = folderPath;
            txtCurrentFolderPath.Text = m_sCurrentFolderPath;

            LoadFilesAndFolders(m_sCurrentFolderPath);
        }

        private void LoadFilesAndFolders(string folderPath)
        {
            var files = GetFilesAndFolders(folderPath);
            FileListView.ItemsSource = files;
        }

        /// <summary>
        /// Lists the "...." back entry first, then files, then subfolders. The back entry's
        /// FullPath is the folder itself, and the double-click handler takes that path's parent. On
        /// any error, whatever was collected so far is returned.
        /// </summary>
        private List<FileItem> GetFilesAndFolders(string folderPath)
        {
            var files = new List<FileItem>();
            try
            {
                var directoryInfo = new DirectoryInfo(folderPath);

                files.Insert(0, new FileItem
                {
                    Imagesource = GetBackIcon(),
                    Name = "....",
                    Type = "Folder",
                    UpdateDate = directoryInfo.LastWriteTime.ToString(),
                    Size_Real = 0,
                    FolderYn = true,
                    FullPath = directoryInfo.FullName
                });

                foreach (var file in directoryInfo.GetFiles())
                {
                    // Size holds the formatted text for display, and Size_Real holds the raw byte
                    // count used for upload staging and the quota sum.
                    files.Add(new FileItem
                    {
                        Imagesource = IconHelper.GetFolderIcon(file.FullName),
                        Name = file.Name,
                        Type = file.Extension.Replace(".", ""),
                        Size = GMod.FormatSize(file.Length),
                        UpdateDate = file.LastWriteTime.ToString() ,
                        Size_Real = file.Length,
                        FolderYn = false,
                        FullPath = file.FullName
                    });
                }

                foreach (var dir in directoryInfo.GetDirectories())
                {
                    files.Add(new FileItem
                    {
                        Imagesource = IconHelper.GetFolderIcon(dir.FullName),
                        Name = dir.Name,
                        Type = "Folder",
                        UpdateDate = dir.LastWriteTime.ToString(),
                        Size_Real = 0,
                        FolderYn = true,
                        FullPath = dir.FullName
                    });
                }

            }
            catch(Exception)
            {

            }
            return files;
        }

        private BitmapSource GetBackIcon()
        {
            return new BitmapImage(new Uri(@"pack://application:,,,/Images/화살표_좌_32.png"));
        }

        private void ExecuteFile(string filePath)
        {
            try
            {
                // Opens the file with its shell association. A Win32Exception, such as no
                // application being registered, gets a short message.
                Process.Start(filePath);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                MessageBox.Show("해당파일을 열수 없습니다.", "확인");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "확인");
            }
        }

        /// <summary>
        /// Uploads the files selected in the list. The steps run in order: validate, clear staging,
        /// ask for the request text, stage each file, check the quota, insert rows, then run
        /// ProgressBarsWindow and reload the grid. Cancelling the request dialog stops the upload
        /// before anything is staged.
        /// </summary>
        private void UploadFile()
        {
            double nCnt = 0;
            string sCustRequest = string.Empty;

            if (!IsValidUploadFile())
            {
                return;
            }

            m_dtTable_Save.Clear();

            if (!SetCustRequest_Upload(out sCustRequest))
            {
                return;
            }

            foreach (FileItem item in FileListView.SelectedItems)
            {
                if (item.FolderYn == false)
                {
                    GetUploadFileTable(item, sCustRequest);
                }
            }

            if (m_dtTable_Save.Rows.Count > 0)
            {
                // Quota check. Current server usage and the staged total both pass through
                // GMod.GetFileSizeTrans and are compared with the configured capacity. If the sum
                // exceeds it, the upload stops before any row is inserted.
                string sTotalFileSize = GVar.ConfigDB.GetValue("웹하드용량", "52428800");
                string sTotalFileSize_warn = GVar.ConfigDB.GetValue("웹하드용량_알림", "50GB");
                double fSizeCus = double.Parse(sTotalFileSize);
                double currentFileSize = GetFtpFileSize();
                double fileSizeUpload = m_dtTable_Save.AsEnumerable().Sum(row => row.Field<double>("filesize"));
                double totalCurrentFileSize = GMod.GetFileSizeTrans(currentFileSize);
                fileSizeUpload = GMod.GetFileSizeTrans(fileSizeUpload);
                if ((totalCurrentFileSize + fileSizeUpload) > fSizeCus)
                {
                    MessageBox.Show(Properties.Resources.Str05940 + "\n" + "서버전체용량제한 : " + sTotalFileSize_warn, Properties.Resources.Str01055);
                    return;
                }

                ProgressDialog dialog = new ProgressDialog();
                dialog.Show(this.Owner, "자료 등록중...", m_dtTable_Save.Rows.Count);

                // nCnt counts successful inserts. The transfer window opens only if at least one
                // row was inserted.
                foreach (DataRow nRow in m_dtTable_Save.Rows)
                {
                    if (UploadFile_Mast(nRow))
                    {
                        nCnt++;
                    }

                    dialog.Increase();
                }
                dialog.Close();

                if (nCnt > 0)
                {
                    new ProgressBarsWindow(m_dtTable_Save) { Owner = this }.ShowDialog();

                    string code_up = string.Empty;

                    // Joins the staged codes with commas. Here the list only decides whether to
                    // run a full RefreshSheet, while the drop path passes it to RefreshSheetRow.
                    foreach (DataRow nRow_2 in m_dtTable_Save.Rows)
                    {
                        if (code_up == "")
                        {
                            code_up = nRow_2["code"].ToString();
                        }
                        else
                        {
                            code_up += string.Format(",{0}", nRow_2["code"].ToString());
                        }
                    }

                    if (code_up != "")
                    {
                        RefreshSheet();
                    }
                    
                    SaveUpLoadCnt(); // 웹하드 자료 건수 저장
                }
            }
        }

        /// <summary>
        /// Returns "" both on cancel and on empty input. SetCustRequest_Upload tells the two apart
        /// with its bool result.
        /// </summary>
        private string SetCustRequest()
        {
            string sCustRequest = string.Empty;
            WebHardBigoWindow frm = new WebHardBigoWindow(SaveMode.ADDNEW);
            frm.Owner = this;
            if (frm.ShowDialog() != true)
            {
                return sCustRequest;
            }
            sCustRequest = frm.m_sCustRequest;

            return sCustRequest;
        }

        private void RefreshSheetRow(string _code, SaveMode _savemode)
        {
            DataRow _nRow = null;
            DataTable _nTable = null;
            // _code can be a single code or a comma-separated list placed inside IN (...). For
            // example, "5,9" gives "IN (5,9)".
            string sSql = string.Format("{0} WHERE a.code in ({1})", GetSqlSelect(), _code);

            switch (_savemode)
            {
                // ADDNEW appends every returned row to the grid table and selects the last one by
                // list index.
                case SaveMode.ADDNEW:
                    _nTable = GVar.Db.GetDataTable(sSql, true, false);
                    if (_nTable == null)
                    {
                        return;
                    }
                    else if (_nTable.Rows.Count == 0)
                    {
                        return;
                    }
                    else
                    {
                        foreach (DataRow row in _nTable.Rows)
                        {
                            m_dtTable.ImportRow(row);
                        }
                        dataGrid_main.SelectedItem = dataGrid_main.GetRowByListIndex(m_dtTable.Rows.Count - 1);
                    }
                    break;
                // EDIT reads a single row and overwrites the matching row in m_dtTable.
                case SaveMode.EDIT:
                    _nRow = GVar.Db.GetDataRow(sSql);
                    if (_nRow == null)
                    {
                        return;
                    }
                    GVar.Db.DataRowOverwrite(_nRow, m_dtTable);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 업로드 파일 리스트 가져오기
        /// </summary>
        /// <param name="_item"></param>
        /// <param name="_sCustRequest"></param>
        /// <returns></returns>
        private void GetUploadFileTable(FileItem _item, string _sCustRequest, bool _bItemPathUseYn = false)
        {
            // Stages one upload row with progresstype 0, the only state DataDelete will remove.
            // Dropped files keep their own directory (_bItemPathUseYn); list uploads use the
            // current folder.
            DataRow nRow = m_dbObject.GetNewRow(m_dtTable_Save);
            nRow["ocode"] = GVar.LoginUser.OfficeCode;
            nRow["ccode"] = GVar.LoginUser.CustomerCode;
            nRow["proctype"] = 0;
            nRow["custrequest"] = _sCustRequest;
            nRow["progresstype"] = 0;
            nRow["filename"] = _item.Name;
            nRow["filetype"] = _item.Type;
            nRow["filesize"] = _item.Size_Real;
            nRow["filedelyn"] = 0;
            if (_bItemPathUseYn)
            {
                nRow["path"] = _item.path;
            }
            else
            {
                nRow["path"] = m_sCurrentFolderPath;
            }
            
            // Commits the staged values so the row is not marked as modified.
            nRow.AcceptChanges();
        }

        /// <summary>
        /// 업로드 파일생성
        /// </summary>
        /// <param name="_nRow"></param>
        /// <returns></returns>
        private bool UploadFile_Mast(DataRow _nRow)
        {
            // Returns whether the insert succeeded; no other work is done here.
            if (!m_dbObject.InsertRow(_nRow, true))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Passes only when at least one selected item is a file and no selected file name matches
        /// CheckExChaYn. One bad name blocks the whole upload.
        /// </summary>
        private bool IsValidUploadFile()
        {
            bool bFile = false;
            bool bFileEx = false;

            if (FileListView.SelectedItems == null)
            {
                MessageBox.Show("업로드할 파일을 선택하여 주십시오.", "확인");
                return false;
            }

            if (FileListView.SelectedItems.Count == 0)
            {
                MessageBox.Show("업로드할 파일을 선택하여 주십시오.", "확인");
                return false;
            }

            foreach (FileItem item in FileListView.SelectedItems)
            {
                if (item.FolderYn == false)
                {
                    bFile = true;
                    break;
                }
            }

            if (bFile == false)
            {
                MessageBox.Show("업로드할 파일을 선택하여 주십시오.", "확인");
                return false;
            }

            foreach (FileItem item in FileListView.SelectedItems)
            {
                if (item.FolderYn == false)
                {
                    if(CheckExChaYn(item.Name) == true)
                    {
                        bFileEx = true;
                        break;
                    }
                }
            }

            if (bFileEx == true)
            {
                MessageBox.Show("업로드할 파일명 중 해당문구\n(:;|&/<>^*?\\+#%={}~[]`@\") 또는 (샾 또는 햡) 문구가 포함되어 있습니다.\n해당문구 포함시 업로드가 불가합니다.\n확인바랍니다.", "확인");
                return false;
            }

            return true;
        }

        private bool CheckExChaYn(string _sFileName)
        {
            // True if the name contains any listed punctuation, a backslash, or either of the two
            // Hangul syllables in the pattern. For example, "a#b.txt" matches and "plan.pdf" does
            // not.
            return Regex.IsMatch(_sFileName, @"[:;|&/<>^*?\+#%={}~\[\]`@""\\]|샾|햡");
        }

        private string ReplaceInvalidChars(string fileName)
        {
            // Replaces the same characters with underscores. For example, "a#b.txt" becomes
            // "a_b.txt".
            string pattern = @"[:;|&/<>^*?\+#%={}~\[\]`@""\\]"; // 특수문자 - 샾(patten 사용) 문제가 생기는 경우가 있어 목록에서 제외
            return Regex.Replace(fileName, pattern, "_").Replace("샾", "_").Replace("햡", "_");  // 샾, 햡 문자는 일반문자로 치환
        }

        #region 다운로드

        private void DownloadFile()
        {
            DataTable dTable = null;

            if (!IsValidDownloadFile())
            {
                return;
            }

            // 선택한 로우만 보내기 위한 테이블 작성
            dTable = m_dtTable.Clone();
            foreach (DataRowView drv in dataGrid_main.SelectedItems)
            {
                dTable.ImportRow(drv.Row);
            }

            if (dTable == null)
            {
                MessageBox.Show("다운로드할 파일목록 생성이 실패하였습니다.", "확인");
                return;
            }

            if (dTable.Rows.Count == 0)
            {
                MessageBox.Show("다운로드할 파일목록 생성이 실패하였습니다.", "확인");
                return;
            }

            foreach (DataRow dr in dTable.Rows)
            {
                // Each copied row's path is set to the destination folder before the rows are
                // handed to ProgressBarsWindow.
                dr["path"] = m_sCurrentFolderPath;
                dr.AcceptChanges();
            }

            new ProgressBarsWindow(dTable, 1) { Owner = this }.ShowDialog();
            // Reloads the current folder's listing after the transfer window closes, so new files
            // appear.
            LoadFilesAndFolders(m_sCurrentFolderPath);
        }

        /// <summary>
        /// Requires an opened folder as the destination and at least one selected grid row.
        /// </summary>
        private bool IsValidDownloadFile()
        {
            if (m_sCurrentFolderPath == null)
            {
                MessageBox.Show("다운로드할 경로를 선택하여 주십시오.", "확인");
                return false;
            }

            if (m_sCurrentFolderPath == "")
            {
                MessageBox.Show("다운로드할 경로를 선택하여 주십시오.", "확인");
                return false;
            }

            if (m_dtTable == null)
            {
                MessageBox.Show("다운로드할 파일을 선택하여 주십시오.", "확인");
                return false;
            }

            if (dataGrid_main.SelectedItems == null)
            {
                MessageBox.Show("다운로드할 파일을 선택하여 주십시오.", "확인");
                return false;
            }

            if (dataGrid_main.SelectedItems.Count == 0)
            {
                MessageBox.Show("다운로드할 파일을 선택하여 주십시오.", "확인");
                return false;
            }

            return true;
        }
        #endregion

        #region 시안확인

        private void ViewFile()
        {
            string sUrl = string.Empty;

            // Builds the query from the user ID. The date digits are appended directly after "web"
            // inside the same from_flg value.
            sUrl = "from_id=" + GVar.LoginUser.UserID + "&from_flg=web" + DateTime.Now.ToString("yyyyMMdd");
            sUrl = "http://webhard-portal.example/user/draft.php?" + sUrl;
            Process.Start(sUrl);


        }

        private bool IsValidViewFile()
        {
            if (m_dtTable == null)
            {
                MessageBox.Show("[시안보기]할 파일을 선택하여 주십시오.", "확인");
                return false;
            }

            if (dataGrid_main.SelectedItems == null)
            {
                MessageBox.Show("[시안보기]할 파일을 선택하여 주십시오.", "확인");
                return false;
            }

            if (dataGrid_main.SelectedItems.Count == 0)
            {
                MessageBox.Show("[시안보기]할 파일을 선택하여 주십시오.", "확인");
                return false;
            }

            return true;
        }
        #endregion

        private double GetFtpFileSize()
        {
            double fileSize = 0;
            string resultdata = string.Empty;
            try
            {
                // Sends a POST with an empty body and converts the reply with
                // GMod.ConvertToDouble. An empty reply or any exception returns 0, so the quota
                // checks then count only the upload itself.
                resultdata = NetUtil.GetWebPostResult(m_sFtpCheck + "?id=file", string.Empty, System.Text.Encoding.UTF8, System.Text.Encoding.UTF8);
                if (resultdata != "")
                {
                    fileSize = GMod.ConvertToDouble(resultdata);
                }
            }
            catch (Exception)
            { }
            return fileSize;
        }

        private void btnHomePage_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://webhard-portal.example/user/");
        }

        private void btnQuotation_Click(object sender, RoutedEventArgs e)
        {
            string sUrl = string.Empty;

            // Uses the same query format as ViewFile, opened on the estimate page.
            sUrl = "from_id=" + GVar.LoginUser.UserID + "&from_flg=web" + DateTime.Now.ToString("yyyyMMdd");
            sUrl = "http://webhard-portal.example/user/mass_estimate.php?" + sUrl;
            Process.Start(sUrl);
        }

        private void btnNoticeView_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://webhard-portal.example/user/notice.php");
        }

        private void btnWebHard_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://webhard-portal.example/user/webhard_guide.php?flg=1");
        }

        /// <summary>
        /// Uploads files dropped onto the grid. The flow matches UploadFile, except that each file
        /// keeps its own directory as path and only the new rows are pulled into the grid.
        /// </summary>
        private void dataGrid_main_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string sCustRequest = string.Empty;
                List<FileItem> mylist = new List<FileItem>();

                string[] droplist = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (string dropitem in droplist)
                {
                    FileInfo info = new FileInfo(dropitem);

                    // Dropped folders are skipped, not searched, so only plain files are staged.
                    if ((info.Attributes & FileAttributes.Directory) != FileAttributes.Directory)
                    {
                        mylist.Add(new FileItem
                        {
                            Imagesource = null,
                            Name = info.Name,
                            Type = info.Extension.Replace(".", ""),
                            Size = GMod.FormatSize(info.Length),
                            UpdateDate = info.LastWriteTime.ToString(),
                            Size_Real = info.Length,
                            path = info.DirectoryName,
                            FolderYn = false,
                            FullPath = info.FullName
                        });
                    }
                }

                if (mylist.Count > 0)
                {
                    double countTry = 0.0;
                    bool bFile = false;
                    bool bFileEx = false;

                    // A name check failure stops the drop with a message. Nothing is staged, and
                    // the request dialog is not shown.
                    foreach (FileItem item in mylist.ToList())
                    {
                        if (item.FolderYn == false)
                        {
                            bFile = true;
                            break;
                        }
                    }
                    if(bFile == false)
                    {
                        return;
                    }

                    foreach (FileItem item in mylist.ToList())
                    {
                        if (item.FolderYn == false)
                        {
                            if (CheckExChaYn(item.Name) == true)
                            {
                                bFileEx = true;
                                break;
                            }
                        }
                    }
                    
                    if (bFileEx == true)
                    {
                        MessageBox.Show("업로드할 파일명 중 해당문구\n(:;|&/<>^*?\\+#%={}~[]`@\")가 포함되어 있습니다.\n해당문구 포함시 업로드가 불가합니다.\n확인바랍니다.", "확인");
                        return;
                    }

                    m_dtTable_Save.Clear();

                    if (!SetCustRequest_Upload(out sCustRequest))
                    {
                        return;
                    }

                    foreach (FileItem item in mylist.ToList())
                    {
                        if (item.FolderYn == false)
                        {
                            GetUploadFileTable(item, sCustRequest, true);
                        }
                    }

                    if (m_dtTable_Save.Rows.Count > 0)
                    {
                        string sTotalFileSize = GVar.ConfigDB.GetValue("웹하드용량", "52428800");
                        string sTotalFileSize_warn = GVar.ConfigDB.GetValue("웹하드용량_알림", "50GB");
                        double fSizeCus = double.Parse(sTotalFileSize);
                        double currentFileSize = GetFtpFileSize();
                        double fileSizeUpload = m_dtTable_Save.AsEnumerable().Sum(row => row.Field<double>("filesize"));
                        double totalCurrentFileSize = GMod.GetFileSizeTrans(currentFileSize);
                        fileSizeUpload = GMod.GetFileSizeTrans(fileSizeUpload);
                        if ((totalCurrentFileSize + fileSizeUpload) > fSizeCus)
                        {
                            MessageBox.Show(Properties.Resources.Str05940 + "\n" + "서버전체용량제한 : " + sTotalFileSize_warn, Properties.Resources.Str01055);
                            return;
                        }

                        ProgressDialog dialog = new ProgressDialog();
                        dialog.Show(this.Owner, "자료 등록중...", m_dtTable_Save.Rows.Count);

                        foreach (DataRow nRow in m_dtTable_Save.Rows)
                        {
                            if (UploadFile_Mast(nRow))
                            {
                                countTry++;
                            }

                            dialog.Increase();
                        }
                        dialog.Close();

                        if (countTry > 0)
                        {
                            new ProgressBarsWindow(m_dtTable_Save) { Owner = this }.ShowDialog();

                            string code_up = string.Empty;

                            foreach (DataRow nRow_2 in m_dtTable_Save.Rows)
                            {
                                if (code_up == "")
                                {
                                    code_up = nRow_2["code"].ToString();
                                }
                                else
                                {
                                    code_up += string.Format(",{0}", nRow_2["code"].ToString());
                                }
                            }

                            if (code_up != "")
                            {
                                // Adds only the newly inserted rows by code instead of reloading
                                // the whole grid.
                                RefreshSheetRow(code_up, SaveMode.ADDNEW);
                            }

                            SaveUpLoadCnt(); // 웹하드 자료 건수 저장
                        }
                    }
                }
            }
        }

        private void chkAutoClose_Click(object sender, RoutedEventArgs e)
        {
            // Saves the nullable bool's text, normally "True" or "False", which Window_Loaded
            // compares against "False".
            m_cfgForm.SetValue("chkAutoClose", chkAutoClose.IsChecked.ToString());
        }

        /// <summary>
        /// Counts every row this customer has in mivarel_webhard, whatever its state, and stores
        /// the count in mivarel_webhard_upload. The row is inserted the first time and updated
        /// after that. Errors are swallowed, so the stored count can lag behind.
        /// </summary>
        private void SaveUpLoadCnt()
        {
            try
            {
                string sSql = string.Empty;
                double nCnt = 0;
                nCnt = double.Parse(GVar.Db.ExecuteScalar("SELECT COUNT(*) AS cnt FROM mivarel_webhard AS a WHERE a.ccode = '" + EscapeSql(GVar.LoginUser.CustomerCode) + "'", true));

                // A count of zero means this customer has no row yet, so INSERT is chosen. Any
                // other count chooses UPDATE.
                if (double.Parse(GVar.Db.ExecuteScalar("SELECT COUNT(*) AS cnt FROM mivarel_webhard_upload AS a WHERE a.ccode = '" + EscapeSql(GVar.LoginUser.CustomerCode) + "'", true)) == 0)
                {
                    sSql = "INSERT INTO mivarel_webhard_upload (ccode, upload_cnt) VALUES (";
                    sSql += " '" + EscapeSql(GVar.LoginUser.CustomerCode) + "',";
                    sSql += nCnt.ToString();
                    sSql += ")";
                }
                else
                {
                    sSql = "UPDATE mivarel_webhard_upload AS a SET";
                    sSql += " a.upload_cnt = " + nCnt.ToString();
                    sSql += " WHERE";
                    sSql += " a.ccode = '" + EscapeSql(GVar.LoginUser.CustomerCode) + "'";
                }

                GVar.Db.ExecuteNonQuery(sSql);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Escapes a value for use inside single-quoted SQL literals. Backslashes are doubled
        /// first, then quotes, and neither step adds characters the other one changes. For example,
        /// O'Neil becomes O''Neil and a\b becomes a\\b. Null becomes "".
        /// </summary>
        private static string EscapeSql(object _value)
        {
            return Convert.ToString(_value).Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Returns false when the request dialog is cancelled. On OK, it returns true and outputs
        /// the entered text, which may be empty.
        /// </summary>
        private bool SetCustRequest_Upload(out string sCustRequest)
        {
            sCustRequest = string.Empty;
            WebHardBigoWindow frm = new WebHardBigoWindow(SaveMode.ADDNEW);
            frm.Owner = this;
            if (frm.ShowDialog() != true)
            {
                return false;
            }
            sCustRequest = frm.m_sCustRequest;
            return true;
        }

        private void CloseAllWindows()
        {
            try
            {
                // Matches open windows by the text of ToString against two full type names, and
                // closes each match.
                foreach (Window item in Application.Current.Windows)
                {
                    if (item.ToString() == "MIVAREL.CustomerLedgerWindow")
                    {
                        item.Close();
                    }
                    if (item.ToString() == "MIVAREL.WebHardBfWindow")
                    {
                        item.Close();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void FileListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selectedItem = ((System.Windows.Controls.ListView)sender).SelectedItem as FileItem;
            if (selectedItem == null)
            {
                return;
            }

            if (selectedItem.FolderYn == true) // 폴더 더블 클릭
            {
                // The "...." entry opens the parent of the shown folder. At a drive root
                // GetDirectoryName returns null, so nothing happens.
                if (selectedItem.Name == "....")
                {
                    var parentPath = Path.GetDirectoryName(selectedItem.FullPath);
                    if (parentPath != null && Directory.Exists(parentPath))
                    {
                        OpenFolder(parentPath);
                    }
                }
                else
                {
                    OpenFolder(selectedItem.FullPath);
                }
            }
            else
            {
                ExecuteFile(selectedItem.FullPath);
            }
        }

        private void btnAutoInit_Click(object sender, RoutedEventArgs e)
        {
            // Clears the Login2Auto setting and saves it at once, so the change persists after the
            // window closes.
            Properties.Settings.Default.Login2Auto = false;
            Properties.Settings.Default.Save();
            FloatMsg.Show("초기화 되었습니다.", this);
        }
    }
}
