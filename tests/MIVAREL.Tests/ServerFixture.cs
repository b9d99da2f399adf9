using System;
using MIVAREL.Modules;
using MIVAREL.Properties;
using MjLib.DB;
using MjLib.DbUtil;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MIVAREL.Tests
{
    /// <summary>
    /// Joins the program to the MariaDB and FTP servers that tests/run.sh starts, as App does at start-up,
    /// with ServerIP pointed at this machine.
    /// </summary>
    public class ServerFixture
    {
        public ServerFixture()
        {
            Settings.Default["ServerIP"] = "127.0.0.1";
            GVar.Db = new DbManager("Server=" + Settings.Default.ServerIP + ";" + Settings.Default.DbConnection);
            GVar.ConfigDB = new ConfigManager(GVar.Db, "MIVAREL");
        }

        public static string StoreRoot
        {
            get { return Environment.GetEnvironmentVariable("WEBHARD_ROOT"); }
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
