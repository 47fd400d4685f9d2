/*
 * Shows the signed-in user's details: their per-printer-type limits, a stored message, and a
 * temporary keypad code that they can create or clear. Each request strips the domain from the
 * login name and keeps the result in strUser. The click handlers then use it to read and update
 * that user's row in the Users table. Printer-type names are read from PrinterTypes by matching
 * the ID taken from each Users column whose name contains "Limit".
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
using System.Security.Cryptography;

public partial class UserPreferences : System.Web.UI.Page
{
    /// <summary>
    /// Set in every Page_Load, which runs before the click handlers, so the handlers always see the
    /// current user.
    /// </summary>
    private string strUser;
    
    protected string GetBackground()
    {
        // Picks the background image by whether the Admin cookie is present, not by its value.
        if (Page.Request.Cookies["Admin"] != null) return "bkgnd-9.png";
        else return "bkgnd-3.png";
    } 
    
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            MyCustomConfigurationHandler configObject = (MyCustomConfigurationHandler)ConfigurationManager.GetSection("customSection/settings");
            lblUserMsg.ForeColor = configObject.UsrMsgForeColor;
        }

        // Keeps the text after the last backslash, so "DOMAIN\name" gives "name". A name with no
        // backslash stays whole, because -1 + 1 = 0.
        strUser = User.Identity.Name.Substring(User.Identity.Name.LastIndexOf(@"\") + 1);
        LblUserName.Text = strUser.ToString();
        string strMsg = "";
        #region" Generation Of User Limits"

            string stgPT = "SELECT * FROM PrinterTypes";
            OleDbConnection myCon = new OleDbConnection(DBConnection.ConnectionString);
            OleDbCommand myCmdPT = new OleDbCommand(stgPT, myCon);
        try
        {
            myCon.Open();
            OleDbCommand myCmd = new OleDbCommand(@"Select * FROM [Users] WHERE [User]=?", myCon);
            myCmd.Parameters.AddWithValue("@User", strUser);

            OleDbDataReader myReader = myCmd.ExecuteReader();

            // The schema table has one row per column of the Users result, which lets the loop
            // below find limit columns by name.
            DataTable SchemaTable = myReader.GetSchemaTable();
            OleDbCommand myCmd2 = new OleDbCommand(@"Select * FROM [Users] WHERE [User]=?", myCon);
            int count = -1;
            myCmd2.CommandText = "SELECT Count([User]) FROM [Users] WHERE [User]=?";
            myCmd2.Parameters.AddWithValue("@User", strUser);
            // The row count decides whether there is a row to read; when it is zero, the message
            // stays empty.
            count = (int)myCmd2.ExecuteScalar();
            if (count != 0)
            {
                myReader.Read();
                
                #region "Print Detail Info"
                 
                foreach (DataRow schemaRow in SchemaTable.Rows)
                {
                    String PTid;
                    // Both branches break, so only the first schema column, which holds the column
                    // name, is ever checked.
                    foreach (DataColumn schemaColumn in SchemaTable.Columns)
                    {
                        if (schemaRow[schemaColumn].ToString().Contains("Limit")) 
                        {     
                            // Drops the first five characters, the length of "Limit", to get the
                            // printer type ID. For example, a column named Limit3 gives ID 3 and
                            // shows the PrinterTypes name for that ID.
                            PTid = schemaRow[schemaColumn].ToString().Substring(5);
                            stgPT = string.Format("SELECT * FROM [PrinterTypes] WHERE [ID]={0}", PTid);
                            myCmdPT = new OleDbCommand(stgPT, myCon);
                            OleDbDataReader drPT;
                            drPT = myCmdPT.ExecuteReader();
                            drPT.Read();
                            string colPT = drPT.GetValue(1).ToString();
                            drPT.Close();
                            string clm = schemaRow[schemaColumn].ToString();
                            string val = myReader[clm].ToString();
                            // Empty limits are left out, so only types with a value appear in
                            // lblQuota.
                            if (val != "")
                            {
                                strMsg = strMsg + colPT + " : " + val + System.Environment.NewLine;
                            }
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                #endregion
            }
            myReader.Close();
            lblQuota.Text = strMsg;
        }
        finally
        {
            myCon.Close();
        }
        #endregion
    }
    
    protected void lblUserMsg_OnLoad(object sender,EventArgs e)
    {
        string strMsg = "";

        // Derives the user name the same way as Page_Load, but independently of strUser.
        string struser = User.Identity.Name.Substring(User.Identity.Name.LastIndexOf(@"\") + 1);

            #region"Print Message Here"
            OleDbConnection myCon = new OleDbConnection(DBConnection.ConnectionString);
            try
            {
                myCon.Open();
                OleDbCommand oc = myCon.CreateCommand();

                oc.CommandText = "SELECT [Msg] FROM [Users] WHERE [User]=?";
                oc.Parameters.AddWithValue("@User", struser);
                OleDbDataReader odr = oc.ExecuteReader();
 
                // If no row matches, the label is set to an empty string.
                if (odr.Read())
                {
                    strMsg = odr[0].ToString();
                }
                odr.Close();
            }
            finally
            {
                myCon.Close();
            }
            #endregion
    
        lblUserMsg.Text = strMsg;
    }

    private static int NextKeypadCode(RandomNumberGenerator rng)
    {
        byte[] buffer = new byte[4];
        rng.GetBytes(buffer);
        uint value = BitConverter.ToUInt32(buffer, 0);
        // The result lies between 1001 and 99998 inclusive. For example, a raw value of 100000
        // gives 100000 % 98998 = 1002, so the code is 2003.
        return 1001 + (int)(value % (99999 - 1001));
    }
    
    protected void BtnFindTempCard_Click(object sender, EventArgs e)
    {
        //Connect to the database to find out User in the data base exist or not
        OleDbConnection myCon = new OleDbConnection(DBConnection.ConnectionString);
        RandomNumberGenerator rnd = RandomNumberGenerator.Create();
        int RndNumb;
        bool cflag = false;
        LblTempCard.Visible = false;
        try
        {
            myCon.Open();
             OleDbCommand myCmdUser = new OleDbCommand(@"SELECT * FROM [Users] WHERE [User]=?", myCon);
             myCmdUser.Parameters.AddWithValue("@User", strUser);
             OleDbDataReader drTmpUser;
             drTmpUser = myCmdUser.ExecuteReader();

             if (drTmpUser.Read())
             {

                 RndNumb = NextKeypadCode(rnd);
                 // Checks whether any user already holds the drawn code.
                 OleDbCommand myCmdTempCard = new OleDbCommand(@"SELECT [KeypadCode],[User] FROM [Users] WHERE [KeypadCode]='" + RndNumb.ToString() + @"'", myCon);
                 OleDbDataReader drTmpCard;
                 drTmpCard = myCmdTempCard.ExecuteReader();

                 // A new code is only created when the user has none; otherwise the existing one
                 // is shown.
                 if (drTmpUser["KeypadCode"].ToString() == "")
                 {
                     // Draws again until the check query returns no row, so the saved code is not
                     // held by any other user.
                     while (cflag == false)
                     {
                         if (!drTmpCard.Read())
                         {
                             OleDbCommand myUpdtTmpCard = new OleDbCommand("UPDATE [Users] SET [KeypadCode] = ? WHERE [User] = ?", myCon);
                             myUpdtTmpCard.Parameters.AddWithValue("@KeypadCode", RndNumb.ToString());
                             // Updates by the user name read from the row, which matches strUser.
                             myUpdtTmpCard.Parameters.AddWithValue("@User", drTmpUser["User"].ToString());
                             myUpdtTmpCard.ExecuteNonQuery();

                             LblTempCard.Text = RndNumb.ToString();
                             LblTempCard.Visible = true;
                             Lalnote.Visible = true;
                             cflag = true;
                         }
                         else
                         {
                             RndNumb = NextKeypadCode(rnd);
                             drTmpCard.Close();
                             // The previous reader is closed before the command is reused for the
                             // new candidate code.
                             myCmdTempCard.CommandText="SELECT [KeypadCode],[User] FROM [Users] WHERE [KeypadCode]='" + RndNumb.ToString() + @"'";

                             drTmpCard = myCmdTempCard.ExecuteReader();
                         }
                     }
                 }

                 else
                 {
                     LblTempCard.Text = drTmpUser["KeypadCode"].ToString();
                     LblTempCard.Visible = true;
                     Lalnote.Visible = true;
                 }

             }
             else 
             {
                 // When the user is not in the table, this text replaces the code and the note
                 // stays hidden.
                 LblTempCard.Text = "This User not found in the database";
                 LblTempCard.Visible = true;
                 Lalnote.Visible = false;
             }
             drTmpUser.Close();
        }
        finally
        {
            myCon.Close();
        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        OleDbConnection myCon = new OleDbConnection(DBConnection.ConnectionString);
        try
        {
            myCon.Open();
            // Clears the user's keypad code to null, so the next BtnFindTempCard_Click will create
            // a fresh one.
            OleDbCommand myTmpCdDel = new OleDbCommand(@"UPDATE [Users] SET  [KeypadCode]=null WHERE [user]=?", myCon);
            myTmpCdDel.Parameters.AddWithValue("@User", strUser);
            myTmpCdDel.ExecuteNonQuery();
            LblTempCard.Text = "";
            Lalnote.Visible = false;
        }
        finally
        {
            myCon.Close();
        }
    }
}
