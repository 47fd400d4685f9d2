/*
 * The constructor seeds an admin user with a message and two device rows, then signs in through
 * default.aspx. Tests fetch Printers.aspx, parse the gvPrinters grid into cell arrays, and drive
 * sorting and paging with GridView postbacks through Click. GetTraced records the trace file's
 * length before the request and returns only what the request appended. Cluster tests point the
 * ClusterName setting at one or more print servers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Printers.aspx through HTTP against the started site, listing the queues of the CUPS stand-in (scripts/start-cups.sh)
// through the winspool stand-in.
public class PrintersTests
{
    /// <summary>
    /// A fresh browser per test instance, signed in with a domain-qualified name.
    /// </summary>
    readonly Browser b = new Browser(@"CORP\alice");
    static readonly string Trace = Env.ExePath + "App.trc";

    public PrintersTests()
    {
        Env.ResetDb();
        Env.Exec("INSERT INTO [Users] ([User],[Admin],[Msg]) VALUES ('alice',1,'Toner ordered')");
        // Device IPs are matched to queue names, including one in UNC form with a port, and fill
        // the grid's device column.
        Env.Exec("INSERT INTO [Devices] ([IPAddress],[Printer]) VALUES ('10.0.0.5','Office-BW'),('10.0.0.6','\\\\127.0.0.1:6310\\Lab-Copier')");
        b.Get("default.aspx");
    }

    // The grid's data rows, each as its cells' text.
    List<string[]> Rows()
    {
        // Everything from the grid's table tag to the end of the page is taken. Singleline lets
        // "." cross line breaks.
        string grid = Regex.Match(b.Html, "<table[^>]*id=\"gvPrinters\".*", RegexOptions.Singleline).Value;
        // Only rows made entirely of plain td cells match, so the header row of th cells and the
        // pager's linked cells are skipped.
        return Regex.Matches(grid, @"<tr>\s*((?:<td>[^<]*</td>)+)\s*</tr>").Cast<Match>()
            .Select(r => Regex.Matches(r.Groups[1].Value, "<td>([^<]*)</td>").Cast<Match>()
                .Select(c => WebUtility.HtmlDecode(c.Groups[1].Value).Trim('\u00a0')).ToArray()).ToList();
    }

    string[] Names() { return Rows().Select(r => r[0]).ToArray(); }

    /// <summary>
    /// GridView commands have the form "Sort$Column" or "Page$N", posted with the grid as event
    /// target.
    /// </summary>
    void Click(string argument) { b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", argument } }, "gvPrinters"); }

    // Gets the page and returns what it appended to the trace file.
    string GetTraced()
    {
        // Using Min guards against a trace file that shrank or was recreated since its length was
        // read. FileShare.ReadWrite allows the read while the site keeps the file open for
        // writing.
        long start = File.Exists(Trace) ? new FileInfo(Trace).Length : 0;
        b.Get("Printers.aspx");
        using (FileStream f = new FileStream(Trace, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            f.Seek(Math.Min(start, f.Length), SeekOrigin.Begin);
            return new StreamReader(f).ReadToEnd();
        }
    }

    [Fact]
    public void ListsTheLocalPrintersWithTheirDetailsAndDevice()
    {
        string trace = GetTraced();
        // Six queues exist, but the first page lists five names. The sixth, Reception, appears
        // alone on page two, which implies pages of five rows.
        Assert.Contains("num Of printer = 6", trace);
        Assert.Contains(">Toner ordered</span>", b.Html);
        Assert.Equal(new[] { "Archive", "Lab-Copier", "Office-BW", "Office-Color", "Plotter" }, Names());
        // Rows()[2] is the third name in ascending order. The columns are name, device IP, status,
        // job count, port URI, description and location.
        Assert.Equal(new[] { "Office-BW", "10.0.0.5", "Ready", "0", "socket://127.0.0.1:9100", "Office B/W laser", "Floor 1, room 101" },
            Rows()[2]);
        Assert.Equal(new[] { "Archive", "", "Paused", "0", "socket://127.0.0.1:9103", "Archive printer", "Basement" }, Rows()[0]);
    }

    [Fact]
    public void DocumentsCountsTheJobsWaitingInTheQueue()
    {
        try
        {
            // lp prints a request id that starts with the queue name. The finally block cancels
            // the job so the queue is empty for other tests.
            Assert.Contains("Archive-", Env.Run("lp", "-d Archive /etc/hostname"));
            b.Get("Printers.aspx");
            Assert.Equal("1", Rows()[0][3]);
        }
        finally { Env.Run("cancel", "-a Archive"); }
    }

    [Fact]
    public void HeaderClickSortsAndASecondClickSortsDescending()
    {
        b.Get("Printers.aspx");
        Click("Sort$Location");
        // Ascending by location puts Lab-Copier last on page one. Reception falls on page two.
        Assert.Equal(new[] { "Archive", "Office-BW", "Office-Color", "Plotter", "Lab-Copier" }, Names());
        Click("Sort$Location");
        // The second click on the same column reverses the order, bringing Reception first.
        Assert.Equal(new[] { "Reception", "Lab-Copier", "Plotter", "Office-Color", "Office-BW" }, Names());
    }

    [Fact]
    public void PagerMovesToTheNextPageAndKeepsItThroughSorting()
    {
        b.Get("Printers.aspx");
        Click("Page$2");
        Assert.Equal(new[] { "Reception" }, Names());
        // Two clicks sort names descending while the page index stays at two. Page two's single
        // row is then the last name alphabetically.
        Click("Sort$Printer");
        Click("Sort$Printer");
        Assert.Equal(new[] { "Archive" }, Names());
    }

    [Fact]
    public void ClusterListsThatServersPrintersWithCommentAndDescription()
    {
        // In cluster mode each row has four cells: name, device, comment and a combined
        // description.
        Env.SetSetting("ClusterName", "127.0.0.1:6310");
        string trace = GetTraced();
        Assert.Contains("num Of printer on 127.0.0.1:6310 = 6", trace);
        Assert.Equal(new[] { @"\\127.0.0.1:6310\Lab-Copier", "10.0.0.6", "Lab copier", @"\\127.0.0.1:6310\Lab-Copier,Local Raw Printer,Floor 2, lab" },
            Rows()[1]);
        Assert.Equal(4, Rows()[0].Length);
    }

    [Fact]
    public void ClusterOfTwoServersListsBoth()
    {
        // Two servers with six queues each give twelve rows. At five rows per page that makes
        // three pages, hence the Page$3 link.
        Env.SetSetting("ClusterName", "127.0.0.1:6310;localhost:6310");
        string trace = GetTraced();
        Assert.Contains("num Of printer on localhost:6310 = 6", trace);
        Click("Sort$Printer");
        Click("Sort$Printer");
        Assert.Equal(@"\\localhost:6310\Reception", Names()[0]);
        Assert.Contains("Page$3", b.Html);
    }

    [Fact]
    public void ClusterServerThatDoesNotAnswerListsNothing()
    {
        // Nothing answers on port 9. The page must still return 200 and simply render no grid.
        Env.SetSetting("ClusterName", "127.0.0.1:9");
        string trace = GetTraced();
        Assert.Contains("num Of printer on 127.0.0.1:9 = 0", trace);
        Assert.Equal(HttpStatusCode.OK, b.Status);
        Assert.DoesNotContain("gvPrinters\"", b.Html);
    }
}
