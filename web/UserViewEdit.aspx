<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserViewEdit" Title="Edit User" %>
<%@ Register Src="~/xPageHeader.ascx" TagName="Header" TagPrefix="uc" %>
<%@ Register Src="~/My/Menu.ascx" TagName="Menu" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Edit User</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:Header ID="Header1" runat="server" />
        <uc:Menu ID="Menu1" runat="server" />
        <asp:DetailsView ID="UserDetailsView" runat="server" DataSourceID="SqlDataSource1" DefaultMode="Edit"
            AutoGenerateRows="false" OnItemUpdating="UserDetailsView_RowUpdating"
            OnItemUpdated="UserDetailsView_ItemUpdated" OnModeChanging="UserDetailsView_ModeChanging">
            <Fields>
                <asp:BoundField DataField="User" HeaderText="User" ReadOnly="true" />
                <asp:BoundField DataField="AlterMainUser" HeaderText="Alternate main user" />
                <asp:BoundField DataField="Descr" HeaderText="Description" />
                <asp:BoundField DataField="CardID" HeaderText="Card ID" />
                <asp:BoundField DataField="Group" HeaderText="Group" />
                <asp:BoundField DataField="Mail" HeaderText="Mail" />
                <asp:BoundField DataField="ScanToFolder" HeaderText="Scan to folder" />
                <asp:BoundField DataField="Company" HeaderText="Company" />
                <asp:BoundField DataField="Organization" HeaderText="Organization" />
                <asp:BoundField DataField="Department" HeaderText="Department" />
                <asp:TemplateField HeaderText="Print option">
                    <EditItemTemplate>
                        <asp:DropDownList ID="ddlPrintOption" runat="server" DataSourceID="SqlDataSource2"
                            DataTextField="PrintOptionName" DataValueField="PrintOption" OnDataBound="ddlPrintOption_DataBound" />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Admin">
                    <EditItemTemplate><asp:CheckBox ID="chkAdmin" runat="server" Checked='<%# Eval("Admin").ToString() == "1" %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Exception">
                    <EditItemTemplate><asp:CheckBox ID="chkException" runat="server" Checked='<%# Eval("Exception").ToString() == "1" %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Track">
                    <EditItemTemplate><asp:CheckBox ID="chkTrack" runat="server" Checked='<%# Eval("Track").ToString() == "1" %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Auto print">
                    <EditItemTemplate><asp:CheckBox ID="chkAutoPrint" runat="server" Checked='<%# Eval("AutoPrint").ToString() == "1" %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Web release">
                    <EditItemTemplate>
                        <asp:DropDownList ID="ddlWebRelease" runat="server" SelectedValue='<%# Eval("WebRelease").ToString() %>'>
                            <asp:ListItem Value="" Text="" />
                            <asp:ListItem Value="0" Text="No" />
                            <asp:ListItem Value="1" Text="Yes" />
                        </asp:DropDownList>
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Keypad release">
                    <EditItemTemplate>
                        <asp:DropDownList ID="ddlKeypadRelease" runat="server" SelectedValue='<%# Eval("KeypadRelease").ToString() %>'>
                            <asp:ListItem Value="" Text="" />
                            <asp:ListItem Value="0" Text="No" />
                            <asp:ListItem Value="1" Text="Yes" />
                        </asp:DropDownList>
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Alternate user">
                    <EditItemTemplate>
                        <asp:DropDownList ID="ddlAlternateUser" runat="server" DataSourceID="SqlDataSource3"
                            DataTextField="AlternateUser" DataValueField="AlternateUser"
                            OnDataBound="ddlAlternateUser_DataBound" OnSelectedIndexChanged="ddlAlternateUser_SelectedIndexChanged" />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Secretary">
                    <EditItemTemplate>
                        <asp:DropDownList ID="ddlSecretary" runat="server" DataSourceID="SqlDataSource5"
                            DataTextField="Secretary" DataValueField="Secretary"
                            OnDataBound="ddlSecretary_DataBound" OnSelectedIndexChanged="ddlSecretary_SelectedIndexChanged" />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="KeypadCode" HeaderText="Keypad code" />
                <asp:BoundField DataField="TempCardID" HeaderText="Temporary card ID" />
                <asp:BoundField DataField="Msg" HeaderText="Message" />
                <asp:BoundField DataField="ForceBillCode" HeaderText="Force bill code" />
                <asp:BoundField DataField="MaxPagesToConfirm" HeaderText="Max pages to confirm" />
                <asp:TemplateField HeaderText="Quota policy">
                    <EditItemTemplate>
                        <asp:DropDownList ID="ddlQuotaPolicy" runat="server" DataSourceID="SqlDataSource4"
                            DataTextField="QuotaPolicyName" DataValueField="QuotaPolicyName" SelectedValue='<%# Eval("QuotaPolicy").ToString() %>' />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Update limits now">
                    <EditItemTemplate><asp:CheckBox ID="ChkUpdateLimitsNow" runat="server" /></EditItemTemplate>
                </asp:TemplateField>
            </Fields>
        </asp:DetailsView>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>" SelectCommand="SELECT * FROM [Users] WHERE [User]=?">
            <SelectParameters>
                <asp:QueryStringParameter Name="User" QueryStringField="User" />
            </SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="SqlDataSource2" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT 0 AS [PrintOption], 'last document' AS [PrintOptionName] UNION SELECT 1, 'all documents'" />
        <asp:SqlDataSource ID="SqlDataSource3" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>" />
        <asp:SqlDataSource ID="SqlDataSource4" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>" />
        <asp:SqlDataSource ID="SqlDataSource5" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>" />
    </form>
</body>
</html>
