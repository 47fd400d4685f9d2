// Control fields of Reports.aspx, one per control of its markup.
public partial class Reports
{
    protected global::CrystalDecisions.Web.CrystalReportViewer CRV;
    protected global::System.Web.UI.WebControls.Calendar CalFrom;
    protected global::System.Web.UI.WebControls.Calendar CalTo;
    protected global::System.Web.UI.WebControls.Button btnExecute;
    protected global::System.Web.UI.WebControls.CheckBox chkRFBillcode;
    protected global::System.Web.UI.WebControls.CheckBox chkRFCompany;
    protected global::System.Web.UI.WebControls.CheckBox chkRFDepartment;
    protected global::System.Web.UI.WebControls.CheckBox chkRFGroup;
    protected global::System.Web.UI.WebControls.CheckBox chkRFOrganization;
    protected global::System.Web.UI.WebControls.CheckBox chkRFPrinter;
    protected global::System.Web.UI.WebControls.CheckBox chkRFUser;
    protected global::System.Web.UI.WebControls.DropDownList ddlRDLastInt;
    protected global::System.Web.UI.WebControls.Panel pnlPrinterTypes;
    protected global::System.Web.UI.WebControls.Panel pnlReport;
    protected global::System.Web.UI.WebControls.Panel pnlSelect;
    protected global::System.Web.UI.WebControls.RadioButton rdoRDCustom;
    protected global::System.Web.UI.WebControls.RadioButton rdoRDLast;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTBillcodeDetail;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTBillcodeUserDet;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTBillcodeUserSum;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTBillcodes;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTCategorized;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTCompanySum;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTDepartment;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTGraphPages;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTGroupSum;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTOrganizationSum;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTPrinterDetail;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTPrinters;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTTop50Pages;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTUserDetail;
    protected global::System.Web.UI.WebControls.RadioButton rdoRTUsers;
    protected global::System.Web.UI.WebControls.TextBox txtRDFrom;
    protected global::System.Web.UI.WebControls.TextBox txtRDTo;
    protected global::System.Web.UI.WebControls.TextBox txtRFBillcode;
    protected global::System.Web.UI.WebControls.TextBox txtRFCompany;
    protected global::System.Web.UI.WebControls.TextBox txtRFDepartment;
    protected global::System.Web.UI.WebControls.TextBox txtRFGroup;
    protected global::System.Web.UI.WebControls.TextBox txtRFOrganization;
    protected global::System.Web.UI.WebControls.TextBox txtRFPrinter;
    protected global::System.Web.UI.WebControls.TextBox txtRFUser;
}
