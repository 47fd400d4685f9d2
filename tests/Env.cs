/*
 * Shared test plumbing: paths under the checkout, SQLite helpers for the database that the site
 * and programs use, a process runner, and a cookie-keeping HTTP client. Each database helper opens
 * and disposes its own connection, so the database file is the only state kept between calls.
 * Browser remembers the last URL and HTML so that Post can replay the page's hidden fields to the
 * same address. Test parallelization is switched off because every class shares one database, one
 * registry directory and one site.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Shared by the tests: the checkout's paths, the database, the programs and the site, as scripts/ set them up.
public static class Env
{
    /// <summary>
    /// The repository root is two directories above the test assembly's base directory.
    /// </summary>
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));
    public static readonly string Db = Path.Combine(Root, "web", "App_Data", "print.db");
    /// <summary>
    /// The trailing slash lets callers append a file name directly, as in ExePath + "App.trc".
    /// </summary>
    public static readonly string ExePath = Path.Combine(Root, ".run", "exe") + "/";
    public const string Site = "http://127.0.0.1:8080/";

    // Re-creates the database from schema.sql.
    public static void ResetDb() { Run("bash", Path.Combine(Root, "scripts", "resetdb.sh")); }

    /// <summary>
    /// Returns the number of rows affected.
    /// </summary>
    public static int Exec(string sql, params object[] values)
    {
        using (SqliteConnection cn = Open())
        using (SqliteCommand cmd = Command(cn, sql, values))
            return cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Returns the first column of the first row. SQLite counts come back as long, which is why
    /// tests compare with 3L.
    /// </summary>
    public static object Scalar(string sql, params object[] values)
    {
        using (SqliteConnection cn = Open())
        using (SqliteCommand cmd = Command(cn, sql, values))
            return cmd.ExecuteScalar();
    }

    public static DataTable Query(string sql, params object[] values)
    {
        using (SqliteConnection cn = Open())
        using (SqliteCommand cmd = Command(cn, sql, values))
        {
            DataTable t = new DataTable();
            // Load reads the whole reader before the connection is disposed.
            t.Load(cmd.ExecuteReader());
            return t;
        }
    }

    /// <summary>
    /// This only updates. A setting name missing from the table changes zero rows and is not
    /// created.
    /// </summary>
    public static void SetSetting(string setting, string value) { Exec("UPDATE [Settings] SET [Value]=? WHERE [Setting]=?", value, setting); }

    static SqliteConnection Open()
    {
        // The 30-second timeout makes a call wait on a lock held by the site or a program instead
        // of failing at once.
        SqliteConnection cn = new SqliteConnection("Data Source=" + Db + ";Default Timeout=30;Journal Mode=Wal");   // as stubs/OleDb opens it
        cn.Open();
        return cn;
    }

    static SqliteCommand Command(SqliteConnection cn, string sql, object[] values)
    {
        SqliteCommand cmd = new SqliteCommand(sql, cn);
        // Parameters are added in order to match the "?" placeholders. Null becomes DBNull so that
        // it binds as SQL NULL.
        foreach (object v in values) cmd.Parameters.Add(new SqliteParameter { Value = v ?? DBNull.Value });
        return cmd;
    }

    // Runs a program with the environment of scripts/env.sh; returns its exit code and output.
    public static int Run(string file, string args, out string output)
    {
        // With no shell involved, args reach the program as written. The working directory is the
        // repository root so relative paths resolve from it.
        ProcessStartInfo psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Root };
        // Mono keeps its registry as files under this directory, which some tests read or move
        // directly.
        psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Root, ".run", "registry");
        // Mono's IO mapping makes Windows-style paths work on Linux, with backslashes and case
        // differences ignored.
        psi.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (Process p = Process.Start(psi))
        {
            // Standard error is drained asynchronously while standard output is read. Reading the
            // two in sequence could block if the child fills the error pipe. The returned text is
            // all of stdout followed by all of stderr, not interleaved.
            var err = p.StandardError.ReadToEndAsync();
            output = p.StandardOutput.ReadToEnd() + err.Result;
            p.WaitForExit();
            return p.ExitCode;
        }
    }

    /// <summary>
    /// Convenience overload that drops the exit code.
    /// </summary>
    public static string Run(string file, string args) { string o; Run(file, args, out o); return o; }

    // Runs a console program of the checkout under mono, e.g. RunExe("SendEmail/bin/SendEmail.exe", "1 2 3 4").
    public static string RunExe(string exe, string args) { return Run("mono", "\"" + Path.Combine(Root, exe) + "\" " + args); }
}

// A browser stand-in: Basic sign-in as a user, cookies kept, and postbacks with the page's hidden fields.
public class Browser
{
    /// <summary>
    /// One container per Browser keeps the session cookies across Get and Post.
    /// </summary>
    public readonly CookieContainer Cookies = new CookieContainer();
    /// <summary>
    /// A null user sends no Authorization header.
    /// </summary>
    public string User;
    public string Html;
    public string Url;
    public HttpStatusCode Status;

    public Browser(string user) { User = user; }

    /// <summary>
    /// The path is relative to the site root.
    /// </summary>
    public string Get(string path) { return Send(Env.Site + path, null); }

    // Posts the last page back with its hidden fields, the given fields and, when named, the control that posts.
    public string Post(IDictionary<string, string> fields, string eventTarget = null)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // This collects the page's hidden inputs, such as ASP.NET's view state and event
        // validation. Values are HTML-decoded because they were encoded inside the attribute; a
        // missing value becomes empty.
        foreach (Match m in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>", RegexOptions.IgnoreCase))
        {
            Match n = Regex.Match(m.Value, "name=\"([^\"]*)\""), v = Regex.Match(m.Value, "value=\"([^\"]*)\"");
            if (n.Success) form[n.Groups[1].Value] = v.Success ? WebUtility.HtmlDecode(v.Groups[1].Value) : "";
        }
        // The event target is set after the hidden fields so that it replaces the page's empty
        // __EVENTTARGET.
        if (eventTarget != null) form["__EVENTTARGET"] = eventTarget;
        // Caller fields are applied last and override any hidden field of the same name.
        foreach (var f in fields) form[f.Key] = f.Value;
        StringBuilder body = new StringBuilder();
        // Each key and value is percent-encoded and joined with "&", giving an
        // application/x-www-form-urlencoded body.
        foreach (var f in form) body.Append(body.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
        // The post goes to the last response's URL, taken after redirects.
        return Send(Url, body.ToString());
    }

    string Send(string url, string body)
    {
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
        req.CookieContainer = Cookies;
        req.AllowAutoRedirect = true;
        // The password is always "x". Only the user name varies between browsers.
        if (User != null) req.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(User + ":x"));
        if (body != null)
        {
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            byte[] b = Encoding.UTF8.GetBytes(body);
            using (Stream s = req.GetRequestStream()) s.Write(b, 0, b.Length);
        }
        HttpWebResponse resp;
        // Error status codes make GetResponse throw. Taking the attached response lets tests read
        // the status and body of a 4xx or 5xx, while failures with no response still throw.
        try { resp = (HttpWebResponse)req.GetResponse(); }
        catch (WebException e) when (e.Response != null) { resp = (HttpWebResponse)e.Response; }
        using (resp)
        using (StreamReader r = new StreamReader(resp.GetResponseStream()))
        {
            Status = resp.StatusCode;
            // The final URI after redirects is recorded; Post and SettingsTests.Open rely on it.
            Url = resp.ResponseUri.ToString();
            Html = r.ReadToEnd();
        }
        return Html;
    }
}
