/*
 * Runs an admin-only report page that builds a Crystal Reports document from the user's choices
 * and shows it in the CRV viewer. Page_Load checks for the Admin cookie and rebuilds one
 * printer-type check-box per PrinterTypes row on every request. btnExecute_Click picks a report
 * file and dataset index from the report-type radio buttons, reads those check-boxes plus the
 * status, date and filter controls, and fetches a dataset from DataSetConfiguration.GetRDS. It
 * then binds the data and the report parameters. The loaded ReportDocument is kept in
 * Session["rep"], so later postbacks hand the same document back to the viewer.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using System.Drawing;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;


public partial class Reports : System.Web.UI.Page
{
    /// <summary>
    /// Request-scoped: it is set in btnExecute_Click or restored from Session["rep"] on postback,
    /// and is null on a first visit.
    /// </summary>
    ReportDocument rep;
    DataSet ds;

    protected void Page_Load(object sender, EventArgs e)
    {
        #region "Validation"
        // Only the cookie's presence is tested, not its value; the true argument ends the request,
        // so nothing below runs without it.
        if (Request.Cookies["Admin"] == null) { Response.Redirect("default.aspx", true); }
        #endregion

        if (IsPostBack)
        {
            // Each request gets a new page object, so the document loaded by an earlier
            // btnExecute_Click is only reachable through the session. This also lets
            // btnExecute_Click close the previous document before loading a new one.
            CRV.ReportSource = rep = (ReportDocument)Session["rep"];
        }
        else
        {
            #region "Initializations"
            pnlPrinterTypes.Visible = false;
            ddlRDLastInt.Items.Clear();
            ddlRDLastInt.Items.Add("Day");
            ddlRDLastInt.Items.Add("Week");
            ddlRDLastInt.Items.Add("Month");
            ddlRDLastInt.Items.Add("Year");

            pnlSelect.Visible = true;
            pnlReport.Visible = false;
            CalFrom.Visible = false;
            CalTo.Visible = false;
            #endregion
        }

        #region "Generation Of Custom Check-Boxes For Printer Types"
        // This region runs on postbacks too, because the check-boxes are added in code and must
        // exist again by the time btnExecute_Click finds them by ID.
        OleDbConnection objCn = new OleDbConnection(DBConnection.ConnectionString);
        try
        {
            objCn.Open();
            OleDbCommand objPT = new OleDbCommand("SELECT * FROM [PrinterTypes]", objCn);
            OleDbDataReader objDR = objPT.ExecuteReader();

            while (objDR.Read())
            {
                //Configuring the custom check-box
                CheckBox chk = new CheckBox();
                // The ID is built from the row's first column, which must be an integer;
                // btnExecute_Click rebuilds the same ID to look the box up again.
                chk.ID = "chkPrinterType" + objDR.GetInt32(0).ToString();
                chk.Text = objDR.GetString(1);
                chk.Style.Add(HtmlTextWriterStyle.Left, "2px");
                // Boxes are stacked by ID rather than by read order. For example, ID 2 gives a top
                // of 1 + 25 * 2 = 51px.
                chk.Style.Add(HtmlTextWriterStyle.Top, string.Format("{0}px", 1 + 25 * (objDR.GetInt32(0))));
                chk.Style.Add(HtmlTextWriterStyle.Position, "absolute");
                chk.Width = 148;
                // Only these three type names start ticked; every other type starts unticked.
                if (chk.Text == "B/W" || chk.Text == "Color" || chk.Text == "Copy") chk.Checked = true;
                else chk.Checked = false;

                //Adding the Control To Panel
                pnlPrinterTypes.Controls.Add(chk);
            }
            objDR.Close();
        }
        finally
        {
            objCn.Close();
        }
        #endregion
    }

    /// <summary>
    /// Turns every list item into a discrete value through ToString, so DateTime and string items
    /// can be mixed. It applies the whole set to the parameter with the given name in the report.
    /// An empty list applies an empty value set.
    /// </summary>
    private void SetCurrentValuesForParameterField(ReportDocument reportDocument, string Parameter, ArrayList arrayList)
    {
        // Create New ParameterValues object that will hold multiple ParameterDiscreteValue items
        ParameterValues val = new ParameterValues();

        foreach (Object item in arrayList)
        {
            // Create Instance of a ParameterDiscreteValue for each item
            ParameterDiscreteValue discreteValue = new ParameterDiscreteValue();
            discreteValue.Value = item.ToString();

            // Add each ParameterDiscreteValue to ParameterValues collection
            val.Add(discreteValue);
        }

        // Get Crystal Report Parameter Field using its Name
        ParameterFieldDefinitions defs = reportDocument.DataDefinition.ParameterFields;
        // The parameter is looked up by name, so each name passed from btnExecute_Click must exist
        // in every .rpt file it can load.
        ParameterFieldDefinition def = defs[Parameter];

        // Apply the ParameterValues to the Report's ParameterField
        def.ApplyCurrentValues(val);
    }

    protected void btnExecute_Click(object sender, EventArgs e)
    {
        #region "Variables Declaration"
        DateTime Dt= DateTime.Today;
        // On a postback rep already holds the session's previous document, so it is closed before
        // being replaced.
        if (rep != null) rep.Close();
        rep = new ReportDocument();
        // Stored before loading, so the viewer's later postbacks (paging and similar) find this
        // document in the session.
        Session["rep"] = rep;
        String repPath = "";
        // DSIndex chooses which dataset GetRDS builds. GFlag marks the report files that come in
        // one variant per number of ticked printer types.
        Int32 DSIndex = 0;
        Boolean GFlag = false;

        ArrayList paramPStatus = new ArrayList();
        ArrayList paramFrom = new ArrayList();
        ArrayList paramTo = new ArrayList();
        ArrayList paramPrinter = new ArrayList();
        ArrayList paramUser = new ArrayList();
        ArrayList paramBill = new ArrayList();
        ArrayList paramOrg = new ArrayList();
        ArrayList paramComp = new ArrayList();
        ArrayList paramDept = new ArrayList();
        ArrayList paramGroup = new ArrayList();
        ArrayList paramPT = new ArrayList();
        ArrayList subPrinter = new ArrayList();
        ArrayList subUser = new ArrayList();
        ArrayList subBill = new ArrayList();
        ArrayList subOrg = new ArrayList();
        ArrayList subComp = new ArrayList();
        ArrayList subDept = new ArrayList();
        ArrayList subGroup = new ArrayList();

        OleDbConnection objCn = new OleDbConnection(DBConnection.ConnectionString);
        OleDbCommand objPT;
        OleDbDataReader objDR;
        CheckBox chk;
        #endregion

        #region "Getting Correct Report Accrding To Report Type"
        // The branches are exclusive and the first ticked radio wins. If none is ticked, repPath
        // stays empty.
        if (rdoRTPrinters.Checked)
        {
            DSIndex = 1;
            GFlag = false;
            repPath = Server.MapPath(@"Reports\SumPrinter.rpt");
        }
        else if (rdoRTPrinterDetail.Checked)
        {
            DSIndex = 1;
            GFlag = false;
            repPath = Server.MapPath(@"Reports\DetPrinter.rpt");
        }
        else if (rdoRTUsers.Checked)
        {
            DSIndex = 2;
            GFlag = true;
            repPath = Server.MapPath(@"Reports\SumUser.rpt");
        }
        else if (rdoRTUserDetail.Checked)
        {
            DSIndex = 2;
            GFlag = false;
            repPath = Server.MapPath(@"Reports\DetUser.rpt");
        }
        else if (rdoRTBillcodes.Checked)
        {
            DSIndex = 3;
            GFlag = true;
            repPath = Server.MapPath(@"Reports\SumBillcode.rpt");
        }
        else if (rdoRTBillcodeDetail.Checked)
        {
            DSIndex = 3;
            GFlag = false;
            repPath = Server.MapPath(@"Reports\DetBillcode.rpt");
        }
        else if (rdoRTBillcodeUserSum.Checked)
        {
            DSIndex = 2;
            GFlag = true;
            repPath = Server.MapPath(@"Reports\SumBillUser.rpt");
        }
        else if (rdoRTBillcodeUserDet.Checked)
        {
            DSIndex = 2;
            GFlag = true;
            repPath = Server.MapPath(@"Reports\DetBillUser.rpt");
        }
        else if (rdoRTCompanySum.Checked)
        {
            DSIndex = 2;
            GFlag = true;
            repPath = Server.MapPath(@"Reports\SumCompany.rpt");
        }
        else if (rdoRTOrganizationSum.Checked)
        {
            DSIndex = 2;
            GFlag = true;
            repPath = Server.MapPath(@"Reports\SumOrganization.rpt");
        }
        else if (rdoRTDepartment.Checked)
        {
            DSIndex = 2;
            GFlag = true;
            repPath = Server.MapPath(@"Reports\SumDepartment.rpt");
        }
        else if (rdoRTGroupSum.Checked)
        {
            DSIndex = 2;
            GFlag = true;
            repPath = Server.MapPath(@"Reports\SumGroup.rpt");
        }
        else if (rdoRTGraphPages.Checked)
        {
            DSIndex = 4;
            GFlag = false;
            repPath = Server.MapPath(@"Reports\GphPage.rpt");
        }
        else if (rdoRTTop50Pages.Checked)
        {
            DSIndex = 5;
            GFlag = false;
            repPath = Server.MapPath(@"Reports\T50Page.rpt");
        }
        else if (rdoRTCategorized.Checked)
        {
            DSIndex = 2;
            GFlag = false;
            repPath = Server.MapPath(@"Reports\SumCODGU1.rpt");
        }
        #endregion

        #region "Defining SubReport As Per Printer Types"
        try
        {
            objCn.Open();
            objPT = new OleDbCommand("SELECT * FROM [PrinterTypes]", objCn);
            objDR = objPT.ExecuteReader();

            while (objDR.Read())
            {
                // Rebuilds the ID used in Page_Load; the cast and .Checked need that box to exist
                // for every current PrinterTypes row.
                chk = (CheckBox)(this.FindControl("chkPrinterType" + objDR.GetInt32(0).ToString()));
                if (chk.Checked) paramPT.Add(chk.Text);
            }
            objDR.Close();
        }
        finally
        {
            objCn.Close();
        }
        // Inserts the count in front of the four-character ".rpt" extension. For example,
        // SumUser.rpt with two ticked types becomes SumUser2.rpt.
        if (GFlag && paramPT.Count != 0)
            repPath = repPath.Insert(repPath.Length - 4, (paramPT.Count.ToString()));
        #endregion

        // The report is loaded before parameters are applied, since
        // SetCurrentValuesForParameterField reads the loaded document's parameter definitions.
        rep.Load(repPath);
        CRV.ReportSource = rep;

        #region "Building Status Parameter Values"
        CheckBox chkStatus;
        // Check-boxes chkRS1 through chkRS10 must all exist, and the text of each ticked one
        // becomes a pStatus value.
        for (int i = 1; i <= 10; i++)
        {
            chkStatus = (CheckBox)(this.FindControl("chkRS" + i));
            if (chkStatus.Checked)
                paramPStatus.Add(chkStatus.Text);
        }
        #endregion
        
        #region "Building Date Ranges"
        if (rdoRDCustom.Checked)
        {
            // An unparsable or empty From date falls back to a far-past date string, so the range
            // is open at that end.
            if (DateTime.TryParse(txtRDFrom.Text, out Dt))
            { paramFrom.Add(Dt); }
            else 
            { paramFrom.Add("01/01/1900"); }

            if (DateTime.TryParse(txtRDTo.Text, out Dt))
            { 
                // Pushes the To date to 23:59:59 so the whole end day is included; for example, a
                // To date of 5 March covers records up to 5 March 23:59:59.
                Dt = Dt.AddHours(23);
                Dt = Dt.AddMinutes(59);
                Dt = Dt.AddSeconds(59);
                paramTo.Add(Dt); 
            }
            else 
            { paramTo.Add("01/01/3000"); }
        }
        else if (rdoRDLast.Checked)
        {
            // Rolling ranges end now and start one interval back, computed from the current time
            // rather than midnight.
            paramTo.Add(DateTime.Now);
            switch (ddlRDLastInt.SelectedValue)
            {
                case "Day":
                    paramFrom.Add(DateTime.Now.AddDays(-1));
                    break;
                case "Week":
                    paramFrom.Add(DateTime.Now.AddDays(-7));
                    break;
                case "Month":
                    paramFrom.Add(DateTime.Now.AddMonths(-1));
                    break;
                case "Year":
                    paramFrom.Add(DateTime.Now.AddYears(-1));
                    break;
                // Any unexpected selection is treated as Day.
                default:
                    paramFrom.Add(DateTime.Now.AddDays(-1));
                    break;
            }
        }
        else
        {
            // With no date option chosen, the range spans from the far-past to the far-future
            // fallback dates.
            paramFrom.Add("01/01/1900");
            paramTo.Add("01/01/3000");
        }
        #endregion

        #region "Building Parameters And Dataset Filter Value Squares"
        // Filter to Printer
        if (chkRFPrinter.Checked)
        {
            // Each filter is fed two ways: split on ';' into single items for the dataset, and as
            // one string joined with "','" for the report parameter. For example, "P1;P2" gives
            // the items P1 and P2, and the parameter P1','P2. An unticked filter uses "*" in both
            // places.
            subPrinter.AddRange(txtRFPrinter.Text.Split(';'));
            paramPrinter.Add(txtRFPrinter.Text.Replace(";", "','"));
        }
        else { subPrinter.Add("*"); paramPrinter.Add("*"); }

        // Filter to User
        if (chkRFUser.Checked)
        {
            subUser.AddRange(txtRFUser.Text.Split(';'));
            paramUser.Add(txtRFUser.Text.Replace(";", "','"));
        }
        else { subUser.Add("*"); paramUser.Add("*"); }

        // Filter to Billcode
        if (chkRFBillcode.Checked)
        {
            subBill.AddRange(txtRFBillcode.Text.Split(';'));
            paramBill.Add(txtRFBillcode.Text.Replace(";", "','"));
        }
        else { subBill.Add("*"); paramBill.Add("*"); }

        // Filter to Organization
        if (chkRFOrganization.Checked)
        {
            subOrg.AddRange(txtRFOrganization.Text.Split(';'));
            paramOrg.Add(txtRFOrganization.Text.Replace(";", "','"));
        }
        else { subOrg.Add("*"); paramOrg.Add("*"); }

        // Filter to Company
        if (chkRFCompany.Checked)
        {
            subComp.AddRange(txtRFCompany.Text.Split(';'));
            paramComp.Add(txtRFCompany.Text.Replace(";", "','"));
        }
        else { subComp.Add("*"); paramComp.Add("*"); }

        // Filter to Department
        if (chkRFDepartment.Checked)
        {
            subDept.AddRange(txtRFDepartment.Text.Split(';'));
            paramDept.Add(txtRFDepartment.Text.Replace(";", "','"));
        }
        else { subDept.Add("*"); paramDept.Add("*"); }

        // Filter to Group
        if (chkRFGroup.Checked)
        {
            subGroup.AddRange(txtRFGroup.Text.Split(';'));
            paramGroup.Add(txtRFGroup.Text.Replace(";", "','"));
        }
        else { subGroup.Add("*"); paramGroup.Add("*"); }

        // GetRDS receives the split lists, not the joined parameter strings.
        ds = DataSetConfiguration.GetRDS(DSIndex,paramPStatus, paramFrom, paramTo, subPrinter, subUser, subBill, subOrg, subComp, subDept, subGroup);
        #endregion

        #region "Assign Dataset And Set Parameters"
        // Data is attached before parameter values; both must be set before the viewer renders.
        rep.SetDataSource(ds);

        SetCurrentValuesForParameterField(rep, "pStatus", paramPStatus);
        SetCurrentValuesForParameterField(rep, "pDateFrom", paramFrom);
        SetCurrentValuesForParameterField(rep, "pDateTo", paramTo);
        SetCurrentValuesForParameterField(rep, "pPrinter", paramPrinter);
        SetCurrentValuesForParameterField(rep, "pUser", paramUser);
        SetCurrentValuesForParameterField(rep, "pBillcode", paramBill);
        SetCurrentValuesForParameterField(rep, "pOrganization", paramOrg);
        SetCurrentValuesForParameterField(rep, "pCompany", paramComp);
        SetCurrentValuesForParameterField(rep, "pDepartment", paramDept);
        SetCurrentValuesForParameterField(rep, "pGroup", paramGroup);
        // pPrinterTypes receives the ticked type names, even for reports that are not in the GFlag
        // group.
        SetCurrentValuesForParameterField(rep, "pPrinterTypes", paramPT);
        #endregion

        // Show New Panel
        pnlSelect.Visible = false;
        // Switches the page from the selection form to the report view.
        pnlReport.Visible = true;
    }
    protected void calFrom_Select(object sender, EventArgs e)
    {
        // Filling the text box is all that is needed, since btnExecute_Click parses the text, not
        // the calendar.
        txtRDFrom.Text = CalFrom.SelectedDate.ToString();
        CalFrom.Visible = false;
    }
    protected void calTo_Select(object sender, EventArgs e)
    {
        txtRDTo.Text = CalTo.SelectedDate.ToString();
        CalTo.Visible = false;
    }
    protected void imgRDFrom_Click(object sender, ImageClickEventArgs e)
    {
        // Opening either calendar also selects the custom date range, so the picked date is
        // actually used.
        rdoRDCustom.Checked = true;
        CalTo.Visible = false;
        CalFrom.Visible = true;
        // The z-index keeps the calendar above the absolutely positioned controls.
        CalFrom.Style.Add("z-index", "99");
    }
    protected void imgRDTo_Click(object sender, ImageClickEventArgs e)
    {
        rdoRDCustom.Checked = true;
        CalFrom.Visible = false;
        CalTo.Visible = true;
        CalTo.Style.Add("z-index", "99");
    }
    /// <summary>
    /// Shows the execute button once any report type is chosen, and shows the printer-type panel
    /// only for the user, group, company, organisation, department and billcode-by-user reports.
    /// </summary>
    protected void RepType_CheckedChanged(object sender, EventArgs e)
    {
        btnExecute.Visible = true;
        if (rdoRTUsers.Checked || rdoRTBillcodeUserSum.Checked || rdoRTBillcodeUserDet.Checked || rdoRTGroupSum.Checked || rdoRTCompanySum.Checked || rdoRTOrganizationSum.Checked || rdoRTDepartment.Checked)
        { pnlPrinterTypes.Visible = true; }
        else
        { pnlPrinterTypes.Visible = false; }
    }
    protected void RepDate_CheckedChanged(object sender, EventArgs e)
    {
        CalFrom.Visible = false;
        CalTo.Visible = false;
    }
    protected void ddlRDLastInt_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Choosing an interval also selects the rolling-range option.
        rdoRDLast.Checked = true;
        CalFrom.Visible = false;
        CalTo.Visible = false;
    }
}
