/*
 * Wraps one connection from the ADO.NET factory that the DB_PROVIDER app setting names, and runs
 * either a text query for a single value or a stored procedure for a row count. Both go through
 * Execute, which opens the shared connection on first use and leaves it open until
 * CloseConnection. Failures while opening or running come back through errNo and errMsg instead of
 * as exceptions.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace GenericDBManipulation
{
    // Runs through the ADO.NET provider whose invariant name the DB_PROVIDER setting gives.
    public class DataFetcher
    {
        private DbProviderFactory objFactory;
        private DbConnection objConnection;

        #region CONSTRUCTOR
        public DataFetcher(string strConString)
        {
            objFactory = DbProviderFactories.GetFactory(ConfigurationManager.AppSettings["DB_PROVIDER"]);
            objConnection = objFactory.CreateConnection();
            objConnection.ConnectionString = strConString;
        }
        #endregion

        #region EXECUTE
        // On failure errNo is non-zero, errMsg holds the message and the result is null.
        public object ExecuteScalar(string strQuery, ref int errNo, ref string errMsg)
        {
            return Execute(strQuery, CommandType.Text, true, ref errNo, ref errMsg);
        }

        // Calls a stored procedure with name, value pairs as parameters.
        public int ExecuteNonQuery(string strProcedure, ref int errNo, ref string errMsg, params object[] oParams)
        {
            // A failed Execute returns null, which Convert.ToInt32 turns into 0, so only errNo
            // tells a failure apart from zero rows.
            return Convert.ToInt32(Execute(strProcedure, CommandType.StoredProcedure, false, ref errNo, ref errMsg, oParams));
        }

        private object Execute(string strText, CommandType cmdType, bool bScalar, ref int errNo, ref string errMsg, params object[] oParams)
        {
            try
            {
                if (objConnection.State != ConnectionState.Open)
                {
                    objConnection.Open();
                }
                DbCommand cmd = objFactory.CreateCommand();
                cmd.Connection = objConnection;
                cmd.CommandText = strText;
                cmd.CommandType = cmdType;
                // Parameters come flat as name, value pairs: ("@pUserId", "U1", "@pGroupId", "G9")
                // gives two parameters. An odd count throws here and is reported through errNo.
                for (int i = 0; i < oParams.Length; i += 2)
                {
                    DbParameter prm = cmd.CreateParameter();
                    prm.ParameterName = (string)oParams[i];
                    prm.Value = oParams[i + 1];
                    cmd.Parameters.Add(prm);
                }
                return bScalar ? cmd.ExecuteScalar() : cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // errNo and errMsg are written only here, so a caller must start errNo at 0 to
                // recognise success.
                errNo = -1;
                errMsg = ex.Message;
                return null;
            }
        }

        public void CloseConnection()
        {
            objConnection.Close();
        }
        #endregion
    }
}
