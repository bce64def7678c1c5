// A short host in place of the application server that loads this module: serves one AppProxy call from the command line.
// dotnet run --project example -- <database file> <user> <method> [name=value ...]
using System;
using System.Data;
using System.IO;
using Obdalin.APCommon;
using Obdalin.DBAccess;
using Obdalin.Framework;

namespace Obdalin.Applib.APCH04B.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The check runs before anything touches the file, because opening an SQLite
            // connection with default settings creates a missing file, and after that this test
            // would always be true.
            bool isNew = !File.Exists(args[0]);
            DbAccess.DatabaseFile = args[0];
            // Only the user number is filled in. The method name in args[2] is used after the
            // request is built.
            ExchData request = new ExchData { UserInfo = new UserInfo { UserNo = args[1] } };
            DbAccess odb = new DbAccess(request);
            if (isNew)
            {
                odb.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
            }
            // Arguments from index 3 on are name=value pairs, after the file, user and method. The
            // name runs to the first '=' and the value is the rest, so "a=b=c" gives name "a" and
            // value "b=c". An argument with no '=' makes IndexOf return -1, and Substring then
            // throws.
            for (int i = 3; i < args.Length; i++)
            {
                string name = args[i].Substring(0, args[i].IndexOf('='));
                string value = args[i].Substring(name.Length + 1);
                int dot = name.IndexOf('.');
                if (dot < 0)
                {
                    request[name] = value;
                    continue;
                }
                // table.field fills that field of one new row of the table.
                string table = name.Substring(0, dot);
                // The first table.field for a table adds a new row. Later fields of the same table
                // fill that same row, because it stays the table's current row. For example,
                // mesch04h.ch_date=2026/08/01 mesch04h.st_list=A gives one row holding both
                // values. All values arrive as strings.
                ExchTable exTable = (ExchTable)request[table];
                if (exTable == null)
                {
                    // Here the ExchTable gets its columns from the database and is given no keys.
                    exTable = odb.ExecuteExchTable(table);
                    exTable.PreInsert();
                    request[table] = exTable;
                }
                exTable[name.Substring(dot + 1)] = value;
            }
            // The setup connection is closed before the call, so the host holds nothing open on
            // the file while the method runs.
            odb.Close();

            // The method is found by its exact, case-sensitive public name on AppProxy. It is
            // called with the request as its only argument, and its result is cast to ExchData.
            ExchData reply = (ExchData)typeof(AppProxy).GetMethod(args[2]).Invoke(new AppProxy(), new object[] { request });
            if (reply == null)
            {
                Console.WriteLine("null");
                return;
            }
            foreach (string name in reply.Names)
            {
                Console.WriteLine(name + ":");
                // A table prints as a tab-separated header followed by one line per row. A string
                // array prints one item per line. Any other value prints through its ToString.
                if (reply[name] is ExchTable exTable)
                {
                    foreach (DataColumn column in exTable.DataTable.Columns)
                    {
                        Console.Write(column.ColumnName + "\t");
                    }
                    Console.WriteLine();
                    foreach (DataRow row in exTable.DataTable.Rows)
                    {
                        Console.WriteLine(string.Join("\t", row.ItemArray));
                    }
                }
                else if (reply[name] is string[] items)
                {
                    foreach (string item in items)
                    {
                        Console.WriteLine(item);
                    }
                }
                else
                {
                    Console.WriteLine(reply[name]);
                }
            }
        }
    }
}
