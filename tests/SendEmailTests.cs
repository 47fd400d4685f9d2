/*
 * Each case resets the database, sets SMTPPort, and starts an aiosmtpd debugging server that
 * prints every message it receives. It then runs SendEmail with the given arguments and kills the
 * server. Sleeps give the server time to start and the mail time to arrive.
 */
using System.Diagnostics;
using System.Threading;
using Xunit;

public class SendEmailTests
{
    // Runs SendEmail with the given arguments and SMTPPort setting while a real SMTP server listens on the port;
    // returns what the server received.
    static string Send(int port, string smtpPort, string args, out string printed)
    {
        Env.ResetDb();
        Env.SetSetting("SMTPPort", smtpPort);
        // -u keeps Python's output unbuffered so nothing is lost when the process is killed. The
        // Debugging handler prints each received message to stdout.
        ProcessStartInfo psi = new ProcessStartInfo("/usr/bin/python3", "-u -m aiosmtpd -n -l 127.0.0.1:" + port + " -c aiosmtpd.handlers.Debugging")
        { UseShellExecute = false, RedirectStandardOutput = true };
        using (Process smtp = Process.Start(psi))
        {
            // Reading starts before the sleep so the pipe is drained while the server runs.
            var received = smtp.StandardOutput.ReadToEndAsync();
            Thread.Sleep(1500);
            printed = Env.RunExe("SendEmail/bin/SendEmail.exe", args);
            Thread.Sleep(500);
            smtp.Kill();
            // Carriage returns are removed so the assertions can use "\n" line breaks.
            return received.Result.Replace("\r", "");
        }
    }

    [Fact]
    public void SendsTheLogMessageBuiltFromItsArguments()
    {
        // The arguments are event type, code, title and body. Type 3 is named "Warning" here, and
        // type 1 "System Error" in a later test.
        string printed, mail = Send(2525, "2525", "3 42 \"Toner low\" \"Printer P1 needs toner\"", out printed);
        Assert.Contains("Subject: Sentinel Log Message (Code =42)", mail);
        Assert.Contains("From: printing@print.test\nTo: admin@print.test", mail);
        Assert.Contains("Message Type: Warning\nMessage Code: 42\nToner low\nPrinter P1 needs toner", mail);
        Assert.Equal("", printed);
    }

    [Fact]
    public void UnknownEventTypeGivesAnEmptyTypeName()
    {
        // Type 9 has no name, so the type line is left empty.
        string printed, mail = Send(2525, "2525", "9 7 T B", out printed);
        Assert.Contains("Message Type: \nMessage Code: 7", mail);
    }

    [Fact]
    public void EmptyPortSettingTakesTheDefaultPort()
    {
        // An empty setting falls back to port 25, so the server listens there.
        string printed, mail = Send(25, "", "1 5 T B", out printed);
        Assert.Contains("Message Type: System Error", mail);
    }

    [Fact]
    public void ThreeArgumentsOrABadPortSendNothing()
    {
        // Three arguments make the program print an index-out-of-range message. "MESSAGE FOLLOWS"
        // is the banner the debugging handler prints for each message it gets.
        string printed, mail = Send(2525, "2525", "3 42 T", out printed);
        Assert.StartsWith("Index was outside the bounds of the array", printed);
        Assert.DoesNotContain("MESSAGE FOLLOWS", mail);
        // A non-numeric port setting must also send nothing.
        mail = Send(2525, "twenty", "3 42 T B", out printed);
        Assert.DoesNotContain("MESSAGE FOLLOWS", mail);
    }
}
