/*
 * Shows an administrator a sortable, pageable grid of print queues. Page_Load sends visitors
 * without the Admin cookie away and reads the ClusterName setting from the database. It then
 * either enumerates printers on this machine at level 2, or enumerates each named server at level
 * 1, through the winspool P/Invoke declarations. Each printer becomes a DataTable row, with a
 * Device value looked up in the Devices table, and the rows are bound to gvPrinters through a
 * DataView. The sorting and paging handlers reuse that DataView, so they depend on Page_Load
 * having bound it earlier in the same request, and the sort order travels between requests in the
 * hdnSort hidden field.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.OleDb;
using System.Configuration;
using System.Runtime.InteropServices;
using System.DirectoryServices;

public partial class Printers : System.Web.UI.Page
{
    // Structure and API declarions:
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct PRINTER_DEFAULTS
    {
        /// <summary>
        /// Mirrors the native PRINTER_DEFAULTS, which OpenPrinter reads by layout, so the field
        /// order and types must stay as they are. The PrinterValues instance is never filled in, so
        /// all three fields are passed as zero.
        /// </summary>
        public IntPtr pDatatype;
        public IntPtr pDevMode;
        public int DesiredAccess;
    }

    /// <summary>
    /// Managed copy of the level 1 record EnumPrinters writes. The records sit back to back in the
    /// buffer and InitPrinterInfo1 steps through them by Marshal.SizeOf of this struct, so any
    /// change to field order or types breaks that stepping.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct PRINTER_INFO_1
    {
        public uint Flags;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pDescription;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pComment;
    }

    /// <summary>
    /// Managed copy of the level 2 record. InitPrinterInfo2 steps through the EnumPrinters buffer
    /// by its size, and GetPrinterName takes the offset of pPrinterName from it. With CharSet.Auto
    /// the LPTStr fields are read as Unicode text, while the IntPtr fields are kept as raw pointers
    /// and never followed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct PRINTER_INFO_2
    {
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pServerName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pPrinterName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pShareName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pPortName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pDriverName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pComment;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pLocation;
        public IntPtr pDevMode;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pSepFile;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pPrintProcessor;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pDatatype;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pParameters;
        public IntPtr pSecurityDescriptor;
        public uint Attributes;
        public uint Priority;
        public uint DefaultPriority;
        public uint StartTime;
        public uint UntilTime;
        public uint Status;
        public uint cJobs;
        public uint AveragePPM;

    }//PRINTER_INFO_2;


    /// <summary>
    /// Bit values for the Flags argument of EnumPrinters, combined with | as the Flags attribute
    /// allows. PRINTER_ENUM_CONNECTIONS and PRINTER_ENUM_FAVORITE share one value, so either name
    /// sets the same bit.
    /// </summary>
    [Flags]
    enum PrinterEnumFlags : int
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
        PRINTER_ENUM_HIDE = 0x01000000,
    }

    //http://msdn.microsoft.com/en-us/library/dd183487%28VS.85%29.aspx
    const uint PRINTER_STATUS_PAUSED = 0x00000001;
    const uint PRINTER_STATUS_ERROR = 0x00000002;
    const uint PRINTER_STATUS_PENDING_DELETION = 0x00000004;
    const uint PRINTER_STATUS_PAPER_JAM = 0x00000008;
    const uint PRINTER_STATUS_PAPER_OUT = 0x00000010;
    const uint PRINTER_STATUS_MANUAL_FEED = 0x00000020;
    const uint PRINTER_STATUS_PAPER_PROBLEM = 0x00000040;
    const uint PRINTER_STATUS_OFFLINE = 0x00000080;
    const uint PRINTER_STATUS_IO_ACTIVE = 0x00000100;
    const uint PRINTER_STATUS_BUSY = 0x00000200;
    const uint PRINTER_STATUS_PRINTING = 0x00000400;
    const uint PRINTER_STATUS_OUTPUT_BIN_FULL = 0x00000800;
    const uint PRINTER_STATUS_NOT_AVAILABLE = 0x00001000;
    const uint PRINTER_STATUS_WAITING = 0x00002000;
    const uint PRINTER_STATUS_PROCESSING = 0x00004000;
    const uint PRINTER_STATUS_INITIALIZING = 0x00008000;
    const uint PRINTER_STATUS_WARMING_UP = 0x00010000;
    const uint PRINTER_STATUS_TONER_LOW = 0x00020000;
    const uint PRINTER_STATUS_NO_TONER = 0x00040000;
    const uint PRINTER_STATUS_PAGE_PUNT = 0x00080000;
    const uint PRINTER_STATUS_USER_INTERVENTION = 0x00100000;
    const uint PRINTER_STATUS_OUT_OF_MEMORY = 0x00200000;
    const uint PRINTER_STATUS_DOOR_OPEN = 0x00400000;
    const uint PRINTER_STATUS_SERVER_UNKNOWN = 0x00800000;
    /// <summary>
    /// Each status constant is a single bit, which GetPrinterStatus relies on when it splits a
    /// combined value. POWER_SAVE has no case there, so alone it reads as Unknown Status, and
    /// inside a combination it is listed as Unknown Status too.
    /// </summary>
    const uint PRINTER_STATUS_POWER_SAVE = 0x01000000;


    /// <summary>
    /// Uses the ANSI entry point, so the printer name is marshalled as an ANSI string and the
    /// handle comes back in hPrinter. SetLastError lets callers read the failure code with
    /// Marshal.GetLastWin32Error right after a false return.
    /// </summary>
    [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
    private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, ref PRINTER_DEFAULTS pd);

    /// <summary>
    /// With CharSet.Auto this binds to the Unicode form on Windows, which matches the LPTStr string
    /// fields of the info structs. Both Init methods call it twice: first with a null buffer of
    /// size zero to learn pcbNeeded, then with a buffer of that size to receive pcReturned records.
    /// </summary>
    [DllImport("winspool.drv", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
    private static extern bool EnumPrinters(

        //   [in]  DWORD Flags
        PrinterEnumFlags Flags,
        //  [in]  LPTSTR Name
        String Name,
        //   [in]  DWORD Level
        uint Level,
        //   [out] LPBYTE pPrinterEnum
        IntPtr pPrinterEnum,
        //   [in]  DWORD cbBuf
        uint cbBuf,
        //   [out] LPDWORD pcbNeeded
        ref uint pcbNeeded,
        //   [out] LPDWORD pcReturned
        ref uint pcReturned
        );

    /// <summary>
    /// ANSI form of GetPrinter. Like EnumPrinters, it is called once with a zero-size buffer to
    /// learn dwNeeded, then again with a buffer of that size.
    /// </summary>
    [DllImport("winspool.Drv", EntryPoint = "GetPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
    private static extern bool GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter, int dwBuf, out int dwNeeded);

    /// <summary>
    /// Releases a handle from OpenPrinter. GetPrinterName calls it on every path after a successful
    /// open, including just before it throws.
    /// </summary>
    [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
    private static extern bool ClosePrinter(IntPtr hPrinter);



    /// <summary>
    /// State used by GetPrinterName: the open handle, the byte counts, the buffer pointer, the last
    /// error and the decoded record all live in fields, and each call overwrites them. A page
    /// object serves one request, so this sharing stays within that request.
    /// </summary>
    PRINTER_DEFAULTS PrinterValues = new PRINTER_DEFAULTS();
    IntPtr hPrinter = new IntPtr();
    int lastError;
    int nBytesNeeded;
    long nRet;
    int intError;
    IntPtr ptrPrinterInfo;
    int nJunk;
    PRINTER_INFO_2 pinfo = new PRINTER_INFO_2();


    #region Page events
    /// <summary>
    /// Runs on every request, postbacks included, so the printer list is enumerated again and
    /// rebound each time; the sorting and paging handlers run after it and reuse the DataView it
    /// binds. ClusterName picks the source: empty means this machine at level 2, a value with
    /// semicolons is a list of servers, and anything else is one server. For example, "srvA;srvB"
    /// runs InitPrinterInfo1 once per name and gathers both servers' printers into one table.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without the Admin cookie the visitor is sent to default.aspx, and passing true ends the
        // response, so nothing below runs for them.
        if (Request.Cookies["Admin"] == null)
        {
            Response.Redirect("default.aspx", true);
        }
        // Attached on every request so that, during postback event handling, which comes after
        // this method, the grid's paging reaches gvPrinters_PageIndexChanging.
        gvPrinters.PageIndexChanging += new GridViewPageEventHandler(gvPrinters_PageIndexChanging);

        // One-element placeholders. The Init methods replace them with arrays sized to the number
        // of printers found, but only when enumeration succeeds.
        PRINTER_INFO_2[] pi2 = { new PRINTER_INFO_2() };
        PRINTER_INFO_1[] pi1 = { new PRINTER_INFO_1() };
        uint count;

        DataTable dtPrinters = new DataTable("Printers");
        DataView dv;
        DataRow dr;
        OleDbConnection ocn = new OleDbConnection(DBConnection.ConnectionString);
        OleDbCommand ocd;
        OleDbDataReader odr;
        string address = "";

        // Only the first matching row is read. With no ClusterName row, address stays empty and
        // the local branch is taken. The finally closes the connection even if the query throws,
        // and the same connection object is reopened further down.
        try
        {
            ocn.Open();
            ocd = ocn.CreateCommand();
            ocd.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='ClusterName'";
            odr = ocd.ExecuteReader();
            if (odr.Read())
            {
                address = odr[0].ToString();
            }
            odr.Close();
        }
        finally
        {
            ocn.Close();
        }
        if (String.IsNullOrEmpty(address))
        {
            count = InitPrinterInfo2(ref pi2);
            DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "num Of printer = " + count + "\r\n");
            // When no local printer is found, the table gets no columns and the grid is not bound
            // in this request.
            if (count > 0)
            {
                dtPrinters.Columns.Add("Printer", System.Type.GetType("System.String"));
                dtPrinters.Columns.Add("Device", System.Type.GetType("System.String"));
                dtPrinters.Columns.Add("Status", System.Type.GetType("System.String"));
                // Documents holds cJobs, the number of queued jobs, typed UInt32 to match it so
                // that sorting on this column is numeric rather than textual.
                dtPrinters.Columns.Add("Documents", System.Type.GetType("System.UInt32"));
                dtPrinters.Columns.Add("Port", System.Type.GetType("System.String"));
                dtPrinters.Columns.Add("Comments", System.Type.GetType("System.String"));
                dtPrinters.Columns.Add("Location", System.Type.GetType("System.String"));

                try
                {
                    ocn.Open();
                    ocd = ocn.CreateCommand();
                    // One connection and one command serve all rows. The parameter list is cleared
                    // before each lookup so that only the current printer's name fills the single
                    // ? placeholder, which OleDb binds by position.
                    for (int i = 0; i < count; i++)
                    {
                        dr = dtPrinters.NewRow();
                        dr["Printer"] = pi2[i].pPrinterName;
                        dr["Documents"] = pi2[i].cJobs;
                        dr["Port"] = pi2[i].pPortName;
                        dr["Status"] = GetPrinterStatus(pi2[i].Status);
                        dr["Comments"] = pi2[i].pComment;
                        dr["Location"] = pi2[i].pLocation;
                        DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "name = " + pi2[i].pPrinterName + "\r\n");

                        ocd.CommandText = "SELECT [IPAddress] FROM [Devices] WHERE [Printer] LIKE ?";
                        ocd.Parameters.Clear();
                        // The name is used as a LIKE pattern, so any % or _ in it acts as a
                        // wildcard, and a null name becomes an empty string. Only the first
                        // IPAddress returned is kept, and a printer with no match leaves Device
                        // empty.
                        ocd.Parameters.AddWithValue("@Printer", pi2[i].pPrinterName ?? "");
                        odr = ocd.ExecuteReader();
                        if (odr.Read())
                        {
                            dr["Device"] = odr.GetString(0);
                        }
                        odr.Close();

                        dtPrinters.Rows.Add(dr);
                    }
                }
                finally
                {
                    ocn.Close();
                }

                // A sort expression stored in hdnSort, such as "Printer DESC", is applied again so
                // that each rebind keeps the order the user chose.
                dv = new DataView(dtPrinters);
                if (hdnSort.Value != "")
                    dv.Sort = hdnSort.Value;
                gvPrinters.DataSource = dv;
                gvPrinters.DataBind();

                // The label colour comes from the customSection/settings configuration section. It
                // is set only on the first load and is left to the control's view state on
                // postbacks.
                if (!IsPostBack)
                {
                    MyCustomConfigurationHandler configObject;
                    configObject = (MyCustomConfigurationHandler)
                         ConfigurationManager.GetSection("customSection/settings");
                    lblUserMsg.ForeColor = configObject.UsrMsgForeColor;
                }
            }
        }
        else
        {
            // In the multi-server branch the columns are added up front, so the grid is bound even
            // when no server returns a printer; servers that return none simply add no rows.
            if (address.Contains(";"))
            {
                string[] addresses;
                int i;

                addresses = address.Split(';');

                dtPrinters.Columns.Add("Printer", System.Type.GetType("System.String"));
                dtPrinters.Columns.Add("Device", System.Type.GetType("System.String"));
                dtPrinters.Columns.Add("Comments", System.Type.GetType("System.String"));
                dtPrinters.Columns.Add("Description", System.Type.GetType("System.String"));

                for (i = 0; i < addresses.Length; i++)
                {
                    address = addresses[i];
                    count = InitPrinterInfo1(ref pi1, address);
                    DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "num Of printer on " + address + " = " + count + "\r\n");
                    if (count > 0)
                    {
                        try
                        {
                            ocn.Open();
                            ocd = ocn.CreateCommand();
                            for (int j = 0; j < count; j++)
                            {
                                dr = dtPrinters.NewRow();
                                // The Printer column shows the name GetPrinterName reads by
                                // opening the queue, which is an empty string when the queue
                                // cannot be opened or read. The Device lookup below matches on the
                                // enumerated pName itself. GetPrinterName is called again for the
                                // log line, so each queue is opened twice.
                                dr["Printer"] = GetPrinterName(pi1[j].pName);
                                dr["Comments"] = pi1[j].pComment;
                                dr["Description"] = pi1[j].pDescription;
                                DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "name = " + GetPrinterName(pi1[j].pName) + "\r\n");

                                ocd.CommandText = "SELECT [IPAddress] FROM [Devices] WHERE [Printer] LIKE ?";
                                ocd.Parameters.Clear();
                                ocd.Parameters.AddWithValue("@Printer", pi1[j].pName ?? "");
                                odr = ocd.ExecuteReader();
                                if (odr.Read())
                                {
                                    dr["Device"] = odr.GetString(0);
                                }
                                odr.Close();

                                dtPrinters.Rows.Add(dr);
                            }
                        }
                        finally
                        {
                            ocn.Close();
                        }
                    }
                }

                dv = new DataView(dtPrinters);
                if (hdnSort.Value != "")
                    dv.Sort = hdnSort.Value;
                gvPrinters.DataSource = dv;
                gvPrinters.DataBind();

                if (!IsPostBack)
                {
                    MyCustomConfigurationHandler configObject;
                    configObject = (MyCustomConfigurationHandler)
                         ConfigurationManager.GetSection("customSection/settings");
                    lblUserMsg.ForeColor = configObject.UsrMsgForeColor;
                }
            }// if (address.Contains(";"))
            else
            {
                // The single-server branch builds rows the same way as the list branch, but it
                // adds columns and binds the grid only when the server returned at least one
                // printer.
                count = InitPrinterInfo1(ref pi1, address);
                DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "num Of printer on " + address + " = " + count + "\r\n");
                if (count > 0)
                {

                    dtPrinters.Columns.Add("Printer", System.Type.GetType("System.String"));
                    dtPrinters.Columns.Add("Device", System.Type.GetType("System.String"));
                    dtPrinters.Columns.Add("Comments", System.Type.GetType("System.String"));
                    dtPrinters.Columns.Add("Description", System.Type.GetType("System.String"));

                    try
                    {
                        ocn.Open();
                        ocd = ocn.CreateCommand();
                        for (int i = 0; i < count; i++)
                        {
                            dr = dtPrinters.NewRow();
                            dr["Printer"] = GetPrinterName(pi1[i].pName);
                            dr["Comments"] = pi1[i].pComment;
                            dr["Description"] = pi1[i].pDescription;
                            DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "name = " + GetPrinterName(pi1[i].pName) + "\r\n");

                            ocd.CommandText = "SELECT [IPAddress] FROM [Devices] WHERE [Printer] LIKE ?";
                            ocd.Parameters.Clear();
                            ocd.Parameters.AddWithValue("@Printer", pi1[i].pName ?? "");
                            odr = ocd.ExecuteReader();
                            if (odr.Read())
                            {
                                dr["Device"] = odr.GetString(0);
                            }
                            odr.Close();

                            dtPrinters.Rows.Add(dr);
                        }
                    }
                    finally
                    {
                        ocn.Close();
                    }

                    dv = new DataView(dtPrinters);
                    if (hdnSort.Value != "")
                        dv.Sort = hdnSort.Value;
                    gvPrinters.DataSource = dv;
                    gvPrinters.DataBind();

                    if (!IsPostBack)
                    {
                        MyCustomConfigurationHandler configObject;
                        configObject = (MyCustomConfigurationHandler)
                             ConfigurationManager.GetSection("customSection/settings");
                        lblUserMsg.ForeColor = configObject.UsrMsgForeColor;
                    }
                }
            }// else - if no ";" in address
        }
    }
    #endregion

    #region Handle Printer information

    /// <summary>
    /// Get the class background according to the user
    /// </summary>
    /// <returns>class background</returns>
    protected string GetBackground()
    {
        // The image depends only on whether an Admin cookie is present, not on its value.
        if (Request.Cookies["Admin"] != null)
            return "bkgnd-9.png";
        return "bkgnd-3.png";
    }

    /// <summary>
    /// Turns a PRINTER_INFO_2 Status value into display text. Zero means no condition and reads
    /// Ready, and a value holding exactly one known bit gets its own name. A value with several
    /// bits falls to the default case and is split bit by bit: for 0x402, 0x402 &amp; 0x401 is
    /// 0x400, not zero, so the loop finds bits 0x2 and 0x400 and builds "Error, Printing".
    /// </summary>
    string GetPrinterStatus(uint nStatus)
    {
        string strPrinterStatus;

        switch (nStatus)
        {
            case 0:
                strPrinterStatus = "Ready";
                break;
            case PRINTER_STATUS_BUSY:
                strPrinterStatus = "Busy";
                break;
            case PRINTER_STATUS_DOOR_OPEN:
                strPrinterStatus = "Door Open";
                break;
            case PRINTER_STATUS_ERROR:
                strPrinterStatus = "Error";
                break;
            case PRINTER_STATUS_INITIALIZING:
                strPrinterStatus = "Initializing";
                break;
            case PRINTER_STATUS_IO_ACTIVE:
                strPrinterStatus = "I/O Active";
                break;
            case PRINTER_STATUS_MANUAL_FEED:
                strPrinterStatus = "Manual Feed";
                break;
            case PRINTER_STATUS_NO_TONER:
                strPrinterStatus = "No Toner";
                break;
            case PRINTER_STATUS_NOT_AVAILABLE:
                strPrinterStatus = "Not Available";
                break;
            case PRINTER_STATUS_OFFLINE:
                strPrinterStatus = "Off Line";
                break;
            case PRINTER_STATUS_OUT_OF_MEMORY:
                strPrinterStatus = "Out of Memory";
                break;
            case PRINTER_STATUS_OUTPUT_BIN_FULL:
                strPrinterStatus = "Output Bin Full";
                break;
            case PRINTER_STATUS_PAGE_PUNT:
                strPrinterStatus = "Page Punt";
                break;
            case PRINTER_STATUS_PAPER_JAM:
                strPrinterStatus = "Paper Jam";
                break;
            case PRINTER_STATUS_PAPER_OUT:
                strPrinterStatus = "Paper Out";
                break;
            case PRINTER_STATUS_PAPER_PROBLEM:
                strPrinterStatus = "Page Problem";
                break;
            case PRINTER_STATUS_PAUSED:
                strPrinterStatus = "Paused";
                break;
            case PRINTER_STATUS_PENDING_DELETION:
                strPrinterStatus = "Pending Deletion";
                break;
            case PRINTER_STATUS_PRINTING:
                strPrinterStatus = "Printing";
                break;
            case PRINTER_STATUS_PROCESSING:
                strPrinterStatus = "Processing";
                break;
            case PRINTER_STATUS_TONER_LOW:
                strPrinterStatus = "Toner Low";
                break;
            case PRINTER_STATUS_USER_INTERVENTION:
                strPrinterStatus = "User Intervention";
                break;
            case PRINTER_STATUS_WAITING:
                strPrinterStatus = "Waiting";
                break;
            case PRINTER_STATUS_WARMING_UP:
                strPrinterStatus = "Warming Up";
                break;
            default:
                strPrinterStatus = "Unknown Status";
                if ((nStatus & (nStatus - 1)) != 0)  // several conditions at once: name each of them
                {
                    strPrinterStatus = "";
                    // bit runs from 1 up to 0x80000000 and then shifts out to 0, which ends the
                    // loop after 32 passes. Each single-bit call either hits a case or returns
                    // Unknown Status without recursing again, since n & (n - 1) is zero for a
                    // single bit.
                    for (uint bit = 1; bit != 0; bit <<= 1)
                        if ((nStatus & bit) != 0)
                            strPrinterStatus += (strPrinterStatus == "" ? "" : ", ") + GetPrinterStatus(bit);
                }
                break;
        }

        return strPrinterStatus;
    }


    /// <summary>
    /// Enumerates the printers this machine sees at level 2 into Info2 and returns how many records
    /// came back. It uses local, named and network enumeration with a null server name.
    /// PtrToStructure turns each string pointer into a managed string, so the entries stay usable
    /// after the unmanaged buffer is freed at the end.
    /// </summary>
    private uint InitPrinterInfo2(ref PRINTER_INFO_2[] Info2)
    {
        uint level;
        uint bufferSize;
        uint pcbNeeded;
        uint pcReturned;
        bool Return;


        IntPtr value;
        DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "InitPrinterInfo2 Entry \r\n");
        //----------------------------------------------------------
        // Step 1
        //----------------------------------------------------------
        bufferSize = 0;
        level = 2;
        pcbNeeded = 0;
        pcReturned = 0;

        // Sizing call: with a zero-size buffer only pcbNeeded is of use, and the return value is
        // overwritten by the next call.
        Return = EnumPrinters(PrinterEnumFlags.PRINTER_ENUM_LOCAL | PrinterEnumFlags.PRINTER_ENUM_NAME | PrinterEnumFlags.PRINTER_ENUM_NETWORK,
                    null,
                    level,
                    IntPtr.Zero,
                    bufferSize,
                    ref pcbNeeded,
                    ref pcReturned);

        // pcbNeeded covers the fixed-size records and the string data they point into, which the
        // API places in the same block.
        value = Marshal.AllocHGlobal((int)pcbNeeded);
        Return = EnumPrinters(PrinterEnumFlags.PRINTER_ENUM_LOCAL | PrinterEnumFlags.PRINTER_ENUM_NAME | PrinterEnumFlags.PRINTER_ENUM_NETWORK,
                   null,
                   level,
                   value,
                   pcbNeeded,
                   ref pcbNeeded,
                   ref pcReturned);

        // On failure Info2 is left exactly as the caller passed it in.
        if (Return)
        {


            Info2 = new PRINTER_INFO_2[pcReturned];
            //---------------------------------------
            // Step 2
            //---------------------------------------

            long nValue = value.ToInt64();

            DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "num Of printer = " + pcReturned + "\r\n");
            for (int i = 0; i < pcReturned; i++)
            {
                // Records lie back to back from the start of the buffer, so record i starts at i
                // times the struct size. With 64-bit pointers PRINTER_INFO_2 is 13 pointers plus 8
                // uints, 104 + 32 = 136 bytes, so record 2 begins 272 bytes in; with 32-bit
                // pointers it is 84 bytes.
                Info2[i] = (PRINTER_INFO_2)Marshal.PtrToStructure(new IntPtr(nValue), typeof(PRINTER_INFO_2));
                nValue += Marshal.SizeOf(typeof(PRINTER_INFO_2));
            }
        }
        // Freed whether or not the second call succeeded.
        Marshal.FreeHGlobal(value);//release memory

        DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "InitPrinterInfo2 Exit \r\n");
        return pcReturned;
    }


    /// <summary>
    /// Level 1 counterpart for a named server: two backslashes are put before the name, so "srvA"
    /// is enumerated as \\srvA with only PRINTER_ENUM_NAME set. Each EnumPrinters result and error
    /// code is logged, and Page_Load loops over the count returned.
    /// </summary>
    private uint InitPrinterInfo1(ref PRINTER_INFO_1[] Info1, string Serv)
    {
        
        uint level;
        uint bufferSize;
        uint pcbNeeded;
        uint pcReturned;
        bool Return;

        IntPtr value;
        DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "PRINTER_INFO_1 Entry to " + Serv + " \r\n");
        //----------------------------------------------------------
        // Step 1
        //----------------------------------------------------------
        bufferSize = 0;
        level = 1;
        pcbNeeded = 0;
        pcReturned = 0;

        Return = EnumPrinters(PrinterEnumFlags.PRINTER_ENUM_NAME,
                    "\\\\" + Serv,
                    level,
                    IntPtr.Zero,
                    bufferSize,
                    ref pcbNeeded,
                    ref pcReturned);
        // Read right after the call because the import sets SetLastError; another P/Invoke in
        // between would replace the code.
        lastError = Marshal.GetLastWin32Error();
        DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "EnumPrinters last error1  = " + lastError + "RET= " + Return + " \r\n");
        value = Marshal.AllocHGlobal((int)pcbNeeded);
        lastError = Marshal.GetLastWin32Error();
        DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "AllocHGlobal last error2  = " + lastError + "RET= " + Return + " \r\n");
        Return = EnumPrinters(PrinterEnumFlags.PRINTER_ENUM_NAME,
                   "\\\\" + Serv,
                   level,
                   value,
                   pcbNeeded,
                   ref pcbNeeded,
                   ref pcReturned);
        lastError = Marshal.GetLastWin32Error();
        DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "EnumPrinters last error3  = " + lastError + "RET= " + Return + " \r\n");
        // On failure Info1 keeps whatever array the caller passed in.
        if (Return)
        {
            Info1 = new PRINTER_INFO_1[pcReturned];
            //---------------------------------------
            // Step 2
            //---------------------------------------

            long nValue = value.ToInt64();
            int i;
            DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "num Of printer = " + pcReturned + "\r\n");
            for (i = 0; i < pcReturned; i++)
            {
                // Same stepping as in InitPrinterInfo2. PRINTER_INFO_1 is a uint and three
                // pointers: 32 bytes with 64-bit pointers once the uint is padded to 8, or 16
                // bytes with 32-bit pointers.
                Info1[i] = (PRINTER_INFO_1)Marshal.PtrToStructure(new IntPtr(nValue), typeof(PRINTER_INFO_1));
                nValue += Marshal.SizeOf(typeof(PRINTER_INFO_1));
            }
        }
        Marshal.FreeHGlobal(value);//release memory

        DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "PRINTER_INFO_1 Exit \r\n");
        return pcReturned;
    }
    #endregion

    #region User events

    /// <summary>
    /// Handle page index changing event
    /// </summary>
    private void gvPrinters_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Page_Load has already rebound the grid in this request, so DataSource still holds its
        // DataView, and the stored sort is applied again before the new page is bound.
        gvPrinters.PageIndex = e.NewPageIndex;
        DataView dv = (DataView)gvPrinters.DataSource;
        if (hdnSort.Value != "")
            dv.Sort = hdnSort.Value;
        gvPrinters.DataSource = dv;
        gvPrinters.DataBind();
    }

    /// <summary>
    /// Get user message on load (for the current user)
    /// </summary>
    protected void lblUserMsg_OnLoad(object sender, EventArgs e)
    {
        string msg = "";
        string user = User.Identity.Name.Substring(User.Identity.Name.LastIndexOf("\\") + 1);
        OleDbConnection cn = new OleDbConnection(DBConnection.ConnectionString);

        try
        {
            cn.Open();
            OleDbCommand cmd = cn.CreateCommand();
            // Only the first matching row is read; with no row the label is set to an empty
            // string.
            cmd.CommandText = "SELECT [Msg] FROM [Users] WHERE [User]=?";
            cmd.Parameters.AddWithValue("@User", user);
            OleDbDataReader dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                msg = dr[0].ToString();
            }
            dr.Close();
        }
        finally
        {
            cn.Close();
        }

        lblUserMsg.Text = msg;
    }

    /// <summary>
    /// Handle sort event
    /// </summary>
    protected void gvPrinters_Sorting(object sender, GridViewSortEventArgs e)
    {
        // The cast relies on Page_Load having bound a DataView during this same postback.
        DataView dv = (DataView)gvPrinters.DataSource;
        string sortexp = e.SortExpression;
        // Clicking the column already stored in hdnSort switches to descending, and any other
        // stored value starts ascending. For example, stored "Printer" plus a click on Printer
        // gives "Printer DESC". A second click compares "Printer DESC" with "Printer", so the
        // order goes back to "Printer".
        if (hdnSort.Value.ToString() == sortexp)
            sortexp += " DESC";

        dv.Sort = sortexp;
        hdnSort.Value = sortexp;

        gvPrinters.DataSource = dv;
        gvPrinters.DataBind();
    }
    #endregion
    /// <summary>
    /// Opens a queue by the name passed in and returns the printer name GetPrinter reports for it
    /// at level 2. It returns an empty string when the open or the second GetPrinter call fails,
    /// and throws, after closing the handle, when the sizing call reports no bytes needed. It works
    /// through the shared fields, so each call overwrites what the previous one left there.
    /// </summary>
    protected string GetPrinterName(string strPrinterShare)
    {
        DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "GetPrinterName Entry With = " + strPrinterShare + " \r\n");
        string strPrinterName = "";
        int nStatus = 0;

        // The bool result becomes 0 or 1, so failure is tested as zero.
        nStatus = System.Convert.ToInt32(OpenPrinter(strPrinterShare, out hPrinter, ref PrinterValues));
        if (nStatus == 0)
        {
            lastError = Marshal.GetLastWin32Error();
            DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "GetPrinterName exit with error1  = " + lastError + " \r\n");
            return strPrinterName;
        }

        // Sizing call with no buffer: only nBytesNeeded is used, and the return value is ignored.
        GetPrinter(hPrinter, 2, IntPtr.Zero, 0, out nBytesNeeded);

        if (nBytesNeeded <= 0)
        {
            DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "GetPrinterName exit with error  =  Unable to allocate memory  \r\n");
            ClosePrinter(hPrinter);
            throw (new System.Exception("Unable to allocate memory"));
        }

        // The buffer holds the level 2 record followed by the strings it points to, so the name
        // pointer read below is valid only until this buffer is freed.
        ptrPrinterInfo = Marshal.AllocHGlobal(nBytesNeeded);
        nStatus = System.Convert.ToInt32(GetPrinter(hPrinter, 2, ptrPrinterInfo, nBytesNeeded, out nJunk));
        if (nStatus == 0)
        {
            lastError = Marshal.GetLastWin32Error();
            DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "GetPrinterName exit with error2  = " + lastError + " \r\n");
            Marshal.FreeHGlobal(ptrPrinterInfo);//release memory
            ClosePrinter(hPrinter);
            return strPrinterName;
        }

        // GetPrinterA's strings are ANSI, which the structure's LPTStr fields would read as Unicode on Windows
        pinfo.pPrinterName = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(ptrPrinterInfo, (int)Marshal.OffsetOf(typeof(PRINTER_INFO_2), "pPrinterName")));
        // Freed only after PtrToStringAnsi has copied the name into a managed string.
        Marshal.FreeHGlobal(ptrPrinterInfo);//release memory
        strPrinterName = pinfo.pPrinterName;
        ClosePrinter(hPrinter);
        // The exit log records the share name that was passed in, not the name returned.
        DBConnection.AddToLog(DBConnection.TRC_LEVEL.TRC_INFO, "GetPrinterName exit With = " + strPrinterShare + " \r\n");
        return strPrinterName;
    }
}
