/*
 * Moves webhard files over FTP to the server address in settings, using the stored FTP account.
 * Every transfer goes through CreateRequest. Uploads and downloads copy in 64 KB blocks through
 * CopyStream, passing running byte totals to an optional callback. Uploaded files share one
 * folder, and the record code prefix keeps equal file names apart.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using MIVAREL.Properties;

namespace MIVAREL.Modules
{
    /// <summary>
    /// 웹하드 FTP 파일 전송: 업로드 파일은 file/{code}_{filename}, 광고이미지는 pic/{code}/{pic}
    /// </summary>
    public static class ModFile
    {
        //---------------------------------------------------------------------
        private static FtpWebRequest CreateRequest(string sPath, string sMethod)
        {
            // An empty sPath addresses the server root, which the connection check uses.
            var req = (FtpWebRequest)WebRequest.Create(new Uri("ftp://" + Settings.Default.ServerIP + "/" + sPath));
            req.Method = sMethod;
            req.Credentials = new NetworkCredential(Settings.Default.FtpUser, Settings.Default.FtpPassword);
            req.UseBinary = true;
            // With KeepAlive off, the connection closes after each request, so nothing is held
            // open between calls.
            req.KeepAlive = false;
            return req;
        }

        private static string GetStoreFile(string sCode, string sFileName)
        {
            // Example: code 15 and file name a.txt give file/15_a.txt.
            return "file/" + sCode + "_" + sFileName;
        }

        private static void CopyStream(Stream src, Stream dest, Action<long> onProgress)
        {
            byte[] buffer = new byte[65536];
            long nTotal = 0;
            int nRead;
            while ((nRead = src.Read(buffer, 0, buffer.Length)) > 0)
            {
                dest.Write(buffer, 0, nRead);
                nTotal += nRead;
                // The callback receives the cumulative count, not the block size: a 150,000-byte
                // file reports 65,536, then 131,072, then 150,000.
                onProgress?.Invoke(nTotal);
            }
        }

        private static void Download(string sPath, string sLocalFile, Action<long> onProgress)
        {
            // The using blocks close the response, the network stream and the local file even when
            // copying throws; File.Create overwrites an existing local file.
            using (WebResponse res = CreateRequest(sPath, WebRequestMethods.Ftp.DownloadFile).GetResponse())
            using (Stream src = res.GetResponseStream())
            using (Stream dest = File.Create(sLocalFile))
            {
                CopyStream(src, dest, onProgress);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// FTP 서버가 로그인을 받아주면 true
        /// </summary>
        public static bool FtpConnectionYn()
        {
            try
            {
                // Any exception, such as a refused login or an unreachable server, yields false.
                CreateRequest("", WebRequestMethods.Ftp.PrintWorkingDirectory).GetResponse().Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 광고 이미지를 {프로그램폴더}\광고이미지\{code}\{pic} 로 다운로드. 실패하면 받다 만 파일은 지워서 다음에 다시 받게 한다.
        /// </summary>
        public static void Download_Mivarel_Pic(DataRow row)
        {
            // The local folder sits under the program folder, one subfolder per row code, and is
            // created if absent.
            string sFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "광고이미지", row["code"].ToString());
            string sLocalFile = Path.Combine(sFolder, row["pic"].ToString());
            try
            {
                Directory.CreateDirectory(sFolder);
                Download("pic/" + row["code"] + "/" + row["pic"], sLocalFile, null);
            }
            catch (Exception)
            {
                // Only the partial local file is removed; the folder stays and the exception is
                // not passed on.
                if (File.Exists(sLocalFile))
                {
                    File.Delete(sLocalFile);
                }
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// {path}\{filename} 을 웹하드에 업로드. 보낸 바이트 수를 알려주며, 실패하면 예외
        /// </summary>
        public static void Upload_Mivarel_File(DataRow row, Action<long> onProgress)
        {
            FtpWebRequest req = CreateRequest(GetStoreFile(row["code"].ToString(), row["filename"].ToString()), WebRequestMethods.Ftp.UploadFile);
            using (Stream src = File.OpenRead(Path.Combine(row["path"].ToString(), row["filename"].ToString())))
            using (Stream dest = req.GetRequestStream())
            {
                CopyStream(src, dest, onProgress);
            }
            // The response is requested only after the request stream is closed; a server-side
            // failure throws here to the caller.
            req.GetResponse().Close();
        }

        /// <summary>
        /// 웹하드 파일을 {path}\{filename} 으로 다운로드. 받은 바이트 수를 알려주며, 실패하면 예외
        /// </summary>
        public static void Download_Mivarel_File(DataRow row, Action<long> onProgress)
        {
            // The local target is the row's path plus file name, the same pair the upload reads
            // from.
            Download(GetStoreFile(row["code"].ToString(), row["filename"].ToString()),
                Path.Combine(row["path"].ToString(), row["filename"].ToString()), onProgress);
        }

        /// <summary>
        /// 웹하드 파일 삭제
        /// </summary>
        public static bool Delete_Mivarel_File(string sCode, string sFileName)
        {
            try
            {
                // Errors are swallowed and reported as false.
                CreateRequest(GetStoreFile(sCode, sFileName), WebRequestMethods.Ftp.DeleteFile).GetResponse().Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
