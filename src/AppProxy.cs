/*
 * Exposes the appch04b operations as a remotable object: MarshalByRefObject lets callers in
 * another application domain use it through a proxy. Each method builds a new appch04b from the
 * incoming ExchData, runs the matching operation and returns its result, so nothing is kept
 * between calls. Most method names match the operation they call, but the delete methods use
 * shorter names.
 */
using System;

using Obdalin.Framework;
using Obdalin.DBAccess;
using Obdalin.APCommon;
namespace Obdalin.Applib.APCH04B
{
    public class AppProxy : MarshalByRefObject
    {
        public ExchData GetBrowH(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.GetBrowH();
        }
        public ExchData GetGuidH(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.GetGuidH();
        }
        public ExchData GetDataH(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.GetDataH();
        }
        public ExchData SaveDataH(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.SaveDataH();
        }
        /// <summary>
        /// DeleteH is the entry point for appch04b.DelDataH.
        /// </summary>
        public ExchData DeleteH(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.DelDataH();
        }

        public ExchData GetDataD1(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.GetDataD1();
        }
        public ExchData SaveDataD1(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.SaveDataD1();
        }
        /// <summary>
        /// DelData1 calls DelDataD1, and DelData2 below calls DelDataD2.
        /// </summary>
        public ExchData DelData1(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.DelDataD1();
        }

        public ExchData DoSureB(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.DoSureB();
        }
        public ExchData GetNoSure(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.GetNoSure();
        }
        public ExchData TranNo(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.TranNo();
        }
        /// <summary>
        /// TranToPlan reads no GetParam values; it builds its document from stock levels alone.
        /// </summary>
        public ExchData TranToPlan(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.TranToPlan();
        }
        public ExchData GetDataD2(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.GetDataD2();
        }
        public ExchData SaveDataD2(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.SaveDataD2();
        }
        public ExchData DelData2(ExchData exData)
        {
            appch04b o = new appch04b(exData);
            return o.DelDataD2();
        }
    }
}
