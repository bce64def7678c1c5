// Stand-in for the framework's AppBase: the base of a module's server class.
using System;
using Obdalin.DBAccess;

namespace Obdalin.Framework
{
    public class AppBase
    {
        public AppBase(ExchData exData)
            : this(new DbAccess(exData))
        {
        }

        public AppBase(DbAccess odb)
        {
            Odb = odb;
        }

        public DbAccess Odb { get; private set; }

        // The call does not throw: the message goes back under ERRMSG.
        protected void OnAppBaseError(Exception e, string msg)
        {
            Odb.SendParam["ERRMSG"] = msg + e.Message;
        }
    }
}
