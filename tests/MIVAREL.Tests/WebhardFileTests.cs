using System;
using System.Data;
using System.IO;
using System.Net;
using MIVAREL.DbObject;
using MIVAREL.Modules;
using MIVAREL.Properties;
using Xunit;

namespace MIVAREL.Tests
{
    [Collection("server")]
    public class WebhardFileTests : IDisposable
    {
        private const string FileName = "시안 파일.txt";
        private readonly string m_sFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly byte[] m_content = new byte[200000];
        private readonly MivarelWebhardTable m_dbObject = new MivarelWebhardTable(GVar.Db);

        public WebhardFileTests()
        {
            Directory.CreateDirectory(m_sFolder);
            new Random(7).NextBytes(m_content);
            File.WriteAllBytes(Path.Combine(m_sFolder, FileName), m_content);
            GVar.LoginUser.CustomerCode = "T0002";
            GVar.LoginUser.OfficeCode = "O01";
        }

        public void Dispose()
        {
            Directory.Delete(m_sFolder, true);
            GVar.Db.ExecuteNonQuery("DELETE FROM mivarel_webhard WHERE ccode = 'T0002'");
        }

        // The staging table and row as WebHardConnectWindow builds them before an upload.
        private DataRow InsertAndUpload(out long nSent)
        {
            DataTable dtSave = GVar.Db.GetEmptyDataTable(m_dbObject.TableName);
            dtSave.Columns.Add(new DataColumn("path", typeof(string)) { DefaultValue = "" });
            dtSave.Columns.Add(new DataColumn("proname", typeof(string)) { DefaultValue = "" });

            DataRow nRow = m_dbObject.GetNewRow(dtSave);
            nRow["ocode"] = GVar.LoginUser.OfficeCode;
            nRow["ccode"] = GVar.LoginUser.CustomerCode;
            nRow["proctype"] = 0;
            nRow["custrequest"] = "";
            nRow["progresstype"] = 0;
            nRow["filename"] = FileName;
            nRow["filetype"] = "txt";
            nRow["filesize"] = (double)m_content.Length;
            nRow["filedelyn"] = 0;
            nRow["path"] = m_sFolder;
            nRow.AcceptChanges();

            Assert.Single(dtSave.Rows);
            Assert.True(m_dbObject.InsertRow(nRow, false));

            long nLast = 0;
            ModFile.Upload_Mivarel_File(nRow, n => nLast = n);
            nSent = nLast;
            return nRow;
        }

        [Fact]
        public void InsertRow_GivesNewCode_AndFileGoesUpAndComesBackTheSame()
        {
            long nSent;
            DataRow nRow = InsertAndUpload(out nSent);
            string sCode = nRow["code"].ToString();

            Assert.Equal(m_content.Length, nSent);
            DataRow dbRow = GVar.Db.GetDataRow("SELECT * FROM mivarel_webhard WHERE code = " + sCode + " AND garbageyn = 0 AND filedelyn = 0");
            Assert.NotNull(dbRow);
            Assert.Equal(FileName, dbRow["filename"]);
            Assert.NotEqual(DBNull.Value, dbRow["dealtime"]);
            Assert.True(File.Exists(Path.Combine(ServerFixture.StoreRoot, "file", sCode + "_" + FileName)));

            string sDownFolder = Path.Combine(m_sFolder, "down");
            Directory.CreateDirectory(sDownFolder);
            nRow["path"] = sDownFolder;
            long nReceived = 0;
            ModFile.Download_Mivarel_File(nRow, n => nReceived = n);

            Assert.Equal(m_content.Length, nReceived);
            Assert.Equal(m_content, File.ReadAllBytes(Path.Combine(sDownFolder, FileName)));
            Assert.True(m_dbObject.DeleteRow(sCode, false));
        }

        [Fact]
        public void DeleteRow_RemovesRowAndStoredFile_AndRefusesUnknownCode()
        {
            long nSent;
            string sCode = InsertAndUpload(out nSent)["code"].ToString();

            Assert.True(m_dbObject.DeleteRow(sCode, false));

            Assert.Null(GVar.Db.GetDataRow("SELECT code FROM mivarel_webhard WHERE code = " + sCode));
            Assert.False(File.Exists(Path.Combine(ServerFixture.StoreRoot, "file", sCode + "_" + FileName)));
            Assert.False(m_dbObject.DeleteRow(sCode, false));
        }

        [Fact]
        public void DownloadOfMissingStoredFile_Throws()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("code");
            dt.Columns.Add("filename");
            dt.Columns.Add("path");
            DataRow row = dt.Rows.Add("0", "없는 파일.txt", m_sFolder);

            Assert.ThrowsAny<WebException>(() => ModFile.Download_Mivarel_File(row, null));
        }

        [Fact]
        public void FtpConnectionYn_TrueAgainstServer_FalseWithWrongPassword()
        {
            Assert.True(ModFile.FtpConnectionYn());

            string sPassword = Settings.Default.FtpPassword;
            Settings.Default["FtpPassword"] = "wrong";
            try
            {
                Assert.False(ModFile.FtpConnectionYn());
            }
            finally
            {
                Settings.Default["FtpPassword"] = sPassword;
            }
        }

        [Fact]
        public void Download_Mivarel_Pic_LeavesImageUnderAdvertFolder_AndNothingForMissingPic()
        {
            string sStoreFolder = Path.Combine(ServerFixture.StoreRoot, "pic", "9001");
            Directory.CreateDirectory(sStoreFolder);
            File.WriteAllBytes(Path.Combine(sStoreFolder, "광고 1.png"), m_content);
            string sLocalFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "광고이미지", "9001");

            DataTable dtPic = new DataTable();
            dtPic.Columns.Add("code", typeof(int));
            dtPic.Columns.Add("pic");
            try
            {
                ModFile.Download_Mivarel_Pic(dtPic.Rows.Add(9001, "광고 1.png"));
                ModFile.Download_Mivarel_Pic(dtPic.Rows.Add(9001, "없음.png"));

                Assert.Equal(m_content, File.ReadAllBytes(Path.Combine(sLocalFolder, "광고 1.png")));
                Assert.False(File.Exists(Path.Combine(sLocalFolder, "없음.png")));
            }
            finally
            {
                Directory.Delete(sStoreFolder, true);
                if (Directory.Exists(sLocalFolder))
                {
                    Directory.Delete(sLocalFolder, true);
                }
            }
        }
    }
}
