<%@ Page Language="C#" AutoEventWireup="true" Inherits="Reports" Title="Reports" EnableEventValidation="false" %>
<%-- Mono's RadioButton validates a group with nothing chosen as an event, failing any postback made before a report type is picked. --%>
<%@ Register Src="~/xPageHeader.ascx" TagName="Header" TagPrefix="uc" %>
<%@ Register Src="~/My/Menu.ascx" TagName="Menu" TagPrefix="uc" %>
<%@ Register Assembly="Web" Namespace="CrystalDecisions.Web" TagPrefix="CR" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Reports</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:Header ID="Header1" runat="server" />
        <uc:Menu ID="Menu1" runat="server" />
        <asp:Panel ID="pnlSelect" runat="server">
            <table>
                <tr>
                    <td style="vertical-align: top">
                        <b>Report type</b><br />
                        <asp:RadioButton ID="rdoRTPrinters" runat="server" GroupName="RepType" Text="Printers summary" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRTPrinterDetail" runat="server" GroupName="RepType" Text="Printers detail" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRTUsers" runat="server" GroupName="RepType" Text="Users summary" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRTUserDetail" runat="server" GroupName="RepType" Text="Users detail" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRTBillcodes" runat="server" GroupName="RepType" Text="Bill codes summary" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRTBillcodeDetail" runat="server" GroupName="RepType" Text="Bill codes detail" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRTBillcodeUserSum" runat="server" GroupName="RepType" Text="Bill codes by user summary" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRTBillcodeUserDet" runat="server" GroupName="RepType" Text="Bill codes by user detail" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRTCompanySum" runat="server" GroupName="RepType" Text="Companies summary" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRTOrganizationSum" runat="server" GroupName="RepType" Text="Organizations summary" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRTDepartment" runat="server" GroupName="RepType" Text="Departments summary" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRTGroupSum" runat="server" GroupName="RepType" Text="Groups summary" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRTGraphPages" runat="server" GroupName="RepType" Text="Pages graph" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRTTop50Pages" runat="server" GroupName="RepType" Text="Last 50 prints" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRTCategorized" runat="server" GroupName="RepType" Text="Categorized summary" AutoPostBack="true" OnCheckedChanged="RepType_CheckedChanged" />
                    </td>
                    <td style="vertical-align: top">
                        <b>Printer types</b><br />
                        <asp:Panel ID="pnlPrinterTypes" runat="server" Style="position: relative; width: 152px; height: 200px" />
                    </td>
                    <td style="vertical-align: top">
                        <b>Status</b><br />
                        <asp:CheckBox ID="chkRS1" runat="server" Text="Printed" Checked="true" /><br />
                        <asp:CheckBox ID="chkRS2" runat="server" Text="Copied" Checked="true" /><br />
                        <asp:CheckBox ID="chkRS3" runat="server" Text="Scanned" Checked="true" /><br />
                        <asp:CheckBox ID="chkRS4" runat="server" Text="Faxed" Checked="true" /><br />
                        <asp:CheckBox ID="chkRS5" runat="server" Text="Deleted" /><br />
                        <asp:CheckBox ID="chkRS6" runat="server" Text="Expired" /><br />
                        <asp:CheckBox ID="chkRS7" runat="server" Text="Canceled" /><br />
                        <asp:CheckBox ID="chkRS8" runat="server" Text="Error" /><br />
                        <asp:CheckBox ID="chkRS9" runat="server" Text="Spooled" /><br />
                        <asp:CheckBox ID="chkRS10" runat="server" Text="Held" />
                    </td>
                </tr>
                <tr>
                    <td colspan="3">
                        <b>Dates</b><br />
                        <asp:RadioButton ID="rdoRDAll" runat="server" GroupName="RepDate" Text="All" Checked="true" AutoPostBack="true" OnCheckedChanged="RepDate_CheckedChanged" /><br />
                        <asp:RadioButton ID="rdoRDCustom" runat="server" GroupName="RepDate" Text="From" AutoPostBack="true" OnCheckedChanged="RepDate_CheckedChanged" />
                        <asp:TextBox ID="txtRDFrom" runat="server" />
                        <asp:ImageButton ID="imgRDFrom" runat="server" ImageUrl="~/calendar.png" AlternateText="Choose" OnClick="imgRDFrom_Click" />
                        to
                        <asp:TextBox ID="txtRDTo" runat="server" />
                        <asp:ImageButton ID="imgRDTo" runat="server" ImageUrl="~/calendar.png" AlternateText="Choose" OnClick="imgRDTo_Click" /><br />
                        <asp:Calendar ID="CalFrom" runat="server" OnSelectionChanged="calFrom_Select" />
                        <asp:Calendar ID="CalTo" runat="server" OnSelectionChanged="calTo_Select" />
                        <asp:RadioButton ID="rdoRDLast" runat="server" GroupName="RepDate" Text="Last" AutoPostBack="true" OnCheckedChanged="RepDate_CheckedChanged" />
                        <asp:DropDownList ID="ddlRDLastInt" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlRDLastInt_SelectedIndexChanged" />
                    </td>
                </tr>
                <tr>
                    <td colspan="3">
                        <b>Filters</b> (values separated by ";", * for any characters)<br />
                        <asp:CheckBox ID="chkRFPrinter" runat="server" Text="Printer" /> <asp:TextBox ID="txtRFPrinter" runat="server" /><br />
                        <asp:CheckBox ID="chkRFUser" runat="server" Text="User" /> <asp:TextBox ID="txtRFUser" runat="server" /><br />
                        <asp:CheckBox ID="chkRFBillcode" runat="server" Text="Bill code" /> <asp:TextBox ID="txtRFBillcode" runat="server" /><br />
                        <asp:CheckBox ID="chkRFOrganization" runat="server" Text="Organization" /> <asp:TextBox ID="txtRFOrganization" runat="server" /><br />
                        <asp:CheckBox ID="chkRFCompany" runat="server" Text="Company" /> <asp:TextBox ID="txtRFCompany" runat="server" /><br />
                        <asp:CheckBox ID="chkRFDepartment" runat="server" Text="Department" /> <asp:TextBox ID="txtRFDepartment" runat="server" /><br />
                        <asp:CheckBox ID="chkRFGroup" runat="server" Text="Group" /> <asp:TextBox ID="txtRFGroup" runat="server" />
                    </td>
                </tr>
            </table>
            <asp:Button ID="btnExecute" runat="server" Text="Execute" Visible="false" OnClick="btnExecute_Click" />
        </asp:Panel>
        <asp:Panel ID="pnlReport" runat="server">
            <CR:CrystalReportViewer ID="CRV" runat="server" />
        </asp:Panel>
    </form>
</body>
</html>
