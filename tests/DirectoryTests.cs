/*
 * Each test starts from a running directory and a freshly re-created database, runs
 * ADGetFullListUsers or ComplexSync under mono, and then checks what the program left behind. That
 * means the Users and Log tables, and sometimes its printed output or its trace file. Row and Log
 * flatten database rows into pipe-joined strings, so each expectation is a single string. The
 * expectations depend on the seeded directory content: which accounts carry a card attribute,
 * their mail, company and department, and one workstation entry that must never be taken for a
 * user.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

// ADGetFullListUsers and ComplexSync under mono against the directory stand-in (slapd, stubs/ldap/seed.ldif,
// started by scripts/start-ldap.sh). No test changes the directory.
public class DirectoryTests
{
    /// <summary>
    /// Both paths are relative to Env.Root. RunExe and the first test put quotes around them before
    /// handing them to mono.
    /// </summary>
    const string Full = "ADGetFullListUsers/bin/ADGetFullListUsers.exe", Complex = "ComplexSync/bin/ComplexSync.exe";

    /// <summary>
    /// xUnit builds a new instance for every test, so this runs before each one. Every test can
    /// therefore assume the directory is up and that Users and Log hold only what schema.sql seeds.
    /// </summary>
    public DirectoryTests()
    {
        Env.Run("bash", Path.Combine(Env.Root, "scripts", "start-ldap.sh"));
        Env.ResetDb();
    }

    static string Row(string user)
    {
        // The "?" is bound positionally by Env.Command. A missing user gives null, which is how
        // deletions are asserted. Otherwise the columns CardID|Descr|Mail|Company|Department are
        // joined, with empty or NULL values left blank: "1002||||" means card 1002 and nothing
        // else filled.
        DataTable t = Env.Query("SELECT [CardID],[Descr],[Mail],[Company],[Department] FROM [Users] WHERE [User]=?", user);
        return t.Rows.Count == 0 ? null : string.Join("|", t.Rows[0].ItemArray);
    }

    /// <summary>
    /// Ordering by ID gives insertion order, so array comparisons also check the order in which the
    /// program logged its entries.
    /// </summary>
    static string[] Log() { return Env.Query("SELECT [Code],[Event],[Info] FROM [Log] ORDER BY [ID]").Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray(); }

    [Fact]
    public void FullSyncAddsTheDirectoryUsersThatHaveACard()
    {
        string printed;
        // This uses the overload with an out parameter so that the exit code and the printed text
        // can both be checked. Run does not quote its arguments, so the path is quoted here.
        Assert.Equal(0, Env.Run("mono", "\"" + Path.Combine(Env.Root, Full) + "\"", out printed));
        Assert.Equal("1001||alice@example.com|Example Ltd|Finance", Row("alice"));
        Assert.Equal("1002||||", Row("adam"));
        Assert.Equal("1003||bob@example.com||", Row("bob"));
        // Exactly three rows means the account printed as having an empty employeeID and the
        // workstation entry were both skipped.
        Assert.Equal(3L, Env.Scalar("SELECT COUNT(*) FROM [Users]"));
        Assert.Equal(new[] { "5008|User was successfully added from active directory to users table|User = alice CardId = 1001",
                             "5008|User was successfully added from active directory to users table|User = adam CardId = 1002",
                             "5008|User was successfully added from active directory to users table|User = bob CardId = 1003" }, Log());
        // The spacing before the comma is matched exactly as the program prints it.
        Assert.Contains("carol ,employeeID = Empty", printed);
        Assert.DoesNotContain("wks01", printed);
        // The trace file sits next to the executable and is read only after the process has
        // exited.
        string trace = File.ReadAllText(Path.Combine(Env.Root, "ADGetFullListUsers/bin/ADGetFullListUsers.trc"));
        Assert.Contains("INSERT INTO [Users]([User],[CardID] , [Mail] , [Company] , [Department])", trace);
        Assert.Contains("Checking if All users exists in LDAP", trace);
    }

    [Theory]
    [InlineData("-dt", "Users")]
    [InlineData("-dPt", "Devices")]
    public void DeleteOptionsEmptyTheirTable(string option, string table)
    {
        // Both tables are seeded so the test can show that an option empties only its own table.
        Env.Exec("INSERT INTO [Users]([User],[CardID]) VALUES ('u1','1'),('u2','2')");
        Env.Exec("INSERT INTO [Devices]([Printer]) VALUES ('P1'),('P2')");
        Env.RunExe(Full, option);
        Assert.Equal(0L, Env.Scalar("SELECT COUNT(*) FROM [" + table + "]"));
        // This picks whichever table the option did not name; its two rows must survive.
        Assert.Equal(2L, Env.Scalar("SELECT COUNT(*) FROM [" + (table == "Users" ? "Devices" : "Users") + "]"));
    }

    [Fact]
    public void AddClsNPrefixesEveryPrinterWithTheServer()
    {
        Env.Exec("INSERT INTO [Devices]([Printer]) VALUES ('P1'),('P2')");
        Env.RunExe(Full, "-AddClsN PS1");
        // Ordering by ID keeps insertion order. The cell values are compared as objects against
        // verbatim UNC strings.
        Assert.Equal(new object[] { @"\\PS1\P1", @"\\PS1\P2" }, Env.Query("SELECT [Printer] FROM [Devices] ORDER BY [ID]").Rows.Cast<DataRow>().Select(r => r[0]));
    }

    [Fact]
    public void RmvClsNStripsTheServer()
    {
        // One name is already prefixed and the other is not, so stripping must leave a bare name
        // unchanged.
        Env.Exec(@"INSERT INTO [Devices]([Printer]) VALUES ('\\PS1\P1'),('P2')");
        Env.RunExe(Full, "-RmvClsN");
        Assert.Equal(new object[] { "P1", "P2" }, Env.Query("SELECT [Printer] FROM [Devices] ORDER BY [ID]").Rows.Cast<DataRow>().Select(r => r[0]));
    }

    [Fact]
    public void FullSyncUpdatesOnlyAChangedCard()
    {
        // One row has a stale card and the other already matches the directory. The stale row gets
        // its card and its Descr from the directory. The matching row keeps its own Descr and
        // stays otherwise untouched.
        Env.Exec("INSERT INTO [Users]([User],[CardID],[Descr]) VALUES ('bob','999','old'),('alice','1001','kept')");
        Env.RunExe(Full, "");
        Assert.Equal("1003|Bob Clark|||", Row("bob"));
        Assert.Equal("1001|kept|||", Row("alice"));
        Assert.Contains("5008|User was successfully updated|User = bob OldCardId = 999 NewCardID= 1003", Log());
        // A total of two entries rules out any extra log line for the row whose card already
        // matched.
        Assert.Equal(2, Log().Length);
    }

    [Fact]
    public void FullSyncFillsTheCardOfAUserRowWithoutOne()
    {
        // The card is an empty string rather than NULL. The log shows it as two spaces between
        // "OldCardId =" and "NewCardID".
        Env.Exec("INSERT INTO [Users]([User],[CardID]) VALUES ('bob','')");
        Env.RunExe(Full, "");
        Assert.Equal("1003|Bob Clark|||", Row("bob"));
        Assert.Contains("5008|User was successfully updated|User = bob OldCardId =  NewCardID= 1003", Log());
    }

    [Fact]
    public void FullSyncReadsSettingsFoundOnlyUnderThe32BitNode()
    {
        // These paths follow MONO_REGISTRY_PATH, which Env.Run sets, with mono's lowercase key
        // directories.
        string software = Path.Combine(Env.Root, ".run", "registry", "LocalMachine", "software"), wow = Path.Combine(software, "wow6432node");
        Directory.CreateDirectory(wow);
        // Moving the settings key under wow6432node leaves it findable only there. The finally
        // block moves it back even when the run fails, so later tests keep their settings.
        Directory.Move(Path.Combine(software, "sentinel"), Path.Combine(wow, "sentinel"));
        try { Env.RunExe(Full, ""); }
        finally { Directory.Move(Path.Combine(wow, "sentinel"), Path.Combine(software, "sentinel")); Directory.Delete(wow); }
        // Three added users show the settings were found at the moved location.
        Assert.Equal(3L, Env.Scalar("SELECT COUNT(*) FROM [Users]"));
    }

    [Fact]
    public void FullSyncDeletesUsersGoneFromTheDirectoryUnlessExcepted()
    {
        // Exception=1 is what keeps the second row from being deleted, even though neither user is
        // in the directory.
        Env.Exec("INSERT INTO [Users]([User],[CardID],[Exception]) VALUES ('gone','5',0),('kept','6',1)");
        string printed = Env.RunExe(Full, "");
        Assert.Null(Row("gone"));
        Assert.Equal("6||||", Row("kept"));
        Assert.Contains("gone: Was Deleted", printed);
    }

    // The client table ComplexSync looks the directory's card attribute up in, named by the settings.
    static void ClientDb()
    {
        // The file is deleted first so CREATE TABLE does not fail when the file is left over from
        // an earlier test.
        string file = Path.Combine(Env.Root, ".run", "clients.db");
        File.Delete(file);
        // One client row maps employee number 1003 to badge B-77.
        Env.Run("sqlite3", file + " \"CREATE TABLE Staff(EmpNo TEXT, Badge TEXT); INSERT INTO Staff VALUES ('1003','B-77');\"");
        // The connection string is stored as Base64 of its ASCII bytes, the same form the ADPass
        // setting takes in a later test.
        Env.SetSetting("DbConnectionString", Convert.ToBase64String(Encoding.ASCII.GetBytes("Provider=SQLOLEDB;Data Source=" + file)));
        Env.SetSetting("DbTblName", "Staff");
        Env.SetSetting("DbUserName", "EmpNo");
        // These settings name the table, the column matched against the directory's employeeID,
        // and the column copied into CardID.
        Env.SetSetting("DbCardCodeField", "Badge");
    }

    [Fact]
    public void ComplexSyncAddsTheUserWithTheClientCardCode()
    {
        ClientDb();
        // This account's employeeID is 1003 (the full sync gave it card 1003). The lookup in Staff
        // therefore yields B-77, which becomes its CardID.
        Env.RunExe(Complex, "bob");
        Assert.Equal("B-77|Bob Clark|bob@example.com||", Row("bob"));
        Assert.Equal(new[] { "5008|User was successfully added from active directory to users table|User = bob CardId = B-77" }, Log());
        Env.RunExe(Complex, "adam");   // employeeID 1002 has no client row: nothing added, nothing logged
        Assert.Null(Row("adam"));
        // A single entry proves the second run logged nothing.
        Assert.Single(Log());
    }

    [Fact]
    public void ComplexSyncLogsAUserWithoutACard()
    {
        ClientDb();
        Env.RunExe(Complex, "carol");
        Assert.Null(Row("carol"));
        Assert.Equal(new[] { "1008|User exists in the active directory but card ID field is empty|User = carol" }, Log());
    }

    [Fact]
    public void ComplexSyncLogsAWrongDirectoryPassword()
    {
        // This overwrites the directory password for this test only; the constructor's ResetDb
        // restores it before the next test.
        Env.SetSetting("ADPass", Convert.ToBase64String(Encoding.ASCII.GetBytes("wrong")));
        Env.RunExe(Complex, "bob");
        // The Info text carries the bind DN the program used.
        Assert.Equal(new[] { "2008|Active directory connection error|Invalid Credentials User= cn=sync,dc=example,dc=com" }, Log());
    }

    [Fact]
    public void ComplexSyncWantsExactlyOneArgument()
    {
        // Both zero and two arguments print the usage text and return before anything is logged.
        Assert.Equal("\nUsage :UserToFind\n", Env.RunExe(Complex, ""));
        Assert.Equal("\nUsage :UserToFind\n", Env.RunExe(Complex, "bob adam"));
        Assert.Empty(Log());
    }
}
