<%@ Page Language="C#" %>
<%-- Stand-in for the program's sign-in, which is not in this code: it puts the session values that the
     header reads into the session as typed (a value left out of the form stays unset) and goes to the start page. --%>
<script runat="server">
    static readonly string[] Keys = { "MODE", "UserID", "GroupId", "UserCode", "LastLogonTime", "Ticker", "Category", "OCSessionId" };

    void Page_Load(object sender, EventArgs e)
    {
        if (Request.Form.Count == 0) return;
        Session.Clear();
        foreach (string k in Keys)
            if (Request.Form[k] != null) Session[k] = Request.Form[k];
        Response.Redirect("~/Pages/Default.aspx");
    }
</script>
<html><body><form method="post" action="">
<% foreach (string k in Keys) { %><%= k %> <input name="<%= k %>" /><br /><% } %>
<input type="submit" value="Sign in" />
</form></body></html>
