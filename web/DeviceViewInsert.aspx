<%@ Page Language="C#" AutoEventWireup="true" Inherits="DeviceViewInsert" Title="Add Device" %>
<%@ Register Src="~/xPageHeader.ascx" TagName="Header" TagPrefix="uc" %>
<%@ Register Src="~/My/Menu.ascx" TagName="Menu" TagPrefix="uc" %>
<%@ Register Namespace="Extendedtextbox" TagPrefix="ext" Assembly="Web" %>
<%@ Register Namespace="xListControls" TagPrefix="xl" Assembly="Web" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Add Device</title>
    <script type="text/javascript">
        // Moves users between the users list (ddlUsers) and the device's users (lstUsers) in the browser.
        function findList(id) { return document.querySelector("select[id$='" + id + "']"); }
        function addUser() {
            var d = findList("ddlUsers"), l = findList("lstUsers");
            if (d.selectedIndex < 0) return;
            var o = d.options[d.selectedIndex];
            for (var i = 0; i < l.options.length; i++) if (l.options[i].value == o.value) return;
            l.options.add(new Option(o.text, o.value));
        }
        function removeUser() {
            var l = findList("lstUsers");
            for (var i = l.options.length - 1; i >= 0; i--) if (l.options[i].selected) l.remove(i);
            enableRmvButton();
        }
        function enableRmvButton() { document.getElementById("btnRemoveUser").disabled = findList("lstUsers").selectedIndex < 0; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <uc:Header ID="Header1" runat="server" />
        <uc:Menu ID="Menu1" runat="server" />
        <asp:DetailsView ID="DetailsView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateRows="false" DefaultMode="Insert"
            OnItemInserting="DetailsView1_ItemInserting" OnItemCreated="DetailsView1_ItemCreated" OnModeChanging="DetailsView1_ModeChanging"
            OnPageIndexChanging="DetailsView1_PageIndexChanging" OnLoad="DetailsView1_Load">
            <Fields>
                <asp:TemplateField HeaderText="IP Address">
                    <InsertItemTemplate>
                        <ext:Maskedtextbox ID="txtIPAddress" runat="server" Mask="(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)(\.(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)){3}"
                            MaskMessage="The IP address must be four numbers from 0 to 255 separated by dots (0.0.0.0 for none)." />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Device">
                    <InsertItemTemplate>
                        <asp:DropDownList ID="ddlCopyPrint" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCopyPrint_SelectedIndexChanged">
                            <asp:ListItem Value="0" Text="Printer" />
                            <asp:ListItem Value="1" Text="Copier" />
                            <asp:ListItem Value="2" Text="Printer and copier" />
                        </asp:DropDownList>
                        <asp:Label ID="lblDefPrintCopy" runat="server" Text="Default:" />
                        <asp:RadioButtonList ID="rlstDefaultPrintCopy" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
                            <asp:ListItem Value="0" Text="Print" Selected="True" />
                            <asp:ListItem Value="1" Text="Copy" />
                        </asp:RadioButtonList>
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Printer">
                    <InsertItemTemplate>
                        <asp:DropDownList ID="ddlPrinters" runat="server" DataSource='<%# PopulateDropDownList() %>' AutoPostBack="true"
                            OnSelectedIndexChanged="ddlPrinters_SelectedIndexChanged" />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Copier Name">
                    <InsertItemTemplate><asp:TextBox ID="TxtCopierName" runat="server" /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Port">
                    <InsertItemTemplate><asp:TextBox ID="TxtPortName" runat="server" /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Location">
                    <InsertItemTemplate><asp:TextBox ID="txtLocation" runat="server" /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Description">
                    <InsertItemTemplate><asp:TextBox ID="txtDescription" runat="server" /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Site">
                    <InsertItemTemplate><asp:TextBox ID="TxtSite" runat="server" /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Alternate Printer">
                    <InsertItemTemplate>
                        <asp:DropDownList ID="ddlAlternatePrinters" runat="server" DataSource='<%# PopulateDropDownListWithEmpty() %>'
                            OnSelectedIndexChanged="ddlAlternatePrinters_SelectedIndexChanged" />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Heavy Duty Printer">
                    <InsertItemTemplate>
                        <asp:DropDownList ID="ddlHeavyDutyPrinters" runat="server" DataSource='<%# PopulateDropDownListWithEmpty() %>' />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Printer Type">
                    <InsertItemTemplate>
                        <asp:DropDownList ID="ddlPrinterTypes" runat="server" DataSourceID="SqlDataSource2" DataTextField="PrinterType" DataValueField="ID" />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Permissions">
                    <InsertItemTemplate>
                        <asp:RadioButtonList ID="rlstPermissions" runat="server">
                            <asp:ListItem Value="0" Text="All users" Selected="True" />
                            <asp:ListItem Value="1" Text="Only the listed users" />
                        </asp:RadioButtonList>
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Users">
                    <InsertItemTemplate>
                        <asp:DropDownList ID="ddlUsers" runat="server" DataSourceID="SqlDataSource3" DataTextField="User" DataValueField="User" />
                        <input type="button" value="Add" onclick="addUser();" />
                        <input type="button" id="btnRemoveUser" value="Remove" onclick="removeUser();" disabled="disabled" /><br />
                        <xl:xListBox ID="lstUsers" runat="server" SelectionMode="Multiple" Rows="6" />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Max Pages To Confirm">
                    <InsertItemTemplate>
                        <ext:Maskedtextbox ID="txtMaxPagesToConfirm" runat="server" Mask="\d{0,9}" MaskMessage="Max pages to confirm must be a number." />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Max Pages To Change Printer">
                    <InsertItemTemplate>
                        <ext:Maskedtextbox ID="txtMaxPagesToChangePrinter" runat="server" Mask="\d{0,9}" MaskMessage="Max pages to change printer must be a number." />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Force Bill Code">
                    <InsertItemTemplate>
                        <ext:Maskedtextbox ID="txtForceBillCode" runat="server" Mask="\d{0,9}" MaskMessage="Force bill code must be a number." />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Time Out Copy">
                    <InsertItemTemplate>
                        <ext:Maskedtextbox ID="txtTimeOutCopy" runat="server" Mask="\d{0,3}" MaskMessage="Time out copy must be a number." />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Printer Budget Unit">
                    <InsertItemTemplate><asp:TextBox ID="txtPrinterBudgetUnit" runat="server" /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Fixed Monthly Rental Cost">
                    <InsertItemTemplate><asp:TextBox ID="txtFixedMonthlyRentalCost" runat="server" /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Adjust Copy">
                    <InsertItemTemplate><asp:TextBox ID="txtAdjustCopy" runat="server" /></InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Options">
                    <InsertItemTemplate>
                        <asp:CheckBox ID="chkCountPsPcl" runat="server" Text="Count PS/PCL" /><br />
                        <asp:CheckBox ID="chkSupportDuplex" runat="server" Text="Supports duplex" /><br />
                        <asp:CheckBox ID="chkSupportFtpMail" runat="server" Text="Supports FTP/mail" /><br />
                        <asp:CheckBox ID="chkSnmpCounter" runat="server" Text="SNMP counter" /><br />
                        <asp:CheckBox ID="chkDeleteJobOnError" runat="server" Text="Delete job on error" /><br />
                        <asp:CheckBox ID="chkOpenCopier" runat="server" Text="Open copier" /><br />
                        <asp:CheckBox ID="chkTouchScreen" runat="server" Text="Touch screen" />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Active From">
                    <InsertItemTemplate>
                        <asp:RadioButtonList ID="rlstActivityTimeFrom" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true"
                            OnSelectedIndexChanged="rlstActivityTimeFrom_SelectedIndexChanged">
                            <asp:ListItem Value="0" Text="Default" Selected="True" />
                            <asp:ListItem Value="1" Text="From" />
                        </asp:RadioButtonList>
                        <asp:TextBox ID="TxtActivityFrom" runat="server" Columns="5" />
                    </InsertItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Active To">
                    <InsertItemTemplate>
                        <asp:RadioButtonList ID="rlstActivityTimeTo" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true"
                            OnSelectedIndexChanged="rlstActivityTimeTo_SelectedIndexChanged">
                            <asp:ListItem Value="0" Text="Default" Selected="True" />
                            <asp:ListItem Value="1" Text="To" />
                        </asp:RadioButtonList>
                        <asp:TextBox ID="TxtActivityTo" runat="server" Columns="5" />
                    </InsertItemTemplate>
                </asp:TemplateField>
            </Fields>
        </asp:DetailsView>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT * FROM [Devices] WHERE [ID] IS NULL"
            InsertCommand="INSERT INTO [Devices] ([Location], [Description], [IPAddress], [Printer], [PrinterPort], [AlternatePrinter], [HeavyDutyPrinter], [PrinterType], [CopyPrint], [DefaultPermission], [MaxPagesToConfirm], [MaxPagesToChangePrinter], [ForceBillCode], [CountPsPcl], [SupportDuplex], [SupportFtpMail], [SnmpCounter], [DeleteJobOnError], [OpenCopier], [PrinterBudgetUnit], [FixedMonthlyRentalCost], [AdjustCopy], [DefaultPrintCopy], [ActiveFromTime], [ActiveToTime], [TimeOutCopy], [Site], [HVersion]) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)" />
        <asp:SqlDataSource ID="SqlDataSource2" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT [ID], [PrinterType] FROM [PrinterTypes] ORDER BY [ID]" />
        <asp:SqlDataSource ID="SqlDataSource3" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT [User] FROM [Users] ORDER BY [User]" />
    </form>
</body>
</html>
