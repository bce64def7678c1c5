// Stand-in for the framework's ExchData: the caller's user and named values of a request or a reply.
using System.Collections.Generic;
using Obdalin.APCommon;

namespace Obdalin.Framework
{
    public class ExchData
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public UserInfo UserInfo { get; set; }

        // The names this data holds, for the host to hand a reply back.
        public IEnumerable<string> Names
        {
            get { return values.Keys; }
        }

        public object this[string name]
        {
            get { return values.TryGetValue(name, out object value) ? value : null; }
            set { values[name] = value; }
        }
    }
}
