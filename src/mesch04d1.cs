/*
 * Binds the table wrapper to mesch04d1, with guid as its key, vw_ch04d1 for reads and ch_no
 * linking each row to its header.
 */
using Obdalin.Framework;
using Obdalin.DBAccess;
using Obdalin.APCommon;
            
namespace Obdalin.Applib.APCH04B
{
	/// <summary>
	/// 生产日计划--出货通知单--子表1
	/// </summary>
    internal class mesch04d1 : TableBase
    {
        public mesch04d1(DbAccess odb)
            : base(odb)
        {
            TableName = "mesch04d1";
            TableKeys = "guid";
            TableView = "vw_ch04d1";
            TableHKey = "ch_no";

        }
    }
}
