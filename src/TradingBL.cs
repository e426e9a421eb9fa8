/*
 * Page helpers that turn paise text into rupee text and read the requesting client's address.
 */
using System;
using System.Web.UI;
using FT.GenericBL;

namespace FT.TradingBL
{
    public class CommonMethods
    {
        #region CONVERT TO RUPEES
        // Paise text to rupees with two decimals: "10500" gives "105.00".
        public static string ConvertToRe(string strPaise)
        {
            try
            {
                // 10505 / 100 gives 105.05. Text that does not parse, such as "n/a", is logged and
                // gives "", while null converts to 0 and gives "0.00".
                return (Convert.ToDecimal(strPaise) / 100).ToString("0.00");
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("CommonMethods", "ConvertToRe", ex.ToString().Trim());
                return "";
            }
        }
        #endregion

        #region GET CLIENT IP ADDRESS
        public static string GetClientIpAddress(Page objPage)
        {
            return objPage.Request.UserHostAddress;
        }
        #endregion
    }
}
