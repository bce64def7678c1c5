// Stand-in for the framework's TableBase: reads, numbers, saves and deletes the rows of one table.
using System.Data;
using Obdalin.APCommon;
using Obdalin.DBAccess;

namespace Obdalin.Framework
{
    public class TableBase
    {
        public TableBase(DbAccess odb)
        {
            Odb = odb;
        }

        protected DbAccess Odb { get; private set; }
        protected string TableName { get; set; }
        protected string TableKeys { get; set; }
        protected string TableView { get; set; }
        protected string TableHKey { get; set; }
        protected string TabDetail { get; set; }
        protected string TabSysDate { get; set; }
        protected string TabSysId { get; set; }
        protected string TabSysCode { get; set; }
        protected string TabSysKey { get; set; }
        protected string TabSysNo { get; set; }
        protected string TableOrder { get; set; }

        public ExchTable GetData()
        {
            string key = string.IsNullOrEmpty(TableHKey) ? TableKeys : TableHKey;
            string sql = "select * from " + TableView + " where " + key + " = @p0";
            if (!string.IsNullOrEmpty(TableOrder))
            {
                sql += " order by " + TableOrder;
            }
            return Odb.ExecuteExchTable(TableName, TableKeys, sql, Odb.GetParam[key]);
        }

        public ExchTable GetGuid()
        {
            ExchTable exTable = Odb.ExecuteExchTable(TableName, TableKeys);
            exTable.PreInsert();
            return exTable;
        }

        public ExchTable SaveData()
        {
            ExchTable exTable = (ExchTable)Odb.GetParam[TableName];
            if (!string.IsNullOrEmpty(TabSysNo))
            {
                foreach (DataRow row in exTable.DataTable.Rows)
                {
                    if (row.RowState == DataRowState.Added && row[TabSysKey].ToString() == "")
                    {
                        string date = row[TabSysDate].ToString();
                        row[TabSysNo] = Serverlib.AutoNOA(Odb, date == "" ? Odb.APDateTime.DateYmd : date, TabSysId, TabSysCode, TableName, TabSysNo, "");
                    }
                }
            }
            Odb.ExecuteUpdate(exTable);
            return exTable;
        }

        public void Delete()
        {
            object key = Odb.GetParam[TableKeys];
            if (!string.IsNullOrEmpty(TabDetail))
            {
                Odb.ExecuteNonQuery("delete from " + TabDetail + " where " + TableKeys + " = @p0", key);
            }
            Odb.ExecuteNonQuery("delete from " + TableName + " where " + TableKeys + " = @p0", key);
        }
    }
}
