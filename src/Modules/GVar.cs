/*
 * Process-wide state shared by every window: the database connection and config store created at
 * startup, the license, the user filled in at login, and the assembly version string.
 */
using System.Reflection;
using MjLib;
using MjLib.DB;
using MjLib.DbUtil;

namespace MIVAREL.Modules
{
    /// <summary>
    /// 전역 변수
    /// </summary>
    public static class GVar
    {
        public static DbManager Db;
        public static IConfigManager ConfigDB;
        /// <summary>
        /// LoginUser starts with empty strings, and WindowLoadedCommon tests for that empty
        /// customer code.
        /// </summary>
        public static LoginUserInfo LoginUser = new LoginUserInfo();
        public static License License;

        public static readonly string AppVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        // 저장된 로그인 암호의 암호화 키
        public const string CRYPT_KEY = "MIVAREL_WEBHARD_LOGIN";
    }

    /// <summary>
    /// 로그인 사용자 정보
    /// </summary>
    public class LoginUserInfo
    {
        public string UserID = string.Empty;
        public string UserName = string.Empty;
        public string CustomerCode = string.Empty;
        public string OfficeCode = string.Empty;
    }
}
