<%@ Page Language="C#" AutoEventWireup="true" Inherits="Settings" Title="Settings" EnableEventValidation="false" %>
<%-- Event validation off: Mono's RadioButton validates its group's posted value even when none of the group is checked (the sync mode group before a mode is chosen), which fails every postback. --%>
<%@ Register Src="~/xPageHeader.ascx" TagName="Header" TagPrefix="uc" %>
<%@ Register Src="~/My/Menu.ascx" TagName="Menu" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Settings</title>
</head>
<body style="background-image: url('<%= GetBackground() %>')">
    <form id="form1" runat="server">
        <uc:Header ID="Header1" runat="server" />
        <uc:Menu ID="SiteMenu" runat="server" />
        <p><asp:Label ID="lblUserMsg" runat="server" OnLoad="lblUserMsg_OnLoad" /></p>

        <asp:Menu ID="Menu1" runat="server" Orientation="Horizontal" OnMenuItemClick="Menu1_MenuItemClick" StaticMenuItemStyle-HorizontalPadding="8px" StaticSelectedStyle-Font-Bold="true">
            <Items>
                <asp:MenuItem Text="Email" Value="0" />
                <asp:MenuItem Text="General" Value="1" />
                <asp:MenuItem Text="Card" Value="2" />
                <asp:MenuItem Text="Terminal" Value="3" />
                <asp:MenuItem Text="Monitor" Value="4" />
                <asp:MenuItem Text="Quota Policies" Value="5" />
                <asp:MenuItem Text="Bill Codes" Value="6" />
                <asp:MenuItem Text="License" Value="7" />
            </Items>
        </asp:Menu>
        <asp:Menu ID="Menu2" runat="server" Orientation="Horizontal" OnMenuItemClick="Menu2_MenuItemClick" StaticMenuItemStyle-HorizontalPadding="8px" StaticSelectedStyle-Font-Bold="true">
            <Items>
                <asp:MenuItem Text="Auto Sync" Value="8" />
            </Items>
        </asp:Menu>
        <hr />

        <asp:MultiView ID="MultiView1" runat="server">
            <asp:View ID="ViewEmail" runat="server">
                <p>Email: <asp:TextBox ID="txtEmail" runat="server" /></p>
                <p>From email: <asp:TextBox ID="txtFromEmail" runat="server" /></p>
                <p>SMTP server: <asp:TextBox ID="txtSMTP" runat="server" /> Port: <asp:TextBox ID="txtEmailPort" runat="server" /></p>
                <p>Send by email the log events:</p>
                <asp:CheckBoxList ID="ChkEmailLog" runat="server">
                    <asp:ListItem Text="Error" Value="1" />
                    <asp:ListItem Text="System Error" Value="2" />
                    <asp:ListItem Text="Security" Value="4" />
                    <asp:ListItem Text="Warning" Value="8" />
                    <asp:ListItem Text="Information" Value="16" />
                </asp:CheckBoxList>
            </asp:View>

            <asp:View ID="ViewGeneral" runat="server">
                <p>Remove jobs after hours: <asp:TextBox ID="txtRemove" runat="server" /></p>
                <p>Clear history after days: <asp:TextBox ID="txtClearHistory" runat="server" OnTextChanged="txtClearHistory_TextChanged" /></p>
                <p>Clear log after days: <asp:TextBox ID="txtClearLog" runat="server" /></p>
                <p>UDP port: <asp:TextBox ID="txtUdpPort" runat="server" /></p>
                <p>UDP pop-up port: <asp:TextBox ID="txtUDPPopUpPort" runat="server" /></p>
                <p>UI timeout: <asp:TextBox ID="txtUITimeout" runat="server" OnTextChanged="txtUITimeout_TextChanged" /></p>
                <p>Cluster name: <asp:TextBox ID="txtClustername" runat="server" /></p>
                <p>Print option:
                    <asp:DropDownList ID="ddlPrnOptions" runat="server" DataSourceID="SqlDataSource1" DataTextField="PrintOption" DataValueField="ID" OnDataBound="ddlPrnOptions_DataBound" /></p>
                <p>Quota policy:
                    <asp:DropDownList ID="ddlQuotaPolicy" runat="server" DataSourceID="SqlDataSource2" DataTextField="QuotaPolicyName" DataValueField="QuotaPolicyName" OnDataBound="ddlQuotaPolicy_DataBound" /></p>
                <p><asp:CheckBox ID="chkDefWebRelease" runat="server" Text="Web release by default" /></p>
                <p><asp:CheckBox ID="chkDefKeypadRelease" runat="server" Text="Keypad release by default" /></p>
                <p><asp:CheckBox ID="ChkIgnoreIPAfterUser" runat="server" Text="Ignore IP after user" /></p>
                <p>Application system user: <asp:TextBox ID="TxtApplSystemUser" runat="server" /></p>
                <p><asp:CheckBox ID="ChkPrintAllJobsApplUser" runat="server" Text="Release all jobs of the application user" OnCheckedChanged="ChkPrintAllJobsApplUser_CheckedChanged" /></p>
                <p><asp:CheckBox ID="chkMultiSrv" runat="server" Text="Support multiple servers" /></p>
                <p><asp:CheckBox ID="ChKHebrew" runat="server" Text="Hebrew display language" /></p>
            </asp:View>

            <asp:View ID="ViewCard" runat="server">
                <p>Long card number: <asp:TextBox ID="TxtLongCardId" runat="server" /></p>
                <p>Read chars from card: <asp:TextBox ID="txtRCFC" runat="server" /> from left: <asp:TextBox ID="txtRCFCLeft" runat="server" /></p>
                <p>Increment constant to card number: <asp:TextBox ID="txtIncConstNum" runat="server" /></p>
                <p><asp:CheckBox ID="chkCHTD" runat="server" Text="Convert hex to dec" /></p>
                <p><asp:CheckBox ID="chkCDTH" runat="server" Text="Convert dec to hex" /></p>
                <p><asp:CheckBox ID="chkIgnoreCardLeadingZero" runat="server" Text="Ignore card leading zero" />
                    count: <asp:TextBox ID="txtIgnoreLeadingZero" runat="server" /></p>
                <p><asp:CheckBox ID="chk_releasebycardId" runat="server" Text="Allow keypad release by card ID" /></p>
                <p><asp:CheckBox ID="ChkShowCard" runat="server" Text="Show unauthorized card" /></p>
                <p><asp:CheckBox ID="chk7Bit" runat="server" Text="Understand ISO 7 bit" /></p>
                <p><asp:CheckBox ID="chkGenerateTempCard" runat="server" Text="Generate temporary card by external dll" /></p>
                <p><asp:CheckBox ID="chkRemoveLeftSymbolsFromUserName" runat="server" Text="Remove left symbols from user name" OnCheckedChanged="chkRemoveLeftSymbolsFromUserName_CheckedChanged" /></p>
            </asp:View>

            <asp:View ID="ViewTerminal" runat="server">
                <p>Message timeout info: <asp:TextBox ID="txtMTOI" runat="server" /></p>
                <p>Message timeout error: <asp:TextBox ID="txtMTOE" runat="server" /></p>
                <p>Message timeout select: <asp:TextBox ID="txtMTOS" runat="server" /></p>
                <p>Message timeout copy: <asp:TextBox ID="TxtShowCopy" runat="server" /></p>
                <p>Delay before read from DB: <asp:TextBox ID="txtTimeOutAutoPrint" runat="server" /></p>
                <p><asp:CheckBox ID="ChkShowTimeOnList" runat="server" Text="Show time on list of jobs" /></p>
                <p><asp:CheckBox ID="chkConfrimPop" runat="server" Text="Confirm print job pop-up" /></p>
                <p><asp:CheckBox ID="chkshowquotaonpanel" runat="server" Text="Show quota on panel" /></p>
            </asp:View>

            <asp:View ID="ViewMonitor" runat="server">
                <p><asp:CheckBox ID="chkMCEP" runat="server" Text="Monitor check error printers" /></p>
                <p><asp:CheckBox ID="chkDisablePrintingOnErrorPrinter" runat="server" Text="Disable printing on printer error" /></p>
                <p><asp:CheckBox ID="chkMRCT" runat="server" Text="Monitor reset COM/TCP" AutoPostBack="true" OnCheckedChanged="chkMRCT_CheckedChanged" />
                    IP address: <asp:TextBox ID="txtIpAddress" runat="server" /></p>
                <p>Printer status timeout: <asp:TextBox ID="txtSNMPTimeUot" runat="server" OnTextChanged="txtSNMPTimeUot_TextChanged" /></p>
                <p>Default device active from: <asp:TextBox ID="txtDeviceActiveFrom" runat="server" /> to: <asp:TextBox ID="txtDeviceActiveTo" runat="server" /></p>
            </asp:View>

            <asp:View ID="ViewQuota" runat="server">
                <p><asp:CheckBox ID="chkUpdateuserlimit" runat="server" Text="Update user limits" /></p>
                <p>Policy:
                    <asp:DropDownList ID="ddlEditQuotaPolicy" runat="server" DataSourceID="SqlDataSource4" DataTextField="QuotaPolicyName" DataValueField="QuotaPolicyName" />
                    <asp:Button ID="Add_Policy" runat="server" Text="Add" OnClick="Add_Policy_Click" />
                    <asp:Button ID="Edit_Policy" runat="server" Text="Edit" OnClick="Edit_Policy_Click" />
                    <asp:Button ID="Remove_Policy" runat="server" Text="Remove" OnClick="Remove_Policy_Click" /></p>
                <p><asp:Label ID="lblpolicyname" runat="server" Text="Policy name:" Visible="false" />
                    <asp:TextBox ID="txt_Policy_name" runat="server" Visible="false" /></p>
                <p><asp:Label ID="LblUpdateDate" runat="server" Text="Update on day of month:" Visible="false" />
                    <asp:TextBox ID="txt_daymonths" runat="server" Visible="false" />
                    <asp:Label ID="LblUpdateMonth" runat="server" Text="every" Visible="false" />
                    <asp:TextBox ID="txt_months" runat="server" Visible="false" />
                    <asp:Label ID="lbl_month" runat="server" Text="months" Visible="false" /></p>
                <p><asp:Label ID="lbllimit1" runat="server" Visible="false" /> <asp:TextBox ID="txt_Amount1" runat="server" Visible="false" />
                    <asp:RadioButton ID="RadIncRes1_0" runat="server" GroupName="IncRes1" Text="Reset" Visible="false" />
                    <asp:RadioButton ID="RadIncRes1_1" runat="server" GroupName="IncRes1" Text="Increment" Visible="false" OnCheckedChanged="RadIncRes1_1_CheckedChanged" /></p>
                <p><asp:Label ID="lbllimit2" runat="server" Visible="false" /> <asp:TextBox ID="txt_Amount2" runat="server" Visible="false" />
                    <asp:RadioButton ID="RadIncRes2_0" runat="server" GroupName="IncRes2" Text="Reset" Visible="false" />
                    <asp:RadioButton ID="RadIncRes2_1" runat="server" GroupName="IncRes2" Text="Increment" Visible="false" /></p>
                <p><asp:Label ID="lbllimit3" runat="server" Visible="false" /> <asp:TextBox ID="txt_Amount3" runat="server" Visible="false" />
                    <asp:RadioButton ID="RadIncRes3_0" runat="server" GroupName="IncRes3" Text="Reset" Visible="false" />
                    <asp:RadioButton ID="RadIncRes3_1" runat="server" GroupName="IncRes3" Text="Increment" Visible="false" /></p>
                <p><asp:Label ID="lbllimit4" runat="server" Visible="false" /> <asp:TextBox ID="txt_Amount4" runat="server" Visible="false" />
                    <asp:RadioButton ID="RadIncRes4_0" runat="server" GroupName="IncRes4" Text="Reset" Visible="false" />
                    <asp:RadioButton ID="RadIncRes4_1" runat="server" GroupName="IncRes4" Text="Increment" Visible="false" /></p>
                <p><asp:Label ID="lbllimit5" runat="server" Visible="false" /> <asp:TextBox ID="txt_Amount5" runat="server" Visible="false" />
                    <asp:RadioButton ID="RadIncRes5_0" runat="server" GroupName="IncRes5" Text="Reset" Visible="false" />
                    <asp:RadioButton ID="RadIncRes5_1" runat="server" GroupName="IncRes5" Text="Increment" Visible="false" OnCheckedChanged="RadIncRes5_1_CheckedChanged" /></p>
                <p><asp:Label ID="lbllimit6" runat="server" Visible="false" /> <asp:TextBox ID="txt_Amount6" runat="server" Visible="false" />
                    <asp:RadioButton ID="RadIncRes6_0" runat="server" GroupName="IncRes6" Text="Reset" Visible="false" />
                    <asp:RadioButton ID="RadIncRes6_1" runat="server" GroupName="IncRes6" Text="Increment" Visible="false" /></p>
                <p><asp:Label ID="lbllimit7" runat="server" Visible="false" /> <asp:TextBox ID="txt_Amount7" runat="server" Visible="false" />
                    <asp:RadioButton ID="RadIncRes7_0" runat="server" GroupName="IncRes7" Text="Reset" Visible="false" />
                    <asp:RadioButton ID="RadIncRes7_1" runat="server" GroupName="IncRes7" Text="Increment" Visible="false" /></p>
                <p><asp:Button ID="Btn_Policy" runat="server" Text="Add policy" Visible="false" OnClick="Btn_Policy_Click" />
                    <asp:Button ID="Btn_Update_policy" runat="server" Text="Update policy" Visible="false" OnClick="Btn_Update_policy_Click" /></p>
            </asp:View>

            <asp:View ID="ViewBill" runat="server">
                <p><asp:CheckBox ID="ChkVerifyBillCode" runat="server" Text="Verify bill code" /></p>
                <p>Default bill code: <asp:TextBox ID="Txt_DefaultBillCode" runat="server" />
                    description: <asp:TextBox ID="Txt_DefaultbillCodeDesc" runat="server" /></p>
                <p>Bill code: <asp:TextBox ID="TXT_BillCode" runat="server" />
                    Description: <asp:TextBox ID="Txt_DescBill" runat="server" />
                    <asp:Button ID="btn_addBillcode" runat="server" Text="Add" OnClick="btn_addBillcode_Click" />
                    <asp:LinkButton ID="LinkbtnSearch" runat="server" Text="Search" OnClick="LinkbtnSearch_Click" /></p>
                <asp:GridView ID="gvBill" runat="server" DataSourceID="SqlDataSource3" AutoGenerateColumns="false"
                    OnRowDeleting="gvBill_OnRowDeleting" OnRowUpdating="gvBill_RowUpdating" OnSelectedIndexChanged="gvBill_SelectedIndexChanged">
                    <Columns>
                        <asp:CommandField ShowEditButton="true" ShowDeleteButton="true" />
                        <asp:BoundField DataField="BillCode" HeaderText="Bill code" ReadOnly="true" />
                        <asp:BoundField DataField="Desc" HeaderText="Description" />
                    </Columns>
                </asp:GridView>
                <p>External bill code database: connection <asp:TextBox ID="txtExConnection" runat="server" /></p>
                <p>Bill code field: <asp:TextBox ID="txtExBillCodeFiled" runat="server" />
                    description field: <asp:TextBox ID="txtExBillDesc" runat="server" /></p>
                <p>Selection: <asp:TextBox ID="txtExBillSelection" runat="server" />
                    user field: <asp:TextBox ID="txtExBillUser" runat="server" />
                    <asp:CheckBox ID="chkBillUser" runat="server" Text="Check the user's bill codes" /></p>
            </asp:View>

            <asp:View ID="ViewLicense" runat="server">
                <p>Current code: <asp:TextBox ID="txtCurrentCode" runat="server" ReadOnly="true" /></p>
                <p>New code: <asp:TextBox ID="txtNewCode" runat="server" />
                    <asp:Button ID="btnLicense" runat="server" Text="Send" OnClick="btnLicense_Click" /></p>
            </asp:View>

            <asp:View ID="ViewSync" runat="server">
                <p><asp:CheckBox ID="ChkAutoSync" runat="server" Text="Auto sync" AutoPostBack="true" OnCheckedChanged="ChkAutoSync_CheckedChanged1" /></p>
                <p><asp:RadioButton ID="RadLDAP" runat="server" GroupName="Sync" Text="LDAP" AutoPostBack="true" OnCheckedChanged="RadLDAP_CheckedChanged" />
                    <asp:RadioButton ID="RadDB" runat="server" GroupName="Sync" Text="Database" AutoPostBack="true" OnCheckedChanged="RadDB_CheckedChanged" />
                    <asp:RadioButton ID="RadComplex" runat="server" GroupName="Sync" Text="Complex" AutoPostBack="true" OnCheckedChanged="RadComplex_CheckedChanged" />
                    <asp:RadioButton ID="Rad_RandomSync" runat="server" GroupName="Sync" Text="Random" AutoPostBack="true" OnCheckedChanged="Rad_RandomSync_CheckedChanged" /></p>
                <p>AD domain: <asp:TextBox ID="txtADSrv" runat="server" OnTextChanged="txtADSrv_TextChanged" /></p>
                <p>AD user name: <asp:TextBox ID="txtADUserName" runat="server" /></p>
                <p>AD password: <asp:TextBox ID="txtADPass" runat="server" TextMode="Password" OnTextChanged="txtADPass_TextChanged" OnPreRender="txtADPass_OnPreRender" /></p>
                <p>AD card code key: <asp:TextBox ID="txtADCardCodeKey" runat="server" /></p>
                <p>Users field: <asp:TextBox ID="txtToSentinelFiled" runat="server" />
                    from LDAP field: <asp:TextBox ID="txtFromLdap" runat="server" />
                    <asp:LinkButton ID="LnkAddfiledSync" runat="server" Text="Add" OnClick="LnkAddfiledSync_Click" /></p>
                <asp:GridView ID="GrdLdapView" runat="server" DataSourceID="SqlDataSource5" AutoGenerateColumns="false"
                    OnRowDeleting="GrdLdapView_RowDeleting" OnRowUpdating="GrdLdapView_RowUpdating" OnSelectedIndexChanged="GrdLdapView_SelectedIndexChanged">
                    <Columns>
                        <asp:CommandField ShowEditButton="true" ShowDeleteButton="true" />
                        <asp:BoundField DataField="SentinelField" HeaderText="Users field" ReadOnly="true" />
                        <asp:BoundField DataField="LDAPField" HeaderText="LDAP field" />
                    </Columns>
                </asp:GridView>
                <p>DB connection string: <asp:TextBox ID="txtDBConnectionStr" runat="server" OnPreRender="txtDBConnectionStr_OnPreRender" /></p>
                <p>DB table: <asp:TextBox ID="txtDBTableName" runat="server" />
                    user name field: <asp:TextBox ID="txtDBUserName" runat="server" />
                    card code field: <asp:TextBox ID="txtDBCardCodeKey" runat="server" /></p>
                <p>first name field: <asp:TextBox ID="txtDBFirstName" runat="server" />
                    last name field: <asp:TextBox ID="txtDBLastName" runat="server" /></p>
                <p><asp:Button ID="Btn_Chek_Connection" runat="server" Text="Check connection" OnClick="Btn_Chek_Connection_Click1" />
                    <asp:Label ID="lbl_chk_con" runat="server" /></p>
            </asp:View>
        </asp:MultiView>
        <hr />
        <asp:Button ID="btnDocSave" runat="server" Text="Save" OnClick="btnDocSave_Click" />

        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="OleDbStandIn" ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT 0 AS [ID], 'last document' AS [PrintOption] UNION SELECT 1, 'all documents'" />
        <asp:SqlDataSource ID="SqlDataSource2" runat="server" ProviderName="OleDbStandIn" ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT [QuotaPolicyName] FROM [QuotaPolicy]" />
        <asp:SqlDataSource ID="SqlDataSource3" runat="server" ProviderName="OleDbStandIn" ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT * FROM [BillCodes]" OnUpdating="SqlDataSource3_Updating" />
        <asp:SqlDataSource ID="SqlDataSource4" runat="server" ProviderName="OleDbStandIn" ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT [QuotaPolicyName] FROM [QuotaPolicy]" />
        <asp:SqlDataSource ID="SqlDataSource5" runat="server" ProviderName="OleDbStandIn" ConnectionString="<%$ ConnectionStrings:DatabaseConnection %>"
            SelectCommand="SELECT * FROM [LDAP]" />
    </form>
</body>
</html>
