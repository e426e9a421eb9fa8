<%@ Control Language="C#" AutoEventWireup="true" Inherits="UserControls_Header" %>
<%@ Register TagPrefix="ft" Namespace="FTWebControl" Assembly="Site" %>
<script type="text/javascript">
function LogOff() { return true; }
function LogOff1() { window.close(); return false; }
</script>
<asp:Panel ID="pnlHeader" runat="server"><div id="DivHeader" runat="server">
<input type="hidden" id="hidDisclaimer" runat="server" /><input type="hidden" id="hdMODE" runat="server" />
<asp:Literal ID="livezillaSupport" runat="server" />
<table id="tblUserDtl" runat="server"><tr>
<td><ft:FTWebLiteral ID="FTWebLiteral13" runat="server" Text="Member Id: " /><ft:FTWebLabel ID="lblMemberId" runat="server" /></td>
<td><ft:FTWebLiteral ID="FTWebLiteral1" runat="server" Text="User Id: " /><ft:FTWebLabel ID="lblUserId" runat="server" /></td>
<td><ft:FTWebLiteral ID="FTWebLiteral2" runat="server" Text="Name: " /><ft:FTWebLabel ID="lblname" runat="server" /></td>
<td id="tdLogon" runat="server"><ft:FTWebLiteral ID="FTWebLiteral3" runat="server" Text="Last Logon: " /></td>
<td id="tdLblLog" runat="server"><ft:FTWebLabel ID="lblLastLogonTime" runat="server" /></td>
</tr></table>
<span id="lblDate" runat="server"></span>
<table id="tblLogoff" runat="server"><tr><td><ft:FTWebHyperLink ID="LBLogoff" runat="server" OnClick="LBLogoff_Click" /></td></tr></table>
<div id="divTicker" runat="server"></div>
<table id="tblMenu" runat="server"><tr><td></td></tr></table>
</div></asp:Panel>
