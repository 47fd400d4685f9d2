/*
 * Sends one notification email built from command-line arguments, using mail settings held in a
 * database. Main reads a connection string from a machine registry key, trying the native view and
 * then the Wow6432Node view, and passes it through DecryptConnectionString, which Base64-decodes
 * it or returns it unchanged. It then reads the SMTP server, recipient, sender and port from a
 * Settings table over OleDb and closes the connection. After that it builds the subject and body,
 * turning the numeric event type into a label with GetEventTypeFromCode. Any failure prints the
 * exception message and sets exit code 1; success leaves the exit code at 0.
 */
using System;
using System.Net.Mail;
using System.Data.OleDb;
using Microsoft.Win32;

namespace SendEmail
{
    class Program
    {
        /// <summary>
        /// Arguments are event type code, message code, title and body, in that order. Fewer than
        /// four throws into the outer catch, which prints the error and sets exit code 1.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                //Get parameters from command line
                string eventType = args[0];
                string messageCode = args[1];
                string messageTitle = args[2];
                string messageBody = args[3];
                string smtpServer = "";
                string fromEmail = "";
                string toEmail = "";
                // The port stays 25 unless an SMTPPort row exists; a row with an empty value makes
                // the client use its own default port instead.
                string smtpPort = "25";

                //Get Connection String
                RegistryKey RegKey;
                try
                {
                    RegKey = Registry.LocalMachine;
                    // A denied access request throws and falls back to the Wow6432Node view.
                    RegKey = RegKey.OpenSubKey("SOFTWARE\\Sentinel\\Settings");
                }
                catch (Exception)
                {
                    RegKey = Registry.LocalMachine;
                    RegKey = RegKey.OpenSubKey("SOFTWARE\\Wow6432Node\\Sentinel\\Settings");
                }
                // OpenSubKey returns null rather than throwing when a key is missing, so a missing
                // native key also falls back here; if this view is missing too, the GetValue call
                // below throws a NullReferenceException into the outer catch.
                if (RegKey == null)
                {
                    RegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Sentinel\\Settings");
                }

                // A missing value throws here into the outer catch.
                string DbConnectionString = RegKey.GetValue("DbConnectionString").ToString();

                try
                {
                    // DecryptConnectionString catches its own decoding errors, so a plain-text
                    // value passes through unchanged and a Base64-encoded one is replaced by its
                    // decoded text.
                    DbConnectionString = DecryptConnectionString(RegKey.GetValue("DbConnectionString").ToString());
                }
                catch (Exception)
                {
                    DbConnectionString = RegKey.GetValue("DbConnectionString").ToString();
                }
                RegKey.Close();

                OleDbConnection conn = new OleDbConnection(DbConnectionString);
                OleDbCommand cmdOleDbCommand = new OleDbCommand();

                conn.Open();
                cmdOleDbCommand.Connection = conn;


                //Get Values from Settings Table

                OleDbDataReader myReader;
                string strSetting;

                try
                {
                    strSetting = "SMTPServer";

                    // Only the first matching row is read, and a missing row leaves the value set
                    // earlier in place.
                    cmdOleDbCommand.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + strSetting + "'";
                    myReader = cmdOleDbCommand.ExecuteReader();
                    if (myReader.Read())
                    {
                        smtpServer = myReader["Value"].ToString();
                    }
                    // The reader is closed before the shared command runs the next query, because
                    // an OleDb connection allows only one open reader at a time.
                    myReader.Close();


                    strSetting = "Email";
                    cmdOleDbCommand.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + strSetting + "'";
                    myReader = cmdOleDbCommand.ExecuteReader();
                    if (myReader.Read())
                    {
                        toEmail = myReader["Value"].ToString();
                    }
                    myReader.Close();


                    strSetting = "FromEmail";
                    cmdOleDbCommand.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + strSetting + "'";
                    myReader = cmdOleDbCommand.ExecuteReader();
                    if (myReader.Read())
                    {
                        fromEmail = myReader["Value"].ToString();
                    }
                    myReader.Close();

                    strSetting = "SMTPPort";
                    cmdOleDbCommand.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + strSetting + "'";
                    myReader = cmdOleDbCommand.ExecuteReader();
                    if (myReader.Read())
                    {
                        smtpPort = myReader["Value"].ToString();
                    }
                    myReader.Close();

                }

                catch (Exception Ex)
                {

                    Console.WriteLine(Ex.Message);
                    // Any settings query failure prints the message and exits with code 1 without
                    // sending mail.
                    Environment.ExitCode = 1;
                    return;
                }
                finally
                {
                    // This also runs on the early return above, so the connection is always closed
                    // before any SMTP work starts.
                    conn.Close();
                }

                //Send email with SMTP
                int intType = 0;

                SmtpClient smtpClient;
                if (smtpPort.Length > 0)
                {
                    // A non-numeric port throws here into the outer catch.
                    smtpClient = new SmtpClient(smtpServer, Convert.ToInt32(smtpPort));
                }
                else
                {
                    smtpClient = new SmtpClient(smtpServer);
                }
                

                MailMessage mailMessage = new MailMessage();
                // An empty or malformed recipient or sender address throws into the outer catch,
                // so nothing is sent.
                mailMessage.To.Add(toEmail);
                mailMessage.From = new MailAddress(fromEmail);

                mailMessage.Subject = "Sentinel Log Message (Code =" + messageCode + ")";

                // A non-numeric event type throws here, after the client and message are built but
                // before anything is sent. For example, "3" becomes "Warning", while 9 gives an
                // empty label.
                intType = Convert.ToInt32(eventType);
                eventType = GetEventTypeFromCode(intType);
                string messageText = "Message Type: " + eventType + Environment.NewLine;
                messageText = messageText + "Message Code: " + messageCode + Environment.NewLine;
                // With event type 0, code 42, title "Disk" and body "Full", the text is four
                // lines: "Message Type: Error", "Message Code: 42", "Disk" and "Full", each ending
                // in a newline.
                messageText = messageText + messageTitle + Environment.NewLine + messageBody + Environment.NewLine;

                mailMessage.Body = messageText;

                smtpClient.Send(mailMessage);
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.Message);
                Environment.ExitCode = 1;
            }

        }

        



        public static string DecryptConnectionString(string connection)
        {
            // Convert.FromBase64String throws a FormatException for text that is not valid Base64,
            // and the catch then returns the input as it was given.
            try
            {
                byte[] TextBytes = Convert.FromBase64String(connection);

                string password = System.Text.Encoding.ASCII.GetString(TextBytes);
                return password;
            }
            catch (Exception)
            {
                return connection;
            }
        }

        

        public static string GetEventTypeFromCode(int Type)
        {
            string type = "";
            // Codes 0 to 4 map to labels; any other value, negatives included, gives an empty
            // string.
            switch (Type)
            {
                case 0:
                    type = "Error";
                    break;
                case 1:
                    type = "System Error";
                    break;
                case 2:
                    type = "Security";
                    break;
                case 3:
                    type = "Warning";
                    break;
                case 4:
                    type = "Information";
                    break;
                default:
                    type = "";
                    break;
            }
            return type;
        }
    }
}
