/*
 * Renders a page header user control and handles its log-off link. Page_Load reads session values
 * (MODE, UserID, GroupId, LastLogonTime, Ticker) to choose which header parts are visible and what
 * the log-off link does, and fills the labels. It also adds chat button markup when configured,
 * and sets a disclaimer path. SetUserName fetches the display name through one of two stored
 * procedures, chosen by configuration. LBLogoff_Click sends a logout request to a queue, removes
 * session records according to Category and configuration, and then redirects. AddIndex formats
 * one index row from dsIndexInfo, and the public properties let a host page toggle header tables.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

using FT;
using FT.GenericBL;
using FT.iNetNet;
using FTWebControl;
using GenericDBManipulation;



public class UserControls_Header : System.Web.UI.UserControl
{
    #region DEFINE VARIABLES
    protected HtmlInputHidden hidDisclaimer;
    protected Literal livezillaSupport;
    protected FTWebLiteral FTWebLiteral13;
    protected FTWebLabel lblMemberId;
    protected FTWebLiteral FTWebLiteral1;
    protected FTWebLabel lblUserId;
    protected FTWebLiteral FTWebLiteral2;
    protected FTWebLabel lblname;
    protected FTWebLiteral FTWebLiteral3;
    protected HtmlTableCell tdLogon;
    protected FTWebLabel lblLastLogonTime;
    protected HtmlTableCell tdLblLog;
    protected HtmlTable tblUserDtl;
    protected FTWebHyperLink LBLogoff;
    protected HtmlTable tblLogoff;
    protected HtmlGenericControl divTicker;
    protected HtmlGenericControl lblDate;
    protected HtmlInputHidden hdMODE;
    protected HtmlTable tblMenu;
    protected HtmlGenericControl DivHeader;
    protected Panel pnlHeader;

    /// <summary>
    /// AddIndex reads table 0 of this set, so it must be filled before AddIndex runs; otherwise the
    /// exception is caught and logged.
    /// </summary>
    private DataSet dsIndexInfo;
    /// <summary>
    /// Backing value for TickerText; the ticker div's content comes from Session["Ticker"], not
    /// from this field.
    /// </summary>
    string strTickerText = "";
    #endregion

    #region PAGE LOAD
    /// <summary>
    /// Every step sits in one try block, so the first exception is logged and all later labels and
    /// the disclaimer path stay unset for that request.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            //Livezilla Implementation
            if (ConfigManager.LIVEZILLA_SUPPORT == "ON")
            {
                // The configured support URL is concatenated into the link, image and tracking
                // script; the comparison with "ON" is case-sensitive.
                livezillaSupport.Text = "<!-- http://www.LiveZilla.net Chat Button Link Code --><div style=\"text-align:center;width:160px;\"><a " +
                                        "href='#' onclick=\"javascript:window.open('" + ConfigManager.LIVEZILLA_SUPPORT_URL + "/chat.php','','width=590,height=580,left=0,top=0,resizable=yes,menubar=no,location=no,status=yes,scrollbars=yes')\">" +
                                        "<img src=\"" + ConfigManager.LIVEZILLA_SUPPORT_URL + "/image.php?id=06\" width=\"160\" height=\"40\" border=\"0\" alt=\"Live Help\"></a></div>" +
                                        "<div id=\"livezilla_tracking\" style=\"display:none\"></div><script type=\"text/javascript\">" +
                                        "var script = document.createElement(\"script\");script.type=\"text/javascript\";var src = \"" + ConfigManager.LIVEZILLA_SUPPORT_URL + "/server.php?request=track&output=jcrpt&nse=\"+Math.random();" +
                                        "setTimeout(\"script.src=src;document.getElementById('livezilla_tracking').appendChild(script)\",1);</script>";
            }

            LBLogoff.Style.Add("cursor", "pointer");
            // A missing MODE (for example, after the session expired) counts as empty.
            if (Convert.ToString(Session["MODE"]) != "")
            {
                LBLogoff.Style.Add("cursor", "pointer");

                // Streaming mode hides the logon-time cells and the ticker, copies the mode into
                // hdMODE for client script, and makes the link call LogOff1 labelled "Close".
                if (Session["MODE"].ToString() == "Streaming")
                {
                    tdLogon.Visible = false;
                    tdLblLog.Visible = false;
                    lblLastLogonTime.Visible = false;
                    divTicker.Visible = false;
                    hdMODE.Value = Session["MODE"].ToString().Trim();
                    LBLogoff.Attributes.Add("onclick", "javascript:return LogOff1()");
                    LBLogoff.Text = "Close";
                    LBLogoff.ToolTip = "Close";
                }
                else
                {
                    // Any other non-empty mode shows the normal header and wires the link to
                    // LogOff with the text "Log Out".
                    tdLogon.Visible = true;
                    tdLblLog.Visible = true;
                    lblLastLogonTime.Visible = true;
                    divTicker.Visible = true;
                    LBLogoff.Attributes.Add("onclick", "javascript:return LogOff();");
                    LBLogoff.Text = "Log Out";
                }
            }
            else
            {
                // Same layout as the non-streaming branch, used when MODE is null or empty.
                tdLogon.Visible = true;
                tdLblLog.Visible = true;
                lblLastLogonTime.Visible = true;
                divTicker.Visible = true;
                LBLogoff.Attributes.Add("onclick", "javascript:return LogOff();");
                LBLogoff.Text = "Log Out";
            }
            // In WebAdmin mode with a user id, only the ticker is hidden; with an empty id, user
            // details, ticker and menu are hidden and MODE is cleared, so the next request takes
            // the empty-mode branch.
            if (Convert.ToString(Session["MODE"]) == "WebAdmin" && Session["UserID"].ToString() != "" && Session["UserID"].ToString() != null)
            {
                divTicker.Visible = false;
            }
            else if (Convert.ToString(Session["MODE"]) == "WebAdmin" && Session["UserID"].ToString() == "")
            {
                tblUserDtl.Visible = false;
                divTicker.Visible = false;
                tblMenu.Visible = false;
                Session["MODE"] = "";
            }
            if (Session["Ticker"] != null)
            {
                // The session ticker HTML replaces whatever markup the div had.
                divTicker.InnerHtml = Session["Ticker"].ToString();
            }
            // Adds 330 minutes to UTC before formatting, so at 18:30 UTC or later the shown day is
            // already the next one (20:00 UTC becomes 01:30); the format keeps a trailing space.
            lblDate.InnerText = System.DateTime.UtcNow.AddMinutes(330).ToString("MMM dd yyyy ");

            // Direct casts leave a missing session value as null, while a non-string value throws
            // and ends in the catch.
            lblMemberId.Text = (string)Session["GroupId"];
            lblUserId.Text = (string)Session["UserID"];
            // The trimmed user id is only echoed back when the login configuration is neither "Y"
            // nor "N".
            lblname.Text = SetUserName(lblUserId.Text.Trim());
            lblLastLogonTime.Text = (string)Session["LastLogonTime"];
            // The hidden field gets a relative URL when the file exists and an empty string
            // otherwise, so client script can tell the two cases apart.
            if (File.Exists(Server.MapPath("../Files/Disclaimer.htm")))
            {
                hidDisclaimer.Value = "../Files/Disclaimer.htm";
            }
            else
            {
                hidDisclaimer.Value = "";
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Header.ascx", "PAGE LOAD", ex.ToString().Trim());
        }
    }
    #endregion

    #region SET LABEL
    private void SetLabel()
    {

    }
    #endregion

    #region  ADD INDEX NAME AND VALUE
    /// <summary>
    /// Uses the first row whose nToken equals iIndexExch. For example, a current value of 105.00
    /// and a close of 100.00 give a change of 5.00 and 5.00%, shown with class tcB and an up arrow.
    /// A negative change uses tcR and a down arrow, and zero is shown plainly in brackets.
    /// </summary>
    private void AddIndex(string sExchange, int iIndexExch, ref LinkButton lBtn, ref TableCell tdValue)
    {
        try
        {
            string sIndexVal = "";
            string sIndexChg = "";
            string sIndexChgPer = "";
            string sIndexHigh = "";
            string sIndexOpen = "";
            string sIndexClose = "";
            string sIndexLow = "";
            double dIndexVal;


            foreach (DataRow row in dsIndexInfo.Tables[0].Rows)
            {
                if (iIndexExch.ToString() == row["nToken"].ToString().Trim())
                {
                    sIndexVal = FT.TradingBL.CommonMethods.ConvertToRe(row["nCurrentIndexValue"].ToString());
                    sIndexOpen = FT.TradingBL.CommonMethods.ConvertToRe(row["nOpen"].ToString());
                    sIndexHigh = FT.TradingBL.CommonMethods.ConvertToRe(row["nHigh"].ToString());
                    sIndexLow = FT.TradingBL.CommonMethods.ConvertToRe(row["nLow"].ToString());
                    sIndexClose = FT.TradingBL.CommonMethods.ConvertToRe(row["nClose"].ToString());
                    // A close of "0.00" is replaced by the current value, which avoids dividing by
                    // zero and makes both change and percent 0.00.
                    if (sIndexClose == "0.00")
                    {
                        sIndexClose = sIndexVal;
                    }
                    dIndexVal = Convert.ToDouble(sIndexVal) - Convert.ToDouble(sIndexClose);
                    sIndexChg = dIndexVal.ToString("#0.00");
                    dIndexVal = dIndexVal * 100 / Convert.ToDouble(sIndexClose);
                    sIndexChgPer = dIndexVal.ToString("#0.00");
                    break;
                }
            }

            tdValue.BorderStyle = BorderStyle.None;
            tdValue.Style.Add("border-bottom", "Solid 1px");
            lBtn.Text = sExchange;
            // With no matching row, the link gets the exchange name but the cell text and the
            // tooltip are left unchanged.
            if (sIndexVal == "")
            {
                return;
            }

            if (sIndexVal != null)
            {
                if (Convert.ToDouble(sIndexChgPer) > 0)
                {
                    tdValue.Text = sIndexVal + " (" + "<label class='tcB' title='" + sIndexChgPer + "%'>" + sIndexChg + " <img src='../images/ArrowUp.gif' width='7px' height='7px'/></label>" + ")";
                }
                else if (Convert.ToDouble(sIndexChgPer) < 0)
                {
                    tdValue.Text = sIndexVal + " (" + "<label class='tcR' title='" + sIndexChgPer + "%'>" + sIndexChg + " <img src='../images/ArrowDown.gif' width='7px' height='7px'/></label>" + ")";
                }
                else
                {
                    tdValue.Text = sIndexVal + " ( " + sIndexChg + " )";
                }
                // The tooltip has four lines (open, high, low, close), separated by newline
                // characters.
                lBtn.ToolTip = (RAlignToolTip("Open: ", sIndexOpen) + "\n" + RAlignToolTip("High : ", sIndexHigh) + "\n" + RAlignToolTip("Low  : ", sIndexLow) + "\n" + RAlignToolTip("Close: ", sIndexClose));
                tdValue.Style.Add("text-align", "right");

            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Header.ascx", "AddIndex", ex.ToString().Trim());
        }

    }
    #endregion

    #region Function To Allign Content of Tool Tip Right
    /// <summary>
    /// Only concatenates label and value; no padding or alignment is applied.
    /// </summary>
    private string RAlignToolTip(string sVal1, string sVal2)
    {
        return sVal1 + sVal2;
    }
    #endregion

    #region GET USER NAME
    /// <summary>
    /// With configuration "Y", the name is read through stp_GetUserName on the user's profile
    /// connection; with "N", through stp_WAGetUserName on the web admin connection. Single quotes
    /// in UserCode are doubled. It returns the trimmed scalar, or "" on a null result, a database
    /// error or an exception.
    /// </summary>
    private string SetUserName(string strUserId)
    {
        try
        {
            string sName = "";
            int errNo = 0;
            string errMsg = "";
            string strQry = "";
            // Stays empty, so stp_WAGetUserName always receives an empty group code.
            string strGroupCode = string.Empty;
            DataFetcher df;
            object oVal;
            if (ConfigManager.LOGIN_THROUGH_ODIN_STATUS.Trim().ToUpper() == "Y")
            {
                df = new DataFetcher(CommonMethods.SetUserInfo(Session["UserID"].ToString()).OCProfileDBConString.ToString());
                strQry = "Exec stp_GetUserName '" + Session["UserCode"].ToString().Trim().Replace("'", "''") + "'";
            }
            else if (ConfigManager.LOGIN_THROUGH_ODIN_STATUS.Trim().ToUpper() == "N")
            {
                df = new DataFetcher(GenericConfigManager.WEBADMIN_CONN_STRING);
                strQry = "Exec stp_WAGetUserName '" + Session["UserCode"].ToString().Trim().Replace("'", "''") + "','" + strGroupCode + "'";
            }
            else
            {
                return strUserId;
            }
            oVal = df.ExecuteScalar(strQry, ref errNo, ref errMsg);
            // The connection is closed before errNo is checked, so both the success and the error
            // path release it.
            df.CloseConnection();
            if (errNo == 0)
            {
                if (oVal != null)
                {
                    sName = oVal.ToString().Trim();
                }
            }
            else
            {
                LogWriter.WriteLog("Header.ascx", "SetOdinInfo", errMsg.Trim());
                sName = "";
            }
            return sName;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Header.ascx", "SetUserName", ex.ToString().Trim());
            return "";
        }
    }
    #endregion

    #region LOGOFF
    /// <summary>
    /// The steps run in order: the logout message is queued first, then server-side sessions are
    /// removed, and the redirect comes last. Passing false to Redirect lets the request finish
    /// instead of aborting the thread.
    /// </summary>
    protected void LBLogoff_Click(object sender, EventArgs e)
    {
        string strMode = "";
        string strUserId = Convert.ToString(Session["UserID"]);
        string strSessionId = Convert.ToString(Session["OCSessionId"]);
        string strGroupId = Convert.ToString(Session["GroupID"]);

        // The logout request is built from the OC session id and written to the queue path
        // resolved for this user and group.
        CommonMethods.WriteInQueue(CommonMethods.GetLogoutRequest(strSessionId), CommonMethods.SetUserInfo(strUserId, strGroupId).OCMsmqpath.Trim());

        if (Session["MODE"] != null)
        {
            strMode = Session["MODE"].ToString();
        }
        string strCategory = "";
        if (Session["Category"] != null)
        {
            strCategory = Session["Category"].ToString();
        }

        // Category 1 clears the web admin session; categories 2, 3 and 5 use DeleteSession.
        if (strCategory == "1")
        {
            CommonMethods.DeleteSessionWebAdmin(strUserId, 1, strCategory, FT.TradingBL.CommonMethods.GetClientIpAddress(this.Page));
        }
        // Unlike SetUserName, this check does not upper-case the value, so only an exact "N"
        // (after trimming) matches.
        if (ConfigManager.LOGIN_THROUGH_ODIN_STATUS.Trim() == "N")
        {
            CommonMethods.DeleteSessionWebAdmin(strUserId, 1, strCategory, FT.TradingBL.CommonMethods.GetClientIpAddress(this.Page));
            CommonMethods.DeleteStreamingSession(strUserId, strGroupId);
        }
        if ((strCategory == "2") || (strCategory == "3") || (strCategory == "5"))
        {
            CommonMethods.DeleteSession(strUserId, 1, strGroupId);
        }
        // Runs regardless of category when LogWriter.IsValidUser returns true.
        if (LogWriter.IsValidUser())
        {
            CommonMethods.DeleteSession(strUserId, 1, strGroupId);
        }

        // WebAdmin users return to the EndUser login page, and everyone else returns to the root
        // login page.
        if (strMode.Trim() == "WebAdmin")
        {
            Response.Redirect("~/EndUser/frmLogin.aspx", false);
        }
        else
        {
            Response.Redirect("~/Login.aspx", false);
        }

    }

    #endregion
    public UserControls_Header()
    {
    }

    /// <summary>
    /// A host page may set these properties, but Page_Load can still hide the user details and the
    /// menu when WebAdmin mode has no user id.
    /// </summary>
    public bool DisplayUser
    {
        get { return tblUserDtl.Visible; }
        set { tblUserDtl.Visible = value; }
    }
    public bool DisplayLogout
    {
        get { return tblLogoff.Visible; }
        set { tblLogoff.Visible = value; }
    }
    public bool DisplayMenu
    {
        get { return tblMenu.Visible; }
        set { tblMenu.Visible = value; }
    }
    /// <summary>
    /// Setting TickerText also refreshes the ticker div from Session["Ticker"] when that value
    /// exists; the assigned text itself is not rendered.
    /// </summary>
    public string TickerText
    {
        get { return strTickerText; }
        set { strTickerText = value; if (Session["Ticker"] != null) { divTicker.InnerHtml = Session["Ticker"].ToString(); } }
    }
}
