/*
 * These tests check the notice header table mesch04h and its line tables mesch04d1 and mesch04d2
 * through AppProxy, each on a fresh database from TestDatabase. Data is seeded with raw SQL or
 * built through the module's own Get methods. The ExchTable rows are then edited and sent back
 * through the Save and Delete methods, and the results are read back with Column. Every call
 * except the last one goes through Call, which also asserts that no ERRMSG came back.
 */
using System.Data;
using System.Linq;
using Obdalin.Framework;
using Xunit;

namespace Obdalin.Applib.APCH04B.Tests
{
    public class NoticeTests : TestDatabase
    {
        [Fact]
        public void NewNoticeIsNumberedByItsDate()
        {
            // Two saves with the same ch_date must give consecutive numbers. The number is "CHA"
            // plus the date as yyyyMMdd plus a three-digit sequence, so the first save gives
            // CHA20260801001 and the second gives CHA20260801002.
            for (int n = 1; n <= 2; n++)
            {
                // GetGuidH answers a blank new row whose guid is already filled in.
                ExchTable blank = (ExchTable)Call(proxy.GetGuidH, "u1")["mesch04h"];
                Assert.NotEqual("", blank.DataTable.Rows[0]["guid"].ToString());
                blank["ch_date"] = "2026/08/01";
                ExchTable saved = (ExchTable)Call(proxy.SaveDataH, "u1", "mesch04h", blank)["mesch04h"];
                Assert.Equal("CHA20260801" + n.ToString("000"), saved.DataTable.Rows[0]["ch_no"]);
            }
            Assert.Equal(new[] { "CHA20260801001", "CHA20260801002" }, Column("select ch_no from mesch04h order by ch_no"));
        }

        [Fact]
        public void GetDataHReadsTheNotice()
        {
            Sql("insert into mesch04h (ch_no, st_list) values ('N1', 'A'), ('N2', 'B')");
            ExchTable notice = (ExchTable)Call(proxy.GetDataH, "u1", "ch_no", "N2")["mesch04h"];
            Assert.Equal("B", Assert.Single(notice.DataTable.Rows.Cast<DataRow>())["st_list"]);
        }

        [Fact]
        public void GetBrowHListsFiftyMatchingByStList()
        {
            // The recursive query inserts 55 rows, B0 to B54. Row i gets st_list equal to the last
            // two digits of '0' followed by 54-i, so B0 gets "54" and B54 gets "00".
            Sql("with recursive n(i) as (select 0 union all select i + 1 from n where i < 54) "
                + "insert into mesch04h (ch_no, st_list) select 'B' || i, substr('0' || (54 - i), -2) from n");
            // X1 does not match "ch_no like 'B%'". Its blank st_list would sort first, so its
            // absence from the result shows that Sqlwhere is applied.
            Sql("insert into mesch04h (ch_no, st_list) values ('X1', '')");
            ExchTable list = (ExchTable)Call(proxy.GetBrowH, "u1", "ch_no", "B1", "Sqlwhere", "ch_no like 'B%'")["mesch04h"];
            // The 50 rows expected are "00" to "49" in ascending order, so the result is sorted by
            // st_list and cut off after fifty rows.
            Assert.Equal(Enumerable.Range(0, 50).Select(i => i.ToString("00")), list.DataTable.Rows.Cast<DataRow>().Select(r => r["st_list"]));
        }

        [Fact]
        public void SaveDataHUpdatesOnlyThatNotice()
        {
            // Both notices start as 'A', so if any row besides N1 were written, the second value
            // would change as well.
            Sql("insert into mesch04h (ch_no, st_list) values ('N1', 'A'), ('N2', 'A')");
            ExchTable notice = (ExchTable)Call(proxy.GetDataH, "u1", "ch_no", "N1")["mesch04h"];
            notice["st_list"] = "B";
            Call(proxy.SaveDataH, "u1", "mesch04h", notice);
            Assert.Equal(new[] { "B", "A" }, Column("select st_list from mesch04h order by ch_no"));
        }

