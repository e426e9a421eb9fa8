// The header's jobs through the site that `bash site.sh test` serves on port 8080, and on the next ports
// copies whose web.config differs in one setting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;
using RabbitMQ.Client;
using Xunit;

public class HeaderTests
{
    /// <summary>
    /// Each constant is the port and a slash for one copy of the site, joined after the loopback
    /// host, so StatusN addresses port 8081.
    /// </summary>
    const string Main = "8080/", StatusN = "8081/", StatusX = "8082/", LiveZilla = "8083/", DbError = "8084/";
    /// <summary>
    /// Starts with &amp; so it can follow another field. Used alone, as in
    /// MissingModeCountsAsEmpty, it leaves an empty first pair.
    /// </summary>
    const string User = "&UserID=U1&UserCode=C001";
    const string AddSessions = "INSERT INTO tblSessionWebAdmin VALUES (@u, @c, '127.0.0.1'); INSERT INTO tblStreamingSession VALUES (@u, 'G9'); INSERT INTO tblSession VALUES (@u, 'G9')";
    /// <summary>
    /// Joins three counts as text, one digit per table in WebAdmin, streaming and local order, so
    /// "010" means only the streaming row is left.
    /// </summary>
    const string SessionsLeft = "SELECT CONCAT((SELECT COUNT(*) FROM tblSessionWebAdmin WHERE UserId = @u), (SELECT COUNT(*) FROM tblStreamingSession WHERE UserId = @u), (SELECT COUNT(*) FROM tblSession WHERE UserId = @u))";
    static readonly string Root = Environment.GetEnvironmentVariable("SITE_ROOT");
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own client. The handler
    /// keeps cookies, which carries the session from SignIn into later requests, and it does not
    /// follow redirects, so LogOut can read Location.
    /// </summary>
    readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

    #region HELPERS
    string StartPage(string site) => client.GetStringAsync("http://127.0.0.1:" + site + "Pages/Default.aspx").Result;

