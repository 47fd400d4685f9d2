<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserPreferences" Title="User Preferences" %>
<%@ Register Src="~/xPageHeader.ascx" TagName="Header" TagPrefix="uc" %>
<%@ Register Src="~/My/Menu.ascx" TagName="Menu" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>User Preferences</title>
</head>
<body style="background-image: url('<%= GetBackground() %>')">
    <form id="form1" runat="server">
        <uc:Header ID="Header1" runat="server" />
        <uc:Menu ID="Menu1" runat="server" />
        <p>User: <asp:Label ID="LblUserName" runat="server" /></p>
        <p>Limits:</p>
        <div style="white-space: pre-line"><asp:Label ID="lblQuota" runat="server" /></div>
        <p><asp:Label ID="lblUserMsg" runat="server" OnLoad="lblUserMsg_OnLoad" /></p>
        <p>
            <asp:Button ID="BtnFindTempCard" runat="server" Text="Find temporary card" OnClick="BtnFindTempCard_Click" />
            <asp:Button ID="Button1" runat="server" Text="Delete temporary card" OnClick="Button1_Click" />
        </p>
        <p>
            <asp:Label ID="LblTempCard" runat="server" Visible="false" Font-Bold="true" />
            <asp:Label ID="Lalnote" runat="server" Visible="false" Text=" - type this code on the printer's keypad to release your jobs." />
        </p>
    </form>
</body>
</html>
