<%@ Page Language="C#" AutoEventWireup="true" Inherits="System.Web.UI.Page" Title="Log" %>
<%@ Register Src="~/xPageHeader.ascx" TagName="Header" TagPrefix="uc" %>
<%@ Register Src="~/My/Menu.ascx" TagName="Menu" TagPrefix="uc" %>
<script runat="server">
    // An admin page: a visitor without the Admin cookie goes to default.aspx, as on the other admin pages.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.Cookies["Admin"] == null)
            Response.Redirect("default.aspx", true);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Log</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:Header ID="Header1" runat="server" />
        <uc:Menu ID="Menu1" runat="server" />
        <asp:GridView ID="gvLog" runat="server" DataSourceID="dsLog" AutoGenerateColumns="true" EmptyDataText="The log is empty." />
        <asp:SqlDataSource ID="dsLog" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT [Logged], [Type], [Code], [Event], [Info] FROM [Log] ORDER BY [Logged] DESC, [ID] DESC" />
    </form>
</body>
</html>
