<%@ Page Language="C#" AutoEventWireup="true" Inherits="System.Web.UI.Page" Title="Devices" %>
<%@ Register Src="~/xPageHeader.ascx" TagName="Header" TagPrefix="uc" %>
<%@ Register Src="~/My/Menu.ascx" TagName="Menu" TagPrefix="uc" %>
<script runat="server">
    // An admin page: a visitor without the Admin cookie goes to the default page, as on the other admin pages.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.Cookies["Admin"] == null)
            Response.Redirect("default.aspx", true);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Devices</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:Header ID="Header1" runat="server" />
        <uc:Menu ID="Menu1" runat="server" />
        <p><a href="DeviceViewInsert.aspx">Add a device</a></p>
        <asp:GridView ID="gvDevices" runat="server" DataSourceID="dsDevices" AutoGenerateColumns="false" EmptyDataText="No devices.">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <a href='DeviceViewEdit.aspx?IPAddress=<%# HttpUtility.UrlEncode(Eval("IPAddress").ToString()) %>&amp;Printer=<%# HttpUtility.UrlEncode(Eval("Printer").ToString()) %>&amp;PrinterType=<%# Eval("PrinterType") %>'>Edit</a>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="IPAddress" HeaderText="IP Address" />
                <asp:BoundField DataField="Printer" HeaderText="Printer" />
                <asp:BoundField DataField="PrinterPort" HeaderText="Port" />
                <asp:BoundField DataField="TypeName" HeaderText="Printer Type" />
                <asp:BoundField DataField="Location" HeaderText="Location" />
                <asp:BoundField DataField="Description" HeaderText="Description" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsDevices" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT [Devices].*, [PrinterTypes].[PrinterType] AS [TypeName] FROM [Devices] LEFT JOIN [PrinterTypes] ON [Devices].[PrinterType]=[PrinterTypes].[ID] ORDER BY [IPAddress], [Printer]" />
    </form>
</body>
</html>
