/*
 * The constructor resets the database and adds an admin user. Open signs that user in and loads
 * Settings.aspx, and Post rebuilds the whole form the way a browser would before posting back. Tab
 * switches a menu view, Click presses a button, and small helpers read input values, check states,
 * selected options and alert text from the returned HTML. Results are checked in the Settings
 * table, Service.ini and the registry's values.xml. The registry file is not reset by ResetDb, so
 * any test that changes it restores it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The Settings page through HTTP against the started site: load and save of every tab, quota policies,
// bill codes, the LDAP field map, the connection check and the licence code.
public class SettingsTests
{
    /// <summary>
    /// Service.ini is read from and written to the executables' directory.
    /// </summary>
    static readonly string Ini = Env.ExePath + "Service.ini";
    static readonly string Registry = Path.Combine(Env.Root, ".run", "registry", "LocalMachine", "software", "sentinel", "settings", "values.xml");

    public SettingsTests()
    {
        Env.ResetDb();
        Env.Exec("INSERT INTO [Users] ([User],[Admin]) VALUES ('setadmin',1)");
    }

    static Browser Open()
    {
        Browser b = new Browser(@"CORP\setadmin");
        b.Get("default.aspx");
        b.Get("Settings.aspx");
        // Ending on Settings.aspx shows the page loaded for this user and did not redirect
        // elsewhere.
        Assert.EndsWith("/Settings.aspx", b.Url);
        return b;
    }

    // Posts what a browser would: the enabled text boxes, checked boxes and selected options, then the given name/value pairs.
    static string Post(Browser b, string target, params string[] fields)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // Text and password boxes are always sent, check boxes and radios only when checked, and
        // disabled inputs never. A checked box without a value sends "on". Hidden inputs are left
        // to Browser.Post.
        foreach (Match m in Regex.Matches(b.Html, "<input [^>]*>"))
        {
            string type = Attr(m.Value, "type") ?? "text", name = Attr(m.Value, "name");
            bool on = type == "text" || type == "password" || ((type == "checkbox" || type == "radio") && m.Value.Contains("checked=\"checked\""));
            if (name != null && on && !m.Value.Contains("disabled=\"disabled\""))
                form[name] = Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
        }
        // For each select, the search runs forward to the first selected option or to the closing
        // tag, whichever comes first. With no selected option the first option's value is sent, as
        // a browser would.
        foreach (Match m in Regex.Matches(b.Html, "<select name=\"([^\"]*)\"[^>]*>\\s*(<option[^>]*)", RegexOptions.Singleline))
        {
            Match sel = Regex.Match(b.Html.Substring(m.Index), "<option selected=\"selected\" value=\"([^\"]*)\"|</select>");
            form[m.Groups[1].Value] = WebUtility.HtmlDecode(sel.Groups[1].Success ? sel.Groups[1].Value : Attr(m.Groups[2].Value, "value"));
        }
        // Name/value pairs given by the caller override what was read from the page.
        for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        return b.Post(form, target);
    }

    /// <summary>
    /// The button's name is posted with value "x" and no event target, so ASP.NET raises that
    /// button's click.
    /// </summary>
    static string Click(Browser b, string button, params string[] fields) => Post(b, null, new List<string>(fields) { button, "x" }.ToArray());
    /// <summary>
    /// The menu is posted as event target with the item index as argument.
    /// </summary>
    static void Tab(Browser b, string menu, int index) => Post(b, menu, "__EVENTARGUMENT", index.ToString());

    static string Attr(string tag, string name)
    {
        // The leading space keeps "name" from matching inside a longer attribute name. A missing
        // attribute gives null.
        Match m = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    static string Input(Browser b, string id) => Regex.Match(b.Html, "<input [^>]*id=\"" + id + "\"[^>]*>").Value;
    static string Value(Browser b, string id) => Attr(Input(b, id), "value") ?? "";
    static bool Checked(Browser b, string id) => Input(b, id).Contains("checked=\"checked\"");
    static string Selected(Browser b, string id) => Regex.Match(b.Html, "<select name=\"" + id + "\".*?<option selected=\"selected\" value=\"([^\"]*)\"", RegexOptions.Singleline).Groups[1].Value;
    /// <summary>
    /// The alert's JavaScript string is unescaped before comparison.
    /// </summary>
    static string Alert(Browser b) => Regex.Unescape(Regex.Match(b.Html, "alert\\('([^']*)'\\)").Groups[1].Value);
    static object Setting(string name) => Env.Scalar("SELECT [Value] FROM [Settings] WHERE [Setting]=?", name);
    static void Set(params string[] kv) { for (int i = 0; i < kv.Length; i += 2) Env.SetSetting(kv[i], kv[i + 1]); }
    /// <summary>
    /// All field mappings joined as Field=LDAPField pairs, comma-separated.
    /// </summary>
    static object LdapMap() => Env.Scalar("SELECT GROUP_CONCAT([SentinelField] || '=' || [LDAPField]) FROM [LDAP]");
    // The Update link and the edited text box of a grid's row in edit mode.
    static string GridUpdate(Browser b, string grid) => Regex.Match(b.Html, "__doPostBack\\(&#39;(" + grid + "\\$[^&]*)&#39;,&#39;&#39;\\)\">Update").Groups[1].Value;
    static string GridTextBox(Browser b, string grid) => Regex.Match(b.Html, "<input type=\"text\" value=\"[^\"]*\" name=\"(" + grid + "\\$[^\"]*)\"").Groups[1].Value;

    [Fact]
    public void LoadFillsEachTabFromTheSettingsTheIniAndTheRegistry()
    {
        Env.Exec("INSERT INTO [QuotaPolicy] ([QuotaPolicyName]) VALUES ('Team')");
        Set("QuotaPolicy", "Team", "PrintOption", "1", "RemoveAfterHours", "12", "IgnoreIPAfterUser", "1", "Email", "ops@print.test", "MonitorResetComTcp", "1");
        // The INI file is written before the page loads so its IpAddress shows up on tab 4.
        File.WriteAllText(Ini, "[Service]\nPort=1\n[Settings]\nIpAddress=127.0.0.5\n");
        Browser b = Open();
        Assert.Equal("12", Value(b, "txtRemove"));
        // 7002 is not set by this test. It comes from the registry, which the save test restores
        // to 7002.
        Assert.Equal("7002", Value(b, "txtUDPPopUpPort"));
        Assert.Equal("1", Selected(b, "ddlPrnOptions"));
        Assert.Equal("Team", Selected(b, "ddlQuotaPolicy"));
        Assert.True(Checked(b, "ChkIgnoreIPAfterUser"));
        Tab(b, "Menu1", 0);
        Assert.Equal("ops@print.test", Value(b, "txtEmail"));
        Tab(b, "Menu1", 4);
        Assert.True(Checked(b, "chkMRCT"));
        Assert.Equal("127.0.0.5", Value(b, "txtIpAddress"));
        // The IP box must be editable once loaded.
        Assert.DoesNotContain("disabled", Input(b, "txtIpAddress"));
    }

    [Theory]
    [InlineData("LDAPSync", "RadLDAP", "txtADSrv", "txtDBTableName")]
    [InlineData("DbSync", "RadDB", "txtDBTableName", "txtADSrv")]
    [InlineData("ComplexSync", "RadComplex", "txtADSrv", "txtFromLdap")]
    [InlineData("RandomSync", "Rad_RandomSync", "RadLDAP", "txtDBTableName")]
    public void EachSyncModeEnablesItsOwnFields(string setting, string radio, string enabled, string disabled)
    {
        // AutoSync is turned on together with one sync mode, which decides which fields are
        // enabled.
        Set("AutoSync", "1", setting, "1");
        Browser b = Open();
        Tab(b, "Menu2", 0);
        Assert.True(Checked(b, radio));
        Assert.DoesNotContain("disabled", Input(b, enabled));
        Assert.Contains("disabled", Input(b, disabled));
    }

    [Fact]
    public void SaveStoresEveryTabTheIniAndTheRegistry()
    {
        Browser b = Open();
        try
        {
            // The first save is on the default tab. The check box on tab 4 then posts itself back
            // before the second save.
            Click(b, "btnDocSave", "txtRemove", "48", "txtUDPPopUpPort", "7444", "ddlPrnOptions", "1", "chkMultiSrv", "on");
            Tab(b, "Menu1", 4);
            Post(b, "chkMRCT", "chkMRCT", "on");
            Click(b, "btnDocSave", "txtIpAddress", "127.0.0.6");
            Assert.Equal("48", Setting("RemoveAfterHours"));
            Assert.Equal("1", Setting("PrintOption"));
            Assert.Equal("1", Setting("SupportMultiServers"));
            Assert.Equal("1", Setting("MonitorResetComTcp"));
            // Settings no field changed keep their values from the reset database.
            Assert.Equal("admin@print.test", Setting("Email"));
            Assert.Equal("None", Setting("QuotaPolicy"));
            Assert.Contains("[Settings]\nIpAddress=127.0.0.6", File.ReadAllText(Ini));
            // Polls up to 50 times at 200 ms, about ten seconds, until the registry file holds the
            // new port.
            for (int i = 0; i < 50 && !File.ReadAllText(Registry).Contains("7444"); i++) Thread.Sleep(200);
            Assert.Matches("name=\"UDPPopUpPort\"\\s+type=\"int\">7444<", File.ReadAllText(Registry));
            // A fresh session must read the saved port back. The finally block then restores 7002,
            // because ResetDb does not reset the registry.
            Assert.Equal("7444", Value(Open(), "txtUDPPopUpPort"));
        }
        finally { Click(Open(), "btnDocSave", "txtUDPPopUpPort", "7002"); }
    }

    [Theory]
    [InlineData(0)]
    [InlineData(21)]
    [InlineData(31)]
    public void EmailLogChecksItsBitsAndSavesTheirSum(int value)
    {
        Env.SetSetting("EmailLog", value.ToString());
        Browser b = Open();
        Tab(b, "Menu1", 0);
        // Bit i of the setting maps to check box i. For example 21 = 10101 in binary checks boxes
        // 0, 2 and 4.
        for (int i = 0; i < 5; i++) Assert.Equal((value >> i & 1) == 1, Checked(b, "ChkEmailLog_" + i));
        // Box 1 is posted as checked with value 2, so the saved sum is value | 2: 21 becomes 23,
        // 31 stays 31, and 0 becomes 2.
        Click(b, "btnDocSave", "ChkEmailLog$1", "2");
        Assert.Equal((value | 2).ToString(), Setting("EmailLog"));
    }

    [Fact]
    public void AdPasswordIsScrambledAndSavedOnlyFromTheAutoSyncTab()
    {
        Browser b = Open();
        Tab(b, "Menu2", 0);
        Click(b, "btnDocSave", "txtADPass", "Sync-Pass1");
        // The stored form of the password is Base64 of its ASCII bytes.
        string scrambled = Convert.ToBase64String(Encoding.ASCII.GetBytes("Sync-Pass1"));
        Assert.Equal(scrambled, Setting("ADPass"));
        Tab(b, "Menu1", 1);
        // Saving from another tab must leave the stored password unchanged.
        Click(b, "btnDocSave");
        Assert.Equal(scrambled, Setting("ADPass"));
    }

    [Fact]
    public void AdPasswordIsNotInThePageAndSavingOtherAutoSyncSettingsKeepsIt()
    {
        Set("AutoSync", "1", "LDAPSync", "1");
        Browser b = Open();
        // The view state is Base64-decoded and searched, so the stored password must not be
        // carried in the page.
        Assert.DoesNotContain("Sync-Pass1", Encoding.UTF8.GetString(Convert.FromBase64String(Value(b, "__VIEWSTATE"))));
        Tab(b, "Menu2", 0);
        Click(b, "btnDocSave", "txtADUserName", "cn=admin,dc=example,dc=com");
        Assert.Equal("cn=admin,dc=example,dc=com", Setting("ADUserName"));
        // A save without a password field keeps the password already stored.
        Assert.Equal(Convert.ToBase64String(Encoding.ASCII.GetBytes("Sync-Pass1")), Setting("ADPass"));
    }

    [Fact]
    public void QuotaPolicyIsAddedEditedAndUpdated()
    {
        Browser b = Open();
        Tab(b, "Menu1", 5);
        Click(b, "Add_Policy");
        // IncRes1 is a radio group, posted by the id of the chosen item.
        Click(b, "Btn_Policy", "txt_Policy_name", "Team", "txt_Amount1", "100", "IncRes1", "RadIncRes1_1", "txt_daymonths", "5");
        Assert.Contains("<option value=\"Team\">", b.Html);
        Click(b, "Edit_Policy", "ddlEditQuotaPolicy", "Team");
        Assert.Equal("100", Value(b, "txt_Amount1"));
        Assert.Equal("5", Value(b, "txt_daymonths"));
        Assert.True(Checked(b, "RadIncRes1_1"));
        Click(b, "Btn_Update_policy", "txt_Amount1", "200", "txt_Amount2", "7", "IncRes1", "RadIncRes1_0");
        var row = Env.Query("SELECT * FROM [QuotaPolicy] WHERE [QuotaPolicyName]='Team'").Rows[0];
        // Limit1Type 0 comes from choosing RadIncRes1_0. Day of month 5 stays from the add.
        Assert.Equal("200 0 7 5", row["Limit1Amount"] + " " + row["Limit1Type"] + " " + row["Limit2Amount"] + " " + row["DayOfMonth"]);
    }

    [Theory]
    [InlineData("default", "Change the policyname: default")]
    [InlineData("None", "Change the policyname: None")]
    [InlineData("Team", "The Team Policy Quota already exist.")]
    public void AddRefusesReservedAndExistingPolicyNames(string name, string alert)
    {
        Env.Exec("INSERT INTO [QuotaPolicy] ([QuotaPolicyName]) VALUES ('Team')");
        Browser b = Open();
        Tab(b, "Menu1", 5);
        Click(b, "Add_Policy");
        Click(b, "Btn_Policy", "txt_Policy_name", name);
        Assert.Equal(alert, Alert(b));
        // A count of two means nothing was added beyond the inserted policy and the one present
        // after reset.
        Assert.Equal(2L, Env.Scalar("SELECT COUNT(*) FROM [QuotaPolicy]"));
    }

    [Theory]
    [InlineData("Team", "Team", "Cannot remove default group : Team")]
    [InlineData("Team", "None", "Cannot remove: None")]
    public void RemoveRefusesTheDefaultPolicyAndNone(string setting, string policy, string alert)
    {
        Env.Exec("INSERT INTO [QuotaPolicy] ([QuotaPolicyName]) VALUES ('Team')");
        Env.SetSetting("QuotaPolicy", setting);
        Browser b = Open();
        Tab(b, "Menu1", 5);
        Click(b, "Remove_Policy", "ddlEditQuotaPolicy", policy);
        Assert.Equal(alert, Alert(b));
        Assert.Equal(2L, Env.Scalar("SELECT COUNT(*) FROM [QuotaPolicy]"));
    }

    /// <summary>
    /// With None as the default policy the user's limit is expected to become NULL; with Staff the
    /// test expects 5.
    /// </summary>
    [Theory]
    [InlineData("None", null)]
    [InlineData("Staff", 5L)]
    public void RemoveMovesItsUsersToTheDefaultPolicy(string setting, object limit)
    {
        Env.Exec("INSERT INTO [QuotaPolicy] ([QuotaPolicyName]) VALUES ('Team'),('Staff')");
        Env.Exec("INSERT INTO [Users] ([User],[QuotaPolicy],[Limit1]) VALUES ('u1','Team',5)");
        Env.SetSetting("QuotaPolicy", setting);
        Browser b = Open();
        Tab(b, "Menu1", 5);
        Click(b, "Remove_Policy", "ddlEditQuotaPolicy", "Team");
        Assert.Equal(0L, Env.Scalar("SELECT COUNT(*) FROM [QuotaPolicy] WHERE [QuotaPolicyName]='Team'"));
        Assert.DoesNotContain("<option value=\"Team\">", b.Html);
        var row = Env.Query("SELECT [QuotaPolicy],[Limit1] FROM [Users] WHERE [User]='u1'").Rows[0];
        Assert.Equal(setting, row[0]);
        Assert.Equal(limit ?? DBNull.Value, row[1]);
    }

    [Fact]
    public void BillCodesAreAddedSearchedEditedAndDeleted()
    {
        Browser b = Open();
        Tab(b, "Menu1", 6);
        foreach (string code in new[] { "P-100", "P-200", "Q-1" })
            Click(b, "btn_addBillcode", "TXT_BillCode", code, "Txt_DescBill", "Project " + code);
        Assert.Equal(3L, Env.Scalar("SELECT COUNT(*) FROM [BillCodes]"));
        Post(b, "LinkbtnSearch", "TXT_BillCode", "P-");
        Assert.Contains("<td>P-200</td>", b.Html);
        Assert.DoesNotContain("<td>Q-1</td>", b.Html);
        // Row indexes count within the search result P-100, P-200, so Edit$1 edits P-200 and
        // Delete$0 later removes P-100.
        Post(b, "gvBill", "__EVENTARGUMENT", "Edit$1");
        Post(b, GridUpdate(b, "gvBill"), GridTextBox(b, "gvBill"), "Big project");
        Assert.Equal("Big project", Env.Scalar("SELECT [Desc] FROM [BillCodes] WHERE [BillCode]='P-200'"));
        Post(b, "gvBill", "__EVENTARGUMENT", "Delete$0");
        Assert.Equal(0L, Env.Scalar("SELECT COUNT(*) FROM [BillCodes] WHERE [BillCode]='P-100'"));
    }

    [Theory]
    [InlineData("", "Must enter Billcode:")]
    [InlineData("P-100", "The P-100 BillCode already exist.")]
    public void BillCodeAddRefusesAnEmptyOrExistingCode(string code, string alert)
    {
        Env.Exec("INSERT INTO [BillCodes] VALUES ('P-100','Project')");
        Browser b = Open();
        Tab(b, "Menu1", 6);
        Click(b, "btn_addBillcode", "TXT_BillCode", code, "Txt_DescBill", "Other");
        Assert.Equal(alert, Alert(b));
        Assert.Equal("Project", Env.Scalar("SELECT GROUP_CONCAT([Desc]) FROM [BillCodes]"));
    }

    [Fact]
    public void LdapFieldsAreAddedEditedAndDeleted()
    {
        Env.Exec("DELETE FROM [LDAP]");
        Browser b = Open();
        Tab(b, "Menu2", 0);
        Post(b, "LnkAddfiledSync", "txtToSentinelFiled", "Mail", "txtFromLdap", "mail");
        Post(b, "LnkAddfiledSync", "txtToSentinelFiled", "Department", "txtFromLdap", "department");
        Post(b, "GrdLdapView", "__EVENTARGUMENT", "Edit$0");
        // Row 0 (Mail) gets a new LDAP field and row 1 (Department) is deleted, leaving one
        // mapping.
        Post(b, GridUpdate(b, "GrdLdapView"), GridTextBox(b, "GrdLdapView"), "userPrincipalName");
        Post(b, "GrdLdapView", "__EVENTARGUMENT", "Delete$1");
        Assert.Equal("Mail=userPrincipalName", LdapMap());
    }

    [Theory]
    [InlineData("", "mail", "To Field is empty ")]
    [InlineData("Mail", " ", "from LDAP Field is empty ")]
    [InlineData("Nope", "x", "Nope field not found in the table Users ")]
    [InlineData("Mail", "x", "The Mail field is already exist.")]
    [InlineData("O'Neil", "x", "O'Neil field not found in the table Users ")]
    public void LdapFieldAddRefusesEmptyUnknownOrExistingFields(string to, string from, string alert)
    {
        // Only the Mail=mail mapping is kept, so duplicates and leftovers can be checked exactly.
        Env.Exec("DELETE FROM [LDAP] WHERE [SentinelField]<>'Mail'");
        Browser b = Open();
        Tab(b, "Menu2", 0);
        Post(b, "LnkAddfiledSync", "txtToSentinelFiled", to, "txtFromLdap", from);
        Assert.Equal(alert, Alert(b));
        Assert.Equal("Mail=mail", LdapMap());
    }

    [Theory]
    [InlineData("LDAPSync", "txtADPass", "Sync-Pass1", "Connection to active directory successfully", "Blue")]
    [InlineData("LDAPSync", "txtADPass", "wrong", "Invalid Credentials", "Red")]
    [InlineData("DbSync", "txtDBConnectionStr", "Provider=SQLite;Data Source=|DataDirectory|print.db", "Connection to SQL Successfully", "Blue")]
    [InlineData("DbSync", "txtDBConnectionStr", "Data Source=/none/x.db", "Unable to open the database file", "Red")]
    public void CheckConnectionReportsTheDirectoryOrDatabaseAnswer(string mode, string field, string value, string text, string color)
    {
        // The connection check binds to the directory, so it must be running.
        Env.Run("bash", Path.Combine(Env.Root, "scripts", "start-ldap.sh"));
        Set("AutoSync", "1", mode, "1", "ADDomain", "127.0.0.1:3890/dc=example,dc=com", "ADUserName", "cn=sync,dc=example,dc=com");
        Browser b = Open();
        Tab(b, "Menu2", 0);
        Click(b, "Btn_Chek_Connection", field, value);
        // The result label's colour and text show success in blue or the error in red.
        Assert.Contains("<span id=\"lbl_chk_con\" style=\"color:" + color + ";\">" + text + "</span>", b.Html);
    }

    [Fact]
    public void NewLicenceCodeIsSentToThisHostAndTheStoredCodeStays()
    {
        Env.SetSetting("LicenseCode", "OLD-1");
        // The UDP port is bound before the page sends. The ten-second timeout makes a missing
        // packet fail the test instead of hanging it.
        using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 7001)))
        {
            listener.Client.ReceiveTimeout = 10000;
            Browser b = Open();
            Tab(b, "Menu1", 7);
            Click(b, "btnLicense", "txtNewCode", "ABCD-1234");
            IPEndPoint from = null;
            // The page sends "NewCode:" followed by the code typed in.
            Assert.Equal("NewCode:ABCD-1234", Encoding.ASCII.GetString(listener.Receive(ref from)));
            Assert.Equal("OLD-1", Value(b, "txtCurrentCode"));
        }
        // The stored licence code itself is unchanged by sending a new one.
        Assert.Equal("OLD-1", Setting("LicenseCode"));
    }
}
