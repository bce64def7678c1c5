// Stand-in for the framework's Serverlib: running document numbers.
using System;
using System.Data;
using System.Globalization;
using Obdalin.DBAccess;

namespace Obdalin.APCommon
{
    public static class Serverlib
    {
        // sysId + sysCode + the date's yyyyMMdd + a 3-digit number one above the highest that table.field holds.
        public static string AutoNOA(DbAccess odb, string date, string sysId, string sysCode, string table, string field, string extra)
        {
            string prefix = sysId + sysCode + DateTime.Parse(date, CultureInfo.InvariantCulture).ToString("yyyyMMdd");
            DataTable last = odb.ExecuteQuery("select max(" + field + ") from " + table + " where " + field + " like @p0", prefix + "___");
            string highest = last.Rows[0][0].ToString();
            int next = highest == "" ? 1 : int.Parse(highest.Substring(prefix.Length)) + 1;
            return prefix + next.ToString("000");
        }
    }
}
