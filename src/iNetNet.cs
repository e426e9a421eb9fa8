/*
 * Reads the header's app settings and carries out a user's logout. A LOGOUT message naming the
 * session goes onto a message queue, and stored procedures on the WebAdmin database delete the
 * user's session rows. Each deletion opens its own DataFetcher, runs one procedure and closes it,
 * so no connection is shared between calls. Errors from the queue send or from running a procedure
 * are logged rather than thrown.
 */
using System;
using System.Configuration;
using System.Messaging;
using FT.GenericBL;
using GenericDBManipulation;

namespace FT.iNetNet
{
    public class ConfigManager
    {
        #region SETTINGS
        public static string LIVEZILLA_SUPPORT
        {
            get { return ConfigurationManager.AppSettings["LIVEZILLA_SUPPORT"]; }
        }
        public static string LIVEZILLA_SUPPORT_URL
        {
            get { return ConfigurationManager.AppSettings["LIVEZILLA_SUPPORT_URL"]; }
        }
        public static string LOGIN_THROUGH_ODIN_STATUS
        {
            get { return ConfigurationManager.AppSettings["LOGIN_THROUGH_ODIN_STATUS"]; }
        }
        #endregion
    }

    public class UserInfo
    {
        public string OCProfileDBConString;
        public string OCMsmqpath;
    }

    public class CommonMethods
    {
        #region SET USER INFO
        public static UserInfo SetUserInfo(string strUserId)
        {
            UserInfo objInfo = new UserInfo();
            objInfo.OCProfileDBConString = ConfigurationManager.AppSettings["OC_PROFILE_DB_CONN_STRING"];
            objInfo.OCMsmqpath = ConfigurationManager.AppSettings["OC_MSMQ_PATH"];
            return objInfo;
        }

        public static UserInfo SetUserInfo(string strUserId, string strGroupId)
        {
            return SetUserInfo(strUserId);
        }
        #endregion

        #region LOGOUT REQUEST
        public static string GetLogoutRequest(string strSessionId)
        {
            // Session "S-9" gives "LOGOUT|S-9".
            return "LOGOUT|" + strSessionId;
        }

        public static void WriteInQueue(string strMessage, string strPath)
        {
            try
            {
                using (MessageQueue objQueue = new MessageQueue(strPath))
                {
                    // Sending a plain string serialises it through the queue's formatter, which is
                    // XmlMessageFormatter unless another one is set, and the using block disposes
                    // the queue afterwards.
                    objQueue.Send(strMessage);
                }
            }
            catch (Exception ex)
            {
                // A queue that cannot be reached is logged and swallowed, so the caller carries
                // on.
                LogWriter.WriteLog("CommonMethods", "WriteInQueue", ex.ToString().Trim());
            }
        }
        #endregion

        #region DELETE SESSIONS
        public static void DeleteSessionWebAdmin(string strUserId, int iFlag, string strCategory, string strIpAddress)
        {
            // Arguments go to DataFetcher as name, value pairs, so each procedure parameter name
            // sits just before its value.
            ExecuteProcedure("stp_DeleteSessionWebAdmin", "@pUserId", strUserId, "@pCategory", strCategory, "@pIpAddress", strIpAddress);
        }

        public static void DeleteStreamingSession(string strUserId, string strGroupId)
        {
            ExecuteProcedure("stp_DeleteStreamingSession", "@pUserId", strUserId, "@pGroupId", strGroupId);
        }

        public static void DeleteSession(string strUserId, int iFlag, string strGroupId)
        {
            ExecuteProcedure("stp_DeleteSession", "@pUserId", strUserId, "@pGroupId", strGroupId);
        }

        // A stored procedure on the WebAdmin database, with name, value pairs as parameters; an error is logged.
        private static void ExecuteProcedure(string strProcedure, params object[] oParams)
        {
            // Starts at 0 because DataFetcher writes errNo only on failure.
            int errNo = 0;
            string errMsg = "";
            // A DB_PROVIDER that cannot be loaded makes this constructor throw, and nothing here
            // catches it.
            DataFetcher df = new DataFetcher(GenericConfigManager.WEBADMIN_CONN_STRING);
            df.ExecuteNonQuery(strProcedure, ref errNo, ref errMsg, oParams);
            // Runs whether or not the procedure failed, since failures come back as errNo rather
            // than as exceptions.
            df.CloseConnection();
            if (errNo != 0)
            {
                LogWriter.WriteLog("CommonMethods", strProcedure, errMsg.Trim());
            }
        }
        #endregion
    }
}
