/*
 * Exercises the user admin pages over HTTP as an admin, who first visits default.aspx to get the
 * Admin cookie. Submit imitates a browser's postback of the DetailsView: it collects every text
 * box, checked checkbox and selected option from the last response and then overrides the named
 * fields. Cols reads stored columns back as one pipe-joined string. Each test starts from a reset
 * database that holds one admin row and two quota policies, the empty "None" and "Gold".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Users.aspx, UserViewInsert.aspx, UserViewEdit.aspx, Log.aspx and the CustomBoundField.aspx example through HTTP against the started site.
public class UsersTests
{
    /// <summary>
    /// Every test starts from this state: one admin row with card A1, which the duplicate checks
    /// use, and the two policies the limit tests choose from.
    /// </summary>
    public UsersTests()
    {
        Env.ResetDb();
        Env.Exec("INSERT INTO [Users] ([User],[CardID],[Admin]) VALUES ('alice','A1',1)");
        Env.Exec("INSERT INTO [QuotaPolicy] ([QuotaPolicyName],[Limit1Amount],[Limit1Type],[Limit2Amount],[Limit2Type],[Limit3Amount],[Limit3Type],[Limit4Type]) " +
                 "VALUES ('None',NULL,NULL,NULL,NULL,NULL,NULL,NULL), ('Gold',500,1,30,0,5,0,1)");
    }

    // Signed in as an admin, with the Admin cookie that default.aspx gives.
    static Browser Admin()
    {
        // The default.aspx visit sets the Admin cookie; without it the admin pages redirect.
        Browser b = new Browser(@"CORP\alice");
        b.Get("default.aspx");
        return b;
    }

    // Posts the DetailsView back as a browser does (its inputs' current values), with the given changes:
    // a bound field named by its title, a template control by its ID; null unchecks. Clicks the named button.
    static void Submit(Browser b, string button, params string[] changes)
    {
        Dictionary<string, string> f = new Dictionary<string, string>();
        // A text input with no value attribute still matches, and its unmatched group gives an
        // empty string, so that field posts empty. Values are HTML-decoded, so an ampersand posts
        // as typed.
        foreach (Match m in Regex.Matches(b.Html, "<input type=\"text\"(?: value=\"([^\"]*)\")? name=\"([^\"]*)\""))
            f[m.Groups[2].Value] = WebUtility.HtmlDecode(m.Groups[1].Value);
        // Only checked boxes are posted, as a browser does; an unchecked box sends nothing.
        foreach (Match m in Regex.Matches(b.Html, "type=\"checkbox\" name=\"([^\"]*)\" checked"))
            f[m.Groups[1].Value] = "on";
        foreach (Match m in Regex.Matches(b.Html, "<select name=\"([^\"]*)\"[\\s\\S]*?</select>"))
        {
            // A select with no selected option posts nothing.
            Match o = Regex.Match(m.Value, "selected=\"selected\" value=\"([^\"]*)\"");
            if (o.Success) f[m.Groups[1].Value] = WebUtility.HtmlDecode(o.Groups[1].Value);
        }
        // Changes come in name/value pairs, so the count must be even. A name found as an input's
        // title is a bound field. Any other name is taken as a template control ID under the
        // UserDetailsView container, so "chkTrack" becomes "UserDetailsView$chkTrack".
        for (int i = 0; i < changes.Length; i += 2)
        {
            Match t = Regex.Match(b.Html, "name=\"([^\"]*)\" title=\"" + Regex.Escape(changes[i]) + "\"");
            string key = t.Success ? t.Groups[1].Value : "UserDetailsView$" + changes[i];
            // A null value removes the key, which is how a checkbox is posted unchecked.
            if (changes[i + 1] == null) f.Remove(key); else f[key] = changes[i + 1];
        }
        // The button is found by its caption: "Add" posts the name of the input whose value is
        // Add.
        b.Post(f, Regex.Match(b.Html, "name=\"([^\"]*)\" value=\"" + button + "\"").Groups[1].Value);
    }

    static string Cols(string user, string cols)
    {
        // The user goes in as a parameter. A user with no row makes Rows[0] throw, which fails the
        // test.
        DataRow r = Env.Query("SELECT " + cols + " FROM [Users] WHERE [User]=?", user).Rows[0];
        // Convert.ToString turns DBNull into an empty string, so NULL columns show as empty fields
        // between the pipes: "40|||" is Limit1 40 followed by three NULLs.
        return string.Join("|", r.ItemArray.Select(Convert.ToString));
    }

    static string Alert(Browser b)
    {
        // Only the first alert is read. Regex.Unescape turns escape sequences in the script text
        // back into characters, so a quote in a name compares as typed.
        return Regex.Unescape(Regex.Match(b.Html, @"alert\('([^']*)'\)").Groups[1].Value);
    }

    [Fact]
    public void UsersPageListsUsersWithTheirEditLinksAndTheAddLink()
    {
        Env.Exec("INSERT INTO [Users] ([User],[CardID],[PrintOption]) VALUES ('bob','B1',1),('r&d','R1',0)");
        Browser b = Admin();
        b.Get("Users.aspx");
        // A NULL PrintOption leaves an empty parameter in the edit link.
        Assert.Contains("href='UserViewEdit.aspx?User=bob&amp;PrintOption=1'", b.Html);
        Assert.Contains("href='UserViewEdit.aspx?User=alice&amp;PrintOption='", b.Html);
        Assert.Contains("href=\"UserViewInsert.aspx\"", b.Html);
        Assert.Contains("<td>B1</td>", b.Html);
        // The link is HTML-decoded before it is followed, and the user name containing an
        // ampersand must then arrive intact in the edit form.
        b.Get(WebUtility.HtmlDecode(Regex.Match(b.Html, "href='(UserViewEdit.aspx\\?User=r[^']*)'").Groups[1].Value));
        Assert.Contains("value=\"r&amp;d\"", b.Html);
        Assert.Contains("value=\"Update\"", b.Html);
    }

    [Fact]
    public void PagesSendAVisitorWithoutTheAdminCookieToTheDefaultPage()
    {
        // A fresh browser per page never visits default.aspx, so even the admin account has no
        // Admin cookie.
        foreach (string page in new[] { "Users.aspx", "Log.aspx", "UserViewInsert.aspx", "UserViewEdit.aspx?User=alice" })
        {
            Browser b = new Browser(@"CORP\alice");
            b.Get(page);
            Assert.EndsWith("/default.aspx", b.Url);
        }
    }

    [Fact]
    public void LogPageShowsTheRowsNewestFirst()
    {
        Env.Exec("INSERT INTO [Log] ([Type],[Code],[Event],[Logged],[Info]) VALUES (4,5008,'older','2025-01-01 10:00:00','first'), (0,1008,'newer','2025-02-01 10:00:00','second')");
        Browser b = Admin();
        b.Get("Log.aspx");
        // The older row was inserted first. Finding the newer one earlier in the HTML, at a
        // position above zero, shows the page sorts newest first.
        int newer = b.Html.IndexOf("<td>newer</td>"), older = b.Html.IndexOf("<td>older</td>");
        Assert.True(newer > 0 && newer < older);
        Assert.Contains("<td>second</td>", b.Html);
    }

    [Fact]
    public void AddStoresTheTypedUserAndReturnsToTheList()
    {
        Browser b = Admin();
        b.Get("UserViewInsert.aspx");
        Submit(b, "Add", "User", "bob", "Card ID", "B1", "Description", "Bob B", "Mail", "bob@print.test",
            "ddlPrintOption", "1", "chkTrack", "on", "ddlWebRelease", "1", "ddlSecretary", "alice", "txtUsrMsg", "Hi",
            "txtMaxPagesToConfirm", "12", "B/W Limit", "40");
        Assert.EndsWith("/Users.aspx", b.Url);
        // The expected string follows the column list. Checkboxes store 1 or 0, the untouched
        // KeypadRelease stays 0, the policy defaults to "Default", and the unset Limit2 comes back
        // empty.
        Assert.Equal("Bob B|B1|bob@print.test|1|0|1|1|0|alice|Hi|12|Default|40|",
            Cols("bob", "[Descr],[CardID],[Mail],[PrintOption],[Admin],[Track],[WebRelease],[KeypadRelease],[Secretary],[Msg],[MaxPagesToConfirm],[QuotaPolicy],[Limit1],[Limit2]"));
    }

    [Fact]
    public void FirstUserEverAddedIsAnAdmin()
    {
        Env.Exec("DELETE FROM [Users]");
        Browser b = new Browser(@"CORP\alice");
        // With the table empty, the cookie is placed directly so that the insert page does not
        // redirect.
        b.Cookies.Add(new Uri(Env.Site), new Cookie("Admin", "alice"));
        b.Get("UserViewInsert.aspx");
        Submit(b, "Add", "User", "alice", "Card ID", "A1");
        Assert.Equal("1", Cols("alice", "[Admin]"));
    }

    [Theory]
    [InlineData("", "B1", "User must be defined.")]
    [InlineData("bob", "", "CardID must be defined.")]
    [InlineData("alice", "B1", "The User: alice already exist.")]
    [InlineData("bob", "A1", "The CardID: A1 already exist.")]
    public void AddRefusesAnEmptyOrExistingUserOrCard(string user, string card, string alert)
    {
        Browser b = Admin();
        b.Get("UserViewInsert.aspx");
        Submit(b, "Add", "User", user, "Card ID", card);
        Assert.Equal(alert, Alert(b));
        Assert.EndsWith("/UserViewInsert.aspx", b.Url);
        // Only the constructor's row remains, so nothing was inserted.
        Assert.Equal(1L, Env.Scalar("SELECT COUNT(*) FROM [Users]"));
    }

    [Theory]
    [InlineData("o'brien", "B2", "The User: o'brien already exist.")]
    [InlineData("bob", "B'1", "The CardID: B'1 already exist.")]
    public void AddNamesAnExistingUserOrCardWithAQuoteAsTyped(string user, string card, string alert)
    {
        // Quotes are doubled in the SQL literal, so each stored value contains a single quote.
        Env.Exec("INSERT INTO [Users] ([User],[CardID]) VALUES ('o''brien','B''1')");
        Browser b = Admin();
        b.Get("UserViewInsert.aspx");
        Submit(b, "Add", "User", user, "Card ID", card);
        Assert.Equal(alert, Alert(b));
    }

    [Fact]
    public void AddMovesATemporaryCardHeldByAnotherUserAndLogsIt()
    {
        Env.Exec("UPDATE [Users] SET [TempCardID]='T7' WHERE [User]='alice'");
        Browser b = Admin();
        b.Get("UserViewInsert.aspx");
        Submit(b, "Add", "User", "bob", "Card ID", "B1", "Temporary card ID", "T7");
        // The other user's TempCardID is emptied and the new user holds it. One log row with code
        // 4006 records the move.
        Assert.Equal("", Cols("alice", "[TempCardID]"));
        Assert.Equal("T7", Cols("bob", "[TempCardID]"));
        Assert.Equal("From User: alice to User:bob", Env.Scalar("SELECT [Info] FROM [Log] WHERE [Code]=4006"));
    }

    // With "update limits now", a policy (named, or "Default" meaning the QuotaPolicy setting) gives the limits.
    [Theory]
    [InlineData("Gold", "None", "500|30|5|")]
    [InlineData("Default", "Gold", "500|30|5|")]
    [InlineData("Default", "None", "40|||")]
    [InlineData("None", "Gold", "40|||")]
    public void AddTakesLimitsFromThePolicyOrAsTyped(string policy, string setting, string limits)
    {
        // Tracing the rows: a named Gold policy gives 500, 30 and 5 and leaves Limit4 NULL.
        // "Default" follows the QuotaPolicy setting, so over Gold it gives the same. Over None, or
        // with policy None, the typed B/W 40 is kept.
        Env.SetSetting("QuotaPolicy", setting);
        Browser b = Admin();
        b.Get("UserViewInsert.aspx");
        Submit(b, "Add", "User", "bob", "Card ID", "B1", "ddlQuotaPolicy", policy, "ChkUpdateLimitsNow", "on", "B/W Limit", "40");
        Assert.Equal(policy + "|" + limits, Cols("bob", "[QuotaPolicy],[Limit1],[Limit2],[Limit3],[Limit4]"));
    }

    [Fact]
    public void EditShowsTheStoredUserAndStoresEveryField()
    {
        Env.Exec("INSERT INTO [Users] ([User],[CardID],[Descr],[PrintOption],[Track],[WebRelease],[Secretary],[Msg],[Limit1]) VALUES ('bob','B1','Old',1,1,1,'alice','old',100)");
        Browser b = Admin();
        b.Get("UserViewEdit.aspx?User=bob&PrintOption=1");
        Assert.Contains("value=\"B1\" name=", b.Html);
        Assert.Contains("<option selected=\"selected\" value=\"1\">all documents</option>", b.Html);
        Assert.Matches("<select name=\"UserDetailsView\\$ddlSecretary\"[^>]*>\\s*<option value=\"\"></option>\\s*<option selected=\"selected\" value=\"alice\">", b.Html);
        Assert.Contains("id=\"UserDetailsView_chkTrack\" type=\"checkbox\" name=\"UserDetailsView$chkTrack\" checked", b.Html);
        // Bound fields are named by title and template controls by ID. The null for chkTrack posts
        // it unchecked, and an empty ddlSecretary clears the secretary.
        Submit(b, "Update", "Description", "New", "Card ID", "B2", "Group", "G", "chkAdmin", "on", "chkTrack", null,
            "ddlKeypadRelease", "1", "ddlSecretary", "", "ddlAlternateUser", "alice", "Message", "new", "Force bill code", "3",
            "ddlQuotaPolicy", "Gold", "B/W", "7");
        Assert.EndsWith("/Users.aspx", b.Url);
        Assert.Equal("New|B2|G|1|1|0|1|1||alice|new|3|Gold|7",
            Cols("bob", "[Descr],[CardID],[Group],[PrintOption],[Admin],[Track],[WebRelease],[KeypadRelease],[Secretary],[AlternateUser],[Msg],[ForceBillCode],[QuotaPolicy],[Limit1]"));
    }

    [Fact]
    public void EditMovesATemporaryCardHeldByAnotherUserAndLogsIt()
    {
        Env.Exec("INSERT INTO [Users] ([User],[CardID],[TempCardID]) VALUES ('bob','B1','T9')");
        Browser b = Admin();
        b.Get("UserViewEdit.aspx?User=alice&PrintOption=");
        Submit(b, "Update", "Temporary card ID", "T9");
        Assert.Equal("|T9", Cols("bob", "[TempCardID]") + "|" + Cols("alice", "[TempCardID]"));
        // The stored log text is compared exactly as the page writes it.
        Assert.Equal("From [User]: bob to User:alice", Env.Scalar("SELECT [Info] FROM [Log] WHERE [Code]=4006"));
    }

    // Gold: Limit1 absolute 500, Limit2 delta 30, Limit3 delta 5, Limit4 absolute without an amount.
    [Fact]
    public void EditWithUpdateLimitsNowAppliesDeltaAndAbsolutePolicyLimits()
    {
        Env.Exec("UPDATE [Users] SET [Limit1]=100, [Limit2]=10, [Limit4]=9 WHERE [User]='alice'");
        Browser b = Admin();
        b.Get("UserViewEdit.aspx?User=alice&PrintOption=");
        Submit(b, "Update", "ddlQuotaPolicy", "Gold", "ChkUpdateLimitsNow", "on", "B/W", "7");
        // Starting from 100, 10, NULL and 9: absolute Limit1 becomes 500 over the typed 7, and
        // delta Limit2 becomes 10+30=40. Delta Limit3 on NULL becomes 5, and absolute Limit4
        // without an amount becomes NULL.
        Assert.Equal("500|40|5|", Cols("alice", "[Limit1],[Limit2],[Limit3],[Limit4]"));
    }

    [Theory]
    [InlineData("None", "Gold", "7|10")]
    [InlineData("Default", "None", "7|10")]
    [InlineData("Default", "Gold", "500|40")]
    public void EditTakesLimitsFromTheSettingsPolicyOrAsTyped(string policy, string setting, string limits)
    {
        Env.SetSetting("QuotaPolicy", setting);
        Env.Exec("UPDATE [Users] SET [Limit1]=100, [Limit2]=10 WHERE [User]='alice'");
        Browser b = Admin();
        b.Get("UserViewEdit.aspx?User=alice&PrintOption=");
        Submit(b, "Update", "ddlQuotaPolicy", policy, "ChkUpdateLimitsNow", "on", "B/W", "7");
        // With None, or with Default while the setting is None, the typed B/W 7 is stored and
        // Limit2 keeps 10. With Default over a Gold setting, the values are 500 and 10+30=40.
        Assert.Equal(limits, Cols("alice", "[Limit1],[Limit2]"));
    }

    [Fact]
    public void ExampleEditBoxTakesTheFieldSettingsAndUpdateStoresTheText()
    {
        Browser b = Admin();
        b.Get("CustomBoundField.aspx");
        // Posting back with gvUsers as the target and Edit$0 as the argument puts the first grid
        // row into edit mode.
        b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Edit$0" } }, "gvUsers");
        // The edit box must carry the field's column, row and wrap settings.
        Match box = Regex.Match(b.Html, "<textarea cols=\"40\" rows=\"3\" wrap=\"off\" name=\"([^\"]*)\"");
        Assert.True(box.Success);
        b.Post(new Dictionary<string, string> { { box.Groups[1].Value, "Line 1\r\nLine 2" } },
            Regex.Match(b.Html, @"__doPostBack\(&#39;([^&]*)&#39;,&#39;&#39;\)"">Update").Groups[1].Value);
        Assert.Equal("Line 1\r\nLine 2", Cols("alice", "[Descr]"));
    }

    [Fact]
    public void ExampleLinkColumnRaisesTheRowCommandWithTheColumnName()
    {
        Browser b = Admin();
        b.Get("CustomBoundField.aspx");
        Match link = Regex.Match(b.Html, @"onclick=""return confirm\(&#39;Notify this user\?&#39;\);"" href=""javascript:__doPostBack\(&#39;([^&]*)&#39;,&#39;&#39;\)"" style=""color:Green;"">Notify</a>");
        Assert.True(link.Success);
        // Posting back with the link's target raises the grid's row command, and the label then
        // shows the command name.
        b.Post(new Dictionary<string, string>(), link.Groups[1].Value);
        Assert.Contains("<span id=\"lblCommand\">Notify</span>", b.Html);
    }
}
