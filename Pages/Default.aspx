<%@ Page Language="C#" %>
<%@ Register TagPrefix="uc" TagName="Header" Src="~/UserControls/Header.ascx" %>
<html><body><form runat="server"><uc:Header ID="Header1" runat="server" /></form></body></html>
