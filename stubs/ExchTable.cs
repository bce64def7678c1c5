// Stand-in for the framework's ExchTable: the rows of one table, with the keys they are written back by.
using System;
using System.Data;

namespace Obdalin.Framework
{
    public class ExchTable
    {
        private DataRow current;

        public ExchTable(string tableName, string keys, DataTable dataTable)
        {
            TableName = tableName;
            Keys = keys;
            DataTable = dataTable;
            current = dataTable.Rows.Count > 0 ? dataTable.Rows[0] : null;
        }

        public string TableName { get; private set; }

        // Comma-separated key fields.
        public string Keys { get; private set; }

        public DataTable DataTable { get; private set; }

        public bool Eof
        {
            get { return current == null; }
        }

        public object this[string field]
        {
            set { current[field] = value ?? DBNull.Value; }
        }

        public void PreInsert()
        {
            current = DataTable.NewRow();
            if (DataTable.Columns.Contains("guid"))
            {
                current["guid"] = Guid.NewGuid().ToString();
            }
            DataTable.Rows.Add(current);
        }
    }
}
