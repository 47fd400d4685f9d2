/*
 * History rows are written directly with Job, and the reports are checked two ways. Tests either
 * drive Reports.aspx through a signed-in Browser and read the rendered report name, parameters and
 * data cells, or call DataSetConfiguration.GetRDS through Rds and inspect the typed dsReports
 * table. The static constructor must run before GetRDS so that the "|DataDirectory|" in its
 * connection string resolves to the site's database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Reports.aspx through HTTP against the started site, then DataSetConfiguration.GetRDS called as the page calls it
// (its connection string from tests/App.config, |DataDirectory| being web/App_Data).
public class ReportsTests
{
    /// <summary>
    /// The four completed statuses, used whenever a test does not choose its own list.
    /// </summary>
    static readonly string[] Done = { "Printed", "Copied", "Scanned", "Faxed" };

    /// <summary>
    /// A static constructor runs once, before the first test of the class touches GetRDS.
    /// </summary>
    static ReportsTests() { AppDomain.CurrentDomain.SetData("DataDirectory", Path.Combine(Env.Root, "web", "App_Data")); }

    public ReportsTests()
    {
        Env.ResetDb();
        // These organization, company, department and group values drive the filter tests. A user
        // absent from this table, such as dave, has none of them.
        Env.Exec("INSERT INTO [Users] ([User],[Admin],[Organization],[Company],[Department],[Group]) VALUES " +
            "('alice',1,'North','Acme','Sales','Staff'),('bob',0,'South','Acme','Support','Staff'),('carol',0,'South','Beta','Sales','Guests')");
    }

    static void Job(string user, string printer, string bill, int type, int pages, string printed, string status = "Printed")
    {
        // One timestamp fills Spooled, Released and Printed. Copies is always 1 and Price 0.5, so
        // 3 pages cost 1.5.
        Env.Exec("INSERT INTO [History] ([User],[DestinationPrinter],[BillCode],[PageType],[Pages],[Copies],[Price],[Spooled],[Released],[Printed],[Status]) " +
            "VALUES (?,?,?,?,?,1,0.5,?,?,?,?)", user, printer, bill, type, pages, printed, printed, printed, status);
    }

    // Runs GetRDS with the lists the page builds: each filter split at ";", "*" for a filter left off.
    static DataTable Rds(int type, string[] status, object from, object to, string printer = "*", string user = "*",
        string bill = "*", string org = "*", string comp = "*", string dept = "*", string group = "*")
    {
        // Splitting turns "al*;carol" into two entries, and "*" into a single wildcard entry.
        Func<string, ArrayList> list = s => new ArrayList(s.Split(';'));
        // The date bounds are passed as one-element lists.
        DataSet ds = DataSetConfiguration.GetRDS(type, new ArrayList(status), new ArrayList { from }, new ArrayList { to },
            list(printer), list(user), list(bill), list(org), list(comp), list(dept), list(group));
        Assert.IsType<dsReports>(ds);
        // The report type indexes the table name. Type 0 has none, and type 5, the last prints,
        // reads QR-Users as type 2 does.
        return ds.Tables[new[] { "", "QR-Printers", "QR-Users", "QR-Billcodes", "QR-Pages", "QR-Users" }[type]];
    }

    static DataTable Rds(int type, string printer = "*", string user = "*", string bill = "*", string org = "*",
        string comp = "*", string dept = "*", string group = "*")
    {
        // A date range wide enough for any job, with the completed statuses.
        return Rds(type, Done, "01/01/1900", "01/01/3000", printer, user, bill, org, comp, dept, group);
    }

    static string[] Users(DataTable t) { return t.Rows.Cast<DataRow>().Select(r => r["User"].ToString()).ToArray(); }

    static string[] Column(string html, int index)
    {
        // Returns the cell at the given index from every row made only of td cells, with no
        // whitespace between them.
        return Regex.Matches(html, "<tr>((?:<td>[^<]*</td>)+)</tr>").Cast<Match>()
            .Select(m => Regex.Matches(m.Groups[1].Value, "<td>([^<]*)</td>")[index].Groups[1].Value).ToArray();
    }

    // Signs the user in, picks the report type (its radio button posts back) and runs the report with the given fields.
    static Browser RunReport(string type, Dictionary<string, string> fields, string user = "alice")
    {
        Browser b = new Browser(@"CORP\" + user);
        b.Get("default.aspx");
        b.Get("Reports.aspx");
        // The report-type radio posts back by itself, so it is both the event target and the
        // posted RepType value.
        b.Post(new Dictionary<string, string> { { "RepType", type } }, type);
        // The execute button must be rendered before it can be posted.
        Assert.Contains("id=\"btnExecute\"", b.Html);
        fields["RepType"] = type;
        // Posting the button's name and value is what makes ASP.NET raise its click.
        fields["btnExecute"] = "Execute";
        b.Post(fields);
        return b;
    }

    [Fact]
    public void PrinterReportWithAUserFilterShowsThatUsersRows()
    {
        Job("bob", "P1", "B1", 1, 3, "2026-03-01 10:00:00");
        Job("carol", "P2", "B1", 1, 4, "2026-03-01 11:00:00");
        Job("bob", "P2", "B2", 2, 5, "2026-03-02 09:00:00");
        Browser b = RunReport("rdoRTPrinters", new Dictionary<string, string> {
            { "RepDate", "rdoRDAll" }, { "chkRS1", "on" }, { "chkRFUser", "on" }, { "txtRFUser", "bob" } });
        Assert.Contains("<h3 class=\"report-name\">SumPrinter.rpt</h3>", b.Html);
        Assert.Contains("<tr><th>pUser</th><td>bob</td></tr>", b.Html);
        Assert.Contains("<tr><th>pStatus</th><td>Printed</td></tr>", b.Html);
        Assert.Contains("title=\"QR-Printers\"", b.Html);
        // The user filter leaves only the two rows for that user, one per printer.
        Assert.Equal(new[] { "P1", "P2" }, Column(b.Html, 1));
        Assert.Equal(new[] { "bob", "bob" }, Column(b.Html, 2));
        // After a run the selection panel is no longer rendered.
        Assert.DoesNotContain("id=\"pnlSelect\"", b.Html);
    }

    [Fact]
    public void UserSummaryTakesThePrinterTypeCountIntoItsNameAndKeepsTheWholeToDay()
    {
        // With From and To both on 2026-03-01, the 23:30 job is inside. The job at midnight of the
        // next day and the one a second before the day are outside. This shows that To covers the
        // whole day but no more.
        Job("bob", "P1", "B1", 1, 3, "2026-03-01 23:30:00");
        Job("carol", "P1", "B1", 1, 4, "2026-03-02 00:00:00");
        Job("alice", "P1", "B1", 1, 5, "2026-02-28 23:59:59");
        Browser b = RunReport("rdoRTUsers", new Dictionary<string, string> {
            { "RepDate", "rdoRDCustom" }, { "txtRDFrom", "2026-03-01" }, { "txtRDTo", "2026-03-01" },
            { "chkRS1", "on" }, { "chkPrinterType1", "on" }, { "chkPrinterType3", "on" } });
        // Two printer types are checked here, and the report name and the pPrinterTypes parameter
        // reflect them.
        Assert.Contains("<h3 class=\"report-name\">SumUser2.rpt</h3>", b.Html);
        Assert.Contains("<tr><th>pPrinterTypes</th><td>B/W; Copy</td></tr>", b.Html);
        Assert.Equal(new[] { "bob" }, Column(b.Html, 1));
    }

    [Fact]
    public void EachUserKeepsTheirOwnReportThroughPostbacks()
    {
        // The second user needs Admin to run reports too.
        Env.Exec("UPDATE [Users] SET [Admin]=1 WHERE [User]='bob'");
        Browser a = RunReport("rdoRTPrinters", new Dictionary<string, string> { { "RepDate", "rdoRDAll" } });
        RunReport("rdoRTBillcodes", new Dictionary<string, string> { { "RepDate", "rdoRDAll" } }, "bob");
        // An empty postback of the first user's page must still show that user's report, not the
        // one the other user ran last.
        a.Post(new Dictionary<string, string>());
        Assert.Contains("<h3 class=\"report-name\">SumPrinter.rpt</h3>", a.Html);
    }

    [Fact]
    public void StatusesAreAListAndAnEmptyListMatchesNothing()
    {
        Job("alice", "P1", "B1", 1, 1, "2026-03-01 10:00:00", "Printed");
        Job("bob", "P1", "B1", 1, 1, "2026-03-01 11:00:00", "Deleted");
        Job("carol", "P1", "B1", 1, 1, "2026-03-01 12:00:00", "Error");
        // Only jobs whose status is in the list are returned. An empty list returns none at all.
        Assert.Equal(new[] { "alice", "bob" }, Users(Rds(2, new[] { "Printed", "Deleted" }, "01/01/1900", "01/01/3000")));
        Assert.Empty(Rds(2, new string[0], "01/01/1900", "01/01/3000").Rows);
    }

    [Fact]
    public void FiltersTakeSemicolonListsAndWildcards()
    {
        Job("alice", "HP-1", "B1", 1, 1, "2026-03-01 10:00:00");
        Job("bob", "HP-2", "B2", 1, 1, "2026-03-01 11:00:00");
        Job("carol", "Lex-1", "X9", 1, 1, "2026-03-01 12:00:00");
        // "*" works as a wildcard, and ";" lists alternatives that any row may match.
        Assert.Equal(new[] { "alice", "bob" }, Users(Rds(1, printer: "HP*")));
        Assert.Equal(new[] { "alice", "carol" }, Users(Rds(3, user: "al*;carol")));
        Assert.Equal(new[] { "bob", "carol" }, Users(Rds(2, bill: "B2;X*")));
        Assert.Equal(new[] { "bob", "carol" }, Users(Rds(2, org: "South")));
        Assert.Equal(new[] { "carol" }, Users(Rds(2, comp: "B*")));
        Assert.Equal(new[] { "alice", "carol" }, Users(Rds(2, dept: "Sales")));
        Assert.Equal(new[] { "carol" }, Users(Rds(2, group: "Guest*")));
    }

    [Fact]
    public void SkippedFiltersKeepRowsWithoutThoseValues()
    {
        // One job has no bill code, and the other belongs to a user with no Users row and so no
        // organization.
        Job("alice", "P1", null, 1, 1, "2026-03-01 10:00:00");
        Job("dave", "P1", "B1", 1, 1, "2026-03-01 11:00:00");
        Assert.Equal(new[] { "alice", "dave" }, Users(Rds(2)));
        // A non-"*" bill filter drops the job whose bill code is NULL.
        Assert.Equal(new[] { "dave" }, Users(Rds(2, bill: "*B*")));
        // Likewise the organization filter drops the user with no Users row.
        Assert.Equal(new[] { "alice" }, Users(Rds(2, org: "*o*")));
    }

    [Fact]
    public void LastPrintsAreTheNewestFiftyNewestFirst()
    {
        DateTime t0 = new DateTime(2026, 3, 1, 8, 0, 0);
        // 55 jobs one minute apart. The newest fifty, at minutes 54 down to 5, should come back
        // newest first.
        for (int i = 0; i < 55; i++) Job("bob", "P1", "B1", 1, 1, t0.AddMinutes(i).ToString("yyyy-MM-dd HH:mm:ss"));
        DataTable t = Rds(5);
        Assert.Equal(50, t.Rows.Count);
        Assert.Equal(t0.AddMinutes(54), t.Rows[0]["Printed"]);
        Assert.Equal(t0.AddMinutes(5), t.Rows[49]["Printed"]);
    }

    [Fact]
    public void DateBoundsIncludeBothEnds()
    {
        Job("alice", "P1", "B1", 1, 1, "2026-02-28 23:59:59");
        Job("bob", "P1", "B1", 1, 1, "2026-03-01 00:00:00");
        Job("carol", "P1", "B1", 1, 1, "2026-03-02 23:59:59");
        Job("dave", "P1", "B1", 1, 1, "2026-03-03 00:00:00");
        // DateTime bounds are passed instead of strings. Jobs exactly on either bound are
        // included, and one second outside is not.
        DataTable t = Rds(1, Done, new DateTime(2026, 3, 1), new DateTime(2026, 3, 2, 23, 59, 59));
        Assert.Equal(new[] { "bob", "carol" }, Users(t));
    }

    [Fact]
    public void PagesAndBillcodeReportsFillTheTypedRows()
    {
        Job("bob", "P1", "B1", 2, 3, "2026-03-01 10:00:00");
        // PageType 2 is reported as "Color", and the cost is 3 pages × 1 copy × 0.5 = 1.5. The
        // department comes from the user's Users row.
        dsReports._QR_PagesRow page = (dsReports._QR_PagesRow)Rds(4).Rows[0];
        Assert.Equal(3, page.Printed);
        Assert.Equal("Color", page.PageType);
        Assert.Equal(1.5m, page.Cost);
        Assert.Equal("Support", page.Department);
        DataRow bill = Rds(3).Rows[0];
        Assert.IsType<dsReports._QR_BillcodesRow>(bill);
        // The bill code row splits cost by colour: 1.5 under PCR and 0.0 under PBW, as doubles.
        Assert.Equal(1.5, bill["PCR"]);
        Assert.Equal(0.0, bill["PBW"]);
    }
}
