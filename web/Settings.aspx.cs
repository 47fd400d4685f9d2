/*
 * Administers the print-management settings stored in the [Settings] table, plus quota policies,
 * bill codes and directory field mappings, for requests that carry an Admin cookie. On the first
 * request Page_Load copies every Settings row into its control and enables or disables the
 * user-sync fields to match the stored mode. btnDocSave_Click later writes each control back as a
 * row update over the shared conn, storing checkboxes as "1" or "0". Some values live outside the
 * database: the monitor IP address is kept in Service.ini beside the executable, and the pop-up
 * UDP port and license code are kept in the registry. Quota policies go through SetLimitsName,
 * which labels seven limit slots from [PrinterTypes]; Add or Edit then shows the form, and
 * Btn_Policy_Click or Btn_Update_policy_Click saves it. License codes reach a local service as
 * ASCII UDP datagrams on port 7001.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using WPP;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.DirectoryServices;


public partial class Settings : System.Web.UI.Page
{
    /// <summary>
    /// Shared for the current request by Page_Load, ddlQuotaPolicy_DataBound, btnDocSave_Click and
    /// UpdateSetting. The first three open and close it themselves, and UpdateSetting assumes its
    /// caller has already opened it. The policy, bill-code, LDAP and user-message handlers create
    /// their own local connections instead.
    /// </summary>
    OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
    static string   StrTxtPass          = "";
    static string   strServiceIni       = "";
    /// <summary>
    /// Holds the newly typed directory password during btnDocSave_Click, before it is scrambled and
    /// written as the ADPass setting.
    /// </summary>
    private string  strADPass           = "";
    /// <summary>
    /// Filled from the PrintOption row by Page_Load on the first request only, and read by
    /// ddlPrnOptions_DataBound to preselect the list. On postbacks it keeps its initial value.
    /// </summary>
    private string  strPrintOption      = "";
    /// <summary>
    /// Set from the QuotaPolicy row by Page_Load and again by ddlQuotaPolicy_DataBound. That
    /// handler re-reads it so the preselection also works on postbacks.
    /// </summary>
    private string  strQuotaPolicy      = "";
    private int     nPolicyFlag         = 0;

    /// <summary>
    /// Reverses Scramble through DBConnection.DecryptConnectionString. There is no catch here, so a
    /// stored value that fails to decrypt throws out of Page_Load's settings loop, whose finally
    /// still closes conn.
    /// </summary>
    private string UnScramble(string text)
    {
        return DBConnection.DecryptConnectionString(text);
    }
    /// <summary>
    /// Encrypts the directory password with the same routine used for connection strings. If
    /// encryption throws, the empty string is returned, and that is what btnDocSave_Click then
    /// stores as ADPass.
    /// </summary>
    private string Scramble(string Pass)
    {
        try
        {
            return DBConnection.EncryptConnectionString(Pass);
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// Turns the "null" marker used by the policy handlers into DBNull.Value, so the amount column
    /// is stored as SQL NULL. Any other text is passed through as a string for the database to
    /// convert. Because the marker is compared as text, an amount typed literally as null is also
    /// stored as NULL.
    /// </summary>
    private static object AmountParameter(string strAmount)
    {
        if (strAmount == "null")
            return DBNull.Value;
        return strAmount;
    }

    /// <summary>
    /// Writes one value into an existing Settings row over the shared conn, which must already be
    /// open. OleDb binds ? placeholders by position and not by name, so the value must be added
    /// before the setting name. If no row with that name exists, the UPDATE changes nothing and no
    /// row is inserted.
    /// </summary>
    private void UpdateSetting(string strSetting, string strValue)
    {
        OleDbCommand cmd = new OleDbCommand("UPDATE [Settings] SET [Value] = ? WHERE [Setting] = ?", conn);
        cmd.Parameters.AddWithValue("@Value", strValue);
        cmd.Parameters.AddWithValue("@Setting", strSetting);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Deletes a bill code using the text of the row's second cell as the BillCode key. The delete
    /// command and its single parameter are rebuilt on each call, and the grid is then rebound so
    /// the row disappears at once.
    /// </summary>
    protected void gvBill_OnRowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        string strBillCode = gvBill.Rows[e.RowIndex].Cells[1].Text;
        SqlDataSource3.DeleteCommand = "Delete From [BillCodes] WHERE [BillCode]=?";
        SqlDataSource3.DeleteParameters.Clear();
        SqlDataSource3.DeleteParameters.Add("BillCode", strBillCode);
        SqlDataSource3.Delete();
        gvBill.DataBind();
    }
    protected void gvBill_OnRowUpdated(object sender, GridViewUpdateEventArgs e)
    {

    }

    /// <summary>
    /// Points all five data sources at the application connection string on every request and turns
    /// away requests without an Admin cookie. Only on the first request does it fill the controls
    /// from the Settings table. Postbacks skip that load, so values the user typed survive into the
    /// save and test handlers.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        SqlDataSource1.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource2.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource3.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource4.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource5.ConnectionString = DBConnection.ConnectionString;
        // The Service.ini path is built from the executable folder. iniService is read here only
        // when the MonitorResetComTcp row is reached in the loop below.
        string strServiceIni = DBConnection.GetExePath + "Service.ini";
        Ini.IniFile iniService = new Ini.IniFile(strServiceIni);
        // if not exists then return to login page.
        if (Request.Cookies["Admin"] == null)
        {
            // Redirect with true ends the response here, so nothing below runs for a request
            // without the cookie. Only the cookie's presence is checked, not its value.
            Response.Redirect("default.aspx", true);
        }

        if (!IsPostBack)
        {

            // The custom configuration section supplies the text color for the per-user message
            // label.
            MyCustomConfigurationHandler configObject = (MyCustomConfigurationHandler)System.Configuration.ConfigurationManager.GetSection("customSection/settings");
            lblUserMsg.ForeColor = configObject.UsrMsgForeColor;

            // The first load opens on the view whose index matches Menu1's second item.
            // Menu1_MenuItemClick and Menu2_MenuItemClick switch views afterwards.
            Menu1.Items[1].Selected = true;
            MultiView1.ActiveViewIndex = 1;

            try
            {
                conn.Open();
                OleDbCommand cmd = conn.CreateCommand();
                // Each Settings row is a name/value pair. The loop below dispatches on the name
                // and ignores names it does not know. A later row with the same name overwrites
                // what an earlier one set.
                cmd.CommandText = "SELECT * FROM [Settings]";
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    if (dr["Setting"].ToString() == "RemoveAfterHours")
                    {
                        txtRemove.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "Email")
                    {
                        txtEmail.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "SMTPServer")
                    {
                        txtSMTP.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "PrintOption")
                    {
                        strPrintOption = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "QuotaPolicy")
                    {
                        strQuotaPolicy = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "ClearHistoryAfterDays")
                    {
                        txtClearHistory.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "ClearLogAfterDays")
                    {
                        txtClearLog.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "UdpPort")
                    {
                        txtUdpPort.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "EmailLog")
                    {
                        // EmailLog holds a bit mask. An item is selected when ANDing its own value
                        // with the stored number gives back that value: with a stored value of 6,
                        // an item valued 4 gives 4 & 6 = 4 and is selected, while an item valued 1
                        // gives 0 and is not. Five items are expected, and a non-numeric stored
                        // value makes Convert.ToInt32 throw.
                        ChkEmailLog.Items[0].Selected = (ChkEmailLog.Items[0].Value == Convert.ToString((Convert.ToInt32(ChkEmailLog.Items[0].Value, 10) & Convert.ToInt32(dr["Value"].ToString(), 10)))) ? true : false;
                        ChkEmailLog.Items[1].Selected = (ChkEmailLog.Items[1].Value == Convert.ToString((Convert.ToInt32(ChkEmailLog.Items[1].Value, 10) & Convert.ToInt32(dr["Value"].ToString(), 10)))) ? true : false;
                        ChkEmailLog.Items[2].Selected = (ChkEmailLog.Items[2].Value == Convert.ToString((Convert.ToInt32(ChkEmailLog.Items[2].Value, 10) & Convert.ToInt32(dr["Value"].ToString(), 10)))) ? true : false;
                        ChkEmailLog.Items[3].Selected = (ChkEmailLog.Items[3].Value == Convert.ToString((Convert.ToInt32(ChkEmailLog.Items[3].Value, 10) & Convert.ToInt32(dr["Value"].ToString(), 10)))) ? true : false;
                        ChkEmailLog.Items[4].Selected = (ChkEmailLog.Items[4].Value == Convert.ToString((Convert.ToInt32(ChkEmailLog.Items[4].Value, 10) & Convert.ToInt32(dr["Value"].ToString(), 10)))) ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "IgnoreIPAfterUser")
                    {
                        // Boolean settings are stored as "1". Any other text, including "0" or an
                        // empty value, leaves the box unchecked; the same rule applies to every
                        // checkbox below.
                        ChkIgnoreIPAfterUser.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "LongCardNumber")
                    {
                        TxtLongCardId.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "LicenseCode")
                    {
                        txtCurrentCode.Text = dr["Value"].ToString();
                    }

                    else if (dr["Setting"].ToString() == "ReadCharsFromCard")
                    {
                        txtRCFC.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "IncrementConstantToCardNumber")
                    {
                        txtIncConstNum.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "ReadCharsFromCardLeft")
                    {
                        txtRCFCLeft.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "ConvertHexToDec")
                    {
                        chkCHTD.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "ConvertDecToHex")
                    {
                        chkCDTH.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "DefWebRelease")
                    {
                        chkDefWebRelease.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "DefKeypadRelease")
                    {
                        chkDefKeypadRelease.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "VerifyBillCode")
                    {
                        ChkVerifyBillCode.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "ShowTimeOnListJobs")
                    {
                        ChkShowTimeOnList.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "ConfirmPrintJobPopUp")
                    {
                        chkConfrimPop.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "UpdateUserLimits")
                    {
                        chkUpdateuserlimit.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "ShowQuotaOnPanel")
                    {
                        chkshowquotaonpanel.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "MessageTimeOutInfo")
                    {
                        txtMTOI.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "MessageTimeOutError")
                    {
                        txtMTOE.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "MessageTimeOutSelect")
                    {
                        txtMTOS.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "MessageTimeOutCopy")
                    {
                        TxtShowCopy.Text = dr["Value"].ToString();
                    }

                    else if (dr["Setting"].ToString() == "ClusterName")
                    {
                        txtClustername.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "MonitorCheckErrorPrinters")
                    {
                        chkMCEP.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "ShowUnauthorizedCard")
                    {
                        ChkShowCard.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "IgnoreCardLeadingZero")
                    {
                        chkIgnoreCardLeadingZero.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "MonitorResetComTcp")
                    {
                        // MonitorResetComTcp only decides whether the IP box is editable. The
                        // address itself comes from the Settings section of Service.ini, not from
                        // the database.
                        chkMRCT.Checked = (dr["Value"].ToString() == "1") ? true : false;
                        if (chkMRCT.Checked)
                        {
                            txtIpAddress.Enabled = true;
                        }
                        else
                        {
                            txtIpAddress.Enabled = false;
                        }
                        txtIpAddress.Text = iniService.IniReadValue("Settings", "IpAddress");
                    }
                    else if (dr["Setting"].ToString() == "LDAPSync")
                    {
                        // LDAPSync set to 1 selects directory sync. The external-database fields
                        // are disabled, and the AD credentials, the field-mapping boxes and the
                        // mapping grid are enabled.
                        if (dr["Value"].ToString() == "1")
                        {
                            RadLDAP.Checked = true;
                            txtDBCardCodeKey.Enabled = false;
                            txtDBConnectionStr.Enabled = false;
                            txtDBFirstName.Enabled = false;
                            txtDBLastName.Enabled = false;
                            txtDBTableName.Enabled = false;
                            txtDBUserName.Enabled = false;
                            txtADCardCodeKey.Enabled = true;
                            txtADPass.Enabled = true;
                            txtADSrv.Enabled = true;
                            txtADUserName.Enabled = true;
                            txtFromLdap.Enabled = true;
                            txtToSentinelFiled.Enabled = true;
                            GrdLdapView.Enabled = true;
                        }
                        else
                        {
                            RadLDAP.Checked = false;
                        }
                    }

                    else if (dr["Setting"].ToString() == "ADDomain")
                    {
                        txtADSrv.Text = dr["Value"].ToString();
                    }

                    else if (dr["Setting"].ToString() == "ADCardCodeKey")
                    {
                        txtADCardCodeKey.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "ADUserName")
                    {
                        txtADUserName.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "ADPass")
                    {
                        // The stored password is decrypted into both the static StrTxtPass and the
                        // password box. txtADPass_OnPreRender then copies it into the rendered
                        // value attribute.
                        StrTxtPass = UnScramble(dr["Value"].ToString());
                        txtADPass.Text = UnScramble(dr["Value"].ToString());
                    }
                    else if (dr["Setting"].ToString() == "UITimeout")
                    {
                        txtUITimeout.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "DbSync")
                    {
                        // DbSync set to 1 selects database sync and clears the LDAP radio. If both
                        // flags are 1, the row read later decides which field group is enabled.
                        if (dr["Value"].ToString() == "1")
                        {
                            RadLDAP.Checked = false;
                            RadDB.Checked = true;
                            txtDBCardCodeKey.Enabled = true;
                            txtDBConnectionStr.Enabled = true;
                            txtDBFirstName.Enabled = true;
                            txtDBLastName.Enabled = true;
                            txtDBTableName.Enabled = true;
                            txtDBUserName.Enabled = true;
                            txtADCardCodeKey.Enabled = false;
                            txtADPass.Enabled = false;
                            txtADSrv.Enabled = false;
                            txtADUserName.Enabled = false;
                            txtFromLdap.Enabled = false;
                            txtToSentinelFiled.Enabled = false;
                            GrdLdapView.Enabled = false;
                        }
                        else
                        {
                            RadDB.Checked = false;
                        }
                    }
                    else if (dr["Setting"].ToString() == "DbConnectionString")
                    {
                        txtDBConnectionStr.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "DbTblName")
                    {
                        txtDBTableName.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "DbCardCodeField")
                    {
                        txtDBCardCodeKey.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "DbFirstNameField")
                    {
                        txtDBFirstName.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "DbUserName")
                    {
                        txtDBUserName.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "DbLastNameField")
                    {
                        txtDBLastName.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "DefaultBillCode")
                    {
                        Txt_DefaultBillCode.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "DefaultBillCodeDesc")
                    {
                        Txt_DefaultbillCodeDesc.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "AutoSync")
                    {

                        // AutoSync reads RadDB and RadLDAP as earlier rows left them, so which
                        // field group ends up enabled depends on the order the rows come back in,
                        // and the query does not fix that order. When auto sync is off, only the
                        // three mode radios are disabled here.
                        ChkAutoSync.Checked = (dr["Value"].ToString() == "1") ? true : false;
                        if (ChkAutoSync.Checked)
                        {
                            Rad_RandomSync.Enabled = true;
                            RadDB.Enabled = true;
                            RadLDAP.Enabled = true;
                            if (RadDB.Checked)
                            {
                                RadLDAP.Checked = false;
                                txtDBCardCodeKey.Enabled = true;
                                txtDBConnectionStr.Enabled = true;
                                txtDBFirstName.Enabled = true;
                                txtDBLastName.Enabled = true;
                                txtDBTableName.Enabled = true;
                                txtDBUserName.Enabled = true;
                                txtADCardCodeKey.Enabled = false;
                                txtADPass.Enabled = false;
                                txtADSrv.Enabled = false;
                                txtADUserName.Enabled = false;
                                txtFromLdap.Enabled = false;
                                txtToSentinelFiled.Enabled = false;
                                GrdLdapView.Enabled = false;
                            }
                            if (RadLDAP.Checked)
                            {
                                txtDBCardCodeKey.Enabled = false;
                                txtDBConnectionStr.Enabled = false;
                                txtDBFirstName.Enabled = false;
                                txtDBLastName.Enabled = false;
                                txtDBTableName.Enabled = false;
                                txtDBUserName.Enabled = false;

                                txtADCardCodeKey.Enabled = true;
                                txtADPass.Enabled = true;
                                txtADSrv.Enabled = true;
                                txtADUserName.Enabled = true;
                                txtFromLdap.Enabled = true;
                                txtToSentinelFiled.Enabled = true;
                                GrdLdapView.Enabled = true;
                            }



                        }
                        else
                        {
                            Rad_RandomSync.Enabled = false;
                            RadDB.Enabled = false;
                            RadLDAP.Enabled = false;
                        }
                    }
                    
                    else if (dr["Setting"].ToString() == "FromEmail")
                    {
                        txtFromEmail.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "ApplSystemUser")
                    {
                        TxtApplSystemUser.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "DefaultDeviceActiveFromTime")
                    {
                        txtDeviceActiveFrom.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "DefaultDeviceActiveToTime")
                    {
                        txtDeviceActiveTo.Text = dr["Value"].ToString();
                    }
                    else if (dr["Setting"].ToString() == "DisablePrintingOnPrinterError")
                    {
                        chkDisablePrintingOnErrorPrinter.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "ReleaseAllJobsApplUser")
                    {
                        ChkPrintAllJobsApplUser.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "AllowKeypadReleasebyCardId")
                    {
                        chk_releasebycardId.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "SupportMultiServers")
                    {
                        chkMultiSrv.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "RemoveLeftSymbolsFromUserName")
                    {
                        chkRemoveLeftSymbolsFromUserName.Checked = (dr["Value"].ToString() == "1") ? true : false;

                    }
                    else if (dr["Setting"].ToString() == "DbBillCodeFiledName")
                    {
                        txtExBillCodeFiled.Text = dr["Value"].ToString();

                    }
                    else if (dr["Setting"].ToString() == "DbBillCodeDescription")
                    {
                        txtExBillDesc.Text = dr["Value"].ToString();

                    }
                    else if (dr["Setting"].ToString() == "DBBillCodeUser")
                    {
                        txtExBillUser.Text = dr["Value"].ToString();

                    }
                    else if (dr["Setting"].ToString() == "CheckDBBillCodeUser")
                    {
                        chkBillUser.Checked = (dr["Value"].ToString() == "1") ? true : false;

                    }
                    else if (dr["Setting"].ToString() == "DbBillCodeSetect")
                    {
                        txtExBillSelection.Text = dr["Value"].ToString();

                    }
                    else if (dr["Setting"].ToString() == "IgnoreCardLeadingZeroByCount")
                    {
                        txtIgnoreLeadingZero.Text = dr["Value"].ToString();

                    }
                    else if (dr["Setting"].ToString() == "DbBillCodeConnectionString")
                    {
                        txtExConnection.Text = dr["Value"].ToString();

                    }
                    else if (dr["Setting"].ToString() == "UnderstandIso7Bit")
                    {
                        chk7Bit.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "DelayBeforeReadFromDB")
                    {
                        txtTimeOutAutoPrint.Text = dr["Value"].ToString();

                    }
                    else if (dr["Setting"].ToString() == "SMTPPort")
                    {
                        txtEmailPort.Text = dr["Value"].ToString();

                    }
                    else if (dr["Setting"].ToString() == "StatusPrinterTimeOut")
                    {
                        txtSNMPTimeUot.Text = dr["Value"].ToString();

                    }
                    else if (dr["Setting"].ToString() == "GenerateTempCardByExternalDll")
                    {
                        chkGenerateTempCard.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "DisplayLanguage")
                    {
                        ChKHebrew.Checked = (dr["Value"].ToString() == "1") ? true : false;
                    }
                    else if (dr["Setting"].ToString() == "ComplexSync")
                    {
                        // ComplexSync enables the database connection, table, user and card-key
                        // fields together with the AD credentials. The first- and last-name fields
                        // and the LDAP mapping stay disabled. A value other than 1 changes
                        // nothing.
                        if (dr["Value"].ToString() == "1")
                        {
                            RadComplex.Checked = true;
                            txtDBCardCodeKey.Enabled = true;
                            txtDBConnectionStr.Enabled = true;
                            txtDBFirstName.Enabled = false;
                            txtDBLastName.Enabled = false;
                            txtDBTableName.Enabled = true;
                            txtDBUserName.Enabled = true;
                            txtADCardCodeKey.Enabled = true;
                            txtADPass.Enabled = true;
                            txtADSrv.Enabled = true;
                            txtADUserName.Enabled = true;
                            txtFromLdap.Enabled = false;
                            txtToSentinelFiled.Enabled = false;
                            GrdLdapView.Enabled = false;
                        }

                    }
                    else if (dr["Setting"].ToString() == "RandomSync")
                    {
                        // RandomSync set to 1 disables every database and directory field, because
                        // that mode reads from neither source.
                        if (dr["Value"].ToString() == "1")
                        {

                            Rad_RandomSync.Checked = true;
                            txtADCardCodeKey.Enabled = false;
                            txtADPass.Enabled = false;
                            txtADSrv.Enabled = false;
                            txtADUserName.Enabled = false;
                            txtFromLdap.Enabled = false;
                            txtToSentinelFiled.Enabled = false;
                            GrdLdapView.Enabled = false;
                            txtDBCardCodeKey.Enabled = false;
                            txtDBConnectionStr.Enabled = false;
                            txtDBFirstName.Enabled = false;
                            txtDBLastName.Enabled = false;
                            txtDBTableName.Enabled = false;
                            txtDBUserName.Enabled = false;
                        }
                        else
                        {
                            Rad_RandomSync.Checked = false;
                        }
                    }
                }

                // The reader is closed before the registry read, and the finally block closes conn
                // even if a conversion above threw.
                dr.Close();
                // The pop-up port is kept in the registry rather than in Settings; GetUDPPopUpPort
                // supplies the fallbacks.
                txtUDPPopUpPort.Text = GetUDPPopUpPort();
            }
            finally
            {
                conn.Close();
            }
        }

    }

    /// <summary>
    /// Picks the page background from the Admin cookie. Page_Load redirects requests that lack it,
    /// so a rendered page normally gets the first image.
    /// </summary>
    protected string GetBackground()
    {
        if (Request.Cookies["Admin"] != null)
            return ("bkgnd-9.png");
        else
            return ("bkgnd-3.png");
    }
    /// <summary>
    /// Runs after the list is bound and selects the item whose value equals the stored PrintOption.
    /// strPrintOption is never null, so the selection is always cleared first. When no item
    /// matches, as on a postback where Page_Load did not read the settings, the list is left with
    /// nothing selected.
    /// </summary>
    protected void ddlPrnOptions_DataBound(object sender, EventArgs e)
    {
        DropDownList ddlPrnOptions = (DropDownList)sender;
        if (strPrintOption != null)
        {
            ddlPrnOptions.ClearSelection();
            ListItem li = ddlPrnOptions.Items.FindByValue(strPrintOption);
            if (li != null)
                li.Selected = true;
        }
    }
    /// <summary>
    /// Re-reads the QuotaPolicy row itself instead of trusting strQuotaPolicy, so the default
    /// policy is preselected even when binding happens on a postback. If the row is missing, the
    /// field's previous value is used. It opens the shared conn, and OleDbConnection.Open throws if
    /// conn is already open.
    /// </summary>
    protected void ddlQuotaPolicy_DataBound(object sender, EventArgs e)
    {
        conn.Open();
        OleDbCommand cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT * FROM [Settings] WHERE [Setting]='QuotaPolicy'";
        OleDbDataReader dr = cmd.ExecuteReader();

        if (dr.Read())
            strQuotaPolicy = dr["Value"].ToString();

        conn.Close();

        DropDownList ddlQuotaPolicy = (DropDownList)sender;
        if (strQuotaPolicy != null)
        {
            ddlQuotaPolicy.ClearSelection();
            ListItem li = ddlQuotaPolicy.Items.FindByValue(strQuotaPolicy);
            if (li != null)
                li.Selected = true;
        }
    }
    /// <summary>
    /// Maps the numeric print option to display text: 0 gives "last document" and 1 gives "all
    /// documents". Any other number falls back to "last document".
    /// </summary>
    protected string GetPrnOption(int nOption)
    {
        string strPrnOption;

        switch (nOption)
        {
            case 0:
                strPrnOption = "last document";
                break;
            case 1:
                strPrnOption = "all documents";
                break;
            default:
                strPrnOption = "last document";
                break;
        }
        return strPrnOption;
    }

    /// <summary>
    /// Sends the typed code to the local service as a "NewCode:" message, clears the box, and then
    /// reads the license back from the registry straight away. The UDP send gets no reply, so the
    /// code shown is whatever the registry holds at that moment.
    /// </summary>
    protected void btnLicense_Click(object sender, EventArgs e)
    {
        SendIPCMessage("NewCode:" + txtNewCode.Text);
        txtNewCode.Text = "";
        GetLicense();
    }

    /// <summary>
    /// Reads a marker value from the TCP/IP parameters key. Only when that value is non-empty does
    /// it read code00 from the application's secure key. A non-empty code is shown and saved as the
    /// LicenseCode setting. A missing key or value yields null and throws, and every exception is
    /// swallowed, leaving the current code untouched. Both keys are opened writable, so a process
    /// without write access also ends up in the catch.
    /// </summary>
    void GetLicense()
    {
        Microsoft.Win32.RegistryKey r = null;
        try
        {
            r = Microsoft.Win32.Registry.LocalMachine;
            r = r.OpenSubKey("SOFTWARE\\Microsoft\\Tcpip", true);
            string s = r.GetValue("SNTCC").ToString();
            if (s.Length > 0)
            {
                r = Microsoft.Win32.Registry.LocalMachine;
                r = r.OpenSubKey("SOFTWARE\\Sentinel\\secure", true);
                s = r.GetValue("code00").ToString();
                if (s.Length > 0)
                {
                    txtCurrentCode.Text = s;
                    DBConnection.SetSettingsValue("LicenseCode", s);
                }
            }
            r.Close();
        }
        catch (Exception)
        {
        }
    }    
    
    
    /// <summary>
    /// Saves every general setting in one pass over the shared conn, which is opened once here and
    /// closed in finally. Text boxes go through UpdateSetting unchanged. Checkboxes and radios are
    /// stored as "1" or "0" via Convert.ToInt32(bool), matching the == "1" tests in Page_Load.
    /// LicenseCode is not written here; GetLicense saves it. An exception stops the remaining
    /// updates, and the earlier ones stay applied because no transaction is used.
    /// </summary>
    protected void btnDocSave_Click(object sender, EventArgs e)
    {
        try
        {
            conn.Open();
            UpdateSetting("RemoveAfterHours", txtRemove.Text);
            OleDbCommand cmd    = conn.CreateCommand();
            UpdateSetting("Email", txtEmail.Text);
            UpdateSetting("SMTPServer", txtSMTP.Text);
            UpdateSetting("ClearHistoryAfterDays", txtClearHistory.Text);
            UpdateSetting("ClearLogAfterDays", txtClearLog.Text);
            UpdateSetting("UdpPort", txtUdpPort.Text);
            UpdateSetting("PrintOption", ddlPrnOptions.SelectedValue);
            UpdateSetting("QuotaPolicy", ddlQuotaPolicy.SelectedValue);
            // The selected items are summed back into the EmailLog mask: with the items valued 2
            // and 4 selected, the stored value is 6. The sum matches the AND test in Page_Load
            // only while the item values share no bits.
            int nEmailLogPropValue = 0;
            foreach (ListItem li in ChkEmailLog.Items)
            {
                if (li.Selected)
                {
                    nEmailLogPropValue += Convert.ToInt32(li.Value);
                }
            }
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'EmailLog'", nEmailLogPropValue.ToString());
            cmd.ExecuteNonQuery();
            UpdateSetting("SMTPPort", txtEmailPort.Text.ToString());
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'IgnoreIPAfterUser'", Convert.ToInt32(ChkIgnoreIPAfterUser.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'DefWebRelease'", Convert.ToInt32(chkDefWebRelease.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'DefKeypadRelease'", Convert.ToInt32(chkDefKeypadRelease.Checked)); 
            cmd.ExecuteNonQuery();
            UpdateSetting("ReadCharsFromCard", txtRCFC.Text);
            UpdateSetting("ReadCharsFromCardLeft", txtRCFCLeft.Text);
            UpdateSetting("MessageTimeOutInfo", txtMTOI.Text);
            UpdateSetting("MessageTimeOutError", txtMTOE.Text);
            UpdateSetting("MessageTimeOutCopy", TxtShowCopy.Text);
            UpdateSetting("MessageTimeOutSelect", txtMTOS.Text);
            UpdateSetting("ClusterName", txtClustername.Text);
            UpdateSetting("DefaultDeviceActiveFromTime", txtDeviceActiveFrom.Text);
            UpdateSetting("IncrementConstantToCardNumber", txtIncConstNum.Text);
            UpdateSetting("DefaultDeviceActiveToTime", txtDeviceActiveTo.Text);
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'IgnoreCardLeadingZero'", Convert.ToInt32(chkIgnoreCardLeadingZero.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'ReleaseAllJobsApplUser'", Convert.ToInt32(ChkPrintAllJobsApplUser.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'ConvertHexToDec'", Convert.ToInt32(chkCHTD.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'ConvertDecToHex'", Convert.ToInt32(chkCDTH.Checked));
            cmd.ExecuteNonQuery();
            UpdateSetting("LongCardNumber", TxtLongCardId.Text);
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'MonitorCheckErrorPrinters'", Convert.ToInt32(chkMCEP.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'VerifyBillCode'", Convert.ToInt32(ChkVerifyBillCode.Checked));                                                                             
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'ConfirmPrintJobPopUp'", Convert.ToInt32(chkConfrimPop.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'UpdateUserLimits'", Convert.ToInt32(chkUpdateuserlimit.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'ShowQuotaOnPanel'", Convert.ToInt32(chkshowquotaonpanel.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'DisplayLanguage'", Convert.ToInt32(ChKHebrew.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'ShowUnauthorizedCard'", Convert.ToInt32(ChkShowCard.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'ShowTimeOnListJobs'", Convert.ToInt32(ChkShowTimeOnList.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'MonitorResetComTcp'", Convert.ToInt32(chkMRCT.Checked));
            cmd.ExecuteNonQuery();
            // Each sync mode keeps its own 0/1 row. LDAPSync, ComplexSync, DbSync and RandomSync
            // are written from their radios so that Page_Load can restore whichever one is
            // checked.
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'LDAPSync'", Convert.ToInt32(RadLDAP.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'ComplexSync'", Convert.ToInt32(RadComplex.Checked));
            cmd.ExecuteNonQuery();
            UpdateSetting("ADDomain", txtADSrv.Text);
            UpdateSetting("ADCardCodeKey", txtADCardCodeKey.Text);
            UpdateSetting("ADUserName", txtADUserName.Text);
            UpdateSetting("UITimeout", txtUITimeout.Text);
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'DbSync'", Convert.ToInt32(RadDB.Checked));
            cmd.ExecuteNonQuery();
            UpdateSetting("DbUserName", txtDBUserName.Text);
            UpdateSetting("DbCardCodeField", txtDBCardCodeKey.Text);
            UpdateSetting("DbFirstNameField", txtDBFirstName.Text);
            UpdateSetting("DbLastNameField", txtDBLastName.Text);
            UpdateSetting("DbTblName", txtDBTableName.Text);
            UpdateSetting("DbConnectionString", txtDBConnectionStr.Text);
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'AutoSync'", Convert.ToInt32(ChkAutoSync.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'DisablePrintingOnPrinterError'", Convert.ToInt32(chkDisablePrintingOnErrorPrinter.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'AllowKeypadReleasebyCardId'", Convert.ToInt32(chk_releasebycardId.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'RandomSync'", Convert.ToInt32(Rad_RandomSync.Checked));
            cmd.ExecuteNonQuery();
            UpdateSetting("DefaultBillCode", Txt_DefaultBillCode.Text);
            UpdateSetting("DefaultBillCodeDesc", Txt_DefaultbillCodeDesc.Text);
            UpdateSetting("FromEmail", txtFromEmail.Text);
            UpdateSetting("ApplSystemUser", TxtApplSystemUser.Text);
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'SupportMultiServers'", Convert.ToInt32(chkMultiSrv.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'RemoveLeftSymbolsFromUserName'", Convert.ToInt32(chkRemoveLeftSymbolsFromUserName.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'CheckDBBillCodeUser'", Convert.ToInt32(chkBillUser.Checked));
            cmd.ExecuteNonQuery();
            UpdateSetting("DbBillCodeConnectionString", txtExConnection.Text);
            UpdateSetting("DbBillCodeFiledName", txtExBillCodeFiled.Text);
            UpdateSetting("DbBillCodeDescription", txtExBillDesc.Text);
            UpdateSetting("DbBillCodeSetect", txtExBillSelection.Text);
            UpdateSetting("DBBillCodeUser", txtExBillUser.Text);
            UpdateSetting("IgnoreCardLeadingZeroByCount", txtIgnoreLeadingZero.Text);
            UpdateSetting("StatusPrinterTimeOut", txtSNMPTimeUot.Text);
            UpdateSetting("DelayBeforeReadFromDB", txtTimeOutAutoPrint.Text);
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'UnderstandIso7Bit'", Convert.ToInt32(chk7Bit.Checked));
            cmd.ExecuteNonQuery();
            cmd.CommandText     = string.Format("UPDATE [Settings] SET [Value] = '{0}' WHERE [Setting] = 'GenerateTempCardByExternalDll'", Convert.ToInt32(chkGenerateTempCard.Checked));
            cmd.ExecuteNonQuery();


            // Mono's Menu keeps Menu2's item selected after a Menu1 click (the menu handlers cannot clear
            // it there), so the item counts only while its view is the one shown.
            if (Menu2.SelectedItem != null && MultiView1.ActiveViewIndex == int.Parse(Menu2.SelectedItem.Value))
            {
                // The page never shows the stored password: a box left empty keeps it.
                if (Menu2.SelectedItem.Text == "Auto Sync" && txtADPass.Text != "")
                {
                    // The typed password is put back into the value attribute so the box still
                    // shows it after this postback. It is then scrambled before being stored.
                    strADPass = txtADPass.Text;
                    txtADPass.Attributes["value"] = strADPass;

                    UpdateSetting("ADPass", Scramble(strADPass));
                }
            }

            // The monitor IP address is written to Service.ini rather than the database, because
            // Page_Load reads it from there.
            string strServiceIni = DBConnection.GetExePath + "Service.ini";
            Ini.IniFile iniService = new Ini.IniFile(strServiceIni);
            iniService.IniWriteValue("Settings", "IpAddress", txtIpAddress.Text);

            // The port is written to the registry last. SetUDPPopUpPort can throw, and because the
            // call is inside this try, the finally still closes conn.
            SetUDPPopUpPort(txtUDPPopUpPort.Text);
        }
        finally
        {
            conn.Close();            
        }

        
    }
    protected void lblUserMsg_OnLoad(object sender, EventArgs e)
    {

        string strUserMsg = "";
        string strUserName = User.Identity.Name.Substring(User.Identity.Name.LastIndexOf("\\") + 1);
        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        try
        {
            conn.Open();
            OleDbCommand cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT [Msg] FROM [Users] WHERE [User]=?";
            cmd.Parameters.AddWithValue("@User", strUserName);
            OleDbDataReader reader = cmd.ExecuteReader();

            if (reader.Read())
            {
                strUserMsg = reader[0].ToString();
            }

            reader.Close();
        }
        finally
        {
            conn.Close();
        }
        lblUserMsg.Text = strUserMsg ;

    }
    /// <summary>
    /// Sends the text as one UDP datagram to port 7001 on the first address the host name resolves
    /// to, where the local service is expected to listen. The encoding is ASCII, so characters
    /// outside that range are sent as '?'. Nothing waits for a reply, and a send failure throws to
    /// the caller.
    /// </summary>
    void SendIPCMessage(string strBuffer)
    {
        UdpClient udpClient        = new UdpClient();
        string strIP             = Dns.GetHostByName(Dns.GetHostName()).AddressList.GetValue(0).ToString();        
        System.Net.IPEndPoint ip = new System.Net.IPEndPoint
                                    (System.Net.IPAddress.Parse(strIP),7001);
        Byte[] buffer = System.Text.Encoding.ASCII.GetBytes(strBuffer);
        udpClient.Send(buffer, buffer.Length, ip);
        udpClient.Close();
    }
    /// <summary>
    /// Switches the enabled field groups to directory sync: the external-database fields go off,
    /// and the AD credentials, mapping boxes and mapping grid go on. This mirrors the LDAPSync
    /// branch in Page_Load, so a change to one belongs in both.
    /// </summary>
    protected void RadLDAP_CheckedChanged(object sender, EventArgs e)
    {
        if (RadLDAP.Checked = true)
        {
            txtDBCardCodeKey.Enabled = false;
            txtDBConnectionStr.Enabled = false;
            txtDBFirstName.Enabled = false;
            txtDBLastName.Enabled = false;
            txtDBTableName.Enabled = false;
            txtDBUserName.Enabled = false;
            txtADCardCodeKey.Enabled = true;
            txtADPass.Enabled = true;
            txtADSrv.Enabled = true;
            txtADUserName.Enabled = true;
            txtFromLdap.Enabled = true;
            txtToSentinelFiled.Enabled = true;
            GrdLdapView.Enabled = true;
        }
    }
    /// <summary>
    /// The reverse of RadLDAP_CheckedChanged: the database connection, table and field boxes go on,
    /// and all directory controls go off, matching the DbSync branch in Page_Load.
    /// </summary>
    protected void RadDB_CheckedChanged(object sender, EventArgs e)
    {
        if (RadDB.Checked = true)
        {
            txtDBCardCodeKey.Enabled = true;
            txtDBConnectionStr.Enabled = true;
            txtDBFirstName.Enabled = true;
            txtDBLastName.Enabled = true;
            txtDBTableName.Enabled = true;
            txtDBUserName.Enabled = true;
            txtADCardCodeKey.Enabled = false;
            txtADPass.Enabled = false;
            txtADSrv.Enabled = false;
            txtADUserName.Enabled = false;
            txtFromLdap.Enabled = false;
            txtToSentinelFiled.Enabled = false;
            GrdLdapView.Enabled = false;
        }
    }
    /// <summary>
    /// Copies Text into the value attribute just before rendering. This way the browser receives
    /// the current password even when the box is a password field, whose Text ASP.NET does not
    /// render.
    /// </summary>
    protected void txtADPass_OnPreRender(object sender, EventArgs e)
    {
        txtADPass.Attributes["value"] = txtADPass.Text;
    }
    protected void txtDBConnectionStr_OnPreRender(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Each menu item's Value is a MultiView index, so a non-numeric value makes int.Parse throw.
    /// The other menu's selection is cleared so that only one item appears selected.
    /// </summary>
    protected void Menu1_MenuItemClick(object sender, MenuEventArgs e)
    {
        MultiView1.ActiveViewIndex = int.Parse(e.Item.Value);
        if (Menu2.SelectedValue != "")
        {
            Menu2.SelectedItem.Selected = false;
        }
    }
    /// <summary>
    /// Works like Menu1_MenuItemClick with the menus swapped. btnDocSave_Click relies on Menu2's
    /// selected value matching the active view to decide whether the Auto Sync password is saved.
    /// </summary>
    protected void Menu2_MenuItemClick(object sender, MenuEventArgs e)
    {
        MultiView1.ActiveViewIndex = int.Parse(e.Item.Value);
        if (Menu1.SelectedValue != "")
        {
            Menu1.SelectedItem.Selected = false;
        }
    }
    protected void txtADSrv_TextChanged(object sender, EventArgs e)
    {

    }
    protected void txtUITimeout_TextChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Random sync uses neither source, so every database and directory control is disabled, as in
    /// the RandomSync branch of Page_Load.
    /// </summary>
    protected void Rad_RandomSync_CheckedChanged(object sender, EventArgs e)
    {
        if (Rad_RandomSync.Checked = true)
        {

            txtDBCardCodeKey.Enabled = false;
            txtDBConnectionStr.Enabled = false;
            txtDBFirstName.Enabled = false;
            txtDBLastName.Enabled = false;
            txtDBTableName.Enabled = false;
            txtDBUserName.Enabled = false;

            txtADCardCodeKey.Enabled = false;
            txtADPass.Enabled = false;
            txtADSrv.Enabled = false;
            txtADUserName.Enabled = false;
            txtFromLdap.Enabled = false;
            txtToSentinelFiled.Enabled = false;
            GrdLdapView.Enabled = false;
        }
    }
    protected void lblHeader_Load(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Tests the source of the selected sync mode and shows the result in lbl_chk_con. Success is
    /// recognised by searching the returned text for the exact messages that CheckLDAPConnection
    /// and CheckSQLConnection produce, so those strings must change together. In complex mode both
    /// tests run and their texts are joined with " , " in blue whatever the outcome. With random
    /// sync selected, nothing is tested.
    /// </summary>
    protected void Btn_Chek_Connection_Click1(object sender, EventArgs e)
    {
        // The button stays enabled after a test so that the check can be repeated after editing
        // the fields.
        Btn_Chek_Connection.Enabled = true;
        if (RadLDAP.Checked)
        {
            lbl_chk_con.Text = CheckLDAPConnection();
            if (lbl_chk_con.Text.Contains("Connection to active directory successfully"))
                lbl_chk_con.ForeColor = System.Drawing.Color.Blue;
            else
                lbl_chk_con.ForeColor = System.Drawing.Color.Red;

        }
        else
            if (RadComplex.Checked)
            {
                lbl_chk_con.ForeColor = System.Drawing.Color.Blue;
                lbl_chk_con.Text = CheckSQLConnection() + " , " + CheckLDAPConnection();
            }
            else
                if (RadDB.Checked)
                {
                    lbl_chk_con.Text = CheckSQLConnection();
                    if (lbl_chk_con.Text.Contains("Connection to SQL Successfully"))
                        lbl_chk_con.ForeColor = System.Drawing.Color.Blue;
                    else
                        lbl_chk_con.ForeColor = System.Drawing.Color.Red;
                }


    }
    private string CheckLDAPConnection()
    {
        string strstatus = "";
        DirectoryEntry oDE = new DirectoryEntry();

        oDE.Path = "LDAP://" + txtADSrv.Text;
        oDE.Username = txtADUserName.Text;
        oDE.Password = txtADPass.Text;
        txtADPass.Attributes["value"] = txtADPass.Text;
        oDE.AuthenticationType = AuthenticationTypes.Secure;

        DirectorySearcher search = new DirectorySearcher(oDE);
        search.SearchRoot = oDE;
        try
        {
            search.FindOne();
            strstatus = "Connection to active directory successfully";
            oDE.Close();
        }
        catch (Exception err)
        {
            oDE.Close();
            strstatus = err.Message;
        }
        return strstatus;
    }
    /// <summary>
    /// The box may hold either an encrypted or a plain connection string. Decryption is tried
    /// first, and if it throws, the text is used as it stands. Success means the OleDb connection
    /// opened; otherwise the exception's message is returned for display.
    /// </summary>
    private string CheckSQLConnection()
    {
        String strstatus = "";
        string strconnection = "";
        try
        {
            strconnection = DBConnection.DecryptConnectionString(txtDBConnectionStr.Text);
        }
        catch (Exception)
        {
            strconnection = txtDBConnectionStr.Text;
        }
        try
        {
            OleDbConnection myConnection;
            myConnection = new OleDbConnection(strconnection);
            myConnection.Open();
            strstatus = "Connection to SQL Successfully";
            myConnection.Close();
        }
        catch (Exception errobj)
        {
            strstatus = errobj.Message;
        }

        return strstatus;
    }
    /// <summary>
    /// Clears the previous connection-test result, then either disables the whole sync area or
    /// re-enables the mode radios and the test button. When re-enabled, only the database and LDAP
    /// modes restore their field groups here; with complex or random sync selected, the fields keep
    /// their current state.
    /// </summary>
    protected void ChkAutoSync_CheckedChanged1(object sender, EventArgs e)
    {
        lbl_chk_con.Text = "";
        if (ChkAutoSync.Checked == false)
        {
            // The test button is disabled along with the rest, since there is no source to test
            // while auto sync is off.
            Btn_Chek_Connection.Enabled = false;
            RadDB.Enabled = false;
            RadLDAP.Enabled = false;
            Rad_RandomSync.Enabled = false;
            txtADCardCodeKey.Enabled = false;
            txtADPass.Enabled = false;
            txtADSrv.Enabled = false;
            txtADUserName.Enabled = false;
            txtFromLdap.Enabled = false;
            txtToSentinelFiled.Enabled = false;
            GrdLdapView.Enabled = false;
            txtDBCardCodeKey.Enabled = false;
            txtDBConnectionStr.Enabled = false;
            txtDBFirstName.Enabled = false;
            txtDBLastName.Enabled = false;
            txtDBTableName.Enabled = false;
            txtDBUserName.Enabled = false;
        }
        else
        {
            Btn_Chek_Connection.Enabled = true;
            RadDB.Enabled = true;
            RadLDAP.Enabled = true;
            Rad_RandomSync.Enabled = true;
            if (RadDB.Checked)
            {
                RadLDAP.Checked = false;
                txtDBCardCodeKey.Enabled = true;
                txtDBConnectionStr.Enabled = true;
                txtDBFirstName.Enabled = true;
                txtDBLastName.Enabled = true;
                txtDBTableName.Enabled = true;
                txtDBUserName.Enabled = true;
                txtADCardCodeKey.Enabled = false;
                txtADPass.Enabled = false;
                txtADSrv.Enabled = false;
                txtADUserName.Enabled = false;
                txtFromLdap.Enabled = false;
                txtToSentinelFiled.Enabled = false;
                GrdLdapView.Enabled = false;
            }
            if (RadLDAP.Checked)
            {
                txtDBCardCodeKey.Enabled = false;
                txtDBConnectionStr.Enabled = false;
                txtDBFirstName.Enabled = false;
                txtDBLastName.Enabled = false;
                txtDBTableName.Enabled = false;
                txtDBUserName.Enabled = false;

                txtADCardCodeKey.Enabled = true;
                txtADPass.Enabled = true;
                txtADSrv.Enabled = true;
                txtADUserName.Enabled = true;
                txtFromLdap.Enabled = true;
                txtToSentinelFiled.Enabled = true;
                GrdLdapView.Enabled = true;
            }
        }
    }
    /// <summary>
    /// Prepares an empty policy form. SetLimitsName clears the boxes and labels the limit slots;
    /// the form is then shown with an editable name and only the Add button, because
    /// Btn_Policy_Click inserts a new row keyed by that name.
    /// </summary>
    protected void Add_Policy_Click(object sender, EventArgs e)
    {
        nPolicyFlag = 1;
        SetLimitsName();
        changePolicyDesignTrue();
        txt_Policy_name.Enabled = true;
        Btn_Policy.Visible = true;
        Btn_Update_policy.Visible = false;
    }
    /// <summary>
    /// Resets the policy form and labels up to seven limit slots from [PrinterTypes]. The row with
    /// ID n labels slot n with its second column plus " Amount:", so a type 3 named Color gives
    /// "Color Amount:". IDs outside 1 to 7 are ignored, and a slot without a matching row keeps its
    /// old label. Each radio pair is reset explicitly to its _0 choice.
    /// </summary>
    protected void SetLimitsName()
    {
        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        conn.Open();
        // ORDER BY ID only fixes the reading order; each row is still placed by its ID in the
        // switch.
        OleDbCommand cmd = new OleDbCommand(String.Format("SELECT * FROM [PrinterTypes] order by [ID]"), conn);
        OleDbDataReader dr = cmd.ExecuteReader();

        txt_Policy_name.Text = "";
        txt_months.Text = "";
        txt_daymonths.Text = "";
        RadIncRes1_0.Checked = true;
        RadIncRes2_0.Checked = true;
        RadIncRes3_0.Checked = true;
        RadIncRes4_0.Checked = true;
        RadIncRes5_0.Checked = true;
        RadIncRes6_0.Checked = true;
        RadIncRes7_0.Checked = true;
        RadIncRes1_1.Checked = false;
        RadIncRes2_1.Checked = false;
        RadIncRes3_1.Checked = false;
        RadIncRes4_1.Checked = false;
        RadIncRes5_1.Checked = false;
        RadIncRes6_1.Checked = false;
        RadIncRes7_1.Checked = false;
        while (dr.Read())
        {
            switch (dr["ID"].ToString())
            {
                case "1":
                    // GetValue(1) is the table's second column, used as the type's display name.
                    lbllimit1.Text = dr.GetValue(1).ToString() + " Amount:"; txt_Amount1.Text = "";
                    RadIncRes1_0.Checked = true;
                    break;
                case "2":
                    lbllimit2.Text = dr.GetValue(1).ToString() + " Amount:"; txt_Amount2.Text = "";
                    RadIncRes2_0.Checked = true;
                    break;
                case "3":
                    lbllimit3.Text = dr.GetValue(1).ToString() + " Amount:"; txt_Amount3.Text = "";
                    RadIncRes3_0.Checked = true;
                    break;
                case "4":
                    lbllimit4.Text = dr.GetValue(1).ToString() + " Amount:"; txt_Amount4.Text = "";
                    RadIncRes4_0.Checked = true;
                    break;
                case "5":
                    lbllimit5.Text = dr.GetValue(1).ToString() + " Amount:"; txt_Amount5.Text = "";
                    RadIncRes5_0.Checked = true;
                    break;
                case "6":
                    lbllimit6.Text = dr.GetValue(1).ToString() + " Amount:"; txt_Amount6.Text = "";
                    RadIncRes6_0.Checked = true;
                    break;
                case "7":
                    lbllimit7.Text = dr.GetValue(1).ToString() + " Amount:"; txt_Amount7.Text = "";
                    RadIncRes7_0.Checked = true;
                    break;
            }
        }
        dr.Close();
        conn.Close();
    }
    /// <summary>
    /// Shows every policy form control. Which of the Add and Update buttons is visible is left to
    /// the caller.
    /// </summary>
    protected void changePolicyDesignTrue()
    {
        lblpolicyname.Visible = true;
        txt_Policy_name.Visible = true;
        lbl_month.Visible = true;
        LblUpdateDate.Visible = true;
        LblUpdateMonth.Visible = true;
        txt_daymonths.Visible = true;
        txt_months.Visible = true;

        lbllimit1.Visible = true;
        lbllimit2.Visible = true;
        lbllimit3.Visible = true;
        lbllimit4.Visible = true;
        lbllimit5.Visible = true;
        lbllimit6.Visible = true;
        lbllimit7.Visible = true;
        txt_Amount1.Visible = true;
        txt_Amount2.Visible = true;
        txt_Amount3.Visible = true;
        txt_Amount4.Visible = true;
        txt_Amount5.Visible = true;
        txt_Amount6.Visible = true;
        txt_Amount7.Visible = true;
       RadIncRes1_0.Visible = true;
       RadIncRes1_1.Visible = true;
       RadIncRes2_0.Visible = true;
       RadIncRes2_1.Visible = true;
       RadIncRes3_0.Visible = true;
       RadIncRes3_1.Visible = true;
       RadIncRes4_0.Visible = true;
       RadIncRes4_1.Visible = true;
       RadIncRes5_0.Visible = true;
       RadIncRes5_1.Visible = true;
       RadIncRes6_0.Visible = true;
       RadIncRes6_1.Visible = true;
       RadIncRes7_0.Visible = true;
       RadIncRes7_1.Visible = true;
       
    }
    /// <summary>
    /// Hides the whole policy form, including both save buttons, after an insert attempt, an update
    /// or a removal.
    /// </summary>
    protected void changePolicyDesignFalse()
    {
        lblpolicyname.Visible = false;
        txt_Policy_name.Visible = false;
        lbl_month.Visible = false;
        LblUpdateDate.Visible = false;
        LblUpdateMonth.Visible = false;
        txt_daymonths.Visible = false;
        txt_months.Visible = false;
        lbllimit1.Visible = false;
        lbllimit2.Visible = false;
        lbllimit3.Visible = false;
        lbllimit4.Visible = false;
        lbllimit5.Visible = false;
        lbllimit6.Visible = false;
        lbllimit7.Visible = false;
        txt_Amount1.Visible = false;
        txt_Amount2.Visible = false;
        txt_Amount3.Visible = false;
        txt_Amount4.Visible = false;
        txt_Amount5.Visible = false;
        txt_Amount6.Visible = false;
        txt_Amount7.Visible = false;
        RadIncRes1_0.Visible = false;
        RadIncRes1_1.Visible = false;
        RadIncRes2_0.Visible = false;
        RadIncRes2_1.Visible = false;
        RadIncRes3_0.Visible = false;
        RadIncRes3_1.Visible = false;
        RadIncRes4_0.Visible = false;
        RadIncRes4_1.Visible = false;
        RadIncRes5_0.Visible = false;
        RadIncRes5_1.Visible = false;
        RadIncRes6_0.Visible = false;
        RadIncRes6_1.Visible = false;
        RadIncRes7_0.Visible = false;
        RadIncRes7_1.Visible = false;

        Btn_Policy.Visible = false;
        Btn_Update_policy.Visible = false;
    }
    /// <summary>
    /// Loads the policy chosen in ddlEditQuotaPolicy into the form for Btn_Update_policy_Click.
    /// SetLimitsName runs before the empty-selection check, so with nothing chosen the form is
    /// cleared but stays hidden. The name box is filled but hidden and disabled, which keeps the
    /// key used by the update unchanged.
    /// </summary>
    protected void Edit_Policy_Click(object sender, EventArgs e)
    {
        nPolicyFlag = 2;
        SetLimitsName();
        if (ddlEditQuotaPolicy.SelectedValue.ToString() == "")
            return;

        changePolicyDesignTrue();
        txt_Policy_name.Enabled = false;
        txt_Policy_name.Visible = false;
        lblpolicyname.Visible = false;
        Btn_Update_policy.Visible = true;
        Btn_Policy.Visible = false;
        ddlEditQuotaPolicy.Visible = true;

        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        conn.Open();
        OleDbCommand myCom = new OleDbCommand();
        myCom.Connection = conn;
        OleDbDataReader dr;

        string mySrchStr = "";
        mySrchStr = "SELECT * FROM [QuotaPolicy] WHERE [QuotaPolicyName]= ?;";
        myCom.CommandText = mySrchStr;
        myCom.Parameters.AddWithValue("@QuotaPolicyName", ddlEditQuotaPolicy.SelectedValue);

        dr = myCom.ExecuteReader();
             

        // A limit type of "1" selects the second radio of its pair, and any other value, including
        // NULL, selects the first. Day and month values are shown exactly as stored.
        if (dr.Read()) {
            // The name is read back into the hidden box because Btn_Update_policy_Click uses it
            // both as the new name and as the key.
            txt_Policy_name.Text = dr["QuotaPolicyName"].ToString();
            txt_Amount1.Text = dr["Limit1Amount"].ToString();
            txt_Amount2.Text = dr["Limit2Amount"].ToString();
            txt_Amount3.Text = dr["Limit3Amount"].ToString();
            txt_Amount4.Text = dr["Limit4Amount"].ToString();
            txt_Amount5.Text = dr["Limit5Amount"].ToString();
            txt_Amount6.Text = dr["Limit6Amount"].ToString();
            txt_Amount7.Text = dr["Limit7Amount"].ToString();
            if (dr["Limit1Type"].ToString()=="1")
            {
                RadIncRes1_1.Checked = true;
            }
            else
            {
                RadIncRes1_0.Checked = true;
            }
            if (dr["Limit2Type"].ToString() == "1")
            {
                RadIncRes2_1.Checked = true;
            }
            else
            {
                RadIncRes2_0.Checked = true;
            }
            if (dr["Limit3Type"].ToString() == "1")
            {
                RadIncRes3_1.Checked = true;
            }
            else
            {
                RadIncRes3_0.Checked = true;
            }
            if (dr["Limit4Type"].ToString() == "1")
            {
                RadIncRes4_1.Checked = true;
            }
            else
            {
                RadIncRes4_0.Checked = true;
            }
            if (dr["Limit5Type"].ToString() == "1")
            {
                RadIncRes5_1.Checked = true;
            }
            else
            {
                RadIncRes5_0.Checked = true;
            }
            if (dr["Limit6Type"].ToString() == "1")
            {
                RadIncRes6_1.Checked = true;
            }
            else
            {
                RadIncRes6_0.Checked = true;
            }
            if (dr["Limit7Type"].ToString() == "1")
            {
                RadIncRes7_1.Checked = true;
            }
            else
            {
                RadIncRes7_0.Checked = true;
            }
            
            txt_daymonths.Text = dr["DayOfMonth"].ToString();
            txt_months.Text = dr["EachMonths"].ToString();
        }
        dr.Close();

        
        conn.Close();
    }
    /// <summary>
    /// Adds a new quota policy. Empty amounts become NULL through the "null" marker and
    /// AmountParameter, and the day and month fields fall back to 1 when empty or not positive.
    /// After an insert or a duplicate-name alert, the form is hidden and the policy lists are
    /// rebound so that a new name appears.
    /// </summary>
    protected void Btn_Policy_Click(object sender, EventArgs e)
    {
        string mysql = "";
        string mySqlval = "";
        string strAmount1 = "";
        string strAmount2 = "";
        string strAmount3 = "";
        string strAmount4 = "";
        string strAmount5 = "";
        string strAmount6 = "";
        string strAmount7 = "";
        string strdaymonths  = "1";
        string strmonths = "1";
        int ntyp1 = 0;
        int ntyp2 = 0;
        int ntyp3 = 0;
        int ntyp4 = 0;
        int ntyp5 = 0;
        int ntyp6 = 0;
        int ntyp7 = 0;

        string strPolicyname = txt_Policy_name.Text;
        // The check is case-insensitive, so Default or NONE are refused too. It returns before
        // opening a connection and leaves the form open for a new name.
        if ((strPolicyname.ToLower() == "default") || (strPolicyname.ToLower() == "none")) 
        {
            Send_ClientAlert("Change the policyname: " + txt_Policy_name.Text.ToString());
            return;
        }
        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        conn.Open();
        OleDbCommand myCom = new OleDbCommand();
        myCom.Connection = conn;


        mysql = "SELECT * FROM [QuotaPolicy] WHERE [QuotaPolicyName]= ?;";
        myCom.CommandText = mysql;
        myCom.Parameters.AddWithValue("@QuotaPolicyName", txt_Policy_name.Text);
        OleDbDataReader dr = myCom.ExecuteReader();
        // Duplicate names are found by exact match. After the alert, the method still falls
        // through to hide the form and rebind the lists.
        if (dr.Read())
        {
            //exist
            string sMsg ="The "+ txt_Policy_name.Text + " Policy Quota already exist.";
            Send_ClientAlert(sMsg);
            dr.Close();
            conn.Close();
        }
        else
        {
            dr.Close();

            strAmount1 = txt_Amount1.Text;
            if (RadIncRes1_0.Checked == true) 
            {
                ntyp1 = 0;
            }
            else
            {
                ntyp1 = 1;
            }
            strAmount2 = txt_Amount2.Text;
            if (RadIncRes2_0.Checked == true)
            {
                ntyp2 = 0;
            }
            else
            {
                ntyp2 = 1;
            }
            strAmount3 = txt_Amount3.Text;
            if (RadIncRes3_0.Checked == true)
            {
                ntyp3 = 0;
            }
            else
            {
                ntyp3 = 1;
            }
            strAmount4 = txt_Amount4.Text;
            if (RadIncRes4_0.Checked == true)
            {
                ntyp4 = 0;
            }
            else
            {
                ntyp4 = 1;
            }
            strAmount5 = txt_Amount5.Text;
            if (RadIncRes5_0.Checked == true)
            {
                ntyp5 = 0;
            }
            else
            {
                ntyp5 = 1;
            }
            strAmount6 = txt_Amount6.Text;
            if (RadIncRes6_0.Checked == true)
            {
                ntyp6 = 0;
            }
            else
            {
                ntyp6 = 1;
            }
            strAmount7 = txt_Amount7.Text;
            if (RadIncRes7_0.Checked == true)
            {
                ntyp7 = 0;
            }
            else
            {
                ntyp7 = 1;
            }
            if (strAmount1 == "") 
            {
                strAmount1 = "null";
            }
            if (strAmount2 == "")
            {
                strAmount2 = "null";
            }
            if (strAmount3 == "")
            {
                strAmount3 = "null";
            }
            if (strAmount4 == "")
            {
                strAmount4 = "null";
            }
            if (strAmount5 == "")
            {
                strAmount5 = "null";
            }
            if (strAmount6 == "")
            {
                strAmount6 = "null";
            }
            if (strAmount7 == "")
            {
                strAmount7 = "null";
            }
            strdaymonths  = txt_daymonths.Text;
            strmonths = txt_months.Text;
            strdaymonths  = strdaymonths.Trim(' ');
            strmonths = strmonths.Trim(' ');
            if (strdaymonths  == "")
            {
                strdaymonths  = "1";
            }
            if (strmonths == "")
            {
                strmonths = "1";
            }

            // Trim(' ') removes only spaces. A value such as " 0 " becomes "1", as does -3. Text
            // that is not a whole number makes Convert.ToInt32 throw, and nothing is inserted.
            if (Convert.ToInt32(strdaymonths ) <= 0)
            {
                strdaymonths  = "1";
            }
            if (Convert.ToInt32(strmonths ) <= 0)
            {
                strmonths = "1";
            }
            string strCurrentDate;
            strCurrentDate = "NOW()";

            // Access and SQL Server name the current-time function differently, so LastUpdateDate
            // is filled by NOW() or GETDATE() inside the SQL text.
            if (!DBConnection.IsAccess())
            {
                strCurrentDate = "GETDATE()";
            }
            mysql = "INSERT INTO [QuotaPolicy] ([QuotaPolicyName],[LastUpdateDate],[DayOfMonth]" +
                          ",[EachMonths],[Limit1Amount],[Limit1Type],[Limit2Amount],[Limit2Type],[Limit3Amount],[Limit3Type]"+
                          ",[Limit4Amount],[Limit4Type],[Limit5Amount],[Limit5Type],[Limit6Amount],[Limit6Type],[Limit7Amount],[Limit7Type])";
            // The limit types are the integers 0 or 1 placed directly into the text, so only ten ?
            // placeholders remain: name, day, months and the seven amounts. With all types 0 on
            // Access, the tail reads VALUES(?,NOW(),?,?,?,0,?,0,?,0,?,0,?,0,?,0,?,0). OleDb fills
            // placeholders by position, so the parameters below must be added in exactly this
            // order.
            mySqlval = " VALUES(?," + strCurrentDate + ",?" +
                                       ",?,?," + ntyp1 + ",?," + ntyp2 +
                                        ",?," + ntyp3 + ",?," + ntyp4 +
                                        ",?," + ntyp5 + ",?," + ntyp6 +
                                        ",?," + ntyp7 + ");";
            mysql = mysql + mySqlval;
            myCom.CommandText = mysql;
            myCom.Parameters.Clear();
            myCom.Parameters.AddWithValue("@QuotaPolicyName", txt_Policy_name.Text);
            // The day and month are sent as integers, already checked above to be whole numbers
            // greater than zero.
            myCom.Parameters.AddWithValue("@DayOfMonth", Convert.ToInt32(strdaymonths));
            myCom.Parameters.AddWithValue("@EachMonths", Convert.ToInt32(strmonths));
            myCom.Parameters.AddWithValue("@Limit1Amount", AmountParameter(strAmount1));
            myCom.Parameters.AddWithValue("@Limit2Amount", AmountParameter(strAmount2));
            myCom.Parameters.AddWithValue("@Limit3Amount", AmountParameter(strAmount3));
            myCom.Parameters.AddWithValue("@Limit4Amount", AmountParameter(strAmount4));
            myCom.Parameters.AddWithValue("@Limit5Amount", AmountParameter(strAmount5));
            myCom.Parameters.AddWithValue("@Limit6Amount", AmountParameter(strAmount6));
            myCom.Parameters.AddWithValue("@Limit7Amount", AmountParameter(strAmount7));

            myCom.ExecuteNonQuery();

            conn.Close();
        }
        changePolicyDesignFalse();
        SqlDataSource2.DataBind();
        SqlDataSource4.DataBind();
        ddlQuotaPolicy.DataBind();
        ddlEditQuotaPolicy.DataBind();
    }
    /// <summary>
    /// Queues a browser alert for the next rendering. JavaScriptStringEncode escapes quotes and
    /// line breaks so the message stays inside the single-quoted string. All alerts share the key
    /// showSaveMessage, so only the first one registered in a request is emitted.
    /// </summary>
    private void Send_ClientAlert(string strMessage)
    {

        StringBuilder scriptBuilder = new StringBuilder(5);
        scriptBuilder.Append("<script language=\"JavaScript\">");
        scriptBuilder.Append("alert('");
        scriptBuilder.Append(HttpUtility.JavaScriptStringEncode(strMessage));
        scriptBuilder.Append("');");
        scriptBuilder.Append("</script>");
        this.RegisterClientScriptBlock("showSaveMessage", scriptBuilder.ToString());
    }
    /// <summary>
    /// Rewrites the edited policy row with the same rules as Btn_Policy_Click: empty amounts become
    /// NULL, and the day and month fall back to 1 when empty or not positive. LastUpdateDate is not
    /// changed here. The form is hidden afterwards, but the policy lists are not rebound.
    /// </summary>
    protected void Btn_Update_policy_Click(object sender, EventArgs e)
    {
        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        conn.Open();
        OleDbCommand myCom = new OleDbCommand();
        myCom.Connection = conn;

        string mysql = "";
        string strPolicyname = "";
        string strAmount1 = "";
        string strAmount2 = "";
        string strAmount3 = "";
        string strAmount4 = "";
        string strAmount5 = "";
        string strAmount6 = "";
        string strAmount7 = "";
        string strdaymonths  = "1";
        string strmonths = "1";
        int ntyp1 = 0;
        int ntyp2 = 0;
        int ntyp3 = 0;
        int ntyp4 = 0;
        int ntyp5 = 0;
        int ntyp6 = 0;
        int ntyp7 = 0;
        strdaymonths  = txt_daymonths.Text;
        strmonths = txt_months.Text;
        strdaymonths  = strdaymonths.Trim(' ');
        strmonths = strmonths.Trim(' ');
        if (strdaymonths  == "")
        {
            strdaymonths  = "1";
        }
        if (strmonths == "")
        {
            strmonths = "1";
        }

        if (Convert.ToInt32(strdaymonths ) <= 0)
        {
            strdaymonths  = "1";
        }
        if (Convert.ToInt32(strmonths ) <= 0)
        {
            strmonths = "1";
        }
        strAmount1 = txt_Amount1.Text;
        if (RadIncRes1_0.Checked == true)
        {
            ntyp1 = 0;
        }
        else
        {
            ntyp1 = 1;
        }
        strAmount2 = txt_Amount2.Text;
        if (RadIncRes2_0.Checked == true)
        {
            ntyp2 = 0;
        }
        else
        {
            ntyp2 = 1;
        }
        strAmount3 = txt_Amount3.Text;
        if (RadIncRes3_0.Checked == true)
        {
            ntyp3 = 0;
        }
        else
        {
            ntyp3 = 1;
        }
        strAmount4 = txt_Amount4.Text;
        if (RadIncRes4_0.Checked == true)
        {
            ntyp4 = 0;
        }
        else
        {
            ntyp4 = 1;
        }
        strAmount5 = txt_Amount5.Text;
        if (RadIncRes5_0.Checked == true)
        {
            ntyp5 = 0;
        }
        else
        {
            ntyp5 = 1;
        }
        strAmount6 = txt_Amount6.Text;
        if (RadIncRes6_0.Checked == true)
        {
            ntyp6 = 0;
        }
        else
        {
            ntyp6 = 1;
        }
        strAmount7 = txt_Amount7.Text;
        if (RadIncRes7_0.Checked == true)
        {
            ntyp7 = 0;
        }
        else
        {
            ntyp7 = 1;
        }
        if (strAmount1 == "")
        {
            strAmount1 = "null";
        }
        if (strAmount2 == "")
        {
            strAmount2 = "null";
        }
        if (strAmount3 == "")
        {
            strAmount3 = "null";
        }
        if (strAmount4 == "")
        {
            strAmount4 = "null";
        }
        if (strAmount5 == "")
        {
            strAmount5 = "null";
        }
        if (strAmount6 == "")
        {
            strAmount6 = "null";
        }
        if (strAmount7 == "")
        {
            strAmount7 = "null";
        }


        // There are eleven ? placeholders, in this order: new name, day, months, the seven
        // amounts, then the name in WHERE. Both name parameters come from txt_Policy_name, which
        // Edit_Policy_Click fills and locks, so the row keeps its name; a changed name would match
        // no row and update nothing.
        mysql="UPDATE [QuotaPolicy] SET [QuotaPolicyName]=?" +
                    ",[DayOfMonth]=?" +
                     ",[EachMonths]=?" + 
                     ",[Limit1Amount]=?" + 
                     ",[Limit1Type]=" + ntyp1 +
                    ",[Limit2Amount]=?" +
                    ",[Limit2Type]=" + ntyp2 +
                    ",[Limit3Amount]=?" +
                    ",[Limit3Type]=" + ntyp3 +
                    ",[Limit4Amount]=?" +
                    ",[Limit4Type]=" + ntyp4 +
                     ",[Limit5Amount]=?" +
                    ",[Limit5Type]=" + ntyp5 +
                     ",[Limit6Amount]=?" +
                    ",[Limit6Type]=" + ntyp6 +
                     ",[Limit7Amount]=?" +
                    ",[Limit7Type]=" + ntyp7 +

                     " WHERE [QuotaPolicyName]=?;";

        myCom.CommandText = mysql;
        myCom.Parameters.AddWithValue("@NewQuotaPolicyName", txt_Policy_name.Text);
        myCom.Parameters.AddWithValue("@DayOfMonth", Convert.ToInt32(strdaymonths));
        myCom.Parameters.AddWithValue("@EachMonths", Convert.ToInt32(strmonths));
        myCom.Parameters.AddWithValue("@Limit1Amount", AmountParameter(strAmount1));
        myCom.Parameters.AddWithValue("@Limit2Amount", AmountParameter(strAmount2));
        myCom.Parameters.AddWithValue("@Limit3Amount", AmountParameter(strAmount3));
        myCom.Parameters.AddWithValue("@Limit4Amount", AmountParameter(strAmount4));
        myCom.Parameters.AddWithValue("@Limit5Amount", AmountParameter(strAmount5));
        myCom.Parameters.AddWithValue("@Limit6Amount", AmountParameter(strAmount6));
        myCom.Parameters.AddWithValue("@Limit7Amount", AmountParameter(strAmount7));
        myCom.Parameters.AddWithValue("@QuotaPolicyName", txt_Policy_name.Text);
        myCom.ExecuteNonQuery();

        conn.Close();
        changePolicyDesignFalse();
    }
    /// <summary>
    /// Deletes the selected policy unless it is the default named in the QuotaPolicy setting or the
    /// None entry, and then moves that policy's users to the default. If the default is None, the
    /// users' Limit1 to Limit7 values are also set to NULL.
    /// </summary>
    protected void Remove_Policy_Click(object sender, EventArgs e)
    {
        if (ddlEditQuotaPolicy.SelectedValue.ToString() == "")
            return;
        changePolicyDesignFalse();
        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        conn.Open();
        OleDbCommand myCom = new OleDbCommand();
        myCom.Connection = conn;
        string sDefaultGroup = "";
        string mySql = @"Select * from [Settings] Where [Setting]='QuotaPolicy'";

        myCom.CommandText = mySql;
        OleDbDataReader dr = myCom.ExecuteReader();
        if (dr.Read())
        {
            sDefaultGroup = dr["Value"].ToString();
            // The comparison with the default is an exact, case-sensitive match on the selected
            // value.
            if (ddlEditQuotaPolicy.SelectedValue.Equals(sDefaultGroup))
            {
                Send_ClientAlert("Cannot remove default group : " + ddlEditQuotaPolicy.SelectedValue.ToString());
                dr.Close();
                conn.Close();
                return;
            }
        }
        dr.Close();

        // None is a reserved entry and cannot be removed, even when it is not the default.
        if (!ddlEditQuotaPolicy.SelectedValue.Equals("None"))
        {


            // Access is given the Delete * form while SQL Server needs the form without the
            // asterisk, so the statement text depends on the database type.
            if (DBConnection.IsAccess())
            {
                mySql = "Delete * FROM [QuotaPolicy] WHERE [QuotaPolicyName]= ?;";
            }
            else
            {
                mySql = "Delete FROM [QuotaPolicy] WHERE [QuotaPolicyName]= ?;";
            }
            myCom.CommandText = mySql;
            myCom.Parameters.AddWithValue("@QuotaPolicyName", ddlEditQuotaPolicy.SelectedValue.ToString());
            myCom.ExecuteNonQuery();

            if (!sDefaultGroup.Equals("None"))
            {
                mySql = "UPDATE [Users] SET [QuotaPolicy]=? WHERE [QuotaPolicy]= ?;";
            }
            else
            {
                mySql = "UPDATE [Users] SET [QuotaPolicy]=?,Limit1=null,Limit2=null,Limit3=null,Limit4=null,Limit5=null,Limit6=null,Limit7=null WHERE [QuotaPolicy]= ?;";
            }


            // The delete's parameter is still on the command, so the parameters are cleared. The
            // first placeholder then gets the default policy and the second gets the removed one.
            myCom.CommandText = mySql;
            myCom.Parameters.Clear();
            myCom.Parameters.AddWithValue("@DefaultPolicy", sDefaultGroup.ToString());
            myCom.Parameters.AddWithValue("@QuotaPolicy", ddlEditQuotaPolicy.SelectedValue.ToString());
            myCom.ExecuteNonQuery();
            SqlDataSource2.DataBind();
            SqlDataSource4.DataBind();
            ddlQuotaPolicy.DataBind();
            ddlEditQuotaPolicy.DataBind();
        }
        else
        {
            Send_ClientAlert("Cannot remove: " + ddlEditQuotaPolicy.SelectedValue.ToString());
        }
        conn.Close();
    
    
    }    
    protected void RadIncRes5_1_CheckedChanged(object sender, EventArgs e)
    {
        
        
    }
    protected void RadIncRes1_1_CheckedChanged(object sender, EventArgs e)
    {
        
        
    }
    /// <summary>
    /// Adds a bill code and its description after refusing an empty code or one that already exists
    /// by exact match. On success both boxes are cleared and the grid is rebound. Only the code is
    /// required; the description may be empty.
    /// </summary>
    protected void btn_addBillcode_Click(object sender, EventArgs e)
    {
        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        conn.Open();
        OleDbCommand myCom = new OleDbCommand();
        myCom.Connection = conn;

        if (TXT_BillCode.Text == "")
        {
            Send_ClientAlert("Must enter Billcode:");
            conn.Close();
            return;
        }
        myCom.CommandText = "Select * from [BillCodes] Where [BillCode]=?";
        myCom.Parameters.AddWithValue("@BillCode", TXT_BillCode.Text);
        OleDbDataReader dr = myCom.ExecuteReader();
        if (dr.Read())
        {
            //exist
            string sMsg = "The " + TXT_BillCode.Text + " BillCode already exist.";
            Send_ClientAlert(sMsg);
            dr.Close();
            conn.Close();
            return;
        }
        dr.Close();
        myCom.CommandText = "Insert Into [BillCodes] ([BillCode],[Desc]) Values (?,?)";
        myCom.Parameters.Clear();
        myCom.Parameters.AddWithValue("@BillCode", TXT_BillCode.Text.ToString());
        myCom.Parameters.AddWithValue("@Desc", Txt_DescBill.Text.ToString());
        myCom.ExecuteNonQuery();
        TXT_BillCode.Text = "";
        Txt_DescBill.Text = "";
        conn.Close();

        // Both the data source and the grid are rebound so that the new code shows at once.
        SqlDataSource3.DataBind();
        gvBill.DataBind();
    }
    /// <summary>
    /// Builds the grid query from the code box. With the box empty, every bill code is listed;
    /// otherwise rows are matched on a substring of BillCode, so AB, if RefineSql leaves it
    /// unchanged, gives WHERE [BillCode] LIKE '%AB%'. The same box is used to enter a new code in
    /// btn_addBillcode_Click.
    /// </summary>
    protected string BuildSelectCommand()
    {
        string sqlStatement;

        sqlStatement = "Select * FROM [BillCodes]";

        if (TXT_BillCode.Text != string.Empty)
        {
            string strBillCodeSearch = TXT_BillCode.Text;

            Tools.RefineSql(ref strBillCodeSearch);
            string strSelectCol = "BillCode";
            sqlStatement = String.Format("Select * FROM [BillCodes] WHERE [{0}] LIKE '{1}'", strSelectCol, "%" + strBillCodeSearch + "%");
        }


        return sqlStatement;
    }
    /// <summary>
    /// Replaces the grid's select command with the filtered query and rebinds, so the grid shows
    /// only the matching codes.
    /// </summary>
    protected void LinkbtnSearch_Click(object sender, EventArgs e)
    {
        SqlDataSource3.SelectCommand = BuildSelectCommand();
        gvBill.DataBind();
    }
    protected void txtClearHistory_TextChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Keeps the IP box editable only while the monitor reset option is checked, the same rule
    /// Page_Load applies when loading.
    /// </summary>
    protected void chkMRCT_CheckedChanged(object sender, EventArgs e)
    {
        if (chkMRCT.Checked)
        {
            txtIpAddress.Enabled = true;
        }
        else
        {
            txtIpAddress.Enabled = false;
        }
    }
    protected void TextBox1_TextChanged(object sender, EventArgs e)
    {

    }
    
    /// <summary>
    /// Returns the pop-up UDP port from the application's Settings registry key. It tries the
    /// native view first, then the Wow6432Node copy that 32-bit programs use on 64-bit Windows. A
    /// missing key or value surfaces as an exception, and 7002 is returned when both reads fail.
    /// </summary>
    private string GetUDPPopUpPort()
    {
        string strUDPPopUpPort = "7002";
        Microsoft.Win32.RegistryKey r;
        try
        {
            r = Microsoft.Win32.Registry.LocalMachine;
            r = r.OpenSubKey("SOFTWARE\\Sentinel\\Settings", true);
            strUDPPopUpPort = r.GetValue("UDPPopUpPort").ToString();
            r.Close();
        }
        catch (Exception )
        {
            try
            {
                r = Microsoft.Win32.Registry.LocalMachine;
                r = r.OpenSubKey("SOFTWARE\\Wow6432Node\\Sentinel\\Settings", true);
                strUDPPopUpPort = r.GetValue("UDPPopUpPort").ToString();
                r.Close();
            }
            catch (Exception)
            {
                strUDPPopUpPort = "7002";
            }
        }
        return strUDPPopUpPort;
    }
    /// <summary>
    /// Stores the port as a DWORD in the native key, or in the Wow6432Node key if that fails. If
    /// both fail, 7002 is written to the Wow6432Node key instead, and an error there is not caught
    /// and reaches btnDocSave_Click. Port text that cannot be converted to a number makes each
    /// write that uses it fail.
    /// </summary>
    private void SetUDPPopUpPort(string strUDPPopUpPort)
    {
        Microsoft.Win32.RegistryKey r;
        try
        {
            r = Microsoft.Win32.Registry.LocalMachine;
            r = r.OpenSubKey("SOFTWARE\\Sentinel\\Settings", true);
            r.SetValue("UDPPopUpPort", strUDPPopUpPort, Microsoft.Win32.RegistryValueKind.DWord);
            r.Close();
        }
        catch (Exception )
        {
            try
            {
                r = Microsoft.Win32.Registry.LocalMachine;
                r = r.OpenSubKey("SOFTWARE\\Wow6432Node\\Sentinel\\Settings", true);
                r.SetValue("UDPPopUpPort", strUDPPopUpPort, Microsoft.Win32.RegistryValueKind.DWord);
                r.Close();
            }
            catch (Exception )
            {
                r = Microsoft.Win32.Registry.LocalMachine;
                r = r.OpenSubKey("SOFTWARE\\Wow6432Node\\Sentinel\\Settings", true);
                r.SetValue("UDPPopUpPort", "7002", Microsoft.Win32.RegistryValueKind.DWord);
                r.Close();
            }
        }
    }
    protected void gvBill_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    protected void GrdLdapView_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Deletes a field mapping keyed by the row's second cell, taken as the SentinelField value,
    /// and rebinds the grid.
    /// </summary>
    protected void GrdLdapView_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        string strSentinelField = GrdLdapView.Rows[e.RowIndex].Cells[1].Text;
        SqlDataSource5.DeleteCommand = " Delete From [LDAP] WHERE [SentinelField]=?";
        SqlDataSource5.DeleteParameters.Clear();
        SqlDataSource5.DeleteParameters.Add("SentinelField", strSentinelField);
        SqlDataSource5.Delete();
        GrdLdapView.DataBind();
    }
    /// <summary>
    /// Adds a mapping from a directory attribute to a column of the Users table. Both boxes must be
    /// non-blank after trimming, and the target column must exist according to
    /// DBConnection.IsFiledExist. Each target column may be mapped only once. The values stored are
    /// the untrimmed box texts.
    /// </summary>
    protected void LnkAddfiledSync_Click(object sender, EventArgs e)
    {
        if (txtToSentinelFiled.Text.Trim() == "")
        {
            Send_ClientAlert("To Field is empty ");
            return;
        }
        if (txtFromLdap.Text.Trim() == "")
        {
            Send_ClientAlert("from LDAP Field is empty ");
            return;
        }

        if (!DBConnection.IsFiledExist("Users", txtToSentinelFiled.Text))
        {
            Send_ClientAlert(txtToSentinelFiled.Text +" field not found in the table Users ");
            return;
        }

        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        conn.Open();
        OleDbCommand myCom = new OleDbCommand();
        myCom.Connection = conn;

        myCom.CommandText = "Select * from [LDAP] Where [SentinelField]=?";
        myCom.Parameters.AddWithValue("@SentinelField", txtToSentinelFiled.Text);
        OleDbDataReader dr = myCom.ExecuteReader();
        if (dr.Read())
        {
            //exist
            string sMsg = "The " + txtToSentinelFiled.Text + " field is already exist.";
            Send_ClientAlert(sMsg);
            dr.Close();
            conn.Close();
            return;
        }
        dr.Close();
        myCom.CommandText = "Insert Into [LDAP] ([SentinelField],[LDAPField]) Values (?,?)";
        myCom.Parameters.Clear();
        myCom.Parameters.AddWithValue("@SentinelField", txtToSentinelFiled.Text.ToString());
        myCom.Parameters.AddWithValue("@LDAPField", txtFromLdap.Text.ToString());
        myCom.ExecuteNonQuery();
        txtToSentinelFiled.Text = "";
        txtFromLdap.Text = "";
        conn.Close();

        SqlDataSource5.DataBind();
        GrdLdapView.DataBind();
    }
    protected void SqlDataSource3_Updating(object sender, SqlDataSourceCommandEventArgs e)
    {

    }
    /// <summary>
    /// Only the description is editable: its new value is the first entry of e.NewValues, and the
    /// code in the row's second cell is the key. The parameters are added in the order of the ?
    /// placeholders, because OleDb binds by position.
    /// </summary>
    protected void gvBill_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        string strKey = gvBill.Rows[e.RowIndex].Cells[1].Text;
        string strValue = e.NewValues[0].ToString();

        SqlDataSource3.UpdateCommand = "UPDATE [BillCodes] SET [Desc]=? Where [BillCode]=?";
        SqlDataSource3.UpdateParameters.Clear();
        SqlDataSource3.UpdateParameters.Add("Desc", strValue);
        SqlDataSource3.UpdateParameters.Add("BillCode", strKey);
        SqlDataSource3.Update();
        gvBill.DataBind();
    }
    /// <summary>
    /// Follows the same pattern as gvBill_RowUpdating. The directory attribute name is the one
    /// editable value, and the target column in the second cell stays the key.
    /// </summary>
    protected void GrdLdapView_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        string strKey = GrdLdapView.Rows[e.RowIndex].Cells[1].Text;
        string strValue = e.NewValues[0].ToString();

        SqlDataSource5.UpdateCommand = "UPDATE [LDAP] SET [LDAPField]=? Where [SentinelField]=?";
        SqlDataSource5.UpdateParameters.Clear();
        SqlDataSource5.UpdateParameters.Add("LDAPField", strValue);
        SqlDataSource5.UpdateParameters.Add("SentinelField", strKey);
        SqlDataSource5.Update();
        GrdLdapView.DataBind();
    }
    protected void chkRemoveLeftSymbolsFromUserName_CheckedChanged(object sender, EventArgs e)
    {

    }
    protected void txtADPass_TextChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Complex sync reads from both sources. The database connection, table, user and card-key
    /// boxes and the AD credentials are enabled, while the name fields and the LDAP mapping
    /// controls stay disabled, matching the ComplexSync branch of Page_Load.
    /// </summary>
    protected void RadComplex_CheckedChanged(object sender, EventArgs e)
    {
        if (RadComplex.Checked)
        {
            RadComplex.Checked = true;
            txtDBCardCodeKey.Enabled = true;
            txtDBConnectionStr.Enabled = true;
            txtDBFirstName.Enabled = false;
            txtDBLastName.Enabled = false;
            txtDBTableName.Enabled = true;
            txtDBUserName.Enabled = true;
            txtADCardCodeKey.Enabled = true;
            txtADPass.Enabled = true;
            txtADSrv.Enabled = true;
            txtADUserName.Enabled = true;
            txtFromLdap.Enabled = false;
            txtToSentinelFiled.Enabled = false;
            GrdLdapView.Enabled = false;

        }
    }
    protected void txtSNMPTimeUot_TextChanged(object sender, EventArgs e)
    {

    }
    protected void ChkPrintAllJobsApplUser_CheckedChanged(object sender, EventArgs e)
    {

    }
}
