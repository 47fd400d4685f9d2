<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserViewInsert" Title="Add User" %>
<%@ Register Src="~/xPageHeader.ascx" TagName="Header" TagPrefix="uc" %>
<%@ Register Src="~/My/Menu.ascx" TagName="Menu" TagPrefix="uc" %>
<%@ Register Assembly="Web" Namespace="Extendedtextbox" TagPrefix="ext" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Add User</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:Header ID="Header1" runat="server" />
        <uc:Menu ID="Menu1" runat="server" />
        <asp:DetailsView ID="UserDetailsView" runat="server" DataSourceID="SqlDataSource1" DefaultMode="Insert"
            AutoGenerateRows="false" OnItemInserting="UserDetailsView_ItemInserting"
            OnModeChanging="UserDetailsView_ModeChanging" OnPageIndexChanging="UserDetailsView_PageIndexChanging">
            <Fields>
                <asp:BoundField DataField="User" HeaderText="User" />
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
                    <InsertItemTemplate>
                        <asp:DropDownList ID="ddlPrintOption" runat="server" DataSourceID="SqlDataSource2"
                            DataTextField="PrintOptionName" DataValueField="PrintOption" />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Admin">
                    <InsertItemTemplate><asp:CheckBox ID="chkAdmin" runat="server" /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Exception">
                    <InsertItemTemplate><asp:CheckBox ID="chkException" runat="server" /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Track">
                    <InsertItemTemplate><asp:CheckBox ID="chkTrack" runat="server" /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Auto print">
                    <InsertItemTemplate><asp:CheckBox ID="ChkAutoPrint" runat="server" /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Web release">
                    <InsertItemTemplate>
                        <asp:DropDownList ID="ddlWebRelease" runat="server" OnSelectedIndexChanged="ddlWebRelease_SelectedIndexChanged">
                            <asp:ListItem Value="0" Text="No" />
                            <asp:ListItem Value="1" Text="Yes" />
                        </asp:DropDownList>
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Keypad release">
                    <InsertItemTemplate>
                        <asp:DropDownList ID="ddlKeypadRelease" runat="server">
                            <asp:ListItem Value="0" Text="No" />
                            <asp:ListItem Value="1" Text="Yes" />
                        </asp:DropDownList>
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Alternate user">
                    <InsertItemTemplate>
                        <asp:DropDownList ID="ddlAlternateUser" runat="server" DataSourceID="SqlDataSource3"
                            DataTextField="AlternateUser" DataValueField="AlternateUser" />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Secretary">
                    <InsertItemTemplate>
                        <asp:DropDownList ID="ddlSecretary" runat="server" DataSourceID="SqlDataSource5"
                            DataTextField="Secretary" DataValueField="Secretary" />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="KeypadCode" HeaderText="Keypad code" />
                <asp:BoundField DataField="TempCardID" HeaderText="Temporary card ID" />
                <asp:TemplateField HeaderText="Message">
                    <InsertItemTemplate><asp:TextBox ID="txtUsrMsg" runat="server" /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Force bill code">
                    <InsertItemTemplate><ext:Maskedtextbox ID="txtForceBillCode" runat="server" Width="60px" Mask="\d{0,9}" MaskMessage="Force bill code must be a number." /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Max pages to confirm">
                    <InsertItemTemplate><ext:Maskedtextbox ID="txtMaxPagesToConfirm" runat="server" Width="60px" Mask="\d{0,9}" MaskMessage="Max pages to confirm must be a number." /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Quota policy">
                    <InsertItemTemplate>
                        <asp:DropDownList ID="ddlQuotaPolicy" runat="server" DataSourceID="SqlDataSource4"
                            DataTextField="QuotaPolicyName" DataValueField="QuotaPolicyName" />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Update limits now">
                    <InsertItemTemplate><asp:CheckBox ID="ChkUpdateLimitsNow" runat="server" /></InsertItemTemplate>
                </asp:TemplateField>
            </Fields>
        </asp:DetailsView>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>" SelectCommand="SELECT * FROM [Users]" />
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
