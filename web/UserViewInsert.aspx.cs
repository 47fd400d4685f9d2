/*
 * Adds one user row through a DetailsView and an OLE DB connection. Page_Load points five
 * SqlDataSources at the shared connection string and picks dialect-specific lookup queries. It
 * sends requests without an "Admin" cookie back to default.aspx. On first load it builds one limit
 * field per "Limit" column of Users, plus an Add button. UserDetailsView_ItemInserting validates
 * and de-duplicates the input, moves a temporary card away from its current holders, and then
 * assembles the INSERT text and SqlDataSource1's parameter list in step. It runs the insert and
 * returns to Users.aspx.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;

public partial class UserViewInsert : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // All five data sources share one connection string. Only the select commands below differ
        // between the two database kinds.
        SqlDataSource1.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource2.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource3.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource4.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource5.ConnectionString = DBConnection.ConnectionString;

        // The Access branch gives the constant row a FROM clause; the other branch selects the
        // constant alone. Either way, UNION merges duplicates, so each list holds one blank entry
        // plus every user name.
        if (DBConnection.IsAccess())
        {
            SqlDataSource3.SelectCommand = "SELECT '' AS [AlternateUser] from [users] UNION SELECT [User] FROM [Users]";
            SqlDataSource5.SelectCommand = "SELECT '' AS [Secretary] from [users] UNION SELECT [User] FROM [Users]";
            // The quota policy list gets a single extra "Default" entry. The insert handler later
            // resolves it through the QuotaPolicy setting.
            SqlDataSource4.SelectCommand = "SELECT [QuotaPolicyName] FROM [QuotaPolicy]   UNION  SELECT 'Default' AS QuotaPolicyName  from QuotaPolicy";                
        }
        else
        {
            SqlDataSource3.SelectCommand = "SELECT '' AS [AlternateUser] UNION SELECT [User] FROM [Users]";
            SqlDataSource5.SelectCommand = "SELECT '' AS [Secretary] UNION SELECT [User] FROM [Users]";
            SqlDataSource4.SelectCommand = " SELECT [QuotaPolicyName] FROM [QuotaPolicy]   UNION  SELECT 'Default' AS QuotaPolicyName";
        }

        // Redirect with endResponse true stops the request here, so no field building or insert
        // happens for these requests.
        if (Request.Cookies["Admin"] == null)
            Response.Redirect(@"default.aspx", true);


        if (!IsPostBack)
        {
            InitUserDetailsView();
        }

    }

    /// <summary>
    /// Builds the DetailsView's dynamic fields from the Users table schema. GetSchemaTable returns
    /// one row per Users column. The unconditional break at the end of the inner loop means only
    /// the first schema column, ColumnName, is tested for each row.
    /// </summary>
    private void InitUserDetailsView()
    {
        OleDbConnection conn = new OleDbConnection();
        conn.ConnectionString = DBConnection.ConnectionString;
        try
        {
            conn.Open();
            OleDbCommand cmd = new OleDbCommand("SELECT * FROM [Users]", conn);
            OleDbDataReader reader = cmd.ExecuteReader();
            DataTable schemaTable = reader.GetSchemaTable();

            // The schema table is already materialised, so the reader is closed before the
            // connection is reused for the PrinterTypes lookups.
            reader.Close();
            foreach (DataRow dataRow in schemaTable.Rows)
            {
                foreach (DataColumn dataColumn in schemaTable.Columns)
                {
                    if (dataRow[dataColumn].ToString().Contains("Limit"))
                    {
                        // Substring(5) drops the first five characters, which turns a name like
                        // "Limit3" into "3". That value is then used as the PrinterTypes ID.
                        string PrinterType = dataRow[dataColumn].ToString().Substring(5).ToString();
                        OleDbCommand cmd1 = new OleDbCommand(string.Format("SELECT * FROM [PrinterTypes] WHERE [ID]={0}", PrinterType), conn);

                        OleDbDataReader reader1 = cmd1.ExecuteReader();
                        // With no matching printer type, the break leaves the inner loop, so that
                        // column gets no field and the outer loop moves on to the next column.
                        if (!reader1.Read())
                        {
                            reader1.Close();
                            break;
                        }
                        // The second column of the PrinterTypes row becomes the header: a row
                        // holding "A4" there gives the header "A4 Limit".
                        string PrinterTypeName = reader1.GetValue(1).ToString() + " Limit";
                        reader1.Close();
                        BoundField Limitfield = new BoundField();
                        Limitfield.HeaderText = PrinterTypeName;
                        Limitfield.DataField = dataRow[dataColumn].ToString();
                        // The field is bound to the Users column name itself, so the inserting
                        // handler can match e.Values keys against DataField.
                        Limitfield.ControlStyle.Width = Unit.Pixel(60);
                        if (UserDetailsView.Fields.Contains(Limitfield) == false)
                        {
                            UserDetailsView.Fields.Add(Limitfield);
                        }

                     }
                    break;
                }
            }

            // The command field is added after all limit fields, so the Add button renders last.
            CommandField CommandField = new CommandField();
            CommandField.ShowInsertButton = true;
            CommandField.InsertText = "Add";
            CommandField.ButtonType = ButtonType.Button;
            CommandField.ControlStyle.ForeColor = System.Drawing.Color.Black;
            UserDetailsView.Fields.Add(CommandField);

        }
        catch (OleDbException ex)
        {
            // Only OleDbException is turned into a browser alert; other exceptions propagate, and
            // the finally block still closes the connection.
            Send_ClientAlert(ex.Message);
        }
        finally
        {
          
            conn.Close();
        }
    }

    /// <summary>
    /// Shows a message as a JavaScript alert on the next render. JavaScriptStringEncode escapes
    /// quotes and control characters, so the text can sit inside the single-quoted alert literal.
    /// </summary>
    private void Send_ClientAlert(string strMessage)
    {
        StringBuilder sb = new StringBuilder(5);
        sb.Append(@"<script language=""JavaScript"">");
        sb.Append(@"alert('");
        sb.Append(HttpUtility.JavaScriptStringEncode(strMessage));
        sb.Append(@"');");
        sb.Append(@"</script>");
        // Script blocks are keyed, and a second registration with the same key in one request is
        // ignored, so only the first alert per request appears.
        RegisterClientScriptBlock(@"showSaveMessage", sb.ToString());
    }

    private void RemoveTempCardFromUser(string TempCard, string User)
    {
    }

    /// <summary>
    /// Returns the Value column of the first Settings row whose Setting matches, or "" when there
    /// is none. OLE DB binds "?" by position, so the parameter name is only a label. Exceptions
    /// propagate after the connection is closed.
    /// </summary>
    private string GetSettingValue(string SettingName)
    {
        string SettingRetVal = "";
        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        OleDbCommand cmd = new OleDbCommand();
        try
        {
            conn.Open();
            cmd.Connection = conn;

            cmd.CommandText = "SELECT * FROM [Settings] WHERE [Setting]=?;";
            cmd.Parameters.AddWithValue("@Setting", SettingName);
            OleDbDataReader myReader = cmd.ExecuteReader();

            if (myReader.Read())
            {
                SettingRetVal = myReader["Value"].ToString();
            }
            myReader.Close();
        }
        finally
        {
            conn.Close();
        }

        return SettingRetVal;
    }
    /// <summary>
    /// Performs the insert itself through SqlDataSource1 and then redirects. On each validation
    /// failure it shows an alert, sets e.Cancel and returns before touching the database.
    /// </summary>
    protected void UserDetailsView_ItemInserting(object sender, DetailsViewInsertEventArgs e)
    {

        string strMessage = "";

        
        // A missing or whitespace-only User cancels the insert.
        if ((e.Values["User"]) != null)
        {
            if (e.Values["User"].ToString().Trim() == "")
            {
                strMessage = "User must be defined.";
                Send_ClientAlert(strMessage);
                e.Cancel = true;
                return;
            }

        }
        else
        {
            strMessage = "User must be defined.";
            Send_ClientAlert(strMessage);
            e.Cancel = true;
                return;
        }
        
        // CardID follows the same rule as User.
        if ((e.Values["CardID"]) != null)
        {
            if (e.Values["CardID"].ToString().Trim() == "")
            {
                strMessage = "CardID must be defined.";
                Send_ClientAlert(strMessage);
                e.Cancel = true;
                return;
            }


        }
        else
        {
            strMessage = "CardID must be defined.";
            Send_ClientAlert(strMessage);
            e.Cancel = true;
                return;
        }
 
        string theUser = e.Values["User"].ToString();
        string theAlterMainUser = e.Values["AlterMainUser"] == null? "" : e.Values["AlterMainUser"].ToString();
        string theGroup = e.Values["Group"] == null? "" : e.Values["Group"].ToString();
        string theCardID = e.Values["CardID"].ToString();
        string theKeypadCode = e.Values["KeypadCode"] == null ? "" : e.Values["KeypadCode"].ToString();
        string theTempCardID = e.Values["TempCardID"] == null ? "" : e.Values["TempCardID"].ToString();

        // These two values come straight from the masked text boxes rather than from e.Values.
        string theForceBillCode = ((Extendedtextbox.Maskedtextbox)UserDetailsView.FindControl("txtForceBillCode")).Text;
        string theMaxPagesToConfirm = ((Extendedtextbox.Maskedtextbox)UserDetailsView.FindControl("txtMaxPagesToConfirm")).Text;
 
        string theEmail = e.Values["Mail"] == null? "" : e.Values["Mail"].ToString();

        string theCompany = e.Values["Company"] == null ? "" : e.Values["Company"].ToString();
        string theOrganization = e.Values["Organization"] == null ? "" : e.Values["Organization"].ToString();
        string theDepartment = e.Values["Department"] == null ? "" : e.Values["Department"].ToString();
        string theScanToFolder = e.Values["ScanToFolder"] == null ? "" : e.Values["ScanToFolder"].ToString();

        // Declared outside the try because the Admin decision below uses the user count after the
        // connection is closed.
        int userCount = 0;
        OleDbConnection conn = new OleDbConnection();
        conn.ConnectionString = DBConnection.ConnectionString;

        try
        {
            int userFound = -1;
            string strLookup = "SELECT Count([User]) FROM [Users] WHERE [User]=?";

            conn.Open();

            OleDbCommand cmd = new OleDbCommand(strLookup, conn);
            cmd.Parameters.AddWithValue("@User", theUser);
            userFound = (int)cmd.ExecuteScalar();
            // A duplicate user name cancels the insert before any row is changed.
            if (userFound != 0)
            {
                strMessage = "The User: " + theUser + " already exist.";
                Send_ClientAlert(strMessage);
                e.Cancel = true;
                return;
            }

            strLookup = "SELECT Count([CardID]) FROM [Users] WHERE [CardID]=?";
            cmd.CommandText = strLookup;
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@CardID", theCardID);
            userFound = (int)cmd.ExecuteScalar();
            // A CardID already held by any user cancels the insert as well.
            if (userFound != 0)
            {
                strMessage = "The CardID: " + theCardID + " already exist.";
                Send_ClientAlert(strMessage);
                e.Cancel = true;
                return;
            }

            // When a temporary card is given, every existing holder has it cleared and a type 3,
            // code 4006 log row is written naming both users. The card therefore ends up only on
            // the new user. These updates run before, and independently of, the later insert.
            if (theTempCardID.Length > 0)
            {
                OleDbCommand cmd1 = conn.CreateCommand();
                cmd1.CommandText = "SELECT [User] FROM [Users] WHERE [TempCardID]=?";
                cmd1.Parameters.AddWithValue("@TempCardID", theTempCardID);

                OleDbDataReader myReader = cmd1.ExecuteReader();
                DataTable holders = new DataTable();
                // Loading all holders into a DataTable frees the reader before the UPDATE commands
                // run on the same connection.
                holders.Load(myReader);
                myReader.Close();

                foreach (DataRow holder in holders.Rows)
                {

                    string SQLquery2 = "UPDATE [Users] SET [TempCardID] = '' WHERE [User] = ?";
                    OleDbCommand cmd2 = new OleDbCommand(SQLquery2, conn);
                    cmd2.Parameters.AddWithValue("@User", holder["User"].ToString());
                    cmd2.ExecuteNonQuery();
                    // The command is reused for the log insert, so the User parameter is cleared
                    // first and only Info is bound.
                    cmd2.Parameters.Clear();
                    // The timestamp function differs by dialect: NOW() for Access, GETDATE()
                    // otherwise.
                    if (DBConnection.IsAccess())
                       cmd2.CommandText = "INSERT INTO [Log]([Type], [Code], [Event], [Logged], [Info]) VALUES(3, 4006, 'User with such temporary card already exists, move card to new user', NOW(), ?)";
                    else
                        cmd2.CommandText = "INSERT INTO [Log]([Type], [Code], [Event], [Logged], [Info]) VALUES(3, 4006, 'User with such temporary card already exists, move card to new user', GETDATE(), ?)";
                    cmd2.Parameters.AddWithValue("@Info", "From User: " + holder["User"].ToString() + " to User:" + theUser);
                    cmd2.ExecuteNonQuery();

                }

            }
            
            // Counts users before the new row exists, so 0 means the table is empty.
            strLookup = "SELECT Count ([User]) FROM [Users]";
            cmd.CommandText = strLookup;
            cmd.Parameters.Clear();
            userCount = (int)cmd.ExecuteScalar();
        }
        finally
        {
            conn.Close();
        }

        string theDescr = "";

        // The column list is deliberately left unclosed so that limit columns can be appended.
        // Both lists are closed when the command is assembled.
        string SQLquery = "INSERT INTO [Users] ([User],[AlterMainUser], [Descr], [CardID], [Group],[Mail],[ScanToFolder],[Company],[Organization],[Department], [PrintOption], [Admin],[Exception],[Track],[AutoPrint], [WebRelease], [KeypadRelease], [AlternateUser],[Secretary], [KeypadCode], [TempCardID], [Msg], [ForceBillCode], [MaxPagesToConfirm], [QuotaPolicy]";
        string SQLqueryvalues;
        if (DBConnection.IsAccess())
        {
            SQLqueryvalues = "VALUES (@User,@AlterMainUser, @Descr, @CardID, @Group, @Mail,@ScanToFolder,@Company,@Organization,@Department, @PrintOption, @Admin, @Exception, @Track, @AutoPrint, @WebRelease, @KeypadRelease, @AlternateUser,@Secretary, @KeypadCode, @TempCardID, @Msg, @ForceBillCode, @MaxPagesToConfirm, @QuotaPolicy";
        }
        else
        {
            // Placeholders are positional here, so InsertParameters must be added in exactly the
            // column order above.
            SQLqueryvalues = "VALUES (?,?,?,?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?,?";
        }

        if ((e.Values["Descr"]) != null)
        {
            theDescr = e.Values["Descr"].ToString();
         }

        string thePrintOption = ((DropDownList)UserDetailsView.FindControl("ddlPrintOption")).SelectedValue.ToString();

        // The first user ever added is always made an admin: with userCount 0, theAdmin is "1"
        // regardless of the checkbox.
        string theAdmin = (userCount == 0) ? "1" : ((CheckBox)UserDetailsView.FindControl("chkAdmin")).Checked.ToString() == "True" ? "1" : "0";

        // Checked.ToString() yields "True" or "False", which map to "1" or "0". The same pattern
        // is used for Track and AutoPrint.
        string theException = ((CheckBox)UserDetailsView.FindControl("chkException")).Checked.ToString() == "True" ? "1" : "0";
        string theWebRelease = ((DropDownList)UserDetailsView.FindControl("ddlWebRelease")).SelectedValue.ToString();
        string theKeypadRelease = ((DropDownList)UserDetailsView.FindControl("ddlKeypadRelease")).SelectedValue.ToString();
        string theAlternateUser = ((DropDownList)UserDetailsView.FindControl("ddlAlternateUser")).Text;
        string theSecretary = ((DropDownList)UserDetailsView.FindControl("ddlSecretary")).Text;
        string theUsrMsg = ((TextBox)UserDetailsView.FindControl("txtUsrMsg")).Text;

        string theTrack = ((CheckBox)UserDetailsView.FindControl("chkTrack")).Checked.ToString() == "True" ? "1" : "0";
        string theAutoPrint = ((CheckBox)UserDetailsView.FindControl("ChkAutoPrint")).Checked.ToString() == "True" ? "1" : "0";
        string theQuotaPolicy= ((DropDownList)UserDetailsView.FindControl("ddlQuotaPolicy")).SelectedValue.ToString();
 
 
        // Parameters are cleared and then re-added in column order, from User through QuotaPolicy,
        // matching the placeholders.
        SqlDataSource1.InsertParameters.Clear();
        SqlDataSource1.InsertParameters.Add("User", TypeCode.String, theUser);
        SqlDataSource1.InsertParameters.Add("AlterMainUser", TypeCode.String, theAlterMainUser);
        SqlDataSource1.InsertParameters.Add("Descr", TypeCode.String, theDescr);
        SqlDataSource1.InsertParameters.Add("CardID", TypeCode.String, theCardID);
        SqlDataSource1.InsertParameters.Add("Group", TypeCode.String, theGroup);
        SqlDataSource1.InsertParameters.Add("Mail", TypeCode.String, theEmail);
        SqlDataSource1.InsertParameters.Add("ScanToFolder", TypeCode.String, theScanToFolder);
        
        SqlDataSource1.InsertParameters.Add("Company", TypeCode.String, theCompany);
        SqlDataSource1.InsertParameters.Add("Organization", TypeCode.String, theOrganization);
        SqlDataSource1.InsertParameters.Add("Department", TypeCode.String, theDepartment);
        SqlDataSource1.InsertParameters.Add("PrintOption", TypeCode.Int32, thePrintOption);
        SqlDataSource1.InsertParameters.Add("Admin", TypeCode.Int32, theAdmin);
        SqlDataSource1.InsertParameters.Add("Exception", TypeCode.Int32, theException);
        SqlDataSource1.InsertParameters.Add("Track", TypeCode.Int32, theTrack);
        SqlDataSource1.InsertParameters.Add("AutoPrint", TypeCode.Int32, theAutoPrint);
        SqlDataSource1.InsertParameters.Add("WebRelease", TypeCode.Int32, theWebRelease);
        SqlDataSource1.InsertParameters.Add("KeypadRelease", TypeCode.Int32, theKeypadRelease);
        SqlDataSource1.InsertParameters.Add("AlternateUser", TypeCode.String, theAlternateUser);
        SqlDataSource1.InsertParameters.Add("Secretary", TypeCode.String, theSecretary);
        SqlDataSource1.InsertParameters.Add("KeypadCode", TypeCode.String, theKeypadCode);
        SqlDataSource1.InsertParameters.Add("TempCardID", TypeCode.String, theTempCardID);
        SqlDataSource1.InsertParameters.Add("Msg", TypeCode.String, theUsrMsg);

        SqlDataSource1.InsertParameters.Add("ForceBillCode", TypeCode.String, theForceBillCode);
        SqlDataSource1.InsertParameters.Add("MaxPagesToConfirm", TypeCode.String, theMaxPagesToConfirm);
        SqlDataSource1.InsertParameters.Add("QuotaPolicy", TypeCode.String, theQuotaPolicy);


        // Decides whether limits come from a quota policy or from the form. "None" gives false.
        // "Default" gives false when the QuotaPolicy setting is "None" or empty, and true for any
        // other setting value. Any other named policy gives true.
        string theupdateLimitsPolicynow = ((CheckBox)UserDetailsView.FindControl("ChkUpdateLimitsNow")).Checked.ToString() == "True" ? "1" : "0";
        string thesettingpolicy = GetSettingValue("QuotaPolicy");
        Boolean thepolicy = false;

        if (theQuotaPolicy == "None")
        {
            thepolicy = false;
        }
        else if ((theQuotaPolicy == "Default") && (thesettingpolicy == "None"))
        {
            thepolicy = false;
        }
        else if ((theQuotaPolicy == "Default") && (thesettingpolicy != "None") && (thesettingpolicy != ""))
        {
            thepolicy = true;
        }
        else if ((theQuotaPolicy == "Default") && (thesettingpolicy == ""))
        {
            thepolicy = false;
        }
        else
        {
            thepolicy = true;
        }

        // Policy limits are used only when the "update now" box is ticked and a policy applies;
        // otherwise the form's limit fields are used.
        if ((theupdateLimitsPolicynow == "1") && (thepolicy != false))
        {
            try
            {
                conn.Open();
                OleDbCommand myCommand = new OleDbCommand();

                myCommand.Connection = conn;

                myCommand.CommandText = "SELECT * FROM [QuotaPolicy] WHERE [QuotaPolicyName]=?";
                // "Default" is looked up under the setting's policy name, not the literal
                // "Default".
                if (theQuotaPolicy == "Default")
                {
                    myCommand.Parameters.AddWithValue("@QuotaPolicyName", thesettingpolicy);
                }
                else
                {
                    myCommand.Parameters.AddWithValue("@QuotaPolicyName", theQuotaPolicy);
                }

                OleDbDataReader qpreader = myCommand.ExecuteReader();
                // If the policy row is missing, no limit columns are added and the insert proceeds
                // without them.
                if (qpreader.Read())
                {
                    // Always adds the fixed seven columns Limit1 to Limit7, filled from the
                    // policy's LimitNAmount columns, whatever limit fields the view shows.
                    SQLquery += ", [Limit1]";
                    SQLquery += ", [Limit2]";
                    SQLquery += ", [Limit3]";
                    SQLquery += ", [Limit4]";
                    SQLquery += ", [Limit5]";
                    SQLquery += ", [Limit6]";
                    SQLquery += ", [Limit7]";
                    if (DBConnection.IsAccess())
                    {
                        SQLqueryvalues += ", @Limit1, @Limit2 ,@Limit3 ,@Limit4,@Limit5,@Limit6,@Limit7";
                    }
                    else
                    {
                        SQLqueryvalues += ", ?, ?, ?, ?, ?, ?, ?";
                    }

                    SqlDataSource1.InsertParameters.Add("Limit1", TypeCode.Int32, qpreader["Limit1Amount"].ToString());
                    SqlDataSource1.InsertParameters.Add("Limit2", TypeCode.Int32, qpreader["Limit2Amount"].ToString());
                    SqlDataSource1.InsertParameters.Add("Limit3", TypeCode.Int32, qpreader["Limit3Amount"].ToString());
                    SqlDataSource1.InsertParameters.Add("Limit4", TypeCode.Int32, qpreader["Limit4Amount"].ToString());
                    SqlDataSource1.InsertParameters.Add("Limit5", TypeCode.Int32, qpreader["Limit5Amount"].ToString());
                    SqlDataSource1.InsertParameters.Add("Limit6", TypeCode.Int32, qpreader["Limit6Amount"].ToString());
                    SqlDataSource1.InsertParameters.Add("Limit7", TypeCode.Int32, qpreader["Limit7Amount"].ToString());

                }
                qpreader.Close();
            }
            finally
            {
                conn.Close();
            }
        }
        else
        {
            // Each bound "Limit" field present in e.Values adds its column, a placeholder and an
            // Int32 parameter together, keeping all three aligned.
            foreach (DataControlField DataControlField1 in UserDetailsView.Fields)
            {
                // The exact type-name test skips the CommandField and any class derived from
                // BoundField.
                if (DataControlField1.GetType().ToString() == "System.Web.UI.WebControls.BoundField")
                {
                    BoundField BoundField1 = (BoundField)DataControlField1;
                    if (BoundField1.DataField.Contains("Limit"))
                    {
                        string theLimit = "";
                        // A limit field with no value in e.Values is left out of the column list
                        // entirely.
                        if ((e.Values[BoundField1.DataField.ToString()]) != null)
                        {
                            theLimit = e.Values[BoundField1.DataField.ToString()].ToString().Trim();
                            SQLquery = SQLquery + ", [" + BoundField1.DataField.ToString() + "]";
                            if (DBConnection.IsAccess())
                            {
                                SQLqueryvalues = SQLqueryvalues + ", @" + BoundField1.DataField.ToString() + "";
                            }
                            else
                            {
                                SQLqueryvalues = SQLqueryvalues + ", ?";
                            }
                            SqlDataSource1.InsertParameters.Add(BoundField1.DataField.ToString(), TypeCode.Int32, theLimit);
                        }
                    }
                }
            }
        }
 
 
        // Closes both lists. For example, with two form limits the command ends "[QuotaPolicy],
        // [Limit1], [Limit2]) VALUES (..., ?, ?)".
        SqlDataSource1.InsertCommand = SQLquery + ") " + SQLqueryvalues + ")";
        SqlDataSource1.Insert();

        // After the insert, the browser returns to the user list. This redirect ends the response,
        // so the DetailsView's own insert does not follow.
        Response.Redirect("Users.aspx");

    }
    protected void UserDetailsView_ModeChanging(object sender, DetailsViewModeEventArgs e)
    {
        // Cancelling returns to the user list without saving.
        if (e.CancelingEdit == true)
            Response.Redirect("Users.aspx");


    }
    protected void UserDetailsView_PageIndexChanging(object sender, DetailsViewPageEventArgs e)
    {

    }
    protected void ddlWebRelease_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
}
