<%@ Page Language="C#" AutoEventWireup="true" Inherits="DeviceViewEdit" Title="Edit Device" %>
<%@ Register Src="~/xPageHeader.ascx" TagName="Header" TagPrefix="uc" %>
<%@ Register Src="~/My/Menu.ascx" TagName="Menu" TagPrefix="uc" %>
<%@ Register Namespace="Extendedtextbox" TagPrefix="ext" Assembly="Web" %>
<%@ Register Namespace="xListControls" TagPrefix="xl" Assembly="Web" %>
<script runat="server">
    // Mono's SqlDataSource first stores the query string parameters' values at LoadComplete and, finding them changed,
    // binds DetailsView1 a second time, losing what Page_Load set (prices, activity times): store them before Page_Load.
    protected override void OnLoad(EventArgs e)
    {
        SqlDataSource1.SelectParameters.UpdateValues(Context, SqlDataSource1);
        base.OnLoad(e);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Edit Device</title>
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
        <asp:DetailsView ID="DetailsView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateRows="false" DefaultMode="Edit"
            OnItemUpdating="DetailsView1_RowUpdating" OnItemUpdated="DetailsView1_ItemUpdated" OnItemCreated="DetailsView1_ItemCreated" OnModeChanging="DetailsView1_ModeChanging"
            OnPageIndexChanging="DetailsView1_PageIndexChanging" OnLoad="DetailsView1_Load">
            <Fields>
                <asp:TemplateField HeaderText="IP Address">
                    <EditItemTemplate>
                        <asp:Label ID="lblIPAddress" runat="server" Text='<%# Eval("IPAddress") %>' />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Device">
                    <EditItemTemplate>
                        <asp:DropDownList ID="ddlCopyPrint" runat="server" SelectedValue='<%# Eval("CopyPrint") %>' AutoPostBack="true" OnSelectedIndexChanged="ddlCopyPrint_SelectedIndexChanged">
                            <asp:ListItem Value="0" Text="Printer" />
                            <asp:ListItem Value="1" Text="Copier" />
                            <asp:ListItem Value="2" Text="Printer and copier" />
                        </asp:DropDownList>
                        <asp:Label ID="lblDefPrintCopy" runat="server" Text="Default:" />
                        <asp:RadioButtonList ID="rlstDefaultPrintCopy" runat="server" SelectedIndex='<%# Convert.ToString(Eval("DefaultPrintCopy")) == "1" ? 1 : 0 %>' RepeatDirection="Horizontal" RepeatLayout="Flow">
                            <asp:ListItem Value="0" Text="Print" />
                            <asp:ListItem Value="1" Text="Copy" />
                        </asp:RadioButtonList>
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Printer">
                    <EditItemTemplate>
                        <asp:DropDownList ID="ddlPrinters" runat="server" DataSource='<%# PopulateDropDownList() %>' AutoPostBack="true"
                            OnSelectedIndexChanged="ddlPrinters_SelectedIndexChanged" OnDataBound="ddlPrinters_DataBound" />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Copier Name">
                    <EditItemTemplate><asp:TextBox ID="TxtCopierName" runat="server" Text='<%# Convert.ToString(Eval("CopyPrint")) == "1" ? Eval("Printer") : "" %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Port">
                    <EditItemTemplate><asp:TextBox ID="TxtPortName" runat="server" Text='<%# Eval("PrinterPort") %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Location">
                    <EditItemTemplate><asp:TextBox ID="txtLocation" runat="server" Text='<%# Bind("Location") %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Description">
                    <EditItemTemplate><asp:TextBox ID="txtDescription" runat="server" Text='<%# Bind("Description") %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Site">
                    <EditItemTemplate><asp:TextBox ID="TxtSite" runat="server" Text='<%# Eval("Site") %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Alternate Printer">
                    <EditItemTemplate>
                        <asp:Label ID="lblAlternatePrinter" runat="server" Visible="false" Text='<%# Eval("AlternatePrinter") %>' />
                        <asp:DropDownList ID="ddlAlternatePrinters" runat="server" DataSource='<%# PopulateDropDownListWithEmpty() %>'
                            OnDataBound="ddlAlternatePrinters_DataBound" />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Heavy Duty Printer">
                    <EditItemTemplate>
                        <asp:Label ID="lblHeavyDutyPrinter" runat="server" Visible="false" Text='<%# Eval("HeavyDutyPrinter") %>' />
                        <asp:DropDownList ID="ddlHeavyDutyPrinters" runat="server" DataSource='<%# PopulateDropDownListWithEmpty() %>'
                            OnDataBound="ddlHeavyDutyPrinters_DataBound" />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Printer Type">
                    <EditItemTemplate>
                        <asp:DropDownList ID="ddlPrinterTypes" runat="server" DataSourceID="SqlDataSource2" DataTextField="PrinterType" DataValueField="ID"
                            OnDataBound="ddlPrinterTypes_DataBound" />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Permissions">
                    <EditItemTemplate>
                        <asp:RadioButtonList ID="rlstPermissions" runat="server" SelectedIndex='<%# Convert.ToString(Eval("DefaultPermission")) == "1" ? 1 : 0 %>'>
                            <asp:ListItem Value="0" Text="All users" />
                            <asp:ListItem Value="1" Text="Only the listed users" />
                        </asp:RadioButtonList>
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Users">
                    <EditItemTemplate>
                        <asp:DropDownList ID="ddlUsers" runat="server" DataSourceID="SqlDataSource3" DataTextField="User" DataValueField="User" />
                        <input type="button" value="Add" onclick="addUser();" />
                        <input type="button" id="btnRemoveUser" value="Remove" onclick="removeUser();" disabled="disabled" /><br />
                        <xl:xListBox ID="lstUsers" runat="server" SelectionMode="Multiple" Rows="6" />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Max Pages To Confirm">
                    <EditItemTemplate>
                        <ext:Maskedtextbox ID="txtMaxPagesToConfirm" runat="server" Text='<%# Eval("MaxPagesToConfirm") %>' Mask="\d{0,9}" MaskMessage="Max pages to confirm must be a number." />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Max Pages To Change Printer">
                    <EditItemTemplate>
                        <ext:Maskedtextbox ID="txtMaxPagesToChangePrinter" runat="server" Text='<%# Eval("MaxPagesToChangePrinter") %>' Mask="\d{0,9}" MaskMessage="Max pages to change printer must be a number." />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Force Bill Code">
                    <EditItemTemplate>
                        <ext:Maskedtextbox ID="txtForceBillCode" runat="server" Text='<%# Eval("ForceBillCode") %>' Mask="\d{0,9}" MaskMessage="Force bill code must be a number." />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Time Out Copy">
                    <EditItemTemplate>
                        <ext:Maskedtextbox ID="txtTimeOutCopy" runat="server" Text='<%# Eval("TimeOutCopy") %>' Mask="\d{0,3}" MaskMessage="Time out copy must be a number." />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Printer Budget Unit">
                    <EditItemTemplate><asp:TextBox ID="txtPrinterBudgetUnit" runat="server" Text='<%# Bind("PrinterBudgetUnit") %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Fixed Monthly Rental Cost">
                    <EditItemTemplate><asp:TextBox ID="txtFixedMonthlyRentalCost" runat="server" Text='<%# Bind("FixedMonthlyRentalCost") %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Adjust Copy">
                    <EditItemTemplate><asp:TextBox ID="txtAdjustCopy" runat="server" Text='<%# Bind("AdjustCopy") %>' /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Options">
                    <EditItemTemplate>
                        <asp:CheckBox ID="chkCountPsPcl" runat="server" Checked='<%# Convert.ToString(Eval("CountPsPcl")) == "1" %>' Text="Count PS/PCL" /><br />
                        <asp:CheckBox ID="chkSupportDuplex" runat="server" Checked='<%# Convert.ToString(Eval("SupportDuplex")) == "1" %>' Text="Supports duplex" /><br />
                        <asp:CheckBox ID="chkSupportFtpMail" runat="server" Checked='<%# Convert.ToString(Eval("SupportFtpMail")) == "1" %>' Text="Supports FTP/mail" /><br />
                        <asp:CheckBox ID="chkSnmpCounter" runat="server" Checked='<%# Convert.ToString(Eval("SnmpCounter")) == "1" %>' Text="SNMP counter" /><br />
                        <asp:CheckBox ID="chkDeleteJobOnError" runat="server" Checked='<%# Convert.ToString(Eval("DeleteJobOnError")) == "1" %>' Text="Delete job on error" /><br />
                        <asp:CheckBox ID="chkOpenCopier" runat="server" Checked='<%# Convert.ToString(Eval("OpenCopier")) == "1" %>' Text="Open copier" /><br />
                        <asp:CheckBox ID="chkTouchScreen" runat="server" Checked='<%# Convert.ToString(Eval("HVersion")) == "1" %>' Text="Touch screen" />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Active From">
                    <EditItemTemplate>
                        <asp:RadioButtonList ID="rlstActivityTimeFrom" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true"
                            OnSelectedIndexChanged="rlstActivityTimeFrom_SelectedIndexChanged">
                            <asp:ListItem Value="0" Text="Default" Selected="True" />
                            <asp:ListItem Value="1" Text="From" />
                        </asp:RadioButtonList>
                        <asp:TextBox ID="TxtActivityFrom" runat="server" Columns="5" Text='<%# Eval("ActiveFromTime") %>' />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Active To">
                    <EditItemTemplate>
                        <asp:RadioButtonList ID="rlstActivityTimeTo" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true"
                            OnSelectedIndexChanged="rlstActivityTimeTo_SelectedIndexChanged">
                            <asp:ListItem Value="0" Text="Default" Selected="True" />
                            <asp:ListItem Value="1" Text="To" />
                        </asp:RadioButtonList>
                        <asp:TextBox ID="TxtActivityTo" runat="server" Columns="5" Text='<%# Eval("ActiveToTime") %>' />
                    </EditItemTemplate>
                </asp:TemplateField>
            </Fields>
        </asp:DetailsView>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT * FROM [Devices] WHERE [IPAddress]=? AND [Printer]=?">
            <SelectParameters>
                <asp:QueryStringParameter Name="IPAddress" QueryStringField="IPAddress" />
                <asp:QueryStringParameter Name="Printer" QueryStringField="Printer" />
            </SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="SqlDataSource2" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT [ID], [PrinterType] FROM [PrinterTypes] ORDER BY [ID]" />
        <asp:SqlDataSource ID="SqlDataSource3" runat="server" ProviderName="OleDbStandIn"
            ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT [User] FROM [Users] ORDER BY [User]" />
    </form>
</body>
</html>
