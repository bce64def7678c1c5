// Stand-in for the framework's ValidateUtil: numbers from database values; null, DBNull or blank give 0.
using System;
using System.Globalization;

namespace Obdalin.APCommon
{
    public static class ValidateUtil
    {
        public static decimal ToDecimal(object value)
        {
            if (value == null || value == DBNull.Value || value.ToString().Trim() == "")
            {
                return 0;
            }
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        public static int ToInt32(object value)
        {
            return Convert.ToInt32(ToDecimal(value));
        }
    }
}
