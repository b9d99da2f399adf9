// Stand-in for the maker's MjLib ConfigManager: per-id settings kept in the `config` table.
using System.Data;
using MjLib.DbUtil;
using MySqlConnector;

namespace MjLib.DB
{
    public interface IConfigManager
    {
        string GetID();
        string GetValue(string key, string defaultValue);
        void SetValue(string key, string value);
    }

    public class ConfigManager : IConfigManager
    {
        private readonly DbManager m_db;
        private readonly string m_sId;

        //---------------------------------------------------------------------
        public ConfigManager(DbManager db, string id)
        {
            m_db = db;
            m_sId = id;
        }

        //---------------------------------------------------------------------
        public string GetID()
        {
            return m_sId;
        }

        //---------------------------------------------------------------------
        // defaultValue when the key is absent or the read fails.
        public string GetValue(string key, string defaultValue)
        {
            string sSql = "SELECT `value` FROM config WHERE id = @id AND `key` = @key";
            DataRow row = m_db.GetDataRow(sSql, new MySqlParameter("@id", m_sId), new MySqlParameter("@key", key));
            if (row == null) return defaultValue;
            return row[0].ToString();
        }

        //---------------------------------------------------------------------
        public void SetValue(string key, string value)
        {
            string sSql = "INSERT INTO config (id, `key`, `value`) VALUES (@id, @key, @value)";
            sSql += " ON DUPLICATE KEY UPDATE `value` = @value";
            m_db.ExecuteNonQuery(sSql, new MySqlParameter("@id", m_sId), new MySqlParameter("@key", key), new MySqlParameter("@value", value ?? string.Empty));
        }
    }
}
