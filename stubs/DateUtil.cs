// Stand-in for the framework's DateUtil.
using System;
using System.Globalization;

namespace Obdalin.APCommon
{
    public static class DateUtil
    {
        public static string AddDays(string ymd, int days)
        {
            return DateTime.Parse(ymd, CultureInfo.InvariantCulture).AddDays(days).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
        }
    }
}
