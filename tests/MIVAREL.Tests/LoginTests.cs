using MIVAREL.Modules;
using MySqlConnector;
using Xunit;

namespace MIVAREL.Tests
{
    [Collection("server")]
    public class LoginTests
    {
        [Fact]
        public void LoadLoginUserInfo_Customer_FillsLoginUserAndRefusesStoppedOrUnknown()
        {
            GVar.Db.ExecuteNonQuery("INSERT INTO customer (code, compname, ocode, loginid) VALUES ('T0001', '테스트상사', 'O01', 'TESTER')");
            try
            {
                Assert.True(GMod.LoadLoginUserInfo_Customer("T0001"));
                Assert.Equal("TESTER", GVar.LoginUser.UserID);
                Assert.Equal("테스트상사", GVar.LoginUser.UserName);
                Assert.Equal("T0001", GVar.LoginUser.CustomerCode);
                Assert.Equal("O01", GVar.LoginUser.OfficeCode);

                GVar.Db.ExecuteNonQuery("UPDATE customer SET salestop = 1 WHERE code = 'T0001'");
                Assert.False(GMod.LoadLoginUserInfo_Customer("T0001"));
                Assert.False(GMod.LoadLoginUserInfo_Customer("NO_SUCH"));
            }
            finally
            {
                GVar.Db.ExecuteNonQuery("DELETE FROM customer WHERE code = @code", new MySqlParameter("@code", "T0001"));
            }
        }
    }
}
