/*
 * Wraps inserts and deletes on the mivarel_webhard table through the given DbManager. InsertRow
 * builds a parameterized INSERT from the row's non-null columns and writes the generated key back
 * into the row. DeleteRow removes the record and then the matching FTP file through ModFile.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MIVAREL.Modules;
using MjLib.DbUtil;
using MySqlConnector;

namespace MIVAREL.DbObject
{
    /// <summary>
    /// mivarel_webhard 테이블
    /// </summary>
    public class MivarelWebhardTable
    {
        private readonly DbManager m_db;

        public string TableName { get { return "mivarel_webhard"; } }
        public string KeyField { get { return "code"; } }

        public MivarelWebhardTable(DbManager db)
        {
            m_db = db;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 새 로우를 만들어 테이블에 추가까지 한다
        /// </summary>
        public DataRow GetNewRow(DataTable dtTable)
        {
            // The row is attached at once, so it belongs to dtTable even if it is never inserted
            // into the database.
            DataRow row = dtTable.NewRow();
            dtTable.Rows.Add(row);
            return row;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 테이블 컬럼만 저장 (code, path, proname 제외, 값이 없는 컬럼은 DB 기본값). 새 code 는 로우에 기록
        /// </summary>
        public bool InsertRow(DataRow row, bool bShowErr)
        {
            var cols = new List<string>();
            var pars = new List<MySqlParameter>();
            foreach (DataColumn dc in row.Table.Columns)
            {
                if (dc.ColumnName == KeyField || dc.ColumnName == "path" || dc.ColumnName == "proname" || row[dc] == DBNull.Value)
                {
                    continue;
                }
                cols.Add(dc.ColumnName);
                pars.Add(new MySqlParameter("@" + dc.ColumnName, row[dc]));
            }

            // Example: a row whose only non-null, non-skipped columns are filename and filesize
            // gives INSERT INTO mivarel_webhard (filename, filesize) VALUES (@filename,
            // @filesize); SELECT LAST_INSERT_ID().
            string sSql = string.Format("INSERT INTO {0} ({1}) VALUES ({2}); SELECT LAST_INSERT_ID()",
                TableName, string.Join(", ", cols), string.Join(", ", cols.Select(s => "@" + s)));
            string sCode = m_db.ExecuteScalar(sSql, bShowErr, pars.ToArray());
            // An empty scalar result counts as failure and leaves the row's code unchanged.
            if (sCode == string.Empty)
            {
                return false;
            }

            row[KeyField] = sCode;
            // After the new code is written, AcceptChanges leaves the row in the Unchanged state.
            row.AcceptChanges();
            return true;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// 로우 삭제 후 웹하드 파일도 삭제. 전송이 끝나지 않은 로우는 파일이 없으므로 파일 삭제 결과는 보지 않는다
        /// </summary>
        public bool DeleteRow(string sCode, bool bShowErr)
        {
            // The file name is read first because the FTP path needs both code and file name; an
            // empty result stops before anything is deleted.
            string sFileName = m_db.ExecuteScalar("SELECT a.filename FROM mivarel_webhard AS a WHERE a.code = @code", bShowErr, new MySqlParameter("@code", sCode));
            if (sFileName == string.Empty)
            {
                return false;
            }

            // Fewer than one affected row means no record was removed, so the file is left alone.
            if (m_db.ExecuteNonQuery("DELETE FROM mivarel_webhard WHERE code = @code", new MySqlParameter("@code", sCode)) < 1)
            {
                return false;
            }

            ModFile.Delete_Mivarel_File(sCode, sFileName);
            return true;
        }
    }
}
