using MIVAREL.Modules;
using MjLib.DB;
using Xunit;

namespace MIVAREL.Tests
{
    [Collection("server")]
    public class GModTests
    {
        [Fact]
        public void GetUserConfig_KeepsValuesApartPerUserAndForm()
        {
            GVar.LoginUser.UserID = "TEST_U1";
            try
            {
                IConfigManager cfgForm = GMod.GetUserConfig("WebHardConnectWindow", 1);
                cfgForm.SetValue("chkAutoClose", "False");

                Assert.Equal("False", GMod.GetUserConfig("WebHardConnectWindow", 1).GetValue("chkAutoClose", "True"));
                Assert.Equal("True", GMod.GetUserConfig("WebHardBfWindow", 1).GetValue("chkAutoClose", "True"));
                Assert.Equal("True", GMod.GetUserGridConfig(cfgForm.GetID()).GetValue("chkAutoClose", "True"));

                GVar.LoginUser.UserID = "TEST_U2";
                Assert.Equal("True", GMod.GetUserConfig("WebHardConnectWindow", 1).GetValue("chkAutoClose", "True"));
            }
            finally
            {
                GVar.Db.ExecuteNonQuery("DELETE FROM config WHERE id LIKE 'TEST\\_U%'");
            }
        }

        [Fact]
        public void SizeArithmetic_OfQuotaBarAndUploadCheck()
        {
            Assert.Equal("512 B", GMod.FormatSize(512));
            Assert.Equal("1.5 KB", GMod.FormatSize(1536));
            Assert.Equal("2.3 MB", GMod.FormatSize(2411725));
            Assert.Equal("1.2 GB", GMod.FormatSize(1288490189));

            // Bytes to KB to compare with the 웹하드용량 setting (KB), KB to MB to show it.
            Assert.Equal(2, GMod.GetFileSizeTrans(2048));
            Assert.Equal(51200, GMod.GetFileSizeTrans(52428800));
            Assert.Equal(2048.5, GMod.ConvertToDouble("2048.5\n"));
            Assert.Equal(0, GMod.ConvertToDouble("<html>error</html>"));
        }
    }
}
