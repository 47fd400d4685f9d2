<%@ Page Language="C#" AutoEventWireup="true" Inherits="System.Web.UI.Page" Title="Users" %>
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
    <title>Users</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:Header ID="Header1" runat="server" />
        <uc:Menu ID="Menu1" runat="server" />
        <p><asp:HyperLink ID="lnkAdd" runat="server" NavigateUrl="~/UserViewInsert.aspx" Text="Add user" /></p>
        <asp:GridView ID="gvUsers" runat="server" DataSourceID="dsUsers" AutoGenerateColumns="true" EmptyDataText="No users.">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <a href='UserViewEdit.aspx?User=<%# HttpUtility.UrlEncode(Eval("User").ToString()) %>&amp;PrintOption=<%# Eval("PrintOption") %>'>Edit</a>
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsUsers" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT * FROM [Users] ORDER BY [User]" />
    </form>
</body>
</html>
