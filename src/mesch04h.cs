/*
 * Binds the header wrapper to mesch04h, keyed by ch_no and read through vw_ch04h newest first,
 * with mesch04d1 as its detail. Its CH and A settings match the AutoNOA call in TranToPlan.
 */
using Obdalin.Framework;
using Obdalin.DBAccess;
using Obdalin.APCommon;

namespace Obdalin.Applib.APCH04B
{
	/// <summary>
	/// 出货通知-主表
	/// </summary>
	internal class mesch04h : TableBase
    {
        public mesch04h(DbAccess odb)
            : base(odb)
        {
            TableName = "mesch04h";
            TableKeys = "ch_no";
            TableView = "vw_ch04h";

            TabDetail = "mesch04d1";

            TabSysDate = "ch_date";
            TabSysId = "CH";
            TabSysCode = "A";
            TabSysKey = "ch_no";
            TabSysNo = "ch_no";
            TableOrder = "ch_date desc ,ch_no desc";
        }
    }
}
