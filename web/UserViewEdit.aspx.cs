/*
 * Backs an admin page that shows one user in a DetailsView and saves edits back to the Users
 * table; the user is named by the User query-string value. Page_Load points every data source at
 * the shared connection, picks list queries that suit the database engine, and turns away requests
 * without an Admin cookie. On the first request it adds one column per printer-type limit plus an
 * Edit button. On save, RowUpdating gathers the edited values, moves a temporary card away from
 * any user who holds it, and may recompute the limit columns from a quota policy. It then runs one
 * positional UPDATE through SqlDataSource1 and returns to Users.aspx, while the DataBound handlers
 * preselect the stored values in the drop-down lists.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Data.OleDb;
using System.Data;
using System.Drawing;
using System.Web.Configuration;
using System.Text;

/// <summary>
/// Marks the page as needing read-write session state; access to the page itself is decided by the
/// Admin cookie check in Page_Load.
/// </summary>
public class UserViewEdit : System.Web.UI.Page, IRequiresSessionState
{
    protected DetailsView UserDetailsView;
    /// <summary>
    /// SqlDataSource1 carries the UPDATE built in UserDetailsView_RowUpdating; SqlDataSource3, 4
    /// and 5 list alternate users, quota policies and secretaries with the queries chosen in
    /// Page_Load.
    /// </summary>
    protected SqlDataSource SqlDataSource1;
    protected SqlDataSource SqlDataSource2;
    protected SqlDataSource SqlDataSource3;
    protected SqlDataSource SqlDataSource4;
    protected SqlDataSource SqlDataSource5;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
 
    protected void Page_Load(object sender, EventArgs e)
    {
        // Set other parameters
        SqlDataSource1.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource2.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource3.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource4.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource5.ConnectionString = DBConnection.ConnectionString;
        
        // Access needs a FROM clause, so there the blank entry is selected from the users table
        // and UNION collapses the repeated blank rows into one; other engines accept a SELECT
        // without FROM. Either way each user list starts with an empty choice, e.g. users alice
        // and bob give '', alice, bob, and the policy list offers Default and a blank entry
        // besides the names in QuotaPolicy.
        if (DBConnection.IsAccess())
        {
            SqlDataSource3.SelectCommand = "SELECT '' AS [AlternateUser] from [users] UNION SELECT [User] FROM [Users]";
            SqlDataSource5.SelectCommand = "SELECT '' AS [Secretary] from [users] UNION SELECT [User] FROM [Users]";
            SqlDataSource4.SelectCommand = "SELECT [QuotaPolicyName] FROM [QuotaPolicy]   UNION ( SELECT 'Default' AS QuotaPolicyName  from QuotaPolicy UNION SELECT '' AS QuotaPolicyName  from QuotaPolicy) ";
        }
        else 
        {
            SqlDataSource3.SelectCommand = "SELECT '' AS [AlternateUser] UNION SELECT [User] FROM [Users]";
            SqlDataSource5.SelectCommand = "SELECT '' AS [Secretary] UNION SELECT [User] FROM [Users]";
            SqlDataSource4.SelectCommand = " SELECT [QuotaPolicyName] FROM [QuotaPolicy]   UNION  (SELECT 'Default' AS QuotaPolicyName UNION SELECT '' AS QuotaPolicyName ) ";
        }

        // Check the cookie
        if (Request.Cookies["Admin"] == null)
        {
            // The true argument ends the response here, so nothing below runs for a request
            // without the Admin cookie; only the cookie's presence is checked, not its value.
            Response.Redirect("default.aspx", true);
        }
                
        // The limit columns and Edit button are built and bound only on the first request, not on
        // postbacks.
        if (IsPostBack == false)
        {
            InitUserDetailsView();
        }
    }

    /// <summary>
    /// Adds a BoundField for every Users column whose name contains Limit, titled with the matching
    /// printer type's name, then appends the Edit button and binds. Columns are discovered at run
    /// time from the reader's schema table, so the set of limit fields follows the table's columns.
    /// OleDb errors are shown as a browser alert instead of failing the page.
    /// </summary>
    private void InitUserDetailsView()
    {
        // Set connection
        OleDbConnection conn = new OleDbConnection();
        conn.ConnectionString = DBConnection.ConnectionString;

        // Try to Update DetailsView data
        try
        {
            // Open connection
            conn.Open();

            // Create command
            OleDbCommand objCommand1 = new OleDbCommand("SELECT * FROM [Users]", conn);

            // Get reader
            OleDbDataReader myReader = objCommand1.ExecuteReader();
            // Only the schema is needed: the schema table has one row per Users column, and the
            // reader is closed at once so the same connection can run the PrinterTypes lookups
            // below.
            DataTable schemaTb = myReader.GetSchemaTable();
            myReader.Close();
            
            //create columns for Limits in the role user
            foreach (DataRow r in schemaTb.Rows)
            {
                // Both branches break, so only the first schema column of each row is tested,
                // which in a schema table holds the column name.
                foreach (DataColumn c in schemaTb.Columns)
                {
                    if (r[c].ToString().Contains("Limit") == true)
                    {
                        
                        // Drops the five characters of Limit to get the printer type ID: a column
                        // named Limit3 yields 3, which looks up PrinterTypes row 3.
                        string Id = r[c].ToString().Substring(5);
                        OleDbCommand objCommand2 = new OleDbCommand(String.Format("SELECT * FROM [PrinterTypes] WHERE [ID]={0}", Id), conn);
                        OleDbDataReader myReader2 = objCommand2.ExecuteReader();
                        // With no matching printer type, break leaves only the inner loop, so this
                        // column gets no field and the outer loop moves on to the next column.
                        if (myReader2.Read() == false)
                        {
                            myReader2.Close();
                            break;
                        }
                        // Column index 1 of the PrinterTypes row supplies the header text, while
                        // the field stays bound to the Limit column itself.
                        string Column = myReader2.GetValue(1).ToString();
                        myReader2.Close();

                        BoundField boundfield = new BoundField();
                        boundfield.HeaderText = Column;
                        boundfield.DataField = r[c].ToString();
                        boundfield.ControlStyle.Width = Unit.Pixel(60);
                        if (UserDetailsView.Fields.Contains(boundfield))
                          { }
                        else
                          { UserDetailsView.Fields.Add(boundfield); }
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            
            {
            // The Edit button is added after the limit fields so it appears last, and DataBind
            // runs only once all fields are in place.
            CommandField EditField = new CommandField();
            EditField.ShowEditButton = true;
            EditField.ButtonType = ButtonType.Button;
            EditField.ControlStyle.ForeColor = System.Drawing.Color.Black;
            UserDetailsView.Fields.Add(EditField);
            UserDetailsView.DataBind();
            }
        }
        catch (OleDbException ex)
        {
            // Reports the database message through a script alert; the finally block still closes
            // the connection.
            Send_ClientAlert(ex.Message);
        }
        finally
        {
            // Close connection
            conn.Close();
        }
    }
 
    /// <summary>
    /// Preselects the print option passed in the PrintOption query-string value; with no such value
    /// the bound selection stays, and a value matching no item only clears the selection.
    /// </summary>
    protected void ddlPrintOption_DataBound(object sender, EventArgs e)
    {
        DropDownList ddl = (DropDownList)sender;
        string selection = Request.QueryString["PrintOption"];
        if (selection != null)
        {
            ddl.ClearSelection();
            ListItem item = ddl.Items.FindByValue(selection);
            if (item != null)
            {
                item.Selected = true;
            }
        }

    }
  
    /// <summary>
    /// Registers the alert under the key showSaveMessage, so only the first alert of a request is
    /// emitted; JavaScriptStringEncode escapes quotes and line breaks so the message stays inside
    /// the string literal.
    /// </summary>
    private void Send_ClientAlert(string strMessage)
    {
        // Send alert to client side
        StringBuilder strSB = new StringBuilder(5);
        strSB.Append("<script language=\"JavaScript\">");
        strSB.Append("alert('");
        strSB.Append(HttpUtility.JavaScriptStringEncode(strMessage));
        strSB.Append("');");
        strSB.Append("</script>");
        RegisterClientScriptBlock("showSaveMessage",strSB.ToString());
    }

    /// <summary>
    /// Returns the Value column of the Settings row named SettingName, or an empty string when no
    /// row matches; RowUpdating uses it to read the global QuotaPolicy setting.
    /// </summary>
    private string GetSettingValue(string SettingName)
    {
        string retVal = "";
        OleDbConnection linkToDB = new OleDbConnection(DBConnection.ConnectionString);
        OleDbCommand cmd = new OleDbCommand();
        linkToDB.Open();
        cmd.Connection = linkToDB;
        cmd.CommandText = "SELECT * FROM [Settings] WHERE [Setting]=?;";
        cmd.Parameters.AddWithValue("?", SettingName);
        OleDbDataReader result = cmd.ExecuteReader();
        if (result.Read() == true)
        {
            retVal = result["Value"].ToString();
        }
        result.Close();
        linkToDB.Close();

        return retVal;
    }

    /// <summary>
    /// Performs the whole save itself: it collects every edited value, moves a temporary card from
    /// its current holders, and decides the limit values. It then builds an UPDATE whose ? markers
    /// are filled in order from SqlDataSource1.UpdateParameters.
    /// </summary>
    protected void UserDetailsView_RowUpdating(object sender, DetailsViewUpdateEventArgs e)
    {
        // Read the group
        string Group = "";
        string Descr = "";
        string AlternateMainUser = ""; 
        string TempCardID = "";
        string CardID = "";
        string KeypadCode = "";
        string MaxPagesToConfirm = "";
        string ForceBillCode = "";
        string Mail = "";
        string ScanToFolder = "";
        string Department = "";
        string Organization = "";
        string Company = "";

        // OleDb matches ? markers by position, so the Add calls below must follow this column
        // order exactly; limit columns are appended later and [User] last, each in step with its
        // parameter.
        string Query = "UPDATE [Users] SET"+
           "  [AlterMainUser]=?"+
            ", [Descr]=?"+
            ", [CardID]=?"+
            ", [Group]=?"+
            ", [Mail]=?"+
            ", [ScanToFolder]=? "+
            ",[Company]=? "+
            ",[Organization]=?"+
            ",[Department]=?"+
            ", [PrintOption]=?" +
            ", [Admin]=?" +
            ", [Exception]=?" +
            ", [Track]=?" +
            ", [AutoPrint]=?" +
            ", [WebRelease]=?" +
            ", [KeypadRelease]=?" +
            ", [AlternateUser]=?" +
            ",[Secretary]=?" +
            ", [KeypadCode]=?" +
            ", [TempCardID]=?" +
            "" +
            ", [Msg]=?" +
            "" +
            "" +
            ", [ForceBillCode]=?" +
            ", [MaxPagesToConfirm]=?"+
            ", [QuotaPolicy]=?";


        // Read the drop down list
        string PrintOption = ((DropDownList)UserDetailsView.FindControl("ddlPrintOption")).SelectedValue.ToString();
        
        // admin
        bool checkValue = ((CheckBox)UserDetailsView.FindControl("chkAdmin")).Checked;
        // Checkbox states are stored as 1 or 0 and passed as Int32 parameters.
        string Admin = (checkValue.ToString() == "True") ? "1" : "0";

        // exception
        checkValue = ((CheckBox)UserDetailsView.FindControl("chkException")).Checked;
        string Exception = (checkValue.ToString() == "True") ? "1" : "0";

        // track
        checkValue = ((CheckBox)UserDetailsView.FindControl("chkTrack")).Checked;
        string Track = (checkValue.ToString() == "True") ? "1" : "0";

        // autoprint
        checkValue = ((CheckBox)UserDetailsView.FindControl("chkAutoPrint")).Checked;
        string AutoPrint = (checkValue.ToString() == "True") ? "1" : "0";

        // webrelease
        string WebRelease = ((DropDownList)UserDetailsView.FindControl("ddlWebRelease")).SelectedValue.ToString();

        // keypad release
        string KeypadRelease = ((DropDownList)UserDetailsView.FindControl("ddlKeypadRelease")).SelectedValue.ToString();

        // Alternate
        string AlternateUser = ((DropDownList)UserDetailsView.FindControl("ddlAlternateUser")).Text;

        // Secretary
        string Secretary = ((DropDownList)UserDetailsView.FindControl("ddlSecretary")).Text;


        // quoapolicy
        string QuotaPolicy = ((DropDownList)UserDetailsView.FindControl("ddlQuotaPolicy")).Text;


        // The edited user's key comes from the User query-string value, which must be present or
        // ToString throws.
        string UserID = Request.QueryString["User"].ToString();

        // A field missing from NewValues keeps its empty-string default, so that column is written
        // as empty rather than left unchanged.
        if (e.NewValues["CardID"] != null)
        {
            CardID = e.NewValues["CardID"].ToString();
        }
        if (e.NewValues["AlterMainUser"] != null)
        {
            AlternateMainUser = e.NewValues["AlterMainUser"].ToString();
        }
        if (e.NewValues["Group"] != null)
        {
            Group = e.NewValues["Group"].ToString();
        }
        if (e.NewValues["Mail"] != null)
        {
            Mail = e.NewValues["Mail"].ToString();
        }
        if (e.NewValues["ScanToFolder"] != null)
        {
            ScanToFolder = e.NewValues["ScanToFolder"].ToString();
        }
        if (e.NewValues["Department"] != null)
        {
            Department = e.NewValues["Department"].ToString();
        }
        if (e.NewValues["Organization"] != null)
        {
            Organization = e.NewValues["Organization"].ToString();
        }
        if (e.NewValues["Company"] != null)
        {
            Company = e.NewValues["Company"].ToString();
        }
        if (e.NewValues["Descr"] != null)
        {
            Descr = e.NewValues["Descr"].ToString();
        }
        if (e.NewValues["ForceBillCode"] != null)
        {
            ForceBillCode = e.NewValues["ForceBillCode"].ToString();
        }
         if (e.NewValues["MaxPagesToConfirm"] != null)
        {
            MaxPagesToConfirm = e.NewValues["MaxPagesToConfirm"].ToString();
        }
        if (e.NewValues["KeypadCode"] != null)
        {
            KeypadCode = e.NewValues["KeypadCode"].ToString();
        }
        if (e.NewValues["TempCardID"] != null)
        {
            TempCardID = e.NewValues["TempCardID"].ToString();
        }
        // Each current holder of the entered temporary card is cleared and logged before the main
        // update assigns the card to the edited user; the edited user may be among the holders.
        // Example: if bob holds card X and alice is saved with X, bob's TempCardID becomes empty
        // and a log row reads From User: bob to User:alice.
        if (TempCardID.Length > 0)
        {
            // Set connection
            OleDbConnection linkToDB = new OleDbConnection();
            linkToDB.ConnectionString = DBConnection.ConnectionString;

            // Open database
            linkToDB.Open();

            // Set CommandObject
            OleDbCommand CommandObject = linkToDB.CreateCommand();
            // Find users that already hold this temporary card
            CommandObject.CommandText = "SELECT [User] FROM [Users] WHERE [TempCardID]=?";
            CommandObject.Parameters.AddWithValue("?", TempCardID);
            OleDbDataReader Reader = CommandObject.ExecuteReader();
            // The holders are loaded into a DataTable and the reader is closed first, because the
            // loop below runs further commands on the same connection.
            DataTable holders = new DataTable();
            holders.Load(Reader);
            Reader.Close();

            foreach (DataRow holder in holders.Rows)
            {
                string sClearQuery;
                string sQuery;
                string sInfo;
                sClearQuery = "UPDATE [Users] SET [TempCardID] = '' WHERE [User] = ?";
                
                // Execute command
                OleDbCommand holderCmd = new OleDbCommand(sClearQuery, linkToDB);
                holderCmd.Parameters.AddWithValue("?", holder["User"].ToString());
                holderCmd.ExecuteNonQuery();
                // Only the date function differs by engine, NOW() for Access and GETDATE()
                // otherwise; the log row always has type 3 and code 4006.
                if (DBConnection.IsAccess() == true)
                {
                    sQuery = "INSERT INTO Log([Type], [Code], [Event], [Logged], [Info]) VALUES(3, 4006, 'User with such temporary card already exists, move card to new user', NOW(), ?)";
                    sInfo = "From User: " + holder["User"].ToString() + " to User:" + UserID;
                }
                else
                {
                    sQuery = "INSERT INTO Log([Type], [Code], [Event], [Logged], [Info]) VALUES(3, 4006, 'User with such temporary card already exists, move card to new user', GETDATE(), ?)";
                    sInfo = "From [User]: " + holder["User"].ToString() + " to User:" + UserID;
                }
                // The same command object is reused for the log insert, so its parameters are
                // cleared before the Info value is bound.
                holderCmd.CommandText = sQuery;
                holderCmd.Parameters.Clear();
                holderCmd.Parameters.AddWithValue("?", sInfo);


                // Execute command
                holderCmd.ExecuteNonQuery();
            }

            // Close database
            linkToDB.Close();

        }
        // With no Msg value a single space is stored rather than an empty string.
        string msg = " ";
        if (e.NewValues["Msg"] != null)
        {
            msg = e.NewValues["Msg"].ToString();
        }
     
        // Empty the existing params
        SqlDataSource1.UpdateParameters.Clear();

        // Add params
        SqlDataSource1.UpdateParameters.Add("AlterMainUser", TypeCode.String, AlternateMainUser);
        SqlDataSource1.UpdateParameters.Add("Descr", TypeCode.String, Descr);
        SqlDataSource1.UpdateParameters.Add("CardID", TypeCode.String, CardID);
        SqlDataSource1.UpdateParameters.Add("Group", TypeCode.String, Group);
        SqlDataSource1.UpdateParameters.Add("Mail", TypeCode.String, Mail);
        SqlDataSource1.UpdateParameters.Add("ScanToFolder", TypeCode.String, ScanToFolder);
        SqlDataSource1.UpdateParameters.Add("Company", TypeCode.String, Company);
        SqlDataSource1.UpdateParameters.Add("Organization", TypeCode.String, Organization);
        SqlDataSource1.UpdateParameters.Add("Department", TypeCode.String, Department);
        // These values are passed as Int32, so the print option, admin flags and release lists
        // must carry numeric values.
        SqlDataSource1.UpdateParameters.Add("PrintOption", TypeCode.Int32, PrintOption);
        SqlDataSource1.UpdateParameters.Add("Admin", TypeCode.Int32, Admin);
        SqlDataSource1.UpdateParameters.Add("Exception", TypeCode.Int32, Exception);
        SqlDataSource1.UpdateParameters.Add("Track", TypeCode.Int32, Track);
        SqlDataSource1.UpdateParameters.Add("AutoPrint", TypeCode.Int32, AutoPrint);
        SqlDataSource1.UpdateParameters.Add("WebRelease", TypeCode.Int32, WebRelease);
        SqlDataSource1.UpdateParameters.Add("KeypadRelease", TypeCode.Int32, KeypadRelease);
        SqlDataSource1.UpdateParameters.Add("AlternateUser", TypeCode.String, AlternateUser);
        SqlDataSource1.UpdateParameters.Add("Secretary", TypeCode.String, Secretary);
        SqlDataSource1.UpdateParameters.Add("KeypadCode", TypeCode.String, KeypadCode);
        SqlDataSource1.UpdateParameters.Add("TempCardID", TypeCode.String, TempCardID);
        SqlDataSource1.UpdateParameters.Add("Msg", TypeCode.String, msg);
        SqlDataSource1.UpdateParameters.Add("ForceBillCode", TypeCode.String, ForceBillCode);
        SqlDataSource1.UpdateParameters.Add("MaxPagesToConfirm", TypeCode.String, MaxPagesToConfirm);
        SqlDataSource1.UpdateParameters.Add("QuotaPolicy", TypeCode.String, QuotaPolicy);

        //////// UPDATE LIMITS //////

        // Whether the limits are recomputed from the quota policy now
        checkValue = ((CheckBox)UserDetailsView.FindControl("ChkUpdateLimitsNow")).Checked;
        string UpdateLimits = (checkValue.ToString() == "True") ? "1" : "0";

        // Decides whether limits may be recomputed: None never, Default only when the global
        // QuotaPolicy setting is not None, and any other selection, including the blank entry,
        // always.
        bool policy_ok = false;
        string GlobalPolicy = GetSettingValue("QuotaPolicy");
        if (QuotaPolicy == "None") // user policy
          { 
           policy_ok = false;
          }
        else
        {

            if (QuotaPolicy == "Default")// global policy
            {
                if (GlobalPolicy == "None")
                    policy_ok = false;
                else
                    policy_ok = true;
            }
            else
            {// user policy
                policy_ok = true;
            }
        }

        // With Update limits now checked and a usable policy, each limit is recomputed from the
        // policy row; otherwise the values typed into the limit fields are saved as they are.
        if (UpdateLimits == "1" && policy_ok!= false)
        {
            OleDbConnection linkToDB = new OleDbConnection();
            linkToDB.ConnectionString = DBConnection.ConnectionString;

            // Open database
            linkToDB.Open();

            // Set CommandObject
            OleDbCommand CommandObject = new OleDbCommand();

            CommandObject.Connection = linkToDB;

            // Check for policy existance
            CommandObject.CommandText = "SELECT * FROM [QuotaPolicy] WHERE [QuotaPolicyName]=?";
            // Default resolves to the policy named by the global setting.
            if (QuotaPolicy=="Default")
                CommandObject.Parameters.AddWithValue("?", GlobalPolicy);
            else
                CommandObject.Parameters.AddWithValue("?", QuotaPolicy);
            OleDbDataReader policyReader = CommandObject.ExecuteReader();
            DataTable policyTable = new DataTable();
            policyTable.Load(policyReader);
            policyReader.Close();

            // If no policy has that name, no limit columns are added and the update leaves the
            // stored limits untouched.
            if (policyTable.Rows.Count > 0)
            {
                DataRow policyRow = policyTable.Rows[0];
                OleDbCommand userCmd = new OleDbCommand("SELECT * FROM [Users] WHERE [User]=?;", linkToDB);
                userCmd.Parameters.AddWithValue("?", UserID);
                OleDbDataReader userReader = userCmd.ExecuteReader();

                // The user's current row supplies the starting values; its schema lists the Limit
                // columns in table order, the same order in which their markers and parameters are
                // appended.
                DataTable schemaTb1 = userReader.GetSchemaTable();
                // Read moves onto the user's row so the indexer below can read its stored limits.
                userReader.Read();

                foreach (DataRow r in schemaTb1.Rows)
                {
                    foreach (DataColumn c in schemaTb1.Columns)
                    {
                        // As in InitUserDetailsView, only the column-name entry of each schema row
                        // is tested.
                        if (r[c].ToString().Contains("Limit") == true)
                        {
                            Query = Query + ", " + r[c].ToString() + " = ?";

                            // curr limit from users
                            string LimitCount = userReader[r[c].ToString()].ToString();
                            LimitCount = LimitCount.Trim(' ');
                            string totalLimit = "";
                            // The policy row holds two columns per limit, named by adding Type and
                            // Amount, e.g. Limit3Type and Limit3Amount. With a stored limit and
                            // Type 0 the amount is added: 100 plus 50 gives 150, and a blank
                            // amount keeps 100. Any other type replaces the limit with the amount,
                            // or blanks it when the amount is blank. With no stored limit the
                            // amount is taken as it is, or left blank.
                            if (LimitCount != "")
                            {
                                if (policyRow[r[c].ToString() + "Type"].ToString() == "0") // delta-policy  inc limit
                                {
                                    if (policyRow[r[c].ToString() + "Amount"].ToString() != "")
                                    {
                                        //inc user limit on policy-limit
                                        int curr = (Convert.ToInt32(LimitCount) + Convert.ToInt32(policyRow[r[c].ToString() + "Amount"].ToString()));
                                        totalLimit = curr.ToString();
                                    }
                                    else
                                    {
                                        //keep the user's limit
                                        int curr = (Convert.ToInt32(LimitCount));
                                        totalLimit = curr.ToString();
                                    }

                                }
                                else // absolut - limit
                                {
                                    if (policyRow[r[c].ToString() + "Amount"].ToString() != "")
                                    {
                                        //from policy - limit
                                        int curr = (Convert.ToInt32(policyRow[r[c].ToString() + "Amount"].ToString()));
                                        totalLimit = curr.ToString();
                                    }
                                    else
                                    {
                                        //no policy limit, so no limit for the user
                                        totalLimit = "";
                                    }
                                }
                            }
                            else // no user limit(s)
                            {
                                if (policyRow[r[c].ToString() + "Amount"].ToString() != "")
                                {
                                    //take policy - limit
                                    int curr = (Convert.ToInt32(policyRow[r[c].ToString() + "Amount"].ToString()));
                                    totalLimit = curr.ToString();
                                }
                                else
                                {
                                    totalLimit = "";
                                }

                            }
                            // An empty totalLimit is passed as an empty string, which a Parameter
                            // converts to null by default, clearing that limit.
                            SqlDataSource1.UpdateParameters.Add(r[c].ToString(), TypeCode.Int32, totalLimit);
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                // Closed only after every limit is read, since the loop reads from this reader.
                userReader.Close();
            }
            
            linkToDB.Close();
        }
        else
        {
            // Only fields whose type is exactly BoundField are considered, so subclasses such as
            // CheckBoxField are skipped; each Limit field contributes its edited value, trimmed,
            // or an empty string if none was posted.
            foreach (DataControlField c in UserDetailsView.Fields)
            {
                if (c.GetType().ToString() != "System.Web.UI.WebControls.BoundField")
                    continue;
                else
                {//for limits only
                    BoundField b = (BoundField)c;
                    if (b.DataField.Contains("Limit"))
                    {
                        string LimitCount = "";
                        if (e.NewValues[b.DataField.ToString()] != null)
                        {
                            LimitCount = e.NewValues[b.DataField.ToString()].ToString().Trim();
                        }
                        // Markers are appended in the DetailsView's field order, the same order as
                        // the parameters added next.
                        Query = Query + ", " + b.DataField.ToString() + " = ?";

                        SqlDataSource1.UpdateParameters.Add(b.DataField.ToString(), TypeCode.Int32, LimitCount);
                    }
                }
            }
        }
        // The User parameter goes last to match the trailing [User]=? marker; the WHERE clause
        // embeds the key as a literal with single quotes doubled.
        SqlDataSource1.UpdateParameters.Add("User", TypeCode.String, UserID);
        SqlDataSource1.UpdateCommand = Query + ",[User]=? WHERE ([User] ='" + UserID.Replace("'", "''") + "' )";
        SqlDataSource1.Update();
        // Redirect ends the request, so nothing after this handler runs for it.
        Response.Redirect("Users.aspx");
    }

    protected void UserDetailsView_ItemUpdated(object sender, DetailsViewUpdatedEventArgs e)
    {
    }

    protected void UserDetailsView_ModeChanging(object sender, DetailsViewModeEventArgs e)
    {
        // Cancelling an edit returns to the user list instead of switching back to read-only mode.
        if (e.CancelingEdit)
        {
            Response.Redirect("Users.aspx");
        }
    }

    protected void ddlAlternateUser_SelectedIndexChanged(object sender, EventArgs e)
    {

    }

    protected void ddlSecretary_SelectedIndexChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Selects the user's stored Secretary after the list binds. A blank value picks the empty
    /// entry added by the list query, and a name no longer in Users leaves nothing selected. Any
    /// failure is caught and ignored, leaving the list as bound.
    /// </summary>
    protected void ddlSecretary_DataBound(object sender, EventArgs e)
    {
        try
        {

            DropDownList ddl = (DropDownList)sender;

            OleDbConnection linkToDB = new OleDbConnection(DBConnection.ConnectionString);
            linkToDB.Open();
            string SelectedUser = "";

            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = linkToDB;
            cmd.CommandText = "Select * FROM [Users] Where [User]=?";
            cmd.Parameters.AddWithValue("?", Request.QueryString["User"].ToString());
            OleDbDataReader result = cmd.ExecuteReader();
            if (result.Read() == true)
            {
                SelectedUser = result["Secretary"].ToString();
            }
            if (SelectedUser != null)
            {
                ddl.ClearSelection();
                ListItem item = ddl.Items.FindByValue(SelectedUser);
                if (item != null)
                {
                    item.Selected = true;
                }
            }
            result.Close();
            linkToDB.Close();
        }
        catch
        {

        }

    }

    /// <summary>
    /// Works like ddlSecretary_DataBound, but reads the AlternateUser column.
    /// </summary>
    protected void ddlAlternateUser_DataBound(object sender, EventArgs e)
    {
        try
        {
            // Get the DropDownList control.
            DropDownList ddl = (DropDownList)sender;

            OleDbConnection linkToDB = new OleDbConnection(DBConnection.ConnectionString);
            linkToDB.Open();
            string SelectedUser = "";

            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = linkToDB;
            cmd.CommandText = "Select * FROM [Users] Where [User]=?";
            cmd.Parameters.AddWithValue("?", Request.QueryString["User"].ToString());
            OleDbDataReader result = cmd.ExecuteReader();
            if (result.Read() == true)
            {
                SelectedUser = result["AlternateUser"].ToString();
            }
            // Set the SelectedValue.
            if (SelectedUser != null)
            {
                // Call ClearSelection to remove the selection from the
                // control.
                ddl.ClearSelection();

                // From the items collection of the control, find the item
                // that matches the SelectedValue.
                ListItem item = ddl.Items.FindByValue(SelectedUser);

                // If the item is found, set it to the selected state.
                if (item != null)
                {
                    item.Selected = true;
                }
            }
            result.Close();
            linkToDB.Close();
        }
        catch
        {
        }
    }
}