    // Signs in through the stand-in with the session values as a form.
    string SignIn(string site, string form)
    {
        // The sign-in response is discarded, and the header is read from the start page fetched
        // next.
        client.PostAsync("http://127.0.0.1:" + site + "Login.aspx", new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded")).Wait();
        return StartPage(site);
    }

    // Clicks Log Out (a postback that raises LBLogoff's Click); gives the redirect.
    string LogOut(string site, string page)
    {
        // Naming Header1$LBLogoff as the event target makes ASP.NET raise the button's Click. The
        // view state and event validation copied from the page let the postback pass validation.
        var form = new Dictionary<string, string> { { "__EVENTTARGET", "Header1$LBLogoff" }, { "__VIEWSTATE", Value(page, "__VIEWSTATE") }, { "__EVENTVALIDATION", Value(page, "__EVENTVALIDATION") } };
        // OriginalString keeps the Location as the server sent it, such as "/Login.aspx", without
        // resolving it against the request.
        return client.PostAsync("http://127.0.0.1:" + site + "Pages/Default.aspx", new FormUrlEncodedContent(form)).Result.Headers.Location.OriginalString;
    }

    /// <summary>
    /// Takes the text after the opening tag of element Header1_&lt;id&gt;, up to the next '&lt;'.
    /// It gives "" when the element is absent, since a failed match's group value is empty.
    /// </summary>
    static string Inner(string page, string id) => Regex.Match(page, "id=\"Header1_" + id + "\"[^>]*>([^<]*)").Groups[1].Value;

    /// <summary>
    /// The Header1_ prefix is optional so that page fields such as __VIEWSTATE match too, and the
    /// value attribute must come after id.
    /// </summary>
    static string Value(string page, string id) => Regex.Match(page, "id=\"(?:Header1_)?" + id + "\"[^>]*value=\"([^\"]*)\"").Groups[1].Value;

    /// <summary>
    /// Gives "" before the first write, so callers can take Length and Substring without a check.
    /// </summary>
    static string Log(string folder) => File.Exists(folder + "/Logs/Log.txt") ? File.ReadAllText(folder + "/Logs/Log.txt") : "";

    static string Sql(string text, string userId, string category = "")
    {
        using (var conn = new MySqlConnection("Server=127.0.0.1;Port=13306;Database=WebAdmin;User ID=ft;Password=ft"))
        {
            conn.Open();
            var cmd = new MySqlCommand(text, conn);
            cmd.Parameters.AddWithValue("@u", userId);
            cmd.Parameters.AddWithValue("@c", category);
            return Convert.ToString(cmd.ExecuteScalar());
        }
    }

    // Empties the logout queue; true when a message in it carries the text.
    static bool Queued(string text)
    {
        using (var conn = new ConnectionFactory { HostName = "127.0.0.1" }.CreateConnection())
        using (var channel = conn.CreateModel())
        {
            bool found = false;
            // BasicGet with auto-ack removes each message it returns, so the loop drains the queue
            // and ends when it yields null, leaving nothing for later tests.
            for (BasicGetResult m; (m = channel.BasicGet(@"private$\oclogout", true)) != null; )
                found |= Encoding.UTF8.GetString(m.Body.ToArray()).Contains(text);
            return found;
        }
    }
    #endregion

    #region SHOW THE HEADER
    [Fact]
    public void ShowsHeaderForSignedInUser()
    {
        string page = SignIn(Main, "MODE=Normal&GroupId=G1&LastLogonTime=T1&Ticker=NIFTY" + User);
        Assert.Equal("G1 U1 Asha Rao T1 NIFTY Log Out", string.Join(" ", Inner(page, "lblMemberId"), Inner(page, "lblUserId"), Inner(page, "lblname"), Inner(page, "lblLastLogonTime"), Inner(page, "divTicker"), Inner(page, "LBLogoff")));
        // The expected date is UTC moved by 330 minutes (5 h 30 min), formatted with a space after
        // the year.
        Assert.Equal(DateTime.UtcNow.AddMinutes(330).ToString("MMM dd yyyy "), Inner(page, "lblDate"));
        Assert.Contains("return LogOff();", page);
        Assert.Equal("", Value(page, "hidDisclaimer"));
        Assert.DoesNotContain("chat.php", page);
    }

    [Fact]
    public void StreamingAndWebAdminModes()
    {
        string page = SignIn(Main, "MODE=Streaming&LastLogonTime=T1&Ticker=NIFTY" + User);
        Assert.Equal("Close Streaming", Inner(page, "LBLogoff") + " " + Value(page, "hdMODE"));
        Assert.Contains("return LogOff1()", page);
        // One pattern with alternation, so the assertion fails if any of the three ids appears.
        Assert.DoesNotMatch("tdLogon|lblLastLogonTime|divTicker", page);

        page = SignIn(Main, "MODE=WebAdmin&Ticker=NIFTY" + User);
        Assert.Equal("U1", Inner(page, "lblUserId"));
        Assert.DoesNotContain("divTicker", page);

        // With no user a bare header, and MODE is cleared: the next request takes the empty mode.
        Assert.DoesNotMatch("tblUserDtl|tblMenu|divTicker", SignIn(Main, "MODE=WebAdmin&UserID=&Ticker=NIFTY"));
        page = StartPage(Main);
        Assert.Equal("NIFTY Log Out", Inner(page, "divTicker") + " " + Inner(page, "LBLogoff"));
        Assert.Contains("tblMenu", page);
    }

    [Fact]
    public void MissingModeCountsAsEmpty()
    {
        // The current log length marks where this test's lines begin.
        int logged = Log(Root).Length;
        string page = SignIn(Main, User);
        Assert.Equal("U1 Log Out", Inner(page, "lblUserId") + " " + Inner(page, "LBLogoff"));
        Assert.DoesNotContain("PAGE LOAD", Log(Root).Substring(logged));
    }

    [Fact]
    public void LiveZillaButtonAndDisclaimerPath()
    {
        Assert.Contains("window.open('http://127.0.0.1:8080/livezilla/chat.php'", SignIn(LiveZilla, "MODE=Normal" + User));
        Directory.CreateDirectory(Root + "/Files");
        File.WriteAllText(Root + "/Files/Disclaimer.htm", "Disclaimer");
        try
        {
            // With Files/Disclaimer.htm present, the hidden field holds its relative path. Without
            // the file, as in ShowsHeaderForSignedInUser, it is empty.
            Assert.Equal("../Files/Disclaimer.htm", Value(SignIn(Main, "MODE=Normal" + User), "hidDisclaimer"));
        }
        finally
        {
            // The file is deleted in finally so other tests see no disclaimer.
            File.Delete(Root + "/Files/Disclaimer.htm");
        }
    }
    #endregion

    #region LOOK UP THE NAME
    [Fact]
    public void LooksUpUserNameByLoginStatus()
    {
        // A user code holding an apostrophe, O'Neil, still yields a name.
        Assert.Equal("Liam O'Neil", Inner(SignIn(Main, "MODE=Normal&UserID=U1&UserCode=O'Neil"), "lblname"));
        Assert.Equal("Asha Rao (WebAdmin)", Inner(SignIn(StatusN, "MODE=Normal" + User), "lblname"));
        Assert.Equal("U1", Inner(SignIn(StatusX, "MODE=Normal" + User), "lblname"));
        Assert.Equal("", Inner(SignIn(DbError, "MODE=Normal" + User), "lblname"));
        // The failing copy writes its own log under .run/dberror, with Header.ascx as source and
        // SetOdinInfo as method.
        Assert.Contains("| Header.ascx | SetOdinInfo | ", Log(Root + "/.run/dberror"));
    }
    #endregion

    #region LOG OUT
    [Fact]
    public void LogOutQueuesRequestDeletesSessionsAndRedirectsByMode()
    {
        Sql(AddSessions, "U9", "1");
        Assert.Equal("/Login.aspx", LogOut(Main, SignIn(Main, "MODE=Normal&UserID=U9&GroupId=G9&Category=1&OCSessionId=S-9")));
        Assert.True(Queued("LOGOUT|S-9"));
        // Category 1 deletes the WebAdmin session and a signed-in user the local one; with status Y the streaming one stays.
        Assert.Equal("010", Sql(SessionsLeft, "U9"));

        Sql(AddSessions, "U8", "2");
        Assert.Equal("/EndUser/frmLogin.aspx", LogOut(StatusN, SignIn(StatusN, "MODE=WebAdmin&UserID=U8&GroupId=G9&Category=2")));
        Assert.Equal("000", Sql(SessionsLeft, "U8"));
    }
    #endregion

    [Fact]
    public void ConvertToReGivesRupeesWithTwoDecimals()
    {
        // 10505 / 100 = 105.05, and "n/a" fails to parse and gives "".
        Assert.Equal("105.05", FT.TradingBL.CommonMethods.ConvertToRe("10505"));
        Assert.Equal("", FT.TradingBL.CommonMethods.ConvertToRe("n/a"));
    }
}