        [Fact]
        public void DeleteHRemovesTheNoticeAndItsLines()
        {
            Sql("insert into mesch04h (ch_no) values ('N1'), ('N2')");
            // Lines a and b belong to N1 and must go along with it. Line c belongs to N2 and must
            // stay.
            Sql("insert into mesch04d1 (guid, ch_no) values ('a', 'N1'), ('b', 'N1'), ('c', 'N2')");
            Call(proxy.DeleteH, "u1", "ch_no", "N1");
            Assert.Equal(new[] { "N2" }, Column("select ch_no from mesch04h"));
            Assert.Equal(new[] { "c" }, Column("select guid from mesch04d1"));
        }

        [Fact]
        public void Lines2AreReadSavedAndDeleted()
        {
            Sql("insert into mesch04d2 (guid, ch_no, el_no, ch_qty) values ('a', 'N1', 'E1', 5), ('b', 'N1', 'E2', 6), ('c', 'N2', 'E3', 7)");
            ExchTable lines = (ExchTable)Call(proxy.GetDataD2, "u1", "ch_no", "N1")["mesch04d2"];
            Assert.Equal(new[] { "E1", "E2" }, lines.DataTable.Rows.Cast<DataRow>().Select(r => r["el_no"]));
            // After GetDataD2 the table's current row is its first row, E1. PreInsert then makes
            // the new row current, so the next three fields fill E4. Deleting guid b removes E2,
            // which leaves E1 9, E3 7 and E4 1.
            lines["ch_qty"] = 9;
            lines.PreInsert();
            lines["ch_no"] = "N1";
            lines["el_no"] = "E4";
            lines["ch_qty"] = 1;
            Call(proxy.SaveDataD2, "u1", "mesch04d2", lines);
            Call(proxy.DelData2, "u1", "guid", "b");
            Assert.Equal(new[] { "E1 9", "E3 7", "E4 1" }, Column("select el_no || ' ' || ch_qty from mesch04d2 order by el_no"));
        }

        [Fact]
        public void Lines1AreCopiedOncePerUserThenSavedAndDeleted()
        {
            // The lines are seeded only in mesch04d2. GetDataD1 copies them into mesch04d1 under
            // the calling user. A second call by u1 adds nothing, while u2 gets a copy of its own,
            // which makes four rows in all.
            Sql("insert into mesch04d2 (guid, ch_no, el_no, ch_qty) values ('a', 'N1', 'E1', 5), ('b', 'N1', 'E2', 6), ('c', 'N2', 'E3', 7)");
            ExchTable mine = (ExchTable)Call(proxy.GetDataD1, "u1", "ch_no", "N1")["mesch04d1"];
            Assert.Equal(2, mine.DataTable.Rows.Count);
            Call(proxy.GetDataD1, "u1", "ch_no", "N1");
            Call(proxy.GetDataD1, "u2", "ch_no", "N1");
            Assert.Equal(new[] { "u1 E1", "u1 E2", "u2 E1", "u2 E2" }, Column("select rtd_suser || ' ' || el_no from mesch04d1 order by 1"));
            // This sets the first row, E1. Rows[1] is E2, which is then deleted, so only "E1 8"
            // remains for u1.
            mine["ch_qty"] = 8;
            Call(proxy.SaveDataD1, "u1", "mesch04d1", mine);
            Call(proxy.DelData1, "u1", "guid", mine.DataTable.Rows[1]["guid"]);
            Assert.Equal(new[] { "E1 8" }, Column("select el_no || ' ' || ch_qty from mesch04d1 where rtd_suser = 'u1'"));
        }

        [Fact]
        public void MissingChNoAnswersErrmsg()
        {
            // Call is not used here, because it asserts that ERRMSG is absent. Without ch_no, the
            // method answers ERRMSG instead of throwing.
            Assert.NotNull(proxy.GetDataD1(Request("u1"))["ERRMSG"]);
        }
    }
}
