using System;
using System.Globalization;

namespace TaldaRio
{
    public static class PhoneUtils
    {
        /// <summary>
        /// Gives the country code of the user's region, as the device's locale names it.
        /// </summary>
        /// <param name="callback">Called with an error, or with no error and the country code</param>
        public static void GetUsersCountryCode(Action<string, string> callback)
        {
            RegionInfo region;
            try
            {
                region = new RegionInfo(CultureInfo.CurrentCulture.Name);
            }
            catch (ArgumentException e)
            {
                callback(e.Message, null);
                return;
            }
            callback(null, region.TwoLetterISORegionName);
        }
    }
}
