/*
 * Binds the table wrapper to mesch04d2, with guid as its key, vw_ch04d2 for reads and ch_no
 * linking each row to its header.
 */
using Obdalin.Framework;
using Obdalin.DBAccess;
using Obdalin.APCommon;

namespace Obdalin.Applib.APCH04B
{
	/// <summary>
	/// 生产日计划--出货通知单--子表2
	/// </summary>
    internal class mesch04d2 : TableBase
    {
        public mesch04d2(DbAccess odb)
            : base(odb)
        {
            TableName = "mesch04d2";
            TableKeys = "guid";
            TableView = "vw_ch04d2";
            TableHKey = "ch_no";

        }
    }
}
