/*
 * Reports license expiry by comparing the current local time, formatted as yyyy-MM-dd HH:mm:ss,
 * with the given date string as text.
 */
using System;

namespace Calnelia.CommonMethod
{
    public class cLicenseManager
    {
        /// <summary>
        /// 检查本地时间是否小于License日期
        /// LicenseTo
        /// </summary>
        public static string CheckLicense(string expiredDate)
        {
            if (!(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss").CompareTo(expiredDate) < 0))
            {
                return "License Expired. please contact supplier.";
            }
            return string.Empty;
        }
    }
}
