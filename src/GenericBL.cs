using System;
using System.Configuration;
using System.IO;
using System.Web;

namespace FT.GenericBL
{
    public class GenericConfigManager
    {
        #region SETTINGS
        public static string WEBADMIN_CONN_STRING
        {
            get { return ConfigurationManager.AppSettings["WEBADMIN_CONN_STRING"]; }
        }
        #endregion
    }

    public class LogWriter
    {
        private static readonly object objLock = new object();

        #region WRITE LOG
        // One timestamped line a call in Log.txt, in the folder LOG_PATH names under the application root.
        public static void WriteLog(string strSource, string strMethod, string strMessage)
        {
            try
            {
                string strFolder = Path.Combine(HttpRuntime.AppDomainAppPath, ConfigurationManager.AppSettings["LOG_PATH"]);
                lock (objLock)
                {
                    Directory.CreateDirectory(strFolder);
                    File.AppendAllText(Path.Combine(strFolder, "Log.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " | " + strSource + " | " + strMethod + " | " + strMessage.Replace('\n', ' ') + Environment.NewLine);
                }
            }
            catch
            {
                // Nowhere left to log to.
            }
        }
        #endregion

        #region IS VALID USER
        // Whether the current session holds a signed-in user id.
        public static bool IsValidUser()
        {
            return Convert.ToString(HttpContext.Current.Session["UserID"]).Trim() != "";
        }
        #endregion
    }
}
