/*
 * These tests check the module's multi-table steps through AppProxy on a fresh database for each
 * test. The steps are confirming a notice, listing confirmable orders, turning an order into a
 * shipment, and raising a plan for items below their safety stock. The expected document numbers
 * and dates are built from today's date, because TranNo and TranToPlan number and date their
 * output by it. The last test drops a table that a transfer writes, to check that a failure
 * answers ERRMSG and leaves no partial header behind.
 */
using System;
using System.Globalization;
using Xunit;

namespace Obdalin.Applib.APCH04B.Tests
{
    public class WorkflowTests : TestDatabase
    {
        /// <summary>
        /// This is the first number that a transfer creates today, for example CHA20260801001.
        /// </summary>
        private static readonly string FirstNo = "CHA" + DateTime.Now.ToString("yyyyMMdd") + "001";

        [Fact]
        public void DoSureBConfirmsOnlyThatNotice()
        {
            Sql("insert into mesch04h (ch_no, st_list) values ('N1', 'A'), ('N2', 'A')");
            Call(proxy.DoSureB, "u7", "ch_no", "N1");
            // N2 is untouched, so its null date and user become empty strings, and its line is "A"
            // followed by two spaces.
            Assert.Equal(new[] { "C " + Today + " u7", "A  " }, Column("select st_list || ' ' || ifnull(rtd_lymd, '') || ' ' || ifnull(rtd_luser, '') from mesch04h order by ch_no"));
            Assert.Matches(@"^\d\d:\d\d:\d\d$", Column("select rtd_ltime from mesch04h where ch_no = 'N1'")[0]);
        }

        [Fact]
        public void GetNoSureListsAuditedOrdersOfTheSort()
        {
            // Each of O2, O3 and O4 differs from O1 in one column: rtd_sure, ch_sort and st_list
            // respectively. Only O1 and O5 match on all three.
            Sql("insert into mesch01h (ch_no, ch_sort, rtd_sure, st_list) values ('O1', 'S', 'Y', '已审核'), ('O2', 'S', 'N', '已审核'), "
                + "('O3', 'T', 'Y', '已审核'), ('O4', 'S', 'Y', '新建'), ('O5', 'S', 'Y', '已审核')");
            Assert.Equal(new[] { "O1", "O5" }, (string[])Call(proxy.GetNoSure, "u1", "ch_sort", "S")["LSTSTR"]);
        }

        [Fact]
        public void TranNoMakesAShipmentOfAnOrderWithLines()
        {
            Sql("insert into mesch01h (ch_no, su_no, ch_adid) values ('O1', 'SU', 'AD'), ('O2', 'SU', 'AD')");
            Sql("insert into mesch01d1 (guid, ch_no) values ('x', 'O1')");
            Sql("insert into mesch04d1 (guid, ch_no, ch_seq, el_no, ch_qty1, ch_qty) values ('a', 'O1', '0001', 'E1', 2, 20), "
                + "('b', 'O1', '0002', 'E2', 1, 5), ('c', 'O2', '0001', 'E3', 1, 1)");
            // O2 has no row in mesch01d1, so TranNo answers null and writes neither a shipment
            // header nor lines.
            Assert.Null(proxy.TranNo(Request("u1", "ch_no", "O2")));
            Assert.Empty(Column("select se_no from mesch02h union all select se_no from mesch02d1"));

            Call(proxy.TranNo, "u1", "ch_no", "O1");
            // The expected return date is seven days after today, at 12:00.
            string weekOn = DateTime.Now.AddDays(7).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
            Assert.Equal(new[] { FirstNo + " " + Today + " " + weekOn + " 12:00 SU AD" },
                Column("select se_no || ' ' || se_date || ' ' || re_date || ' ' || re_time || ' ' || su_no || ' ' || ch_adid from mesch02h"));
            Assert.Equal(new[] { FirstNo + " 0001 O1 E1 2 20 u1", FirstNo + " 0002 O1 E2 1 5 u1" },
                Column("select se_no || ' ' || se_seq || ' ' || ch_no || ' ' || el_no || ' ' || se_qty1 || ' ' || se_qty || ' ' || rtd_user from mesch02d1 order by se_seq"));
        }

        [Fact]
        public void TranToPlanFillsShortItemsInWholePacks()
        {
            Sql("insert into mesel00h (el_no, el_safe, el_rate) values ('E1', 10, 5)");
            // E1's stock of 10 meets its safety stock of 10, so nothing is short and no plan is
            // written.
            Sql("insert into mesmt00d1 (el_no, mt_qty) values ('E1', 10)");
            Call(proxy.TranToPlan, "u1");
            Assert.Empty(Column("select ch_no from mesch04h union all select ch_no from mesch04d1"));

            // E2 has safety stock 20 and stock 4 + 6 = 10, so it is 10 short, which is 2 packs of
            // 5 and quantity 10. E3 has no stock and is 11 short, which rounds up to 3 packs and
            // quantity 15. E4 has a pack size of 0 and is 3 short, and it comes out as 3 and 3.
            Sql("insert into mesel00h (el_no, el_safe, el_rate) values ('E2', 20, 5), ('E3', 11, 5), ('E4', 3, 0)");
            Sql("insert into mesmt00d1 (el_no, mt_qty) values ('E2', 4), ('E2', 6)");
            Call(proxy.TranToPlan, "u1");
            Assert.Equal(new[] { FirstNo + " " + Today }, Column("select ch_no || ' ' || ch_date from mesch04h"));
            Assert.Equal(new[] { FirstNo + " 0001 E2 2 10", FirstNo + " 0002 E3 3 15", FirstNo + " 0003 E4 3 3" },
                Column("select ch_no || ' ' || ch_seq || ' ' || el_no || ' ' || ch_qty1 || ' ' || ch_qty from mesch04d1 order by ch_seq"));
        }

        [Fact]
        public void ErrorsInTransfersRollBackAndAnswerErrmsg()
        {
            Sql("insert into mesel00h (el_no, el_safe, el_rate) values ('E1', 10, 5)");
            // Without mesch04d1 the plan lines cannot be written. The empty mesch04h afterwards
            // shows that the header insert was rolled back too.
            Sql("drop table mesch04d1");
            Assert.NotNull(proxy.TranToPlan(Request("u1"))["ERRMSG"]);
            Assert.Empty(Column("select ch_no from mesch04h"));

            Sql("insert into mesch01h (ch_no) values ('O1')");
            Sql("insert into mesch01d1 (ch_no) values ('O1')");
            // In the same way, the shipment lines fail to be written here, and no mesch02h header
            // may remain.
            Sql("drop table mesch02d1");
            Assert.NotNull(proxy.TranNo(Request("u1", "ch_no", "O1"))["ERRMSG"]);
            Assert.Empty(Column("select se_no from mesch02h"));
        }
    }
}
