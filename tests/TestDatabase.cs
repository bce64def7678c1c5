using System;
using System.Data;
using System.IO;
using System.Linq;
using Obdalin.APCommon;
using Obdalin.DBAccess;
using Obdalin.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obdalin.Applib.APCH04B.Tests
{
    // Each test gets a fresh database made from sql/schema.sql and calls AppProxy on it.
    public class TestDatabase
    {
        protected readonly AppProxy proxy = new AppProxy();

        public TestDatabase()
        {
            DbAccess.DatabaseFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            Sql(File.ReadAllText("schema.sql"));
        }

        protected static string Today
        {
            get { return new APDateTime().DateYmd; }
        }

        protected static ExchData Request(string user, params object[] nameValues)
        {
            ExchData exData = new ExchData { UserInfo = new UserInfo { UserNo = user } };
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                exData[(string)nameValues[i]] = nameValues[i + 1];
            }
            return exData;
        }

        // Calls a method as the application server does and checks that it answered no error.
        protected static ExchData Call(Func<ExchData, ExchData> method, string user, params object[] nameValues)
        {
            ExchData reply = method(Request(user, nameValues));
            Assert.Null(reply["ERRMSG"]);
            return reply;
        }

        protected static void Sql(string sql)
        {
            DbAccess odb = new DbAccess(new ExchData());
            odb.ExecuteNonQuery(sql);
            odb.Close();
        }

        // The first column of each row that sql returns, as text.
        protected static string[] Column(string sql)
        {
            DbAccess odb = new DbAccess(new ExchData());
            DataTable table = odb.ExecuteQuery(sql);
            odb.Close();
            return table.Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray();
        }
    }
}
