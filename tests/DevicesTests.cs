/*
 * Each test starts from a reset database holding three users, of whom only alice is an admin, and
 * binds a loopback UDP listener that Dispose closes. Pages are reached through Admin, which visits
 * default.aspx first; without that visit the pages redirect there, as the last test shows. Post
 * rebuilds the form a browser would send from the last HTML, then overrides DetailsView1 fields.
 * Database effects are read back through Env and flattened by Rows into one string for each
 * assertion, and Datagram reads the cmd02 datagrams in arrival order, giving null when none came
 * within a second.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

// Devices.aspx, DeviceViewInsert and DeviceViewEdit through HTTP against the started site, and the "cmd02:" datagrams
// the pages send to UDP 7001 of this host's address (127.0.0.1 in the tests' network namespace, scripts/test.sh).
public class DevicesTests : IDisposable
{
    const string Edit = "DeviceViewEdit.aspx?IPAddress=10.0.0.5&Printer=Office-BW&PrinterType=2";
    readonly UdpClient udp;

    public DevicesTests()
    {
        Env.ResetDb();
        Env.Exec("INSERT INTO [Users] ([User],[Admin]) VALUES ('alice',1),('bob',0),('carol',0)");
        // The constructor throws if port 7001 is already bound, so datagrams sent there are caught
        // only by this listener.
        udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 7001));
        udp.Client.ReceiveTimeout = 1000;   // the pages send before they answer
    }

    public void Dispose() { udp.Close(); }

    /// <summary>
    /// Receive blocks for at most the 1000 ms ReceiveTimeout; a timeout raises SocketException,
    /// turned into null so a test can assert that nothing was sent.
    /// </summary>
    string Datagram()
    {
        IPEndPoint from = null;
        try { return Encoding.ASCII.GetString(udp.Receive(ref from)); }
        catch (SocketException) { return null; }
    }

    /// <summary>
    /// Device 5 with ActiveFromTime 07:30, prices for types 1 and 2 only, and bob permitted on
    /// Office-BW; the edit tests' expected values start from these rows.
    /// </summary>
    static void AddDevice()
    {
        Env.Exec("INSERT INTO [Devices] ([ID],[IPAddress],[Printer],[PrinterPort],[Location],[AlternatePrinter],[PrinterType],[CopyPrint]," +
            "[DefaultPermission],[DefaultPrintCopy],[ActiveFromTime],[HVersion]) VALUES (5,'10.0.0.5','Office-BW','socket://127.0.0.1:9100'," +
            "'Floor 1','Plotter',2,0,1,0,'07:30','1')");
        Env.Exec("INSERT INTO [Prices] VALUES (5,1,0.05),(5,2,0.2)");
        Env.Exec("INSERT INTO [Permissions] VALUES ('Office-BW','bob')");
    }

    static Browser Admin(string page)
    {
        // alice is the one user with Admin=1, so the admin pages open for her.
        Browser b = new Browser(@"CORP\alice");
        b.Get("default.aspx");
        b.Get(page);
        return b;
    }

    // Posts what a browser sends from the page (enabled text boxes, checked boxes, selected options) with the given
    // DetailsView1 fields ("lstUsers$items" is the list's items, one a line), by the control or button named.
    static void Post(Browser b, string target, params string[] fields)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // Hidden inputs are not collected here, so a test must pass any it needs, such as
        // lstUsers$items; disabled inputs are skipped like a browser would.
        foreach (Match m in Regex.Matches(b.Html, "<input [^>]*>"))
        {
            string name = Attr(m.Value, "name"), type = Attr(m.Value, "type");
            if (name == null || m.Value.Contains("disabled=")) continue;
            if (type == "text") form[name] = Attr(m.Value, "value") ?? "";
            else if ((type == "checkbox" || type == "radio") && m.Value.Contains("checked=")) form[name] = Attr(m.Value, "value") ?? "on";
        }
        // Like a browser, a select sends its selected option or else its first one; the regex
        // needs selected="selected" written before value.
        foreach (Match m in Regex.Matches(b.Html, "<select ([^>]*)>(.*?)</select>", RegexOptions.Singleline))
        {
            if (m.Groups[1].Value.Contains("multiple") || m.Groups[1].Value.Contains("disabled=")) continue;
            Match o = Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            if (!o.Success) o = Regex.Match(m.Groups[2].Value, "<option value=\"([^\"]*)\"");
            if (o.Success) form[Attr(m.Value, "name")] = WebUtility.HtmlDecode(o.Groups[1].Value);
        }
        // Fields come in name, value pairs, so "txtPrice1","0.07" sets
        // form["DetailsView1$txtPrice1"] to "0.07"; an odd count throws.
        for (int i = 0; i < fields.Length; i += 2) form["DetailsView1$" + fields[i]] = fields[i + 1];
        // A target such as "Insert" is first looked up as a button's value to get its name;
        // failing that, as for "ddlPrinters", it is taken as a DetailsView1 control causing the
        // postback. The target is not regex-escaped.
        string button = Regex.Match(b.Html, "name=\"([^\"]*)\" value=\"" + target + "\"").Groups[1].Value;
        b.Post(form, button != "" ? button : "DetailsView1$" + target);
    }

    static string Attr(string tag, string name)
    {
        // Matches only double-quoted attributes preceded by a space, and gives null when the
        // attribute is absent.
        Match m = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    static string Input(Browser b, string id) { return Attr(Regex.Match(b.Html, "<input [^>]*name=\"DetailsView1\\$" + id + "\"[^>]*>").Value, "value"); }

    /// <summary>
    /// Values joined by ':' and rows by ' ', with NULL as empty text: prices (1,0.05),(2,0.2) give
    /// "1:0.05 2:0.2".
    /// </summary>
    static string Rows(string sql) { return string.Join(" ", Env.Query(sql).Rows.Cast<DataRow>().Select(r => string.Join(":", r.ItemArray))); }

    [Fact]
    public void InsertStoresTheDeviceWithPricesAndUsersAndSendsCmd02()
    {
        Browser b = Admin("DeviceViewInsert.aspx");
        Assert.Contains("pattern=\"\\d{0,9}\" title=\"Max pages to confirm must be a number.\"", b.Html);
        // Choosing a printer posts back and fills TxtPortName with that printer's port.
        Post(b, "ddlPrinters", "ddlPrinters", "Office-BW");
        Assert.Equal("socket://127.0.0.1:9100", Input(b, "TxtPortName"));
        Post(b, "Insert", "txtIPAddress", "10.0.0.5", "txtLocation", "Floor 1", "txtDescription", "B/W laser", "ddlPrinterTypes", "2",
            "ddlAlternatePrinters", "Plotter", "chkSupportDuplex", "on", "txtTimeOutCopy", "30", "txtMaxPagesToConfirm", "50",
            "rlstActivityTimeTo", "1", "TxtActivityTo", "18:00", "txtPrice1", "0.05", "txtPrice2", "0.2", "lstUsers$items", "bob\ncarol");
        Assert.EndsWith("/Devices.aspx", b.Url);
        b.Get("Devices.aspx");   // the redirect is followed without the sign-in header
        Assert.Contains("<a href='DeviceViewEdit.aspx?IPAddress=10.0.0.5&amp;Printer=Office-BW&amp;PrinterType=2'>Edit</a>", b.Html);
        // Reading the tail: TimeOutCopy 30, then ActiveFromTime NULL (the empty text between
        // "::"), then ActiveToTime 18:00.
        Assert.Equal("10.0.0.5:Office-BW:socket://127.0.0.1:9100:Floor 1:B/W laser:Plotter:2:0:50:1:30::18:00", Rows(
            "SELECT [IPAddress],[Printer],[PrinterPort],[Location],[Description],[AlternatePrinter],[PrinterType],[CopyPrint]," +
            "[MaxPagesToConfirm],[SupportDuplex],[TimeOutCopy],[ActiveFromTime],[ActiveToTime] FROM [Devices]"));
        // Types 3 to 7, left blank in the form, are stored as 0.
        Assert.Equal("1:0.05 2:0.2 3:0 4:0 5:0 6:0 7:0", Rows("SELECT [TypeID],[Price] FROM [Prices] ORDER BY [TypeID]"));
        Assert.Equal("Office-BW:bob Office-BW:carol", Rows("SELECT * FROM [Permissions] ORDER BY [UserName]"));
        Assert.Equal("cmd02:Office-BW;Sentinel;RAW", Datagram());
    }

    [Fact]
    public void InsertOfACopierStoresItsNameAndSendsNothing()
    {
        Browser b = Admin("DeviceViewInsert.aspx");
        // Switching to copier mode first, so the copier name and port boxes are used: the name is
        // stored as Printer and TxtPortName as PrinterPort.
        Post(b, "ddlCopyPrint", "ddlCopyPrint", "1");
        Post(b, "Insert", "txtIPAddress", "10.0.0.7", "TxtCopierName", "Hall copier", "TxtPortName", "10.0.0.7");
        Assert.EndsWith("/Devices.aspx", b.Url);
        b.Get("Devices.aspx");
        // The space in the printer name is encoded as '+' in the edit link.
        Assert.Contains("DeviceViewEdit.aspx?IPAddress=10.0.0.7&amp;Printer=Hall+copier&amp;PrinterType=1", b.Html);
        Assert.Equal("Hall copier:1:10.0.0.7", Rows("SELECT [Printer],[CopyPrint],[PrinterPort] FROM [Devices]"));
        Assert.Null(Datagram());
    }

    [Theory]
    [InlineData("The IP address must be four numbers from 0 to 255 separated by dots (0.0.0.0 for none).", "txtIPAddress", "10.0.0.256")]
    [InlineData("Copier Name must be defined.", "ddlCopyPrint", "1")]
    [InlineData("Time out copy must be between 0-255", "txtTimeOutCopy", "300")]
    [InlineData("The Office-BW printer already exist.", "txtIPAddress", "10.0.0.9")]
    [InlineData("The Office-Color has different port.", "ddlPrinters", "Office-Color")]
    public void InsertRefuses(string alert, string field, string value)
    {
        AddDevice();
        Browser b = Admin("DeviceViewInsert.aspx");
        Post(b, "Insert", "txtIPAddress", "10.0.0.5", "ddlPrinters", "Office-BW", field, value);
        Assert.Contains("alert('" + alert + "');", b.Html);
        Assert.Equal(1L, Env.Scalar("SELECT COUNT(*) FROM [Devices]"));
        Assert.Null(Datagram());
    }

    [Fact]
    public void InsertWithAPriceThatIsNoNumberSaysThePricesWereNotSaved()
    {
        Browser b = Admin("DeviceViewInsert.aspx");
        // The device row is still saved and cmd02 still sent; only the Prices rows are missing.
        Post(b, "Insert", "txtIPAddress", "10.0.0.5", "ddlPrinters", "Office-BW", "txtPrice1", "n/a");
        Assert.Contains("alert('The device was added but its prices were not saved.');", b.Html);
        Assert.Equal(0L, Env.Scalar("SELECT COUNT(*) FROM [Prices]"));
        Assert.Equal("cmd02:Office-BW;Sentinel;RAW", Datagram());
    }

    [Fact]
    public void EditShowsTheDeviceAndOnAPrinterChangeStoresItAndSendsBothCmd02()
    {
        AddDevice();
        Browser b = Admin(Edit);
        // The edit page loads the stored prices, start time, alternate printer and permitted users
        // (bob in the hidden items field).
        Assert.Equal("0.05", Input(b, "txtPrice1"));
        Assert.Equal("07:30", Input(b, "TxtActivityFrom"));
        // The second start-time option is checked because ActiveFromTime is set.
        Assert.Matches("id=\"DetailsView1_rlstActivityTimeFrom_1\"[^>]*checked=", b.Html);
        Assert.Contains("<option selected=\"selected\" value=\"Plotter\">", b.Html);
        Assert.Contains("<input type=\"hidden\" name=\"DetailsView1$lstUsers$items\" id=\"DetailsView1_lstUsers_items\" value=\"bob\" />", b.Html);
        Post(b, "ddlPrinters", "ddlPrinters", "Office-Color");
        Assert.Equal("socket://127.0.0.1:9101", Input(b, "TxtPortName"));
        // lstUsers$items replaces the users for the new printer.
        Post(b, "Update", "txtLocation", "Floor 2", "txtPrice1", "0.07", "ddlPrinterTypes", "3", "lstUsers$items", "carol");
        Assert.EndsWith("/Devices.aspx", b.Url);
        Assert.Equal("10.0.0.5:Office-Color:socket://127.0.0.1:9101:Floor 2:3:07:30:1", Rows(
            "SELECT [IPAddress],[Printer],[PrinterPort],[Location],[PrinterType],[ActiveFromTime],[HVersion] FROM [Devices]"));
        Assert.Equal("1:0.07 2:0.2 3:0 4:0 5:0 6:0 7:0", Rows("SELECT [TypeID],[Price] FROM [Prices] ORDER BY [TypeID]"));
        // bob's permission on the old printer is left in place, and carol is added for the new
        // one.
        Assert.Equal("Office-BW:bob Office-Color:carol", Rows("SELECT * FROM [Permissions] ORDER BY [UserName]"));
        // The old printer's datagram comes first, then the new one's.
        Assert.Equal("cmd02:Office-BW;WinPrint;RAW", Datagram());
        Assert.Equal("cmd02:Office-Color;Sentinel;RAW", Datagram());
    }

    [Fact]
    public void EditOfTheSamePrinterStoresTheChangesAndSendsNothing()
    {
        AddDevice();
        Browser b = Admin(Edit);
        // Option 0 of rlstActivityTimeFrom clears the start time, which Rows shows as the empty
        // field before Plotter.
        Post(b, "Update", "txtDescription", "duplex now", "chkSupportDuplex", "on", "rlstActivityTimeFrom", "0", "txtPrice7", "1.5");
        Assert.EndsWith("/Devices.aspx", b.Url);
        Assert.Equal("Office-BW:duplex now:1::Plotter", Rows("SELECT [Printer],[Description],[SupportDuplex],[ActiveFromTime],[AlternatePrinter] FROM [Devices]"));
        Assert.Equal("1.5", Env.Scalar("SELECT [Price] FROM [Prices] WHERE [TypeID]=7").ToString());
        Assert.Null(Datagram());
    }

    [Fact]
    public void EditRefusesAPrinterThatAnotherDeviceHas()
    {
        AddDevice();
        // A second device already holding Office-Color, which device 5 then tries to take.
        Env.Exec("INSERT INTO [Devices] ([IPAddress],[Printer],[PrinterType],[CopyPrint]) VALUES ('10.0.0.8','Office-Color',1,0)");
        Browser b = Admin(Edit);
        Post(b, "Update", "ddlPrinters", "Office-Color");
        Assert.Contains("alert('The Office-Color printer already exists with other device.');", b.Html);
        Assert.Equal("Office-BW", Env.Scalar("SELECT [Printer] FROM [Devices] WHERE [ID]=5"));
    }

    [Theory]
    [InlineData("", "abc", "Input string was not in a correct format.")]   // the error page
    [InlineData("CREATE TRIGGER [Failing] BEFORE DELETE ON [Permissions] BEGIN SELECT RAISE(ABORT, 'disk full'); END", "0.07", "alert('Index #0\\nMessage: ")]
    public void EditShowsAFailedSaveInsteadOfGoingBackToTheList(string sql, string price, string error)
    {
        AddDevice();
        if (sql != "") Env.Exec(sql);
        Browser b = Admin(Edit);
        Post(b, "Update", "txtPrice1", price);
        Assert.Contains(error, b.Html);
        Assert.EndsWith(Edit, b.Url);
        // In both cases the type 1 price stays at 0.05.
        Assert.Equal("0.05", Env.Scalar("SELECT [Price] FROM [Prices] WHERE [TypeID]=1").ToString());
    }

    [Fact]
    public void DevicePagesSendAVisitorWithoutTheCookieToTheDefaultPage()
    {
        foreach (string page in new[] { "Devices.aspx", "DeviceViewInsert.aspx", Edit })
        {
            // A fresh Browser that never visited default.aspx, unlike Admin.
            Browser b = new Browser(@"CORP\alice");
            b.Get(page);
            Assert.EndsWith("/default.aspx", b.Url);
        }
    }
}
