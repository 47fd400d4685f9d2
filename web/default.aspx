<%@ Page Language="C#" AutoEventWireup="true" Inherits="System.Web.UI.Page" Title="Home" %>
<%@ Register Src="~/xPageHeader.ascx" TagName="Header" TagPrefix="uc" %>
<%@ Register Src="~/My/Menu.ascx" TagName="Menu" TagPrefix="uc" %>
<script runat="server">
    // The signed-in user gets the Admin cookie, which the admin pages and menu ask for, when [Admin] is 1.
    protected void Page_Load(object sender, EventArgs e)
    {
        string user = User.Identity.Name.Substring(User.Identity.Name.LastIndexOf(@"\") + 1);
        dsAdmin.SelectParameters["User"].DefaultValue = user;
        System.Data.DataView dv = (System.Data.DataView)dsAdmin.Select(DataSourceSelectArguments.Empty);
        if (dv.Count > 0 && dv[0][0].ToString() == "1")
        {
            Response.Cookies.Add(new HttpCookie("Admin", user));
            Request.Cookies.Add(new HttpCookie("Admin", user));   // Mono's Request.Cookies doesn't hold what Response.Cookies adds; the menu reads it
        }
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Home</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:Header ID="Header1" runat="server" />
        <uc:Menu ID="Menu1" runat="server" />
        <p>Welcome, <%= Server.HtmlEncode(User.Identity.Name) %>.</p>
        <asp:SqlDataSource ID="dsAdmin" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT [Admin] FROM [Users] WHERE [User]=?">
            <SelectParameters>
                <asp:Parameter Name="User" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</body>
</html>
