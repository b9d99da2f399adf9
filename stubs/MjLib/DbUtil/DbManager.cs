// Stand-in for the maker's MjLib DbManager: runs SQL over one shared MySqlConnector connection.
using System;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace MjLib.DbUtil
{
    public class DbManager
    {
        private readonly MySqlConnection m_conn;

        //---------------------------------------------------------------------
        // Opens the one connection all calls share; a bad connection throws here.
        public DbManager(string connectionString)
        {
            m_conn = new MySqlConnection(connectionString);
            m_conn.Open();
        }

        //---------------------------------------------------------------------
        private MySqlCommand CreateCommand(string sSql, MySqlParameter[] parameters)
        {
            if (m_conn.State != ConnectionState.Open)
            {
                m_conn.Close();
                m_conn.Open();
            }

            MySqlCommand cmd = new MySqlCommand(sSql, m_conn);
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }
            return cmd;
        }

        //---------------------------------------------------------------------
        // The caller must close dr: an open reader blocks the shared connection.
        public bool ExecuteReader(string sql, out DbDataReader dr, bool bShowErr, params MySqlParameter[] parameters)
        {
            dr = null;
            try
            {
                dr = CreateCommand(sql, parameters).ExecuteReader();
                return true;
            }
            catch (Exception ex)
            {
                if (bShowErr) ShowError(ex.Message, sql);
                return false;
            }
        }

        //---------------------------------------------------------------------
        public string ExecuteScalar(string sql, bool bShowErr, params MySqlParameter[] parameters)
        {
            try
            {
                using (MySqlCommand cmd = CreateCommand(sql, parameters))
                {
                    object oValue = cmd.ExecuteScalar();
                    if (oValue == null || oValue == DBNull.Value) return string.Empty;
                    return Convert.ToString(oValue);
                }
            }
            catch (Exception ex)
            {
                if (bShowErr) ShowError(ex.Message, sql);
                return string.Empty;
            }
        }

        //---------------------------------------------------------------------
        public int ExecuteNonQuery(string sql, params MySqlParameter[] parameters)
        {
            try
            {
                using (MySqlCommand cmd = CreateCommand(sql, parameters))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        //---------------------------------------------------------------------
        public DataTable GetDataTable(string sql, bool bShowErr, bool bWithKey, params MySqlParameter[] parameters)
        {
            try
            {
                using (MySqlCommand cmd = CreateCommand(sql, parameters))
                using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                {
                    if (bWithKey) da.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    return dt;
                }
            }
            catch (Exception ex)
            {
                if (bShowErr) ShowError(ex.Message, sql);
                return null;
            }
        }

        //---------------------------------------------------------------------
        // Null on error. "db.table" is accepted.
        public DataTable GetEmptyDataTable(string tableName)
        {
            string sName = "`" + tableName.Replace("`", "``").Replace(".", "`.`") + "`";
            DataTable dt = GetDataTable("SELECT * FROM " + sName + " LIMIT 0", false, false);
            if (dt != null) dt.TableName = tableName;
            return dt;
        }

        //---------------------------------------------------------------------
        public DataRow GetDataRow(string sql, params MySqlParameter[] parameters)
        {
            DataTable dt = GetDataTable(sql, false, false, parameters);
            if (dt == null || dt.Rows.Count == 0) return null;
            return dt.Rows[0];
        }

        //---------------------------------------------------------------------
        public void CreateTablePrimaryKey(DataTable table, string[] columns)
        {
            DataColumn[] keys = new DataColumn[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                keys[i] = table.Columns[columns[i]];
            }
            table.PrimaryKey = keys;
        }

        //---------------------------------------------------------------------
        public void DataRowOverwrite(DataRow src, DataTable dest)
        {
            DataColumn[] keys = dest.PrimaryKey;
            if (keys.Length == 0) return;

            object[] keyValues = new object[keys.Length];
            for (int i = 0; i < keys.Length; i++)
            {
                if (!src.Table.Columns.Contains(keys[i].ColumnName)) return;
                keyValues[i] = src[keys[i].ColumnName];
            }

            DataRow destRow = dest.Rows.Find(keyValues);
            if (destRow == null) return;

            foreach (DataColumn dc in dest.Columns)
            {
                if (!src.Table.Columns.Contains(dc.ColumnName)) continue;
                bool bReadOnly = dc.ReadOnly;
                dc.ReadOnly = false;
                destRow[dc] = src[dc.ColumnName];
                dc.ReadOnly = bReadOnly;
            }
            destRow.AcceptChanges();
        }

        //---------------------------------------------------------------------
        public void DataRowDelete(DataTable table, string key)
        {
            if (table.PrimaryKey.Length != 1) return;

            object oKey;
            try
            {
                oKey = Convert.ChangeType(key, table.PrimaryKey[0].DataType, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return;
            }

            DataRow row = table.Rows.Find(oKey);
            if (row == null) return;
            table.Rows.Remove(row);
        }

        //---------------------------------------------------------------------
        // Kept apart so that callers with bShowErr false never touch WPF (missing under Mono).
        private static void ShowError(string sMessage, string sSql)
        {
            System.Windows.MessageBox.Show(sMessage + "\n\n" + sSql, "DB 오류");
        }
    }
}
