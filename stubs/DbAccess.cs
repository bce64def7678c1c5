// Stand-in for the framework's DbAccess: one request's connection, on SQLite (Microsoft.Data.Sqlite) in place of SQL Server.
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Obdalin.APCommon;
using Obdalin.Framework;

namespace Obdalin.DBAccess
{
    public class DbAccess
    {
        private SqliteConnection connection;
        private SqliteTransaction transaction;

        public DbAccess(ExchData getParam)
        {
            GetParam = getParam;
            SendParam = new ExchData();
        }

        // The database file, set by the host.
        public static string DatabaseFile { get; set; }

        public ExchData GetParam { get; private set; }
        public ExchData SendParam { get; private set; }

        public UserInfo UserInfo
        {
            get { return GetParam.UserInfo; }
        }

        public APDateTime APDateTime
        {
            get { return new APDateTime(); }
        }

        public void BeginTran()
        {
            transaction = Open().BeginTransaction();
        }

        public void Commit()
        {
            transaction.Commit();
            transaction = null;
        }

        public void Rollback()
        {
            if (transaction != null)
            {
                transaction.Rollback();
                transaction = null;
            }
        }

        public void Close()
        {
            Rollback();
            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }

        public DataTable ExecuteQuery(string sql, params object[] values)
        {
            DataTable table = new DataTable();
            using (SqliteDataReader reader = Command(sql, values).ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    table.Columns.Add(reader.GetName(i), typeof(object));
                }
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    table.Rows.Add(row);
                }
            }
            table.AcceptChanges();
            return table;
        }

        public int ExecuteNonQuery(string sql, params object[] values)
        {
            return Command(sql, values).ExecuteNonQuery();
        }

        public ExchTable ExecuteExchTable(string tableName, string keys, string sql, params object[] values)
        {
            return new ExchTable(tableName, keys, ExecuteQuery(sql, values));
        }

        // An ExchTable with the table's columns and no rows.
        public ExchTable ExecuteExchTable(string tableName, string keys = "")
        {
            return ExecuteExchTable(tableName, keys, "select * from " + tableName + " where 1 = 0");
        }

        // Inserts the new rows, updates the changed ones and deletes the deleted ones, by the table's keys.
        public void ExecuteUpdate(ExchTable exTable)
        {
            string[] columns = exTable.DataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
            string[] keys = exTable.Keys.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            string where = " where " + string.Join(" and ", keys.Select((k, i) => k + " = @k" + i));
            foreach (DataRow row in exTable.DataTable.Rows)
            {
                SqliteCommand command;
                if (row.RowState == DataRowState.Added)
                {
                    command = Command("insert into " + exTable.TableName + " (" + string.Join(",", columns)
                        + ") values (" + string.Join(",", columns.Select((c, i) => "@p" + i)) + ")", row.ItemArray);
                }
                else if (row.RowState == DataRowState.Modified)
                {
                    command = Command("update " + exTable.TableName + " set "
                        + string.Join(",", columns.Select((c, i) => c + " = @p" + i)) + where, row.ItemArray);
                }
                else if (row.RowState == DataRowState.Deleted)
                {
                    command = Command("delete from " + exTable.TableName + where);
                }
                else
                {
                    continue;
                }
                for (int i = 0; i < keys.Length && row.RowState != DataRowState.Added; i++)
                {
                    command.Parameters.AddWithValue("@k" + i, row[keys[i], DataRowVersion.Original]);
                }
                command.ExecuteNonQuery();
            }
            exTable.DataTable.AcceptChanges();
        }

        private SqliteConnection Open()
        {
            if (connection == null)
            {
                connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DatabaseFile }.ToString());
                connection.Open();
                // SQL Server has newid() built in. SQLite does not, so this stub registers a newid
                // function that returns a new GUID as text.
                connection.CreateFunction("newid", () => Guid.NewGuid().ToString());
            }
            return connection;
        }

        // The module's SQL Server SQL as SQLite runs it; values bind to @p0, @p1, ...
        private SqliteCommand Command(string sql, params object[] values)
        {
            // SQLite has no "top". A statement that starts with "select top 50 *" is rewritten, so
            // "select top 50 * from t where x" becomes "select * from t where x limit 50". A "top"
            // anywhere else in the statement is left unchanged.
            sql = Regex.Replace(sql, @"^\s*select\s+top\s+(\d+)\s+(.*)$", "select $2 limit $1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // SQL Server's isnull( becomes SQLite's ifnull(, which takes the same two arguments.
            sql = Regex.Replace(sql, @"\bisnull\s*\(", "ifnull(", RegexOptions.IgnoreCase);
            SqliteCommand command = Open().CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }
    }
}
