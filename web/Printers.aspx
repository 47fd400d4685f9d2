<%@ Page Language="C#" AutoEventWireup="true" Inherits="Printers" Title="Printers" %>
<%@ Register Src="~/xPageHeader.ascx" TagName="Header" TagPrefix="uc" %>
<%@ Register Src="~/My/Menu.ascx" TagName="Menu" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Printers</title>
</head>
<body style="background-image: url('<%= GetBackground() %>')">
    <form id="form1" runat="server">
        <uc:Header ID="Header1" runat="server" />
        <uc:Menu ID="Menu1" runat="server" />
        <p><asp:Label ID="lblUserMsg" runat="server" OnLoad="lblUserMsg_OnLoad" /></p>
        <asp:HiddenField ID="hdnSort" runat="server" />
        <asp:GridView ID="gvPrinters" runat="server" AllowPaging="true" PageSize="5" AllowSorting="true"
            OnSorting="gvPrinters_Sorting" CellPadding="4" />
    </form>
</body>
</html>
