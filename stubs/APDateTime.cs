// Stand-in for the framework's APDateTime: this machine's date and time as the module stores them.
using System;
using System.Globalization;

namespace Obdalin.APCommon
{
    public class APDateTime
    {
        public string DateYmd
        {
            get { return DateTime.Now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture); }
        }

        public string TimeHms
        {
            get { return DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture); }
        }
    }
}
