/*
 * Admin page for editing one device row, identified by the IPAddress and Printer query values, in
 * a DetailsView whose per-type price boxes are built at init from the PrinterTypes table. Printer
 * dropdowns list spooler printers, either local ones or those enumerated from the servers named in
 * the ClusterName setting, and each name is resolved through winspool interop helpers that share
 * the handle and buffer fields below. On save, RowUpdating validates the form, checks the new
 * printer name against other devices and ports, rewrites the printer's Permissions rows, runs
 * SqlDataSource1's update with positional parameters, then upserts the Prices rows. When the
 * printer name changes outside copier mode it also sends two UDP messages to this host before
 * redirecting to Devices.aspx.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing.Printing;
using System.Text;
using System.Data.OleDb;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Globalization;


public partial class DeviceViewEdit : System.Web.UI.Page
{
    /// <summary>
    /// Passed by ref to OpenPrinter; sequential layout keeps the field order equal to the native
    /// structure's.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PRINTER_DEFAULTS
    {
        public IntPtr pDatatype;
        public IntPtr pDevMode;
        public Int32 DesiredAccess;
    }

    /// <summary>
    /// Read with PtrToStructure from the buffer EnumPrinters fills; CharSet.Auto matches the wide
    /// entry point EnumPrinters binds to, so the strings decode correctly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct PRINTER_INFO_1
    {
        public UInt32 Flags;
        public string pDescription;
        public string pName;
        public string pComment;
    }
    /// <summary>
    /// Used as a layout map: the helpers read single pointer fields from a raw level-2 GetPrinter
    /// buffer at Marshal.OffsetOf offsets, so field order and types must stay in step with the
    /// native level-2 record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct PRINTER_INFO_2
    {
        public string pServerName;
        public string pPrinterName;
        public string pShareName;
        public string pPortName;
        public string pDriverName;
        public string pComment;
        public string pLocation;
        public IntPtr pDevMode;
        public string pSepFile;
        public string pPrintProcessor;
        public string pDatatype;
        public string pParameters;
        public IntPtr pSecurityDescriptor;
        public UInt32 Attributes;
        public UInt32 Priority;
        public UInt32 DefaultPriority;
        public UInt32 StartTime;
        public UInt32 UntilTime;
        public UInt32 Status;
        public UInt32 cJobs;
        public UInt32 AveragePPM;
    }
    /// <summary>
    /// Values mirror the winspool enumeration constants; only PRINTER_ENUM_NAME is passed in this
    /// page.
    /// </summary>
    [Flags]
    enum PrinterEnumFlags
    {
        PRINTER_ENUM_DEFAULT = 0x00000001,
        PRINTER_ENUM_LOCAL = 0x00000002,
        PRINTER_ENUM_CONNECTIONS = 0x00000004,
        PRINTER_ENUM_FAVORITE = 0x00000004,
        PRINTER_ENUM_NAME = 0x00000008,
        PRINTER_ENUM_REMOTE = 0x00000010,
        PRINTER_ENUM_SHARED = 0x00000020,
        PRINTER_ENUM_NETWORK = 0x00000040,
        PRINTER_ENUM_EXPAND = 0x00004000,
        PRINTER_ENUM_CONTAINER = 0x00008000,
        PRINTER_ENUM_ICONMASK = 0x00ff0000,
        PRINTER_ENUM_ICON1 = 0x00010000,
        PRINTER_ENUM_ICON2 = 0x00020000,
        PRINTER_ENUM_ICON3 = 0x00040000,
        PRINTER_ENUM_ICON4 = 0x00080000,
        PRINTER_ENUM_ICON5 = 0x00100000,
        PRINTER_ENUM_ICON6 = 0x00200000,
        PRINTER_ENUM_ICON7 = 0x00400000,
        PRINTER_ENUM_ICON8 = 0x00800000,
        PRINTER_ENUM_HIDE = 0x01000000
    }

    [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
    static extern bool EnumPrinters(PrinterEnumFlags Flags, string Name, uint Level, IntPtr pPrinterEnum, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);

    /// <summary>
    /// Explicit ANSI entry point; the LPStr attribute converts the .NET name to an ANSI string for
    /// it.
    /// </summary>
    [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
    private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, ref PRINTER_DEFAULTS pd);

    [DllImport("winspool.Drv", EntryPoint = "GetPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
    private static extern bool GetPrinter(IntPtr hPrinter, Int32 dwLevel, IntPtr pPrinter, Int32 dwBuf, out Int32 dwNeeded);

    [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
    private static extern bool ClosePrinter(IntPtr hPrinter);
    
    /// <summary>
    /// All-zero defaults: no data type, no DEVMODE and an access mask of 0, reused by every
    /// OpenPrinter call.
    /// </summary>
    private PRINTER_DEFAULTS PrinterValues = new PRINTER_DEFAULTS();
    /// <summary>
    /// This and the fields down to pinfo are scratch state shared by GetPrinterPort and
    /// GetPrinterName; each call overwrites them, and they live only as long as this page instance.
    /// </summary>
    IntPtr hPrinter = new IntPtr();
    int lastError;
    int nBytesNeeded;
    long nRet;
    int intError;
    IntPtr ptrPrinterInfo;
    int nJunk;
    PRINTER_INFO_2 pinfo = new PRINTER_INFO_2();
    /// <summary>
    /// Static, so one value is shared by every request in the application; it is written from the
    /// Printer query value in ddlPrinters_DataBound.
    /// </summary>
    static string strSelectedPrinter;



    protected void Page_Load(object sender, EventArgs e)
    {
        // Set on every request, before any binding, so the three data sources always use
        // DBConnection's connection string.
        SqlDataSource1.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource2.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource3.ConnectionString = DBConnection.ConnectionString;

        // Requests without an Admin cookie go to default.aspx; Redirect with true ends the
        // response there.
        if (Request.Cookies["Admin"] == null)
        {
            Response.Redirect("default.aspx", true);
            return;
        }
       
        // Runs on postbacks too, so the enabled and visible state follows the current ddlCopyPrint
        // index.
        ChangeEnabledPrinterText();

        // Prices and activity radios are loaded only on first display, so a postback keeps the
        // values the user typed.
        if (!IsPostBack)
        {

            LoadDevicePrices();
            CheckActivityFrom();
            CheckActivityTo();
        }

    }

    /// <summary>
    /// Fills the txtPrice{ID} boxes built by InitDeviceDetailsView with this device's stored
    /// prices. The device row is found by the IPAddress query value and the selected printer, or by
    /// the copier name when ddlCopyPrint's value is "1". With no matching row the boxes are left as
    /// they are. Any exception, including a missing query value or a missing price box, is shown
    /// through Send_ClientAlert instead of being thrown.
    /// </summary>
    private void LoadDevicePrices()
    {

        OleDbConnection conn = new OleDbConnection();
        conn.ConnectionString = DBConnection.ConnectionString;
        try
        {
            string strPrinterName = ((DropDownList)DetailsView1.FindControl("ddlPrinters")).SelectedValue.ToString();
            string strIPAddress = Request.QueryString["IPAddress"].ToString();
            string strID = "";
            string strCopy = ((DropDownList)DetailsView1.FindControl("ddlCopyPrint")).SelectedValue.ToString();
            if (strCopy == "1")
            {
                strPrinterName = ((TextBox)DetailsView1.FindControl("TxtCopierName")).Text.ToString();
            }
            conn.Open();
            OleDbCommand cmdDevice = new OleDbCommand("SELECT * FROM [Devices] WHERE [IPAddress]= ? AND [Printer]=?;", conn);
            cmdDevice.Parameters.AddWithValue("@IPAddress", strIPAddress);
            cmdDevice.Parameters.AddWithValue("@Printer", strPrinterName);
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;
            OleDbDataReader drDevice = cmdDevice.ExecuteReader();
            if (drDevice.Read())
            {
                strID = drDevice["ID"].ToString();

                // The LEFT JOIN yields one row per printer type with a null Price where this
                // device has none, so every box is visited and an unpriced type gets an empty
                // string.
                string strPricesSql = "SELECT PrinterTypes.ID, PrinterTypes.PrinterType, DevicePrice.Price FROM PrinterTypes LEFT JOIN (SELECT Devices.ID, Devices.IPAddress, Prices.TypeID, Prices.Price FROM Prices INNER JOIN Devices ON Prices.DeviceID = Devices.ID WHERE ((Devices.ID)=" + strID + ")) AS DevicePrice ON PrinterTypes.ID = DevicePrice.TypeID";
                cmd.CommandText = strPricesSql;
                OleDbDataReader drPrices = cmd.ExecuteReader();
                while (drPrices.Read())
                {
                    string strPriceID = "txtPrice" + drPrices["ID"].ToString();
                    string value = drPrices["Price"].ToString();
                    double dValue;
                    // Round-trips the stored price to invariant text: under a culture whose
                    // decimal mark is a comma, "0,5" parses to 0.5 and is shown as "0.5", the form
                    // RowUpdating later parses with InvariantCulture.
                    if (value != "")
                    {
                        dValue = Convert.ToDouble(value);
                        value = Convert.ToString(dValue, CultureInfo.InvariantCulture);
                    }
                    TextBox textBox = DetailsView1.FindControl(strPriceID) as TextBox;
                    textBox.Text = value;

                }
            }




        }
        catch (Exception ex)
        {
            Send_ClientAlert(ex.Message);
        }
        finally
        {
            conn.Close();
        }
    }

    /// <summary>
    /// Runs on every request, postbacks included, and before base.OnInit, so the dynamically added
    /// price fields exist again before view state and posted values are applied to them.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitDeviceDetailsView();
        base.OnInit(e);
    }

    /// <summary>
    /// Appends one template field per PrinterTypes row, ordered by ID, each with the control ID
    /// txtPrice{ID}; LoadDevicePrices and RowUpdating find the boxes by that same pattern. A
    /// failure while reading the types is swallowed, leaving the view without price fields.
    /// </summary>
    private void InitDeviceDetailsView()
    {

        OleDbConnection conn = new OleDbConnection();
        conn.ConnectionString = DBConnection.ConnectionString;
        try
        {
            conn.Open();
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;
            string strSql = "SELECT * FROM PrinterTypes ORDER BY [ID]";
            cmd.CommandText = strSql;
            OleDbDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
            {

                string strBoundFieldName = "txtPrice" + dr["ID"].ToString();
                TemplateField templateField = new TemplateField();
                templateField.HeaderText = dr["PrinterType"].ToString();
                templateField.EditItemTemplate = new GridVewDetailTemplate("", strBoundFieldName, false);
                templateField.InsertItemTemplate = new GridVewDetailTemplate("", strBoundFieldName, false);
                templateField.ItemTemplate = new GridVewDetailTemplate("", strBoundFieldName, false);
                DetailsView1.Fields.Add(templateField);
            }
        }
        catch (Exception)
        {

        }
        finally
        {
            // Added in finally so the Edit button is always present and always the last field,
            // whether or not the price fields were built.
            CommandField editButton = new CommandField();
            editButton.ShowEditButton = true;
            editButton.ButtonType = ButtonType.Button;
            editButton.ControlStyle.ForeColor = System.Drawing.Color.Black;
            DetailsView1.Fields.Add(editButton);
            conn.Close();
        }
    }


    /// <summary>
    /// Builds a sorted list of printer names. With an empty or absent ClusterName setting it takes
    /// this machine's installed printers; otherwise each server is enumerated with InitPrinterInfo1
    /// and every entry is resolved through GetPrinterName, which gives an empty string when a
    /// printer can't be opened or read. Names found on several servers appear once per server.
    /// </summary>
    protected ArrayList PopulateDropDownList()
    {
        ArrayList printerList = new ArrayList();
        // Placeholder; InitPrinterInfo1 replaces it with an array sized to the result after each
        // successful enumeration.
        PRINTER_INFO_1[] pInfo = new PRINTER_INFO_1[1];
        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        OleDbCommand cmd;
        OleDbDataReader dReader;
        string strName = "";
        try
        {
            conn.Open();
            cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='ClusterName'";
            dReader = cmd.ExecuteReader();
            if (dReader.Read())
            {
                strName = dReader[0].ToString();
            }
            dReader.Close();
        }
        finally
        {
            conn.Close();
        }

        if (string.IsNullOrEmpty(strName))
        {
            foreach (String Printers in PrinterSettings.InstalledPrinters)
            {
                printerList.Add(Printers);
            }
        }
        else
        {
            // Split keeps empty pieces, so a trailing semicolon also enumerates a server name of
            // empty string with only the backslash prefix. Without a semicolon the single name is
            // enumerated the same way.
            if (strName.Contains(";"))
            {
                string[] strNames;
                strNames = strName.Split(new char[] { ';' });
                foreach (string strServerName in strNames)
                {
                    strName = strServerName;
                    uint Size = InitPrinterInfo1(ref pInfo, strName);
                    for (int x = 0; x < Size; x++)
                    {
                        printerList.Add(GetPrinterName(pInfo[x].pName));
                    }
                }
            }
            else
            {
                UInt32 Size = InitPrinterInfo1(ref pInfo, strName);
                for (int x = 0; x < Size; x++)
                {
                    printerList.Add(GetPrinterName(pInfo[x].pName));
                }
            }

        }

        printerList.Sort();
        return printerList;
    }

    /// <summary>
    /// Same lookup as PopulateDropDownList plus a leading empty entry; after Sort the empty string
    /// still comes first, because it orders before every non-empty string, giving the dropdown a
    /// blank choice.
    /// </summary>
    protected ArrayList PopulateDropDownListWithEmpty()
    {
        ArrayList printerList = new ArrayList();
        printerList.Add(string.Empty);
        PRINTER_INFO_1[] pInfo = new PRINTER_INFO_1[1];
        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        OleDbCommand cmd;
        OleDbDataReader dReader;
        string strName = "";
        try
        {
            conn.Open();
            cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='ClusterName'";
            dReader = cmd.ExecuteReader();
            if (dReader.Read())
            {
                strName = dReader[0].ToString();
            }
            dReader.Close();
        }
        finally
        {
            conn.Close();
        }

        if (string.IsNullOrEmpty(strName))
        {
            foreach (String Printers in PrinterSettings.InstalledPrinters)
            {
                printerList.Add(Printers);
            }
        }
        else
        {
            if (strName.Contains(";"))
            {
                string[] strNames;
                strNames = strName.Split(new char[] { ';' });
                foreach (string strServerName in strNames)
                {
                    strName = strServerName;
                    uint Size = InitPrinterInfo1(ref pInfo, strName);
                    for (int x = 0; x < Size; x++)
                    {
                        printerList.Add(GetPrinterName(pInfo[x].pName));
                    }
                }
            }
            else
            {
                UInt32 Size = InitPrinterInfo1(ref pInfo, strName);
                for (int x = 0; x < Size; x++)
                {
                    printerList.Add(GetPrinterName(pInfo[x].pName));
                }
            }

        }

        printerList.Sort();
        return printerList;
    }


    /// <summary>
    /// Selects the printer named by the Printer query value once the list is bound. Setting
    /// Selected in code raises no change event, so the change handler is called directly to load
    /// the users list and port box for that printer. If the name is not in the list, the selection
    /// stays cleared.
    /// </summary>
    protected void ddlPrinters_DataBound(object sender, EventArgs e)
    {
        DropDownList ddlPrinter = (DropDownList)sender;

        string Printer = Request.QueryString["Printer"].ToString();
        strSelectedPrinter = Request.QueryString["Printer"].ToString();

        if (Printer != null)
        {
            ddlPrinter.ClearSelection();
            ListItem item = ddlPrinter.Items.FindByValue(Printer);
            if (item != null)
            {
                item.Selected = true;
                ddlPrinters_SelectedIndexChanged(ddlPrinter, e);
            }
        }
    }

    /// <summary>
    /// Selects the item whose value equals the lblAlternatePrinter label's text; with no match the
    /// selection stays cleared.
    /// </summary>
    protected void ddlAlternatePrinters_DataBound(object sender, EventArgs e)
    {
        DropDownList ddlPrinter = (DropDownList)sender;
        Label lblPrinter = (Label)DetailsView1.FindControl("lblAlternatePrinter");

        if (lblPrinter != null)
        {
            ddlPrinter.ClearSelection();
            ListItem item = ddlPrinter.Items.FindByValue(lblPrinter.Text);
            if (item != null)
            {
                item.Selected = true;
            }
        }
    }

    /// <summary>
    /// Same rule as the alternate printer list, using the lblHeavyDutyPrinter label.
    /// </summary>
    protected void ddlHeavyDutyPrinters_DataBound(object sender, EventArgs e)
    {
        DropDownList ddlPrinter = (DropDownList)sender;
        Label lblPrinter = (Label)DetailsView1.FindControl("lblHeavyDutyPrinter");

        if (lblPrinter != null)
        {
            ddlPrinter.ClearSelection();
            ListItem item = ddlPrinter.Items.FindByValue(lblPrinter.Text);
            if (item != null)
            {
                item.Selected = true;
            }
        }
    }
    /// <summary>
    /// Preselects the type given by the PrinterType query value; an unknown value leaves no item
    /// selected.
    /// </summary>
    protected void ddlPrinterTypes_DataBound(object sender, EventArgs e)
    {
        DropDownList ddltypes = (DropDownList)sender;

        string strType = Request.QueryString["PrinterType"].ToString();


        if (strType != null)
        {
            ddltypes.ClearSelection();
            ListItem item = ddltypes.Items.FindByValue(strType);
            if (item != null)
            {
                item.Selected = true;
            }
        }
    }


    /// <summary>
    /// Emits a script block that shows strMessage in a browser alert; JavaScriptStringEncode
    /// escapes quotes and line breaks so the text stays inside the string literal. Every call uses
    /// the key showSaveMessage, and a key is registered only once per page, so only the first
    /// message of a request is shown.
    /// </summary>
    private void Send_ClientAlert(string strMessage)
    {
        StringBuilder sb = new StringBuilder(5);
        sb.Append("<script language=\"JavaScript\">");
        sb.Append("alert('");
        sb.Append(HttpUtility.JavaScriptStringEncode(strMessage));
        sb.Append("');");
        sb.Append("</script>");
        RegisterClientScriptBlock("showSaveMessage", sb.ToString());

    }



    /// <summary>
    /// Handles a printer change and is also called from ddlPrinters_DataBound: replaces lstUsers
    /// with the Permissions rows for the selected printer, sorted by name, then writes that
    /// printer's spooler port into TxtPortName.
    /// </summary>
    protected void ddlPrinters_SelectedIndexChanged(object sender, EventArgs e)
    {
        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        try
        {
            string strSqlSelect = "SELECT [UserName] FROM [Permissions] WHERE [PrinterName]=? ORDER BY UserName";
            conn.Open();
            OleDbCommand cmd = new OleDbCommand(strSqlSelect, conn);
            cmd.Parameters.AddWithValue("@PrinterName", ((DropDownList)sender).SelectedValue.ToString());
            OleDbDataReader dr = cmd.ExecuteReader();

            xListControls.xListBox lstUsers = DetailsView1.FindControl("lstUsers") as xListControls.xListBox;
            lstUsers.Items.Clear();

            while (dr.Read())
            {
                ListItem li = new ListItem();
                li.Text = dr["UserName"].ToString();
                li.Value = dr["UserName"].ToString();
                lstUsers.Items.Add(li);
            }
            dr.Close();

            string strPrinterPort = GetPrinterPort(((DropDownList)sender).SelectedValue.ToString());
            // Port names containing IP_ are cut after the first underscore, so "IP_abc" becomes
            // "abc"; GetPrinterPort's "OpenError" or an empty result is shown unchanged.
            if (strPrinterPort.Contains("IP_"))
            {
                strPrinterPort = strPrinterPort.Substring(strPrinterPort.IndexOf('_') + 1);
            }
            TextBox txtPrinterPort = DetailsView1.FindControl("TxtPortName") as TextBox;
            txtPrinterPort.Text = strPrinterPort;
        }
        finally
        {
            conn.Close();
        }
    }


    /// <summary>
    /// Carries out the whole save itself: validation, duplicate and port checks, permission
    /// rewrite, SqlDataSource1.Update, then the Prices upsert. A failed check shows an alert and
    /// sets e.Cancel before anything is written. The Printer and IPAddress query values identify
    /// the row as it was before editing.
    /// </summary>
    protected void DetailsView1_RowUpdating(object sender, DetailsViewUpdateEventArgs e)
    {
        string strMaxPagesToConfirm = ((Extendedtextbox.Maskedtextbox)DetailsView1.FindControl("txtMaxPagesToConfirm")).Text;
        string strMaxPagesToChangePrinter = ((Extendedtextbox.Maskedtextbox)DetailsView1.FindControl("txtMaxPagesToChangePrinter")).Text;
        string strForceBillCode = ((Extendedtextbox.Maskedtextbox)DetailsView1.FindControl("txtForceBillCode")).Text;
        string strPrinterName = ((DropDownList)DetailsView1.FindControl("ddlPrinters")).SelectedValue.ToString();
        string strPortName = ((TextBox)DetailsView1.FindControl("TxtPortName")).Text.ToString();
        // Same IP_ trimming as the printer change handler, applied to whatever the user left in
        // the box.
        if (strPortName.Contains("IP_")) strPortName = strPortName.Substring(strPortName.IndexOf('_') + 1);
        string strIPAddress = Request.QueryString["IPAddress"].ToString();

        string strTimeOutCopy = ((Extendedtextbox.Maskedtextbox)DetailsView1.FindControl("txtTimeOutCopy")).Text;
        // Empty is allowed and saved as empty; otherwise the text must convert to an integer from
        // 0 to 255, so 300 is rejected with an alert.
        if (strTimeOutCopy != "")
        {
            int itimeoutcopy = Convert.ToInt32(strTimeOutCopy);
            if ((itimeoutcopy < 0) || (itimeoutcopy > 255))
            {
                Send_ClientAlert("Time out copy must be between 0-255");
                e.Cancel = true;
                return;
            }
        }

        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);

        string strCopyPrint = ((DropDownList)DetailsView1.FindControl("ddlCopyPrint")).SelectedValue.ToString();
        // Copy mode value "1" saves the copier name in place of the dropdown printer, and that
        // name may not be blank.
        if (strCopyPrint == "1")
        {
            strPrinterName = ((TextBox)DetailsView1.FindControl("TxtCopierName")).Text.ToString();
            if (strPrinterName.Trim() == "")
            {
                Send_ClientAlert("Copier Name must be defined.");
                e.Cancel = true;
                return;
            }
        }

        // Only mode "2" records the rlstDefaultPrintCopy index; every other mode saves "0". With
        // no item selected the index is -1.
        string strDefPrintCopy = "0";
        if (strCopyPrint == "2")
        {
            int iDefPrintCopy = ((RadioButtonList)DetailsView1.FindControl("rlstDefaultPrintCopy")).SelectedIndex;
            strDefPrintCopy = iDefPrintCopy.ToString();
        }

        // Set by the branch below to supply WHERE values; a null leaves its parameter out of the
        // list.
        string strWhereIPAddress = null;
        string strWherePrinter = null;

        try
        {
            conn.Open();
            string strSqltemp = "SELECT Count([Printer]) FROM [Devices] WHERE [Printer]=? AND [IPAddress]<>?";
            OleDbCommand cmdtemp = new OleDbCommand(strSqltemp, conn);
            cmdtemp.Parameters.AddWithValue("@Printer", strPrinterName);
            cmdtemp.Parameters.AddWithValue("@IPAddress", strIPAddress);
            // The duplicate and port checks run only when the printer name differs from the
            // Printer query value; keeping the name goes straight to the other update statement.
            int ivalueCount = -1;
            if (strPrinterName != Request.QueryString["Printer"].ToString())
            {
                ivalueCount = (int)cmdtemp.ExecuteScalar();
                if (strIPAddress.Equals("0.0.0.0"))
                {
                    strSqltemp = "SELECT Count([Printer]) FROM [Devices] WHERE [Printer]=?";
                    cmdtemp.CommandText = strSqltemp;
                    cmdtemp.Parameters.Clear();
                    cmdtemp.Parameters.AddWithValue("@Printer", strPrinterName);
                    ivalueCount = (int)cmdtemp.ExecuteScalar();
                    if (ivalueCount != 0)
                    {
                        Send_ClientAlert("The " + strPrinterName + " printer already exist.");
                        e.Cancel = true;
                        return;
                    }
                }
                else
                {

                    if (ivalueCount != 0)
                    {
                    Send_ClientAlert("The " + strPrinterName + " printer already exists with other device.");
                    e.Cancel = true;
                    return;
                }
                    // If this address also holds a printer other than the original one, the new
                    // printer must report the same spooler port; IsSamePrinterPort counts a first
                    // printer that can't be opened as a match.
                    strSqltemp = "SELECT [Printer] FROM [Devices] WHERE [IPAddress]=? AND [Printer]<>?";
                    cmdtemp.CommandText = strSqltemp;
                    cmdtemp.Parameters.Clear();
                    cmdtemp.Parameters.AddWithValue("@IPAddress", strIPAddress);
                    cmdtemp.Parameters.AddWithValue("@Printer", Request.QueryString["Printer"].ToString());
                    OleDbDataReader drtemp = cmdtemp.ExecuteReader();
                    if (drtemp.Read())
                    {
                        if (!IsSamePrinterPort(drtemp["Printer"].ToString(), strPrinterName))
                        {
                            Send_ClientAlert("The " + strPrinterName + " has different port.");
                            e.Cancel = true;
                            return;
                        }
                        drtemp.Close();
                    }
                    drtemp.Close();
                }
                // Rename branch: the WHERE matches the original printer name at this address. It
                // has 27 SET and 2 WHERE placeholders, bound by position to the 27 value
                // parameters, IPAddress and OriginalPrinter added below.
                SqlDataSource1.UpdateCommand = "UPDATE [Devices] SET [Location]= ?, [Description] = ?, [Printer] =?, [PrinterPort]=?, [AlternatePrinter] =?, [HeavyDutyPrinter] =?, [PrinterType] = ?, [CopyPrint]=?, [DefaultPermission] = ?, [MaxPagesToConfirm] = ?, [MaxPagesToChangePrinter] =?, [ForceBillCode] =?,[CountPsPcl] =?, [SupportDuplex]= ? ,[SupportFtpMail]=?,[SnmpCounter]=?,[DeleteJobOnError]=?,[OpenCopier]=?,[PrinterBudgetUnit]=?,[FixedMonthlyRentalCost]=?, [AdjustCopy]=?, [DefaultPrintCopy]=?, [ActiveFromTime]=?, [ActiveToTime]=?, [TimeOutCopy]=?, [Site]=?, [HVersion]=?  WHERE ([IPAddress] = ? AND [Printer] = ?)";
                strWherePrinter = Request.QueryString["Printer"].ToString();
            }
            else
            {
                // Same-name branch: this statement also sets IPAddress, giving 28 SET and 2 WHERE
                // placeholders, bound to the 27 value parameters, IPAddress, OriginalIPAddress and
                // OriginalPrinter.
                SqlDataSource1.UpdateCommand = "UPDATE Devices " +
                                                "SET Location = ?, Description = ?, Printer = ?, PrinterPort = ? , AlternatePrinter = ?, HeavyDutyPrinter =?, PrinterType =?, CopyPrint=?, DefaultPermission =? " +
                                                ",MaxPagesToConfirm = ?, MaxPagesToChangePrinter =?, ForceBillCode =?, CountPsPcl =?, SupportDuplex =?, SupportFtpMail=?,SnmpCounter=?, DeleteJobOnError=? " +
                                                ",OpenCopier=?, PrinterBudgetUnit=?, FixedMonthlyRentalCost=?, AdjustCopy=?, DefaultPrintCopy=? " +
                                                ",ActiveFromTime=?, ActiveToTime=?, TimeOutCopy=? " +
                                "" + ",Site=?, HVersion=? " +
                                                ",IPAddress=? " +
                                                "WHERE (IPAddress = ? AND Printer=? )";
                strWhereIPAddress = strIPAddress;
                strWherePrinter = strPrinterName;
            }



            // Replaces the Permissions rows for the saved printer name with the current lstUsers
            // items; the delete is skipped when no rows exist, and the DELETE * form is used when
            // DBConnection.IsAccess() is true.
            strSqltemp = "SELECT Count([PrinterName]) FROM [Permissions] WHERE [PrinterName]=?";
            cmdtemp.CommandText = strSqltemp;
            cmdtemp.Parameters.Clear();
            cmdtemp.Parameters.AddWithValue("@PrinterName", strPrinterName);
            ivalueCount = (int)cmdtemp.ExecuteScalar();
            if (ivalueCount != 0)
            {
                if (DBConnection.IsAccess())
                {
                    strSqltemp = "DELETE * FROM [Permissions] WHERE PrinterName=?";
                }
                else
                {
                    strSqltemp = "DELETE FROM [Permissions] WHERE [PrinterName]=?";
                }
                cmdtemp.CommandText = strSqltemp;
                cmdtemp.Parameters.Clear();
                cmdtemp.Parameters.AddWithValue("@PrinterName", strPrinterName);
                cmdtemp.ExecuteNonQuery();
            }

            xListControls.xListBox lstUsers = (xListControls.xListBox)DetailsView1.FindControl("lstUsers");
            // One row is inserted per list item; an empty list leaves the printer with no
            // Permissions rows.
            foreach (ListItem li in lstUsers.Items)
            {
                strSqltemp = "INSERT INTO [Permissions] ([PrinterName], [UserName]) VALUES(?, ?)";
                cmdtemp.CommandText = strSqltemp;
                cmdtemp.Parameters.Clear();
                cmdtemp.Parameters.AddWithValue("@PrinterName", strPrinterName);
                cmdtemp.Parameters.AddWithValue("@UserName", li.Value.ToString());
                cmdtemp.ExecuteNonQuery();
            }

        }
        catch (OleDbException ex)
        {
            string strErrors = "";
            for (int i = 0; i < ex.Errors.Count; i++)
            {
                strErrors = strErrors + "Index #" + i + "\n" +
                            "Message: " + ex.Errors[i].Message + "\n" +
                            "NativeError: " + ex.Errors[i].NativeError + "\n" +
                            "Source: " + ex.Errors[i].Source + "\n" +
                            "SQLState: " + ex.Errors[i].SQLState + "\n";
            }
            Send_ClientAlert(strErrors);
            e.Cancel = true;
            return;
        }
        finally
        {
            conn.Close();
        }

        string strAlternatePrinter = ((DropDownList)DetailsView1.FindControl("ddlAlternatePrinters")).SelectedValue.ToString();
        string strHeavyDutyPrinter = ((DropDownList)DetailsView1.FindControl("ddlHeavyDutyPrinters")).SelectedValue.ToString();
        string strPrinterType = ((DropDownList)DetailsView1.FindControl("ddlPrinterTypes")).SelectedValue.ToString();
        int selectedIndex = ((RadioButtonList)DetailsView1.FindControl("rlstPermissions")).SelectedIndex;

        // Permission, default print copy and activity choices are saved as radio indexes in text
        // form, -1 when nothing is selected.
        string strDefaultPermission = selectedIndex.ToString();

        bool bCheck = ((CheckBox)DetailsView1.FindControl("chkCountPsPcl")).Checked;
        // bool.ToString() gives "True" or "False", so each checkbox is saved as "1" or "0".
        string strCountPsPcl = (bCheck.ToString() == "True") ? "1" : "0";

        bCheck = ((CheckBox)DetailsView1.FindControl("chkSupportFtpMail")).Checked;
        string strSupportFtpMail = (bCheck.ToString() == "True") ? "1" : "0";

        bCheck = ((CheckBox)DetailsView1.FindControl("chkSnmpCounter")).Checked;
        string strSnmpCounter = (bCheck.ToString() == "True") ? "1" : "0";

        bCheck = ((CheckBox)DetailsView1.FindControl("chkOpenCopier")).Checked;
        string strOpenCopier = (bCheck.ToString() == "True") ? "1" : "0";

        selectedIndex = ((RadioButtonList)DetailsView1.FindControl("rlstActivityTimeFrom")).SelectedIndex;
        string strActiveTimeFrom = selectedIndex.ToString();
        selectedIndex = ((RadioButtonList)DetailsView1.FindControl("rlstActivityTimeTo")).SelectedIndex;
        string strActiveTimeTo = selectedIndex.ToString();

        bCheck = ((CheckBox)DetailsView1.FindControl("chkDeleteJobOnError")).Checked;
        string strDeleteJobOnError = (bCheck.ToString() == "True") ? "1" : "0";

        bCheck = ((CheckBox)DetailsView1.FindControl("chkSupportDuplex")).Checked;
        string strSupportDuplex = (bCheck.ToString() == "True") ? "1" : "0";

        bCheck = ((CheckBox)DetailsView1.FindControl("chkTouchScreen")).Checked;
        string strTouchScreen = (bCheck.ToString() == "True") ? "1" : "0";

        string strDescription = "";
        string strFixedCost = "";
        string strLocation = "";
        string strUnit = "";
        string strAdjust = "";
        string strActivityFrom = "";
        string strActivityTo = "";
        string strSite = "";
        // Site is saved only when TxtSite is enabled, which DetailsView1_Load sets from the
        // SupportMultiServers setting before this handler runs; otherwise an empty string is
        // saved.
        if (((TextBox)DetailsView1.FindControl("TxtSite")).Enabled == true)
        {
            strSite = ((TextBox)DetailsView1.FindControl("TxtSite")).Text.ToString();
        }

        // A time is taken from its box only when radio index 1 is chosen; index 0 saves an empty
        // string.
        if (strActiveTimeFrom == "1")
        {
            strActivityFrom = ((TextBox)DetailsView1.FindControl("TxtActivityFrom")).Text;
        }
        if (strActiveTimeTo == "1")
        {
            strActivityTo = ((TextBox)DetailsView1.FindControl("TxtActivityTo")).Text;
        }
        // Bound-field values come from e.NewValues; a missing key is saved as an empty string.
        if (e.NewValues["Description"] != null)
        {
            strDescription = e.NewValues["Description"].ToString();
        }
        if (e.NewValues["FixedMonthlyRentalCost"] != null)
        {
            strFixedCost = e.NewValues["FixedMonthlyRentalCost"].ToString();
        }
        if (e.NewValues["Location"] != null)
        {
            strLocation = e.NewValues["Location"].ToString();
        }
        if (e.NewValues["PrinterBudgetUnit"] != null)
        {
            strUnit = e.NewValues["PrinterBudgetUnit"].ToString();
        }
        if (e.NewValues["AdjustCopy"] != null)
        {
            strAdjust = e.NewValues["AdjustCopy"].ToString();
        }


        // The placeholders bind by position, not by name, so parameters must be added in exactly
        // the placeholder order of the UpdateCommand chosen above.
        SqlDataSource1.UpdateParameters.Clear();
        SqlDataSource1.UpdateParameters.Add("Location", strLocation);
        SqlDataSource1.UpdateParameters.Add("Description", strDescription);
        SqlDataSource1.UpdateParameters.Add("Printer", strPrinterName);
        SqlDataSource1.UpdateParameters.Add("PrinterPort", strPortName);
        SqlDataSource1.UpdateParameters.Add("AlternatePrinter", strAlternatePrinter);
        SqlDataSource1.UpdateParameters.Add("HeavyDutyPrinter", strHeavyDutyPrinter);
        SqlDataSource1.UpdateParameters.Add("PrinterType", strPrinterType);
        SqlDataSource1.UpdateParameters.Add("CopyPrint", strCopyPrint);
        SqlDataSource1.UpdateParameters.Add("DefaultPermission", strDefaultPermission);
        SqlDataSource1.UpdateParameters.Add("MaxPagesToConfirm", strMaxPagesToConfirm);
        SqlDataSource1.UpdateParameters.Add("MaxPagesToChangePrinter", strMaxPagesToChangePrinter);
        SqlDataSource1.UpdateParameters.Add("ForceBillCode", strForceBillCode);
        SqlDataSource1.UpdateParameters.Add("CountPsPcl", strCountPsPcl);
        SqlDataSource1.UpdateParameters.Add("SupportDuplex", strSupportDuplex);
        SqlDataSource1.UpdateParameters.Add("SupportFtpMail", strSupportFtpMail);
        SqlDataSource1.UpdateParameters.Add("SnmpCounter", strSnmpCounter);
        SqlDataSource1.UpdateParameters.Add("DeleteJobOnError", strDeleteJobOnError);
        SqlDataSource1.UpdateParameters.Add("OpenCopier", strOpenCopier);
        SqlDataSource1.UpdateParameters.Add("PrinterBudgetUnit", strUnit);
        SqlDataSource1.UpdateParameters.Add("FixedMonthlyRentalCost", strFixedCost);
        SqlDataSource1.UpdateParameters.Add("AdjustCopy", strAdjust);
        SqlDataSource1.UpdateParameters.Add("DefaultPrintCopy", strDefPrintCopy);
        SqlDataSource1.UpdateParameters.Add("ActiveFromTime", strActivityFrom);
        SqlDataSource1.UpdateParameters.Add("ActiveToTime", strActivityTo);
        SqlDataSource1.UpdateParameters.Add("TimeOutCopy", strTimeOutCopy);
        SqlDataSource1.UpdateParameters.Add("Site", strSite);
        SqlDataSource1.UpdateParameters.Add("HVersion", strTouchScreen);
        SqlDataSource1.UpdateParameters.Add("IPAddress", strIPAddress);
        if (strWhereIPAddress != null)
        {
            SqlDataSource1.UpdateParameters.Add("OriginalIPAddress", strWhereIPAddress);
        }
        if (strWherePrinter != null)
        {
            SqlDataSource1.UpdateParameters.Add("OriginalPrinter", strWherePrinter);
        }

        // Runs the chosen UPDATE directly with the parameters just built.
        SqlDataSource1.Update();



        // Prices are written after the device update on a separate connection; a failure here is
        // held in exPrices and rethrown only after the UDP notices below.
        OleDbConnection connlocal = new OleDbConnection(DBConnection.ConnectionString);
        Exception exPrices = null;
        try
        {
            connlocal.Open();
            OleDbCommand cmdDevice = new OleDbCommand();
            cmdDevice.Connection = connlocal;
            int iDeviceID = 0;

            // The device ID is found with the saved values; if no row matches, iDeviceID stays 0
            // and the prices are written against DeviceID 0.
            cmdDevice.CommandText = "SELECT * FROM [Devices] WHERE IPAddress=? AND [Printer]=? AND [PrinterType]=?";
            cmdDevice.Parameters.AddWithValue("@IPAddress", strIPAddress);
            cmdDevice.Parameters.AddWithValue("@Printer", strPrinterName);
            cmdDevice.Parameters.AddWithValue("@PrinterType", Convert.ToInt32(strPrinterType));
            OleDbDataReader drDevice = cmdDevice.ExecuteReader();
            if (drDevice.Read())
            {

                iDeviceID = Convert.ToInt32(drDevice["ID"].ToString());
            }
            drDevice.Close();



            string strPricesSql = "SELECT * FROM [PrinterTypes] ORDER BY [ID]";
            OleDbCommand cmd = new OleDbCommand(strPricesSql, connlocal);
            drDevice = cmd.ExecuteReader();
            while (drDevice.Read())
            {
                // Reads the posted box by the form key built from the view ID and the box ID; if
                // the key is absent, ToString throws and the loop ends in exPrices.
                string value = Request.Form["DetailsView1$txtPrice" + drDevice["ID"].ToString()].ToString();
                OleDbCommand cmdPrice = new OleDbCommand();
                cmdPrice.Connection = connlocal;
                cmdPrice.CommandText = "SELECT * FROM [Prices] WHERE [DeviceID]=" + iDeviceID + " AND [TypeID]=" + drDevice["ID"].ToString();
                OleDbCommand cmdTemp = new OleDbCommand();
                cmdTemp.Connection = connlocal;
                OleDbDataReader drPrice = cmdPrice.ExecuteReader();
                // An existing (DeviceID, TypeID) row is updated, otherwise one is inserted; an
                // empty box is saved as 0, and the text is parsed with InvariantCulture, so "1.5"
                // is 1.5 and text that does not parse throws.
                if (drPrice.Read())
                {
                    if (value == "") value = "0";
                    cmdTemp.CommandText = "UPDATE [Prices] SET [Price]=? WHERE [DeviceID]=" + iDeviceID + " AND [TypeID]=" + drDevice["ID"].ToString();
                    cmdTemp.Parameters.AddWithValue("@Price", Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    cmdTemp.ExecuteNonQuery();
                }
                else
                {
                    if (value == "") value = "0";
                    cmdTemp.CommandText = "INSERT INTO [Prices] ([DeviceID],[TypeID],[Price]) VALUES ( " +
                                            iDeviceID + "," +
                                            drDevice["ID"].ToString() + "," +
                                            "?)";
                    cmdTemp.Parameters.AddWithValue("@Price", Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    cmdTemp.ExecuteNonQuery();
                }
                drPrice.Close();
            }
            drDevice.Close();
            connlocal.Close();
        }
        catch (Exception ex)
        {
            exPrices = ex;
        }
        finally
        {
            connlocal.Close();
        }









        // Only a rename outside copier mode sends the notices: first the original printer name,
        // then the new one, each with its own processor name and RAW.
        if ((Request.QueryString["Printer"].ToString() != strPrinterName) && (strCopyPrint != "1"))
        {
            ChangePrintProcUDP(Request.QueryString["Printer"].ToString(), "WinPrint", "RAW");
            ChangePrintProcUDP(strPrinterName, "Sentinel", "RAW");
        }

        // A held price error is thrown here, so the redirect to the device list happens only after
        // the prices were saved.
        if (exPrices != null) throw exPrices;
        Response.Redirect("Devices.aspx");

    }



    /// <summary>
    /// Sends one ASCII datagram of the form "cmd02:{printer};{processor};{datatype}" to UDP port
    /// 7001 on the first address DNS returns for this host. No reply is read, so a missing listener
    /// goes unnoticed.
    /// </summary>
    protected void ChangePrintProcUDP(string strPrinterName, string strPrintProcessor, string strDataType)
    {
        string strSend = "cmd02:" + strPrinterName + ";" + strPrintProcessor + ";" + strDataType;
        string strServerIP = Dns.GetHostByName((Dns.GetHostName()).ToString()).AddressList.GetValue(0).ToString();
        IPEndPoint servEP = new IPEndPoint(IPAddress.Parse(strServerIP), 7001);
        UdpClient udpServer = new UdpClient();
        Byte[] bSend = Encoding.ASCII.GetBytes(strSend);
        udpServer.Send(bSend, bSend.Length, servEP);
        udpServer.Close();
    }

    /// <summary>
    /// Returns a printer's spooler port: "OpenError" if it can't be opened, an empty string if the
    /// level-2 read fails, and an exception if the size query reports no bytes. The first
    /// GetPrinter call passes no buffer only to learn the size; the second fills a buffer of that
    /// size, which is freed and the handle closed on every path past the size check.
    /// </summary>
    protected string GetPrinterPort(string strPrinterName)
    {
        string strPort = "";
        int intErrorN = 0;
        intErrorN = Convert.ToInt32(OpenPrinter(strPrinterName, out hPrinter, ref PrinterValues));
        if (intErrorN == 0)
        {
            lastError = Marshal.GetLastWin32Error();
            return strPort = "OpenError";
        }
        GetPrinter(hPrinter, 2, IntPtr.Zero, 0, out nBytesNeeded);

        if (nBytesNeeded <= 0)
        {
            ClosePrinter(hPrinter);
            throw new Exception("Unable to allocate memory");
        }

        ptrPrinterInfo = Marshal.AllocHGlobal(nBytesNeeded);
        intErrorN = Convert.ToInt32(GetPrinter(hPrinter, 2, ptrPrinterInfo, nBytesNeeded, out nJunk));
        if (intErrorN == 0)
        {
            lastError = Marshal.GetLastWin32Error();
            Marshal.FreeHGlobal(ptrPrinterInfo);
            ClosePrinter(hPrinter);
            return strPort;
        }
        // GetPrinterA's strings are ANSI, which the structure's LPTStr fields would read as Unicode on Windows
        pinfo.pPortName = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(ptrPrinterInfo, (int)Marshal.OffsetOf(typeof(PRINTER_INFO_2), "pPortName")));
        Marshal.FreeHGlobal(ptrPrinterInfo);
        strPort = pinfo.pPortName;
        ClosePrinter(hPrinter);
        return strPort;
    }

    /// <summary>
    /// True when both printers report the same port string. A first printer that can't be opened
    /// counts as a match; if only the second fails, "OpenError" differs from any real port and the
    /// result is false; two failed level-2 reads compare equal as empty strings.
    /// </summary>
    protected bool IsSamePrinterPort(string strPrinterName, string strNewPrinterName)
    {
        bool result;
        string strPort = GetPrinterPort(strPrinterName);
        if (strPort == "OpenError") return true;
        string strNewPort = GetPrinterPort(strNewPrinterName);
        result = strPort == strNewPort ? true : false;
        return result;
    }

    /// <summary>
    /// In edit mode lstUsers gets an onclick that calls the page script enableRmvButton.
    /// </summary>
    protected void DetailsView1_ItemCreated(object sender, EventArgs e)
    {
        if (DetailsView1.CurrentMode == DetailsViewMode.Edit)
        {
            xListControls.xListBox lstUsers = DetailsView1.FindControl("lstUsers") as xListControls.xListBox;
            lstUsers.Attributes.Add("onclick", "javascript:enableRmvButton();");
        }
    }

    /// <summary>
    /// After the view reports an update, the browser is sent back to Devices.aspx.
    /// </summary>
    protected void DetailsView1_ItemUpdated(object sender, DetailsViewUpdatedEventArgs e)
    {
        Response.Redirect("Devices.aspx");
    }

    /// <summary>
    /// Cancelling an edit leaves for the device list instead of switching the view back to
    /// read-only mode.
    /// </summary>
    protected void DetailsView1_ModeChanging(object sender, DetailsViewModeEventArgs e)
    {
        if (e.CancelingEdit)
        {
            Response.Redirect("Devices.aspx");
        }
    }

    /// <summary>
    /// Always returns an empty collection.
    /// </summary>
    protected ListItemCollection PopulateTypesDropDownList()
    {
        ListItemCollection lstTypes = new ListItemCollection();
        return lstTypes;
    }

    /// <summary>
    /// Event validation rejects posted list values the server did not render, and
    /// RegisterForEventValidation may only be called during rendering; registering every ddlUsers
    /// text for lstUsers lets lstUsers post back any user that ddlUsers offers.
    /// </summary>
    protected override void Render(HtmlTextWriter writer)
    {
        xListControls.xListBox lstUsers = DetailsView1.FindControl("lstUsers") as xListControls.xListBox;
        DropDownList ddlUsers = DetailsView1.FindControl("ddlUsers") as DropDownList;
        foreach (ListItem li in ddlUsers.Items)
        {
            Page.ClientScript.RegisterForEventValidation(lstUsers.UniqueID, li.Text.ToString());
        }
        base.Render(writer);
    }


    /// <summary>
    /// Enumerates the printers on the server named by Serv at level 1. The first call passes no
    /// buffer and only reports the byte count needed; the second fills an unmanaged buffer of that
    /// size. On success Info1 is replaced by cReturned records, each copied with PtrToStructure at
    /// a stride of SizeOf(PRINTER_INFO_1). The buffer is freed on both paths, and the count drives
    /// the callers' loops.
    /// </summary>
    private uint InitPrinterInfo1(ref PRINTER_INFO_1[] Info1, string Serv)
    {
        UInt32 cbNeeded = 0;
        UInt32 cReturned = 0;
        Boolean ret = false;
        IntPtr buffer = IntPtr.Zero;
        long offset = 0;
        ret = EnumPrinters(PrinterEnumFlags.PRINTER_ENUM_NAME, @"\\" + Serv, 1, IntPtr.Zero, 0, ref cbNeeded, ref cReturned);
        buffer = Marshal.AllocHGlobal((int)cbNeeded);
        ret = EnumPrinters(PrinterEnumFlags.PRINTER_ENUM_NAME, @"\\" + Serv, 1, buffer, cbNeeded, ref cbNeeded, ref cReturned);
        if (ret)
        {
            Info1 = new PRINTER_INFO_1[cReturned];
            offset = buffer.ToInt64();
            for (int x = 0; x < cReturned; x++)
            {
                Info1[x] = (PRINTER_INFO_1)Marshal.PtrToStructure(new IntPtr(offset), typeof(PRINTER_INFO_1));
                offset += Marshal.SizeOf(typeof(PRINTER_INFO_1));
            }
        }
        Marshal.FreeHGlobal(buffer);
        return cReturned;
    }

    /// <summary>
    /// Opens the name reported by enumeration and returns pPrinterName from its level-2 record, or
    /// an empty string if opening or reading fails; it follows GetPrinterPort's two-call size
    /// pattern, cleanup and size exception, and shares its handle and buffer fields.
    /// </summary>
    protected string GetPrinterName(string strPrinterShare)
    {
        string strName = "";
        int intErrorN = 0;
        intErrorN = Convert.ToInt32(OpenPrinter(strPrinterShare, out hPrinter, ref PrinterValues));
        if (intErrorN == 0)
        {
            lastError = Marshal.GetLastWin32Error();
            return strName;
        }
        GetPrinter(hPrinter, 2, IntPtr.Zero, 0, out nBytesNeeded);

        if (nBytesNeeded <= 0)
        {
            ClosePrinter(hPrinter);
            throw new Exception("Unable to allocate memory");
        }

        ptrPrinterInfo = Marshal.AllocHGlobal(nBytesNeeded);
        intErrorN = Convert.ToInt32(GetPrinter(hPrinter, 2, ptrPrinterInfo, nBytesNeeded, out nJunk));
        if (intErrorN == 0)
        {
            lastError = Marshal.GetLastWin32Error();
            Marshal.FreeHGlobal(ptrPrinterInfo);
            ClosePrinter(hPrinter);
            return strName;
        }
        // GetPrinterA's strings are ANSI, which the structure's LPTStr fields would read as Unicode on Windows
        pinfo.pPrinterName = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(ptrPrinterInfo, (int)Marshal.OffsetOf(typeof(PRINTER_INFO_2), "pPrinterName")));
        Marshal.FreeHGlobal(ptrPrinterInfo);
        strName = pinfo.pPrinterName;
        ClosePrinter(hPrinter);
        return strName;
    }

    /// <summary>
    /// Re-applies the enabled state as soon as the copy mode changes on a postback.
    /// </summary>
    protected void ddlCopyPrint_SelectedIndexChanged(object sender, EventArgs e)
    {
        ChangeEnabledPrinterText();
    }

    /// <summary>
    /// Sets the controls for the copy mode index: 0 uses only the printer dropdown, 1 only the
    /// copier name box, 2 the dropdown plus the default print copy choice. Any other index,
    /// including -1, leaves the controls as they are.
    /// </summary>
    private void ChangeEnabledPrinterText()
    {
        int selIndx = ((DropDownList)DetailsView1.FindControl("ddlCopyPrint")).SelectedIndex;
        DropDownList ddlPrinters = DetailsView1.FindControl("ddlPrinters") as DropDownList;
        TextBox TxtCopierName = DetailsView1.FindControl("TxtCopierName") as TextBox;
        RadioButtonList rlstDefaultPrintCopy = DetailsView1.FindControl("rlstDefaultPrintCopy") as RadioButtonList;
        Label lblDefPrintCopy = DetailsView1.FindControl("lblDefPrintCopy") as Label;

        switch (selIndx)
        {
            case 0:
                ddlPrinters.Enabled = true;
               TxtCopierName.Enabled = false;
               rlstDefaultPrintCopy.Visible = false;
               lblDefPrintCopy.Visible = false;
                break;
            case 1:
                ddlPrinters.Enabled = false;
                TxtCopierName.Enabled = true;
                rlstDefaultPrintCopy.Visible = false;
                lblDefPrintCopy.Visible = false;
                break;
            case 2:
               ddlPrinters.Enabled = true;
               TxtCopierName.Enabled = false;
               rlstDefaultPrintCopy.Visible = true;
               lblDefPrintCopy.Visible = true;
                break;
            default:
                break;
        }
    }

    protected void DetailsView1_PageIndexChanging(object sender, DetailsViewPageEventArgs e)
    {

    }

    /// <summary>
    /// On first display, derives the radio from the stored start time: empty text selects option 0
    /// and disables the box, any text selects option 1 and enables it.
    /// </summary>
    private void CheckActivityFrom()
    {
        int selIndx = 0;
        TextBox txtActivityFrom = DetailsView1.FindControl("TxtActivityFrom") as TextBox;
        RadioButtonList rlstActivityFrom = DetailsView1.FindControl("rlstActivityTimeFrom") as RadioButtonList;

        if (txtActivityFrom.Text == "")
            selIndx = 0;
        else
            selIndx = 1;


        switch (selIndx)
        {
            case 0:
                txtActivityFrom.Enabled = false;
                rlstActivityFrom.SelectedIndex = 0;
                break;
            case 1:
                txtActivityFrom.Enabled = true;
                rlstActivityFrom.SelectedIndex = 1;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same rule for the stored end time and its radio.
    /// </summary>
    private void CheckActivityTo()
    {
        int selIndx = 0;
        TextBox txtActivityTo = DetailsView1.FindControl("TxtActivityTo") as TextBox;
        RadioButtonList rlstActivityTo = DetailsView1.FindControl("rlstActivityTimeTo") as RadioButtonList;

        if (txtActivityTo.Text == "")
            selIndx = 0;
        else
            selIndx = 1;


        switch (selIndx)
        {
            case 0:
                txtActivityTo.Enabled = false;
                rlstActivityTo.SelectedIndex = 0;
                break;
            case 1:
                txtActivityTo.Enabled = true;
                rlstActivityTo.SelectedIndex = 1;
                break;
            default:
                break;
        }

    }


    /// <summary>
    /// Keeps the start-time box enabled only while option 1 is chosen; with no selection nothing
    /// changes.
    /// </summary>
    protected void rlstActivityTimeFrom_SelectedIndexChanged(object sender, EventArgs e)
    {
        int selIndx = ((RadioButtonList)DetailsView1.FindControl("rlstActivityTimeFrom")).SelectedIndex;
        TextBox txtActivityFrom = DetailsView1.FindControl("TxtActivityFrom") as TextBox;
        switch (selIndx)
        {
            case 0:
                txtActivityFrom.Enabled = false;
                break;
            case 1:
                txtActivityFrom.Enabled = true;
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// Same rule for the end-time box.
    /// </summary>
    protected void rlstActivityTimeTo_SelectedIndexChanged(object sender, EventArgs e)
    {
        int selIndx = ((RadioButtonList)DetailsView1.FindControl("rlstActivityTimeTo")).SelectedIndex;
        TextBox txtActivityTo = DetailsView1.FindControl("TxtActivityTo") as TextBox;
        switch (selIndx)
        {
            case 0:
                txtActivityTo.Enabled = false;
                break;
            case 1:
                txtActivityTo.Enabled = true;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// TxtSite is enabled only when a SupportMultiServers row exists with value "1"; a missing row
    /// or any other value disables it. Because this runs on every load, before postback events,
    /// RowUpdating always sees the current setting.
    /// </summary>
    protected void DetailsView1_Load(object sender, EventArgs e)
    {

        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        try
        {
            conn.Open();
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = conn;
            cmd.CommandText = "Select * from [Settings] where [Setting]='SupportMultiServers'";
            OleDbDataReader dr = cmd.ExecuteReader();
            TextBox txtSite = DetailsView1.FindControl("TxtSite") as TextBox;
            if (dr.Read())
            {
                if (dr["Value"].ToString() == "1")
                {
                    txtSite.Enabled = true;
                }
                else
                {
                    txtSite.Enabled = false;
                }
            }
            else
            {
                txtSite.Enabled = false;
            }
        }
        finally
        {
            conn.Close();
        }
    }
}
