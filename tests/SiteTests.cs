/*
 * Drives the running site over HTTP with a Browser signed in as a Windows account, checks the
 * returned HTML, and reads the database through Env. Each test starts from the constructor's
 * reset, which leaves one admin row and one non-admin row with limits and a message. Only the
 * Admin cookie, which default.aspx sets, unlocks the admin menu items and pages.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// The site's shell through HTTP against the started site: sign-in, header, menu, default page, UserPreferences.
public class SiteTests
{
    /// <summary>
    /// Menu targets that only an admin should see; each is looked for as an exact href attribute.
    /// </summary>
    static readonly string[] AdminPages = { "Printers.aspx", "Devices.aspx", "Users.aspx", "Log.aspx", "Settings.aspx", "Reports.aspx" };

    /// <summary>
    /// Runs before every test, so each test starts from a database holding just these two users.
    /// </summary>
    public SiteTests()
    {
        Env.ResetDb();
        Env.Exec("INSERT INTO [Users] ([User],[Admin],[Limit1],[Limit3],[Msg]) VALUES ('alice',1,100,NULL,'Hi'),('bob',0,50,20,'Quota low')");
    }

    /// <summary>
    /// Returns the text of the span with the given id, up to its first tag. A missing span gives an
    /// empty string rather than an exception, so the assertion itself reports the mismatch.
    /// </summary>
    static string Span(string html, string id)
    {
        return Regex.Match(html, "<span id=\"" + id + "\"[^>]*>([^<]*)</span>").Groups[1].Value;
    }

    static Cookie AdminCookie(Browser b)
    {
        return b.Cookies.GetCookies(new Uri(Env.Site))["Admin"];
    }

    /// <summary>
    /// Posts back with only the named button set, then reads the temporary-card label from the
    /// response.
    /// </summary>
    static string TempCard(Browser b, string button)
    {
        b.Post(new Dictionary<string, string> { { button, "x" } });
        return Span(b.Html, "LblTempCard");
    }

    [Fact]
    public void HeaderShowsTheTitleAndTheMenuHidesAdminItemsFromOthers()
    {
        Browser b = new Browser(@"CORP\bob");
        b.Get("default.aspx");
        b.Get("default.aspx");
        Assert.Matches("<span id=\"Header1_lblWinName\" style=\"color:#003366;[^\"]*\">Home</span>", b.Html);
        Assert.Contains("href=\"UserPreferences.aspx\"", b.Html);
        foreach (string page in AdminPages) Assert.DoesNotContain("href=\"" + page + "\"", b.Html);
        Assert.Null(AdminCookie(b));
    }

    [Fact]
    public void DefaultPageGivesAnAdminTheCookieThatShowsTheAdminItems()
    {
        Browser b = new Browser(@"CORP\alice");
        b.Get("default.aspx");
        Assert.Equal("alice", AdminCookie(b).Value);
        foreach (string page in AdminPages) Assert.Contains("href=\"" + page + "\"", b.Html);
        b.Get("UserPreferences.aspx");
        Assert.Contains("url('bkgnd-9.png')", b.Html);
    }

    [Fact]
    public void AdminPagesSendAVisitorWithoutTheCookieToTheDefaultPage()
    {
        foreach (string page in new[] { "Printers.aspx", "Settings.aspx", "Reports.aspx" })
        {
            // Each page gets a fresh browser that never visited default.aspx, so even an admin
            // account carries no Admin cookie and is redirected.
            Browser b = new Browser(@"CORP\alice");
            b.Get(page);
            Assert.EndsWith("/default.aspx", b.Url);
        }
    }

    [Fact]
    public void UserPreferencesShowsTheSetLimitsAndTheMessage()
    {
        Browser b = new Browser(@"CORP\bob");
        b.Get("UserPreferences.aspx");
        Assert.Equal("bob", Span(b.Html, "LblUserName"));
        // Limit1 50 shows as the B/W line and Limit3 20 as the Copy line, each ending in a
        // newline; the unset limits give no line.
        Assert.Equal("B/W : 50\nCopy : 20\n", Span(b.Html, "lblQuota"));
        Assert.Matches("<span id=\"lblUserMsg\" style=\"color:Red;\">Quota low</span>", b.Html);
        Assert.Contains("url('bkgnd-3.png')", b.Html);
    }

    [Fact]
    public void TemporaryCardIsCreatedKeptAndCleared()
    {
        Browser b = new Browser(@"CORP\bob");
        b.Get("UserPreferences.aspx");
        string code = TempCard(b, "BtnFindTempCard");
        // The code must parse as a number from 1001 to 99998 and is stored as the row's
        // KeypadCode.
        Assert.InRange(int.Parse(code), 1001, 99998);
        Assert.Equal(code, Env.Scalar("SELECT [KeypadCode] FROM [Users] WHERE [User]='bob'"));
        // A second click returns the stored code instead of drawing a new one.
        Assert.Equal(code, TempCard(b, "BtnFindTempCard"));
        // Button1 clears the code, which leaves KeypadCode NULL.
        TempCard(b, "Button1");
        Assert.Equal(DBNull.Value, Env.Scalar("SELECT [KeypadCode] FROM [Users] WHERE [User]='bob'"));
    }

    [Fact]
    public void TemporaryCardIsRefusedToAnUnknownUser()
    {
        Browser b = new Browser(@"CORP\carol");
        b.Get("UserPreferences.aspx");
        Assert.Equal("This User not found in the database", TempCard(b, "BtnFindTempCard"));
        Assert.Equal(0L, Env.Scalar("SELECT COUNT(*) FROM [Users] WHERE [KeypadCode] IS NOT NULL"));
    }

    [Fact]
    public void BinObjAndAppDataAreRefused()
    {
        Browser b = new Browser(@"CORP\alice");
        // Build output, intermediate files and App_Data, including a lower-case path, must all
        // answer 404.
        foreach (string path in new[] { "bin/Web.dll", "obj/", "App_Data/print.db", "app_data/schema.sql" })
        {
            b.Get(path);
            Assert.Equal(HttpStatusCode.NotFound, b.Status);
        }
    }
}
