/*
 * Adds a printer or copier device through a DetailsView whose price rows are built at run time
 * from the PrinterTypes table. OnInit creates one price box per printer type so posted prices can
 * be read back. Page_Load redirects visitors without the Admin cookie and sets which inputs are
 * enabled. DetailsView1_ItemInserting validates, checks duplicates, rewrites Permissions, inserts
 * through SqlDataSource1, writes Prices and redirects to Devices.aspx. Printer lists and ports
 * come from the Windows spooler through winspool calls that share the handle and buffer fields
 * declared here.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Net;
using System.Net.Sockets;
using System.Drawing;
using System.Xml.XPath;
using Extendedtextbox;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using xListControls;

public class DeviceViewInsert : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Controls declared by the page markup. The three data sources get their connection string in
    /// Page_Load, and SqlDataSource1 carries the device insert.
    /// </summary>
    protected DetailsView DetailsView1;
    protected SqlDataSource SqlDataSource1;
    protected SqlDataSource SqlDataSource2;
    protected SqlDataSource SqlDataSource3;
    protected HtmlForm form1;

    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    protected HttpApplication ApplicationInstance
    {
        get
        {
            return Context.ApplicationInstance;
        }
    }

       
    /// <summary>
    /// Runs on every request, first load and postback alike. The enable and visibility helpers run
    /// here so the form follows the current selections before any event handler reads it.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        
        // The connection strings are set before the redirect check and before any data binding, so
        // every data source uses DBConnection's database.
        SqlDataSource1.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource2.ConnectionString = DBConnection.ConnectionString;
        SqlDataSource3.ConnectionString = DBConnection.ConnectionString;

        // Only the cookie's presence is checked, not its value. Response.Redirect with true ends
        // the response, so nothing below runs for a visitor without the cookie.
        if (Request.Cookies["Admin"] == null)
        {
            Response.Redirect("default.aspx", true);
        }

        ChangeEnabledPrinterText();
        CheckActivityFrom();
        CheckActivityTo();

    }

    /// <summary>
    /// The price fields are added before base.OnInit so they exist on every request before view
    /// state and posted data are loaded. Without them, ItemInserting could not find the txtPrice
    /// boxes.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        
        InitDeviceDetailsView();
        base.OnInit(e);
    }


    /// <summary>
    /// Adds one TemplateField per PrinterTypes row, in ID order, headed by that type's name. All
    /// three templates get the same control ID, so the price box is found under one ID in every
    /// mode.
    /// </summary>
    private void InitDeviceDetailsView()   // adding price per printer type
    {

        OleDbConnection conn = new OleDbConnection();
        conn.ConnectionString = DBConnection.ConnectionString;
        OleDbCommand cmd = new OleDbCommand();
       
        conn.Open();
        cmd.Connection = conn;

        string strSql = "SELECT * FROM [PrinterTypes] ORDER BY [ID]";
        cmd.CommandText = strSql;

        OleDbDataReader rd = cmd.ExecuteReader();

        while (rd.Read())
        {
            // For a printer type with ID 3 the box is "txtPrice3". ItemInserting builds the same
            // ID from the same table to read the typed price.
            string strPriceTextBoxID = "txtPrice" + rd["ID"].ToString();
            TemplateField col;
            col = new TemplateField();
            col.HeaderText = rd["PrinterType"].ToString();
            
           
            col.ItemTemplate = new GridVewDetailTemplate("", strPriceTextBoxID, false);
            col.EditItemTemplate = new GridVewDetailTemplate("", strPriceTextBoxID, false);
            col.InsertItemTemplate = new GridVewDetailTemplate("", strPriceTextBoxID, false);

            DetailsView1.Fields.Add(col);

        }
        rd.Close();
        conn.Close();

        // The command field is added after the price fields, so the Insert button comes after the
        // last price row.
        CommandField cmdf = new CommandField();
        cmdf.ShowInsertButton = true;
        cmdf.InsertText = "Insert";
        cmdf.ButtonType = ButtonType.Button;
        cmdf.ControlStyle.ForeColor = System.Drawing.Color.Black;
        DetailsView1.Fields.Add(cmdf);

    }

   
    /// <summary>
    /// Matches the spooler's level-1 printer record. InitPrinterInfo1 copies one record per printer
    /// out of the EnumPrinters buffer, stepping by this struct's size, so field order and types
    /// must stay as they are. CharSet.Auto agrees with the EnumPrinters import.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct PRINTER_INFO_1
    {
        public uint Flags;
        public String pDescription;
        public String pName;
        public String pComment;
    };

    /// <summary>
    /// Used only through Marshal.OffsetOf, to find where pPortName and pPrinterName sit in the
    /// level-2 buffer that GetPrinter fills. The fields must stay in the spooler's order or those
    /// offsets are wrong.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PRINTER_INFO_2
    {
        public String pServerName;
        public String pPrinterName;
        public String pShareName;
        public String pPortName;
        public String pDriverName;
        public String pComment;
        public String pLocation;
        public IntPtr pDevMode;
        public String pSepFile;
        public String pPrintProcessor;
        public String pDatatype;
        public String pParameters;
        public IntPtr pSecurityDescriptor;
        public UInt32 Attributes;
        public UInt32 Priority;
        public UInt32 DefaultPriority;
        public UInt32 StartTime;
        public UInt32 UntilTime;
        public UInt32 Status;
        public UInt32 cJobs;
        public UInt32 AveragePPM;
    };

    /// <summary>
    /// Spooler flags for EnumPrinters. This class passes only PRINTER_ENUM_NAME, together with a
    /// server name, in InitPrinterInfo1.
    /// </summary>
    [Flags]
    private enum PrinterEnumFlags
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
    /// <summary>
    /// Passed by reference to OpenPrinter in its default all-zero state: no data type, no device
    /// mode and no requested access.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PRINTER_DEFAULTS
    {
        public IntPtr pDatatype;
        public IntPtr pDevMode;
        public int DesiredAccess;
    }

    /// <summary>
    /// Shared by GetPrinterPort and GetPrinterName. Each opens a printer into it and closes it
    /// before returning, so their calls must not overlap.
    /// </summary>
    private IntPtr hPrinter = new IntPtr(0);      // The printer handle.
    /// <summary>
    /// InitPrinterInfo1 calls this twice: once with no buffer to learn the size, then with a buffer
    /// of that size.
    /// </summary>
    [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool EnumPrinters(PrinterEnumFlags Flags, string Name, uint Level, IntPtr pPrinterEnum, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);



    //   Open printer handle - Pass "winspool"         
    [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
    private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, ref PRINTER_DEFAULTS pd);

    //   GetPrinter - Change dwLevel parm to 2            
    [DllImport("winspool.Drv", EntryPoint = "GetPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
    private static extern bool GetPrinter(
    IntPtr hPrinter,
    int dwLevel,
    IntPtr pPrinter,
    int dwBuf,
    out int dwNeeded);

    /// <summary>
    /// Every successful OpenPrinter in this class is matched by ClosePrinter on each return or
    /// throw path.
    /// </summary>
    [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
    private static extern bool ClosePrinter(
    IntPtr hPrinter);
    private PRINTER_DEFAULTS PrinterValues = new PRINTER_DEFAULTS();
    private int lastError = 0;
    /// <summary>
    /// Set by the sizing GetPrinter call and used as the buffer size for the second call.
    /// </summary>
    private int nBytesNeeded = 0;
    private long nRet = 0;
    private int intError = 0;
    /// <summary>
    /// Holds the GetPrinter buffer only for one call; the buffer is freed before the method
    /// returns.
    /// </summary>
    private IntPtr ptrPrinterInfo = new IntPtr(0);
    private int nJunk = 0;
    private PRINTER_INFO_2 pinfo = new PRINTER_INFO_2();

    /// <summary>
    /// Returns the printer names to offer, sorted. An empty or missing ClusterName setting lists
    /// the printers installed on the web server. Otherwise every server named in the setting is
    /// enumerated, and each shared printer is opened to read its full name.
    /// </summary>
    protected ArrayList PopulateDropDownList() // for printers list in the new cluster
    {
        ArrayList listPrinters = new ArrayList();
        PRINTER_INFO_1[] Info1 = new PRINTER_INFO_1[1];


        string strServerName = "";

        { 
           OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
            try
            {
                conn.Open();

                // Get the user cluster name
                OleDbCommand cmd = conn.CreateCommand();
                // Reads the Settings row whose Setting is ClusterName; no row leaves the name
                // empty.
                cmd.CommandText = "SELECT [Value] FROM [" + "Settings" + "] WHERE [" + "Setting" + "]=" +  "'ClusterName'";
                OleDbDataReader readerSettings = cmd.ExecuteReader();

                if (readerSettings.Read())
                {
                    strServerName = readerSettings[0].ToString();
                }
                readerSettings.Close();
            }
            finally
            {
                conn.Close();
            }

            // If cluster name isn't exist then list local printers
            if (string.IsNullOrEmpty(strServerName))
            {
                // PrinterSettings.InstalledPrinters lists the printers known to this machine under
                // their installed names.
                foreach (string strPrinter in PrinterSettings.InstalledPrinters)
                {
                    listPrinters.Add(strPrinter);
                   
                }
            }
            else
            {
                // Retrieve the printers from the cluster
                if (strServerName.Contains(";"))
                {
                    // Several servers are separated by semicolons: "srv1;srv2" enumerates srv1,
                    // then srv2, and appends both lists before the sort.
                    foreach (string strServer in strServerName.Split(';'))
                    {
                        strServerName = strServer;

                        // Info1 starts with one empty entry and is replaced by a correctly sized
                        // array when enumeration succeeds. The loop runs to the returned count,
                        // not to the array length.
                        uint nEntriesRead = InitPrinterInfo1(ref Info1, strServerName);
                        for (int i = 0; i < nEntriesRead; i++)
                        {
                            // GetPrinterName returns an empty string for a printer it cannot open,
                            // so such a printer appears as a blank entry.
                            listPrinters.Add(GetPrinterName(Info1[i].pName));

                        }
                    }
                }
                else
                {
                   

                    uint nEntriesRead = InitPrinterInfo1(ref Info1, strServerName);
                    for (int i = 0; i < nEntriesRead; i++)
                    {
                        listPrinters.Add(GetPrinterName(Info1[i].pName));

                    }
                }
            }

        }
        // ArrayList.Sort uses the default comparer, so names from different servers are merged in
        // alphabetical order.
        listPrinters.Sort();
        return listPrinters;
    }


    /// <summary>
    /// Does the same lookup as PopulateDropDownList, for lists where leaving the printer unchosen
    /// is allowed.
    /// </summary>
    protected ArrayList PopulateDropDownListWithEmpty()   // for printers list in the new cluster
    {
        ArrayList listPrinters = new ArrayList();
        // The blank entry goes in first. An empty string sorts before any other name, so it stays
        // at the top after the sort below.
        listPrinters.Add(string.Empty);
        PRINTER_INFO_1[] Info1 = new PRINTER_INFO_1[1];


        string strServerName = "";

        // If the user cluster name is exist then list server cluster ponters only
        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        try
        {
            conn.Open();

            // Get the user cluster name
            OleDbCommand cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT [Value] FROM [" + "Settings" + "] WHERE [" + "Setting" + "]=" + "'ClusterName'";
            OleDbDataReader readerSettings = cmd.ExecuteReader();

            if (readerSettings.Read())
            {
                strServerName = readerSettings[0].ToString();
            }
            readerSettings.Close();
        }
        finally
        {
            conn.Close();
        }


        // If cluster name isn't exist then list local printers
        if (string.IsNullOrEmpty(strServerName))
        {
            foreach (string strPrinter in PrinterSettings.InstalledPrinters)
            {
                listPrinters.Add(strPrinter);

            }
        }
        else
        {
            // Retrieve the printers from the cluster
            if (strServerName.Contains(";"))
            {
                foreach (string strServer in strServerName.Split(';'))
                {
                    strServerName = strServer;

                    uint nEntriesRead = InitPrinterInfo1(ref Info1, strServerName);
                    for (int i = 0; i < nEntriesRead; i++)
                    {
                        listPrinters.Add(GetPrinterName(Info1[i].pName));

                    }
                }
            }
            else
            {
                
                uint nEntriesRead = InitPrinterInfo1(ref Info1, strServerName);
                for (int i = 0; i < nEntriesRead; i++)
                {
                    listPrinters.Add(GetPrinterName(Info1[i].pName));

                }
            }
        }

       
        listPrinters.Sort();
        return listPrinters;
    }
    /// <summary>
    /// Writes a script that calls alert with the message placed between single quotes. Every call
    /// registers under the same key, and a key is kept only once per request, so only the first
    /// alert of a request shows. Each caller returns right after raising one.
    /// </summary>
    private void Send_ClientAlert(string strMessage)
    {
        StringBuilder strScript = new StringBuilder(5);

        strScript.Append("<script language=\"JavaScript\">");
        strScript.Append("alert('");
        strScript.Append(strMessage);
        strScript.Append("');");
        strScript.Append("</script>");

        RegisterClientScriptBlock("showSaveMessage", strScript.ToString());
    }

    /// <summary>
    /// Runs when Insert is clicked. Validation refusals set e.Cancel and return before any row is
    /// written. On success the page redirects, which ends the response, so the DetailsView's own
    /// insert through its data source never follows the manual one below.
    /// </summary>
    protected void DetailsView1_ItemInserting(object sender, DetailsViewInsertEventArgs e)
    {
       

        // Numeric fields are read as typed; an empty box is passed on as an empty string.
        string strMaxPagesToConfirmation = ((Maskedtextbox)DetailsView1.FindControl("txtMaxPagesToConfirm")).Text;
        string strMaxPagesToChangePrinter = ((Maskedtextbox)DetailsView1.FindControl("txtMaxPagesToChangePrinter")).Text;
        string strForceBillCode = ((Maskedtextbox)DetailsView1.FindControl("txtForceBillCode")).Text;
        string strPrinterBudgetUnit = ((TextBox)DetailsView1.FindControl("txtPrinterBudgetUnit")).Text;
        string strFixedMonthlyRentalCost = ((TextBox)DetailsView1.FindControl("txtFixedMonthlyRentalCost")).Text;



        // bool.ToString gives "True" or "False", so a checked box stores "1" and an unchecked one
        // "0".
        string CountPsPcl = (((CheckBox)DetailsView1.FindControl("chkCountPsPcl")).Checked.ToString() == "True") ? "1" : "0";
        string SupportFtpMail = (((CheckBox)DetailsView1.FindControl("chkSupportFtpMail")).Checked.ToString() == "True") ? "1" : "0";
        string SnmpCounter = (((CheckBox)DetailsView1.FindControl("chkSnmpCounter")).Checked.ToString() == "True") ? "1" : "0";
        string DeleteJobOnError = (((CheckBox)DetailsView1.FindControl("chkDeleteJobOnError")).Checked.ToString() == "True") ? "1" : "0";
        string SupportDuplex = (((CheckBox)DetailsView1.FindControl("chkSupportDuplex")).Checked.ToString() == "True") ? "1" : "0";
        string OpenCopier = (((CheckBox)DetailsView1.FindControl("chkOpenCopier")).Checked.ToString() == "True") ? "1" : "0";
        
        string PortName = ((TextBox)DetailsView1.FindControl("TxtPortName")).Text.ToString();
        string TouchScreen = (((CheckBox)DetailsView1.FindControl("chkTouchScreen")).Checked.ToString() == "True") ? "1" : "0";
        
        if (PortName.Contains("IP_"))
        {
            PortName = PortName.Substring(PortName.IndexOf('_') + 1);
        }
        string AdjustCopy = ((TextBox)DetailsView1.FindControl("txtAdjustCopy")).Text;
        string strIPAddress = "";

        string TimeOutCopy = ((Maskedtextbox)DetailsView1.FindControl("txtTimeOutCopy")).Text;

        // An empty timeout skips the check. Otherwise the value must lie from 0 to 255, so 255
        // passes and 256 is refused.
        if (TimeOutCopy != "")
        {
            int time = Convert.ToInt32(TimeOutCopy);
            if (time < 0 || time > 255)
            {
                Send_ClientAlert("Time out copy must be between 0-255");
                e.Cancel = true;
                return;

            }
        }

        // An ArgumentException raised while reading the IP address box becomes an alert and
        // cancels the insert.
        try
        {
            strIPAddress = ((Maskedtextbox)DetailsView1.FindControl("txtIPAddress")).Text;
        }
        catch (ArgumentException ae)
        {
            Send_ClientAlert(ae.Message);
            e.Cancel = true;
            return;
        }
        
        // ddlCopyPrint's value decides where the printer name comes from. "1" uses the typed
        // copier name, which must not be blank; any other value keeps the selected spooler
        // printer.
        string PrinterName = ((DropDownList)DetailsView1.FindControl("ddlPrinters")).SelectedValue.ToString();
       
        
        string CopyPrint = ((DropDownList)DetailsView1.FindControl("ddlCopyPrint")).SelectedValue.ToString();

        if (CopyPrint == "1")
        {
            PrinterName = ((TextBox)DetailsView1.FindControl("TxtCopierName")).Text.ToString();
            if (PrinterName.Trim() == "")
            {
                Send_ClientAlert("Copier Name must be defined.");
                e.Cancel = true;
                return;
            }
        }
            // The default print copy is stored as the selected radio index only for value "2", and
            // is "0" otherwise. With no option selected, the index is -1.
            string defaultPrintCopy = "0";
            if (CopyPrint == "2")
                defaultPrintCopy = ((RadioButtonList)DetailsView1.FindControl("rlstDefaultPrintCopy")).SelectedIndex.ToString();
            
        
            //Check if the device alread exist
            OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
            try
            {
                int cnt = -1;
                // The first query looks for an existing device at the same IP address. Its
                // parameter is replaced whenever the query switches to counting by printer name.
                string strSql = "SELECT [Printer] FROM [Devices] WHERE [IPAddress]=?";
                conn.Open();
                OleDbCommand cmd = new OleDbCommand(strSql, conn);
                cmd.Parameters.AddWithValue("@IPAddress", strIPAddress);
                if (strIPAddress.Equals("0.0.0.0"))
                {
                    strSql = "SELECT Count([Printer]) FROM [Devices] WHERE [Printer]=?";
                    cmd.CommandText = strSql;
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@Printer", PrinterName);
                    cnt = (int)cmd.ExecuteScalar();
                    if (cnt != 0)
                    {
                        Send_ClientAlert("The " + PrinterName + " printer already exist.");
                        e.Cancel = true;
                        return;
                    }
                }
                else
                {
                    // A device already at this address is accepted only when the spooler reports
                    // the same port for its printer and for the new one. In that case insertion
                    // continues.
                    OleDbDataReader rd = cmd.ExecuteReader();
                    if (rd.Read())
                    {
                        if (!IsSamePrinterPort(rd["Printer"].ToString(), PrinterName))
                        {
                            Send_ClientAlert("The " + PrinterName + " has different port.");
                            e.Cancel = true;
                            return;
                        }
                        else
                            rd.Close();
                    }
                    else
                    {
                        // No device is at this address, so the printer name alone must be unused.
                        rd.Close();
                        strSql = "SELECT Count([Printer]) FROM [Devices] WHERE [Printer]=?";
                        cmd.CommandText = strSql;
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@Printer", PrinterName);
                        cnt = (int)cmd.ExecuteScalar();
                        if (cnt != 0)
                        {
                            Send_ClientAlert("The " + PrinterName + " printer already exist.");
                            e.Cancel = true;
                            return;
                        }
                    }
                }

                // Once past the checks, the Permissions rows for this printer name are replaced by
                // the users in lstUsers. This happens before SqlDataSource1 inserts the device
                // below.
                strSql = "SELECT Count([PrinterName]) FROM [Permissions] WHERE [PrinterName]=?";

                cmd.CommandText = strSql;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@PrinterName", PrinterName);
                cnt = (int)cmd.ExecuteScalar();

                if (cnt > 0)
                {
                    strSql = "DELETE FROM [Permissions] WHERE [PrinterName]=?";

                    cmd.CommandText = strSql;
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@PrinterName", PrinterName);
                    cmd.ExecuteNonQuery();
                }

                // Insert the users
                xListBox lstBox = (xListBox)DetailsView1.FindControl("lstUsers");

                // One row is written per list item, using the item's value. An empty list leaves
                // the printer with no Permissions rows.
                foreach (ListItem item in lstBox.Items)
                {
                    strSql = "INSERT INTO [Permissions] (PrinterName, UserName) VALUES(?, ?)";

                    cmd.CommandText = strSql;
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@PrinterName", PrinterName);
                    cmd.Parameters.AddWithValue("@UserName", item.Value.ToString());
                    cmd.ExecuteScalar();
                }

            }
            finally
            {
                conn.Close();
            }
        
        


        // These fields are read after the duplicate checks, so a refused insert never reaches
        // them.
        string Location = ((TextBox)DetailsView1.FindControl("txtLocation")).Text;
        string Description = ((TextBox)DetailsView1.FindControl("txtDescription")).Text;
        string AlternatePrinter = ((DropDownList)DetailsView1.FindControl("ddlAlternatePrinters")).SelectedValue.ToString();
        string HeavyDutyPrinter = ((DropDownList)DetailsView1.FindControl("ddlHeavyDutyPrinters")).SelectedValue.ToString();
        string PrinterType = ((DropDownList)DetailsView1.FindControl("ddlPrinterTypes")).SelectedValue.ToString();
        // Radio selections are stored as their index, and no selection gives "-1".
        string DefaultPermission = ((RadioButtonList)DetailsView1.FindControl("rlstPermissions")).SelectedIndex.ToString();
        string ActiveTimeFrom = ((RadioButtonList)DetailsView1.FindControl("rlstActivityTimeFrom")).SelectedIndex.ToString();
        string ActiveTimeTo = ((RadioButtonList)DetailsView1.FindControl("rlstActivityTimeTo")).SelectedIndex.ToString();
        string TimeFrom = "";
        string TimeTo = "";
        string Site = "";
        // Times are stored only when the second option of each activity list is chosen, which is
        // when CheckActivityFrom and CheckActivityTo enable the boxes. Otherwise an empty string
        // is passed.
        if (ActiveTimeFrom == "1")
            TimeFrom = ((TextBox)DetailsView1.FindControl("TxtActivityFrom")).Text;
        if (ActiveTimeTo == "1")
            TimeTo = ((TextBox)DetailsView1.FindControl("TxtActivityTo")).Text;
        // DetailsView1_Load enables TxtSite only when SupportMultiServers is "1", so Site stays
        // empty otherwise.
        if (((TextBox)DetailsView1.FindControl("TxtSite")).Enabled == true)
        {
            Site = ((TextBox)DetailsView1.FindControl("TxtSite")).Text.ToString();
        }

        // Parameters are added by name as strings on each insert, for SqlDataSource1's insert
        // command.
        SqlDataSource1.InsertParameters.Add("Location", Location);
        SqlDataSource1.InsertParameters.Add("Description", Description);
        SqlDataSource1.InsertParameters.Add("IPAddress", strIPAddress);
        SqlDataSource1.InsertParameters.Add("Printer", PrinterName);
        SqlDataSource1.InsertParameters.Add("PrinterPort", PortName);
        SqlDataSource1.InsertParameters.Add("AlternatePrinter", AlternatePrinter);
        SqlDataSource1.InsertParameters.Add("HeavyDutyPrinter", HeavyDutyPrinter);
        SqlDataSource1.InsertParameters.Add("PrinterType", PrinterType);
        SqlDataSource1.InsertParameters.Add("CopyPrint", CopyPrint);
        SqlDataSource1.InsertParameters.Add("DefaultPermission", DefaultPermission);
        SqlDataSource1.InsertParameters.Add("MaxPagesToConfirm", strMaxPagesToConfirmation);
        SqlDataSource1.InsertParameters.Add("MaxPagesToChangePrinter", strMaxPagesToChangePrinter);
        SqlDataSource1.InsertParameters.Add("ForceBillCode", strForceBillCode);
        SqlDataSource1.InsertParameters.Add("CountPsPcl", CountPsPcl);
        SqlDataSource1.InsertParameters.Add("SupportDuplex", SupportDuplex);
        SqlDataSource1.InsertParameters.Add("SupportFtpMail", SupportFtpMail);
        SqlDataSource1.InsertParameters.Add("SnmpCounter", SnmpCounter);
        SqlDataSource1.InsertParameters.Add("DeleteJobOnError", DeleteJobOnError);
        SqlDataSource1.InsertParameters.Add("OpenCopier", OpenCopier);
        SqlDataSource1.InsertParameters.Add("PrinterBudgetUnit", strPrinterBudgetUnit);
        SqlDataSource1.InsertParameters.Add("FixedMonthlyRentalCost", strFixedMonthlyRentalCost);
        SqlDataSource1.InsertParameters.Add("AdjustCopy", AdjustCopy);
        SqlDataSource1.InsertParameters.Add("DefaultPrintCopy", defaultPrintCopy);

        SqlDataSource1.InsertParameters.Add("ActiveFromTime", TimeFrom);
        SqlDataSource1.InsertParameters.Add("ActiveToTime", TimeTo);
        SqlDataSource1.InsertParameters.Add("TimeOutCopy", TimeOutCopy);
        SqlDataSource1.InsertParameters.Add("Site", Site);
        // The touch screen checkbox is stored under the HVersion parameter.
        SqlDataSource1.InsertParameters.Add("HVersion", TouchScreen);

        // Inserts the device row. An exception here ends the handler before any price is written.
        SqlDataSource1.Insert();

        //Insert prices
        OleDbConnection priceConn = new OleDbConnection(DBConnection.ConnectionString);
        try
        {
            priceConn.Open();
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = priceConn;
            // Stays 0 if the query below finds no row.
            int DeviceID = new int();
            
            // The new device is found again by IP address, printer and type, and the first
            // matching row gives its ID.
            cmd.CommandText = "SELECT * FROM [Devices] WHERE IPAddress=? AND [Printer]=? AND [PrinterType]=?";
            cmd.Parameters.AddWithValue("@IPAddress", strIPAddress);
            cmd.Parameters.AddWithValue("@Printer", PrinterName);
            cmd.Parameters.AddWithValue("@PrinterType", Convert.ToInt32(PrinterType));
            OleDbDataReader rd = cmd.ExecuteReader();
            if (rd.Read())
            {
                DeviceID = Convert.ToInt32(rd["ID"].ToString());
            }
            rd.Close();

           string strPrinterTypesSql = "SELECT * FROM [PrinterTypes] ORDER BY [ID]";
            OleDbCommand cmdPrinterType = new OleDbCommand(strPrinterTypesSql, priceConn);
            rd = cmdPrinterType.ExecuteReader();

            // Walks the printer types in the same ID order OnInit used and reads each type's
            // txtPrice box.
            while (rd.Read())
            {
                string price = ((TextBox)DetailsView1.FindControl("txtPrice" + rd["ID"].ToString())).Text;

                OleDbCommand selectCMD = new OleDbCommand();
                selectCMD.Connection = priceConn;
                selectCMD.CommandText = "SELECT * FROM [Prices] WHERE [DeviceID]=? AND [TypeID]=?";
                selectCMD.Parameters.AddWithValue("@DeviceID", DeviceID);
                selectCMD.Parameters.AddWithValue("@TypeID", rd["ID"]);
                OleDbCommand updCMD = new OleDbCommand();
                updCMD.Connection = priceConn;
                OleDbDataReader priceReader = selectCMD.ExecuteReader();
                // An existing Prices row for this device and type is updated; otherwise one is
                // inserted. Prices are parsed with the invariant culture, so "12.5" means 12.5
                // whatever the server's culture.
                if (priceReader.Read())
                {
                    updCMD.CommandText = "UPDATE [Prices] SET [Price]=? WHERE [DeviceID]=? AND [TypeID]=?";
                    updCMD.Parameters.AddWithValue("@Price", Convert.ToDecimal(price, CultureInfo.InvariantCulture));
                    updCMD.Parameters.AddWithValue("@DeviceID", DeviceID);
                    updCMD.Parameters.AddWithValue("@TypeID", rd["ID"]);

                    updCMD.ExecuteNonQuery();
                }
                else
                {
                    // Only the insert path turns an empty price into 0.
                    if (price == "")
                        price = "0";
                    updCMD.CommandText = "INSERT INTO [Prices] ([DeviceID],[TypeID],[Price]) VALUES ( ?,?,?)";
                    updCMD.Parameters.AddWithValue("@DeviceID", DeviceID);
                    updCMD.Parameters.AddWithValue("@TypeID", rd["ID"]);
                    updCMD.Parameters.AddWithValue("@Price", Convert.ToDecimal(price, CultureInfo.InvariantCulture));
                        
                    updCMD.ExecuteNonQuery();
                }
                priceReader.Close();
            }
            rd.Close(); 
            
            priceConn.Close();
        }
        catch (Exception)
        {
            // A failure while writing prices leaves the device row in place, shows this alert and
            // cancels. Neither the redirect below nor the DetailsView's own insert then runs.
            Send_ClientAlert("The device was added but its prices were not saved.");
            e.Cancel = true;
        }
        finally
        {
            priceConn.Close();
        }


       // For every device except a copier (CopyPrint "1"), ChangePrintProcUDP sends its message
       // for this printer with "Sentinel" and "RAW". This happens whether or not the prices were
       // saved.
       if(CopyPrint != "1" )
            ChangePrintProcUDP(PrinterName, "Sentinel", "RAW");
    
        // The redirect happens only on success. A cancelled insert stays on the page, so its alert
        // shows.
        if (!e.Cancel)
            Response.Redirect("Devices.aspx");

    }

    /// <summary>
    /// Returns the spooler's port name for a printer, or an empty string when the printer cannot be
    /// opened or read. If the sizing call reports zero bytes, the printer is closed and an
    /// exception is thrown.
    /// </summary>
    protected string GetPrinterPort(string strPrinterName)
    {
        string strPort = "";
        int n = Convert.ToInt32(OpenPrinter(strPrinterName, out hPrinter, ref PrinterValues));
        if (n == 0)
        {
            lastError = Marshal.GetLastWin32Error();

            return strPort;
        }

        // This first call passes no buffer, so it only reports the needed size in nBytesNeeded.
        GetPrinter(hPrinter, 2, IntPtr.Zero, 0, out nBytesNeeded);

        if (nBytesNeeded <= 0)
        {
            ClosePrinter(hPrinter);
            throw new Exception("Unable to allocate memory");
        }

        // The level-2 record and the strings it points to all live in this buffer. It must stay
        // allocated until the port name has been copied out.
        ptrPrinterInfo = Marshal.AllocHGlobal(nBytesNeeded);

        n = Convert.ToInt32(GetPrinter(hPrinter, 2, ptrPrinterInfo, nBytesNeeded, out nJunk));
        if (n == 0)
        {
            lastError = Marshal.GetLastWin32Error();
            Marshal.FreeHGlobal(ptrPrinterInfo);
            ClosePrinter(hPrinter);
            return strPort;
        }

        // GetPrinterA's strings are ANSI, which the structure's LPTStr fields would read as Unicode on Windows
        pinfo.pPortName = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(ptrPrinterInfo, (int)Marshal.OffsetOf(typeof(PRINTER_INFO_2), "pPortName")));
        strPort = pinfo.pPortName;
        Marshal.FreeHGlobal(ptrPrinterInfo);

        ClosePrinter(hPrinter);
        return strPort;
       
    }

    /// <summary>
    /// True when the spooler reports equal port names for both printers. A printer that cannot be
    /// opened gives an empty port, so two unreadable printers compare as equal.
    /// </summary>
    protected bool IsSamePrinterPort(string strPrinterName, string strNewPrinterName)
    {
        bool bRet;

        string strPrinterPort = GetPrinterPort(strPrinterName);
        string strNewPrinterPort = GetPrinterPort(strNewPrinterName);

        bRet = (strPrinterPort == strNewPrinterPort);

        return bRet;
    
    }

    /// <summary>
    /// Sends one UDP datagram, with no reply awaited, to port 7001 on this host's first DNS
    /// address. For ("HP1", "Sentinel", "RAW") the text is "cmd02:HP1;Sentinel;RAW". The text is
    /// ASCII-encoded, so any non-ASCII character becomes "?".
    /// </summary>
    protected void ChangePrintProcUDP(string strPrinterName, string strPrintProcessor, string strDataType)
    {
        String sendString = "cmd02:" + strPrinterName + ";" + strPrintProcessor + ";" + strDataType;
        string sHostAddress = Dns.GetHostByName(Dns.GetHostName()).AddressList.GetValue(0).ToString();
        IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Parse(sHostAddress), 7001);
        UdpClient udpClient = new UdpClient();

        Byte[] sendBytes = Encoding.ASCII.GetBytes(sendString);

        udpClient.Send(sendBytes, sendBytes.Length, RemoteIpEndPoint);
        udpClient.Close();

    }

    /// <summary>
    /// When a printer is chosen, lstUsers is refilled with the user names already permitted on it,
    /// sorted. The port box is then filled from the spooler, with an "IP_" prefix stripped as
    /// ItemInserting does.
    /// </summary>
    protected void ddlPrinters_SelectedIndexChanged(object sender, EventArgs e)
    {
        
        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        try
        {
            string strSQL = "SELECT [UserName] FROM [Permissions] WHERE [PrinterName]=? ORDER BY UserName";
            conn.Open();

            OleDbCommand cmd = new OleDbCommand(strSQL, conn);
            cmd.Parameters.AddWithValue("@PrinterName", ((DropDownList)sender).SelectedValue.ToString());
            OleDbDataReader rd = cmd.ExecuteReader();
            xListBox lb = DetailsView1.FindControl("lstUsers") as xListBox;
            // The list is cleared first, so users picked for the previously chosen printer are
            // dropped.
            lb.Items.Clear();

            

            while (rd.Read())
            {
                ListItem li = new ListItem();
                li.Text = rd["UserName"].ToString();
                li.Value = rd["UserName"].ToString();
                lb.Items.Add(li);
            }
            rd.Close();
            string port = GetPrinterPort(((DropDownList)sender).SelectedValue.ToString());
            if (port.Contains("IP_"))
            {
                port = port.Substring(port.IndexOf('_') + 1);
            }
            TextBox txtPortName = DetailsView1.FindControl("TxtPortName") as TextBox;
            txtPortName.Text = port;
        }
        finally
        {
            conn.Close();
        }
        
    }

    /// <summary>
    /// In insert mode, a click on the user list calls the page's enableRmvButton script.
    /// </summary>
    protected void DetailsView1_ItemCreated(object sender, EventArgs e)
    {
        
        if (DetailsView1.CurrentMode == DetailsViewMode.Insert)
        {
            xListControls.xListBox lb = DetailsView1.FindControl("lstUsers") as xListControls.xListBox;
            lb.Attributes.Add("onclick", "javascript:enableRmvButton();");
            
            
        }
    }

    /// <summary>
    /// Cancel leaves for Devices.aspx instead of switching mode.
    /// </summary>
    protected void DetailsView1_ModeChanging(object sender, DetailsViewModeEventArgs e)
    {
        if (e.CancelingEdit)
        {
            Response.Redirect("Devices.aspx");
        }
    }

    /// <summary>
    /// Registers every ddlUsers entry as an allowed posted value of lstUsers, because event
    /// validation accepts only registered values. Registration is allowed only during rendering, so
    /// it happens here. The item's text is what gets registered, so a posted list value must equal
    /// some entry's text.
    /// </summary>
    protected override void Render(HtmlTextWriter writer)
    {
        xListControls.xListBox lstUsers = DetailsView1.FindControl("lstUsers") as xListControls.xListBox;
        DropDownList ddlUsers = DetailsView1.FindControl("ddlUsers") as DropDownList;
        foreach (ListItem item in ddlUsers.Items)
        {
            this.Page.ClientScript.RegisterForEventValidation(lstUsers.UniqueID, item.Text.ToString());
        }
        base.Render(writer);
    }

    /// <summary>
    /// Fills Info1 with the printers shared by the named server and returns how many were read. The
    /// name is given without backslashes, so "srv1" becomes "\\srv1". Info1 is replaced only when
    /// the second call succeeds.
    /// </summary>
    private uint InitPrinterInfo1(ref PRINTER_INFO_1[] Info1, string Serv)
    {
        uint pcbNeeded = 0;
        uint pcReturned = 0;


        bool bRet = EnumPrinters(PrinterEnumFlags.PRINTER_ENUM_NAME, @"\\" + Serv, 1, new IntPtr(0), 0, ref pcbNeeded, ref pcReturned);

        // The size reported by the first call sets the size of the buffer that the second call
        // fills.
        IntPtr pAddr = Marshal.AllocHGlobal((int)pcbNeeded);
        bRet = EnumPrinters(PrinterEnumFlags.PRINTER_ENUM_NAME, @"\\" + Serv, 1, pAddr, pcbNeeded, ref pcbNeeded, ref pcReturned);
        if (bRet)
        {
            Info1 = new PRINTER_INFO_1[pcReturned];
            Int64 pInt = pAddr.ToInt64();
            for (int i = 0; i < pcReturned; i++)
            {
                Info1[i] = (PRINTER_INFO_1)Marshal.PtrToStructure(new IntPtr(pInt), typeof(PRINTER_INFO_1));
                // The records lie back to back, one struct size apart. Their string fields point
                // further into the same buffer, which is why each record is copied out before the
                // buffer is freed.
                pInt += Marshal.SizeOf(typeof(PRINTER_INFO_1));
            }
        }
        Marshal.FreeHGlobal(pAddr);
        return pcReturned;
    }



    /// <summary>
    /// Opens a printer by the name EnumPrinters gave and returns the printer name from its level-2
    /// record. Returns an empty string when the printer cannot be opened or read.
    /// </summary>
    protected string GetPrinterName(string strPrinterShare)
    {
        string strPrinterName = "";
        int n = Convert.ToInt32(OpenPrinter(strPrinterShare, out hPrinter, ref PrinterValues));
        if (n == 0)
        {
            lastError = Marshal.GetLastWin32Error();
            
            return strPrinterName;
        }

        GetPrinter(hPrinter, 2, IntPtr.Zero, 0, out nBytesNeeded);

        if (nBytesNeeded <= 0)
        {
            ClosePrinter(hPrinter);
            throw new Exception("Unable to allocate memory");
        }

        ptrPrinterInfo = Marshal.AllocHGlobal(nBytesNeeded);

        n = Convert.ToInt32(GetPrinter(hPrinter, 2, ptrPrinterInfo, nBytesNeeded, out nJunk));
        if (n == 0)
        {
            lastError = Marshal.GetLastWin32Error();
            Marshal.FreeHGlobal(ptrPrinterInfo);
            ClosePrinter(hPrinter);
            return strPrinterName;
        }

        // GetPrinterA's strings are ANSI, which the structure's LPTStr fields would read as Unicode on Windows
        pinfo.pPrinterName = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(ptrPrinterInfo, (int)Marshal.OffsetOf(typeof(PRINTER_INFO_2), "pPrinterName")));
        strPrinterName = pinfo.pPrinterName;
        Marshal.FreeHGlobal(ptrPrinterInfo);

        ClosePrinter(hPrinter);

        return strPrinterName;
    }




    protected void ddlCopyPrint_SelectedIndexChanged(object sender, EventArgs e)
    {
        ChangeEnabledPrinterText();
    }

    /// <summary>
    /// Sets which inputs apply to each ddlCopyPrint position: 0 uses the printer list, 1 the copier
    /// name box, and 2 the printer list plus the default print copy choice. ItemInserting compares
    /// the list's value with "1" and "2", so each item's value must equal its position.
    /// </summary>
    private void ChangeEnabledPrinterText()
    {
        int index = ((DropDownList)DetailsView1.FindControl("ddlCopyPrint")).SelectedIndex;
        
        DropDownList ddlPrinters = DetailsView1.FindControl("ddlPrinters") as DropDownList;
        TextBox txtCopierName = DetailsView1.FindControl("TxtCopierName") as TextBox;
        RadioButtonList radDefaultPrintCopy = DetailsView1.FindControl("rlstDefaultPrintCopy") as RadioButtonList;
        Label lblDefPrintCopy = DetailsView1.FindControl("lblDefPrintCopy") as Label;

        // Any other index, such as -1 with nothing selected, changes nothing.
        switch (index)
        {
            case 0:
                ddlPrinters.Enabled = true;
                txtCopierName.Enabled = false;
                radDefaultPrintCopy.Visible = false;
                lblDefPrintCopy.Visible = false;
                break;
            case 1:
                ddlPrinters.Enabled = false;
                txtCopierName.Enabled = true;
                radDefaultPrintCopy.Visible = false;
                lblDefPrintCopy.Visible = false;
                break;
            case 2:
                ddlPrinters.Enabled = true;
                txtCopierName.Enabled = false;
                radDefaultPrintCopy.Visible = true;
                lblDefPrintCopy.Visible = true;
                break;
        }
    }

    protected void ddlAlternatePrinters_SelectedIndexChanged(object sender, EventArgs e)
    {

    }

    protected void DetailsView1_PageIndexChanging(object sender, DetailsViewPageEventArgs e)
    {
      
    }

    /// <summary>
    /// Position 0 disables the from-time box and position 1 enables it; any other index leaves the
    /// box as it was. ItemInserting reads that box only at position 1.
    /// </summary>
    private void CheckActivityFrom()
    {
        int index = ((RadioButtonList)DetailsView1.FindControl("rlstActivityTimeFrom")).SelectedIndex;
      
        TextBox tbxActivityFrom = DetailsView1.FindControl("TxtActivityFrom") as TextBox;
        
        switch (index)
        {
            case 0:
                tbxActivityFrom.Enabled = false;
                break;
            case 1:
                tbxActivityFrom.Enabled = true;
                break;
        }
    }

    /// <summary>
    /// Applies the same rule to the to-time box.
    /// </summary>
    private void CheckActivityTo()
    {
        int index = ((RadioButtonList)DetailsView1.FindControl("rlstActivityTimeTo")).SelectedIndex;

        TextBox tbxActivityTo = DetailsView1.FindControl("TxtActivityTo") as TextBox;

        switch (index)
        {
            case 0:
                tbxActivityTo.Enabled = false;
                break;
            case 1:
                tbxActivityTo.Enabled = true;
                break;
        }
    }

    protected void rlstActivityTimeFrom_SelectedIndexChanged(object sender, EventArgs e)
    {
        CheckActivityFrom();
    }
    protected void rlstActivityTimeTo_SelectedIndexChanged(object sender, EventArgs e)
    {
        CheckActivityTo();
    }
    /// <summary>
    /// Sets TxtSite's enabled state from the SupportMultiServers setting each time the view loads.
    /// A value of "1" enables it; any other value, or a missing row, disables it.
    /// </summary>
    protected void DetailsView1_Load(object sender, EventArgs e)
    {
        OleDbConnection conn = new OleDbConnection(DBConnection.ConnectionString);
        conn.Open();
        OleDbCommand command = new OleDbCommand();
        command.Connection = conn;
        command.CommandText = "Select * from [Settings] where [Setting]='SupportMultiServers'";
        OleDbDataReader rd = command.ExecuteReader();
        TextBox txtSite = DetailsView1.FindControl("TxtSite") as TextBox;
        if (rd.Read())
        {
            if (rd["Value"].ToString() == "1")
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
        conn.Close();
    }
    
}
