<%@ Page Language="C#" AutoEventWireup="true" Inherits="System.Web.UI.Page" Title="Custom fields" %>
<%@ Register Namespace="CustomBoundField" TagPrefix="cbf" Assembly="Web" %>
<script runat="server">
    // An example of the site's custom fields: a BoundTextBoxField that edits Descr in a
    // multi-line box, and a LinkButtonColumnTemplate column, added in code, whose link raises the row command.
    // It edits Users, so it is an admin page as the others are.
    protected void Page_Init(object sender, EventArgs e)
    {
        if (Request.Cookies["Admin"] == null)
            Response.Redirect("default.aspx", true);
        TemplateField notify = new TemplateField();
        notify.ItemTemplate = new LinkButtonColumnTemplate("Notify", "lnkNotify", "Notify", "return confirm('Notify this user?');", System.Drawing.Color.Green);
        gvUsers.Columns.Add(notify);
    }

    protected void gvUsers_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        lblCommand.Text = e.CommandName;
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Custom fields</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:GridView ID="gvUsers" runat="server" DataSourceID="dsUsers" DataKeyNames="User" AutoGenerateColumns="false" OnRowCommand="gvUsers_RowCommand">
            <Columns>
                <asp:CommandField ShowEditButton="true" />
                <asp:BoundField DataField="User" HeaderText="User" ReadOnly="true" />
                <cbf:BoundTextBoxField DataField="Descr" HeaderText="Description" TextMode="MultiLine" Rows="3" Columns="40" Wrap="false" />
            </Columns>
        </asp:GridView>
        <asp:Label ID="lblCommand" runat="server" />
        <asp:SqlDataSource ID="dsUsers" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT [User], [Descr] FROM [Users] ORDER BY [User]"
            UpdateCommand="UPDATE [Users] SET [Descr]=? WHERE [User]=?">
            <UpdateParameters>
                <asp:Parameter Name="Descr" />
                <asp:Parameter Name="User" />
            </UpdateParameters>
        </asp:SqlDataSource>
    </form>
</body>
</html>
