/*
 * Synchronises user accounts from Active Directory into the Users table of a database reached
 * through OLE DB, and offers command-line switches that empty tables or rewrite printer paths.
 * Settings load first: a connection string from the registry, then the domain, account, password
 * and card attribute from the Settings table, and every later step depends on them. With no
 * arguments, each letter a to z drives a paged search for accounts whose sAMAccountName starts
 * with it, inserting or updating rows that carry a card code. After each letter the Users table is
 * checked and rows whose account is no longer found are deleted. Directory calls share the static
 * DirectoryEntry that GetDirectoryEntry replaces on each call, and every database write opens its
 * own connection and logs failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Text;
using System.Data.OleDb;
using Microsoft.Win32;

namespace ADGetFullListUsers
{
    /// <summary>
    /// All state is static and shared across methods: settings loaded once by GetSettings, the
    /// current DirectoryEntry in de, and the SQL date expression in sDate.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Must be set before CreateLog or AddToLog run; with an empty path FileStream throws, and
        /// AddToLog swallows that, so nothing is written.
        /// </summary>
        static private string      TrcFile       = "";
        /// <summary>
        /// OLE DB connection string read by GetSettings, Base64-decoded when possible; IsAccess
        /// inspects it to choose the SQL form, and every database helper opens a new connection
        /// with it.
        /// </summary>
        public static string       strSettingConn = "";
        /// <summary>
        /// GetDirectoryEntry overwrites this on each call, and GetAllUsers and DeleteUser close it
        /// when they finish, so it is usable only between those points.
        /// </summary>
        private static DirectoryEntry de;

        /// <summary>
        /// Name of the directory attribute that holds each user's card code, read from the Settings
        /// table; the search loads it and each result is read by it.
        /// </summary>
        private static string sADCardCodeKey = "";
        private static string sADUserName    = "";
        private static string sADPass        = "";
        private static string sADDomain      = "";

        /// <summary>
        /// SQL expression for the current time, placed in the text of the Log inserts; GetSettings
        /// sets NOW() for Access and GETDATE() otherwise.
        /// </summary>
        public static string sDate  = "NOW()";
        /// <summary>
        /// Holds the last message built for a Log row or a failed lookup; the Log inserts pass it
        /// as the Info parameter.
        /// </summary>
        public  static string InfoStr="";

        /// <summary>
        /// No arguments runs the sync; "-dt" empties Users, "-dPt" empties Devices, "-AddClsN name"
        /// puts a server prefix on every printer path and "-RmvClsN" strips it. Any other first
        /// argument does nothing after settings load; any exception in the chosen path is caught
        /// once at the bottom.
        /// </summary>
        static void Main(string[] args)
        {
            Console.WriteLine("Please Wait....");
            try
            {
                // The trace file sits beside the executable, and CreateLog deletes any earlier
                // one, so each run starts a new trace.
                TrcFile = AppDomain.CurrentDomain.BaseDirectory + "ADGetFullListUsers.trc";
                CreateLog();

                string[] alphabet = new string[]{"a","b","c","d","e","f","g","h",
                                                "i","j","k","l","m","n","o","p","q","r","s","t","u","v","w","x","y","z"};



                // Must come before every branch, since all of them use strSettingConn and the sync
                // also needs the directory credentials and card attribute.
                GetSettings();
                if (args.Length == 0)
                {
                    for (int i = 0; i < alphabet.Length; i++)
                    {
                        // For "a" the search covers every sAMAccountName starting with "a"; names
                        // starting with a digit or any other character match none of the 26
                        // prefixes and are never synced.
                        GetAllUsers(alphabet[i]);
                        AddToLog(Program.TRC_LEVEL.TRC_INFO, "Checking if All users exists in LDAP ");
                        Console.WriteLine("Checking if All users exists in LDAP ");
                        // Runs inside the loop, so the whole Users table is checked against the
                        // directory after every letter, 26 times in one run.
                        DeleteUser();
                    }
                }
                else
                {
                    // Removes every row from Users; Access accepts the DELETE * form, and the
                    // plain form is used for other providers.
                    if (args[0] == "-dt")
                    {
                        
                        if (IsAccess())
                        {
                            SetInSentinelDB("DELETE * FROM [Users] ", strSettingConn);
                        }
                        else
                        {
                            SetInSentinelDB("DELETE  FROM [Users] ", strSettingConn);
                        }
                    }
                    else if (args[0] == "-dPt")
                    {
                        // Same as "-dt", applied to the Devices table.
                        if (IsAccess())
                        {
                            SetInSentinelDB("DELETE * FROM [Devices] ", strSettingConn);
                        }
                        else
                        {
                            SetInSentinelDB("DELETE  FROM [Devices] ", strSettingConn);
                        }
                    }

                else if (args[0] == "-AddClsN")
                {
                    // Needs the server name in args[1]; without it the index throws and the outer
                    // catch logs it. With args[1] "srv", a Printer of P1 becomes \\srv\P1, and a
                    // value that already has a prefix gets a second one.
                    OleDbConnection objSettingConn = new OleDbConnection(strSettingConn);
                    objSettingConn.Open();
                    OleDbCommand objCommand = new OleDbCommand();
                    objCommand.Connection = objSettingConn;
                    objCommand.CommandText = "SELECT * FROM [Devices]";
                    OleDbDataReader objDevicesRS = objCommand.ExecuteReader();
                    while (objDevicesRS.Read())
                        {
                            // Each update runs on its own connection while this reader stays open.
                            // The WHERE matches the old value, so all rows sharing one Printer
                            // value change together.
                            SetInSentinelDB(
                            "UPDATE [Devices] SET [Printer]=? WHERE [Printer] =?"
                            , strSettingConn, "\\\\" + args[1] + "\\" + objDevicesRS["Printer"].ToString(), objDevicesRS["Printer"].ToString());
                    }
                    objDevicesRS.Close();
                    objSettingConn.Close();
                }
                else
                if (args[0] == "-RmvClsN")
                {
                    OleDbConnection objSettingConn = new OleDbConnection(strSettingConn);
                    objSettingConn.Open();
                    OleDbCommand objCommand = new OleDbCommand();
                    objCommand.Connection = objSettingConn;
                    objCommand.CommandText = "SELECT * FROM [Devices]";
                    OleDbDataReader objDevicesRS = objCommand.ExecuteReader();
                    while (objDevicesRS.Read())
                    {
                        string szPrinter =objDevicesRS["Printer"].ToString();
                        // Keeps only what follows the last backslash: \\srv\P1 becomes P1. A value
                        // with no backslash gives LastIndexOf -1, so Substring(0) leaves it as it
                        // was.
                        szPrinter = szPrinter.Substring(szPrinter.LastIndexOf('\\') + 1);
                        SetInSentinelDB(
                            "UPDATE [Devices] SET [Printer]=? WHERE [Printer] =?"
                            , strSettingConn, szPrinter, objDevicesRS["Printer"].ToString());
                    }
                    objDevicesRS.Close();
                    objSettingConn.Close();
                }

                }

            }
            catch (Exception ErrMsg)
            {
                
                // The message goes to the Log table as a parameter with code 1008; sDate is part
                // of the SQL text, so the database evaluates NOW() or GETDATE() itself.
                SetInSentinelDB("INSERT INTO [Log]([Type],[Code],[Event],[Logged],[Info])VALUES(0,1008,'Error in sync '," + sDate + ",?)", strSettingConn, ErrMsg.Message);
                AddToLog(Program.TRC_LEVEL.TRC_INFO,ErrMsg.Message);
                Console.WriteLine(ErrMsg.Message);
            }

        }

        /// <summary>
        /// Reads User and Exception for every Users row; only rows whose Exception reads "0" are
        /// checked, so any other value, including "" from a NULL, keeps the row. A row whose
        /// account the directory does not return is deleted by its User value. An error outside the
        /// per-row lookup is logged and ends the pass.
        /// </summary>
        public static void DeleteUser()
        {
            string sSam="";
            string sVal = "0";
            DirectorySearcher d;
            SearchResult r = null;

            try
            {
                // GetDirectoryEntry replaces the shared de and returns it, so the searcher's root
                // and SearchRoot are the same object.
                d = new DirectorySearcher(GetDirectoryEntry(sADDomain, sADUserName, sADPass));
                d.SearchRoot = de;

                OleDbConnection objSettingConn = new OleDbConnection(strSettingConn);
                objSettingConn.Open();

                OleDbCommand objCommand = new OleDbCommand();
                objCommand.Connection = objSettingConn;
                objCommand.CommandText = "SELECT [User],[Exception] FROM [Users]";
                OleDbDataReader objUsersRS = objCommand.ExecuteReader();

                while (objUsersRS.Read())
                {
                    sSam = objUsersRS["User"].ToString();
                    sVal = objUsersRS["Exception"].ToString();
                    if (sVal == "0")
                    {
                        // FindOne can throw. In that case this row is skipped, so a failed lookup
                        // never deletes a user.
                        d.Filter = "(&(objectClass=user)(sAMAccountName=" + EscapeLdapFilter(sSam) + "))";
                        // FindOne returns null when no account matches, which is what marks the
                        // row for deletion; for "user1" the filter is
                        // (&(objectClass=user)(sAMAccountName=user1)).
                        try
                        {
                            r = d.FindOne();
                            // Each search opens its own LDAP connection; closing it here keeps dozens from failing in their finalizers at exit.
                            d.Dispose();
                        }catch(Exception e)
                        {
                            InfoStr = e.Message;
                            Console.WriteLine("Delete Function" + e.Message);
                            continue;
                        }
                        
                        // The delete matches every row with this User value, so duplicate rows go
                        // together.
                        if (r == null)
                        {
                            if (IsAccess())
                            {
                                SetInSentinelDB("DELETE * FROM [Users] WHERE [User]=?", strSettingConn, sSam);
                            }
                            else
                            {
                                SetInSentinelDB("DELETE  FROM [Users] WHERE [User]=?", strSettingConn, sSam);
                            }
                            
                            AddToLog(Program.TRC_LEVEL.TRC_INFO, sSam + ": Was Deleted ");
                            Console.WriteLine(sSam + ": Was Deleted ");
                        }
                    }
                }
                objUsersRS.Close();
                objSettingConn.Close();
            }
            catch (Exception e)
            {
                AddToLog(Program.TRC_LEVEL.TRC_INFO,"Delete Function failed : " + e.Message);
                Console.WriteLine("Delete Function failed : " + e.Message);
            }
            // Closes the shared entry whether the pass succeeded or not; errors from Close are
            // ignored.
            try
            {
                de.Close();
            }
            catch { }
        }

        /// <summary>
        /// Searches for person accounts whose sAMAccountName starts with sSrchPrefix. A result is
        /// skipped when it has no name, its name contains $, or the card attribute is missing or
        /// blank. An account with no Users row is inserted with extra columns mapped from the LDAP
        /// table; one whose stored card differs is updated; an equal card writes nothing.
        /// Per-account errors go to the Log table and the loop continues.
        /// </summary>
        public static void GetAllUsers(string sSrchPrefix)
        {
            string  InsertFields = "";
            string  InsertValues = "";
            string  sSql         = "";

            DirectorySearcher d =new DirectorySearcher(GetDirectoryEntry(sADDomain, sADUserName, sADPass));



            d.SearchRoot = de;
            // The prefix is escaped before the wildcard is appended, so "a" gives
            // (sAMAccountName=a*) while a literal * inside the prefix would be sent as \2a and
            // match only itself.
            d.Filter = "(&(objectClass=user)(objectCategory=person)(sAMAccountName=" + EscapeLdapFilter(sSrchPrefix) + "*))";
            d.PropertiesToLoad.Add("sAMAccountName");
            d.PropertiesToLoad.Add("displayName");
            d.PropertiesToLoad.Add("mail");
            d.PropertiesToLoad.Add("company");
            d.PropertiesToLoad.Add("department");
            // Only these attributes come back; a mapping row in the LDAP table naming any other
            // attribute finds no value during the insert and is left out.
            d.PropertiesToLoad.Add(sADCardCodeKey);
            // A nonzero PageSize makes the search paged, so a prefix matching more accounts than
            // the server's size limit still returns all of them, 999 per page.
            d.PageSize = 999;

            try
            {
                string sSam;
                string sCardId;
                string sDescp;

                using (SearchResultCollection all = d.FindAll())
                foreach (SearchResult rr in all)
                {
                    sSam = "";
                    try
                    {
                        try
                        {
                            sSam = rr.Properties["sAMAccountName"][0].ToString();
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.Message + "::sAMAccountName failed ");
                            AddToLog(Program.TRC_LEVEL.TRC_INFO,e.Message+ "::sAMAccountName failed ");
                            continue;
                        }
                        try
                        {
                            // Any name with a $ anywhere in it is skipped without a log entry.
                            if (sSam.Contains("$"))
                            {
                                continue;
                            }
                        }
                        catch { }

                        Console.WriteLine(sSam + ": ");
                        AddToLog(Program.TRC_LEVEL.TRC_INFO,sSam + ": ");
                        sCardId = "";

                        try
                        {
                            // The card code is the first value of the configured attribute,
                            // trimmed of spaces. When the attribute is absent, [0] throws and the
                            // account is logged as Empty and skipped; a value of only spaces trims
                            // to "" and reaches the else branch below.
                            sCardId = rr.Properties[sADCardCodeKey][0].ToString();
                            sCardId = sCardId.Trim(' ');
                        }
                        catch (Exception)
                        {
                                Console.WriteLine(sSam + " ," + sADCardCodeKey + " = Empty");
                                AddToLog(Program.TRC_LEVEL.TRC_INFO,sSam + " ," + sADCardCodeKey + " = Empty");
                                continue;
                        }


                        string sOldCardId = "";
                        sDescp = "";
                        try
                        {
                            // displayName is optional; when absent, sDescp stays "" and the update
                            // below writes an empty Descr.
                            sDescp = rr.Properties["displayName"][0].ToString();

                        }
                        catch { }
                       
                        if (sCardId.Length>0)
                        {
                            // Looks up the stored card code for this account. Only an account
                            // with no row at all takes the insert branch; a row with a blank
                            // CardID is updated below.
                            sOldCardId = GetFromDB(strSettingConn, "SELECT * FROM [Users] WHERE [User]=?", "CardID", sSam);
                            // COUNT comes back as text, so the insert runs only on exactly "0". If
                            // a lookup fails, GetFromDB returns "", which is not "0", so the
                            // account goes to the card comparison instead of the insert.
                            if (GetFromDB(strSettingConn, "SELECT COUNT(*) AS [N] FROM [Users] WHERE [User]=?", "N", sSam) == "0")
                            {
                                InsertFields = "INSERT INTO [Users]([User],[CardID]";
                                InsertValues = ") VALUES(?,?";
                                List<object> InsertParams = new List<object>();
                                InsertParams.Add(sSam);
                                InsertParams.Add(sCardId);

                                sSql = "";
                                OleDbConnection objSettingConn = null;
                                OleDbCommand objCommand = new OleDbCommand();
                                try
                                {
                                    objSettingConn = new OleDbConnection(strSettingConn);
                                    objSettingConn.Open();

                                    objCommand.Connection = objSettingConn;
                                    // The LDAP table maps directory attribute names (LDAPField) to
                                    // Users column names (SentinelField); each mapped attribute
                                    // that has a value adds one column and one placeholder,
                                    // keeping parameters in placeholder order.
                                    objCommand.CommandText = "SELECT * FROM [LDAP]";
                                    OleDbDataReader rs = objCommand.ExecuteReader();
                                    string u;
                                    while (rs.Read())
                                    {
                                        u = "";
                                        try
                                        {
                                            AddToLog(Program.TRC_LEVEL.TRC_DEBUG, rs["LDAPField"].ToString());
                                            // A mapping whose attribute has no value throws on
                                            // [0]; the catch logs it at debug level and that
                                            // column is left out. SentinelField goes into the SQL
                                            // text inside brackets.
                                            u = rr.Properties[rs["LDAPField"].ToString()][0].ToString();
                                            
                                            InsertFields = InsertFields + " , [" + rs["SentinelField"].ToString() + "]";
                                            InsertValues = InsertValues + " , ? ";
                                            InsertParams.Add(u);
                                        }
                                        catch (Exception e)
                                        {
                                            Console.WriteLine(e.Message);
                                            AddToLog(Program.TRC_LEVEL.TRC_DEBUG,e.Message);
                                        }
                                    }
                                    rs.Close();
                                    objSettingConn.Close();
                                }
                                catch (Exception e)
                                {
                                    Console.WriteLine(e.Message);
                                    AddToLog(Program.TRC_LEVEL.TRC_DEBUG, e.Message);
                                }

                                // With one mapping displayName to Descr that has a value, this
                                // gives INSERT INTO [Users]([User],[CardID] , [Descr]) VALUES(?,?
                                // , ? ); with name, card and display name as parameters. If
                                // reading the LDAP table fails, the insert still runs with only
                                // User and CardID.
                                sSql = InsertFields + InsertValues;
                                sSql = sSql + ");";
                                AddToLog(Program.TRC_LEVEL.TRC_INFO, sSql);
                                Console.WriteLine(sSql);
                                SetInSentinelDB(sSql,strSettingConn, InsertParams.ToArray());

                                Console.WriteLine("Add User = " + sSam + " , CardId= " + sCardId);
                                InfoStr ="User = " + sSam + " CardId = " + sCardId;
                                AddToLog(Program.TRC_LEVEL.TRC_INFO,InfoStr);
                                SetInSentinelDB("INSERT INTO [Log]([Type],[Code],[Event],[Logged],[Info])VALUES(4,5008,'User was successfully added from active directory to users table'," + sDate + ",?)", strSettingConn, InfoStr);
                            }
                            else if(sOldCardId!=sCardId)
                            {
                                // Runs when a row exists and its stored CardID differs, a blank
                                // one included: stored "100" against directory "200" updates. User
                                // is rewritten with the same value and WHERE matches every row for
                                // that account.
                                sSql = "UPDATE [Users] SET [User]=?,[CardID]=?,[Descr]=? WHERE [User]=?";
                                SetInSentinelDB(sSql, strSettingConn, sSam, sCardId, sDescp, sSam);
                                Console.WriteLine("Update User = " + sSam + " ,Old CardID= "+sOldCardId+" , New CardID = " + sCardId);
                                InfoStr = "User = " + sSam+" OldCardId = "+sOldCardId+" NewCardID= " + sCardId;
                                AddToLog(Program.TRC_LEVEL.TRC_INFO,InfoStr);
                                SetInSentinelDB("INSERT INTO [Log]([Type],[Code],[Event],[Logged],[Info])VALUES(4,5008,'User was successfully updated'," + sDate + ",?)", strSettingConn, InfoStr);
                            }
                        }
                        else
                        {
                            Console.WriteLine(sSam + " ," + sADCardCodeKey + " = Empty");
                            AddToLog(Program.TRC_LEVEL.TRC_INFO, sSam + " ," + sADCardCodeKey + " = Empty");
                        }

                       

                    }
                    catch (Exception e)
                    {
                        // Records any other error for this account in the Log table with code
                        // 1009, then the loop moves to the next result.
                        SetInSentinelDB("INSERT INTO [Log]([Type],[Code],[Event],[Logged],[Info])VALUES(0,1009,'Error in sync '," + sDate + ",?)", strSettingConn, e.Message);
                    }
                 }
            }
            finally
            {
                // This closes the shared entry after each letter. The next GetAllUsers call builds
                // a fresh one through GetDirectoryEntry.
                // Closes the searcher's LDAP connection, which would otherwise fail in its finalizer at exit.
                try { d.Dispose(); } catch { }
                de.Close();
            }


        }

        /// <summary>
        /// Runs one command without parameters on its own connection; failures are logged with the
        /// command text and swallowed, so callers can't tell success from failure. A call with
        /// exactly two arguments binds to this overload rather than the params one.
        /// </summary>
        public static void SetInSentinelDB(string szCmdString,string strSettingConn)
        {
            OleDbConnection objSettingConn = new OleDbConnection(strSettingConn);
            OleDbCommand objCommand = new OleDbCommand();
            
            try
            {   
                objSettingConn.Open();
                objCommand.Connection = objSettingConn;
                objCommand.CommandText = szCmdString;
                objCommand.ExecuteNonQuery();
                
            }
            catch (Exception e)
            {
                AddToLog(Program.TRC_LEVEL.TRC_INFO,e.Message +"  : "+szCmdString);
                Console.WriteLine(e.Message + "  : " + szCmdString);
            }
            objSettingConn.Close();
        }

        /// <summary>
        /// Like the overload above, but values fill the ? placeholders in order through
        /// AddParameters.
        /// </summary>
        private static void SetInSentinelDB(string szCmdString, string strSettingConn, params object[] values)
        {
            OleDbConnection objSettingConn = new OleDbConnection(strSettingConn);
            OleDbCommand objCommand = new OleDbCommand();

            try
            {
                objSettingConn.Open();
                objCommand.Connection = objSettingConn;
                objCommand.CommandText = szCmdString;
                AddParameters(objCommand, values);
                objCommand.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                AddToLog(Program.TRC_LEVEL.TRC_INFO, e.Message + "  : " + szCmdString);
                Console.WriteLine(e.Message + "  : " + szCmdString);
            }
            objSettingConn.Close();
        }

        /// <summary>
        /// OLE DB binds parameters by position, not by name, so each is added as "?" and the order
        /// of values must match the placeholders. A null value becomes DBNull.Value; a null array
        /// adds nothing.
        /// </summary>
        private static void AddParameters(OleDbCommand objCommand, object[] values)
        {
            if (values == null)
            {
                return;
            }
            foreach (object value in values)
            {
                objCommand.Parameters.AddWithValue("?", value ?? DBNull.Value);
            }
        }

        /// <summary>
        /// Escapes characters that are special in an LDAP search filter as a backslash and two hex
        /// digits: "a*b(c)" becomes "a\2ab\28c\29". Other characters pass through; null comes back
        /// as null.
        /// </summary>
        private static string EscapeLdapFilter(string value)
        {
            if (value == null)
            {
                return value;
            }
            StringBuilder sb = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(ch); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the connection string from HKLM, trying the native path and then Wow6432Node,
        /// picks the date function, then reads four rows from Settings. A missing row leaves that
        /// field ""; a database error is logged and returns, keeping whatever was read before it.
        /// </summary>
        private static void GetSettings()
        {
            RegistryKey rk;
            try
            {
                rk = Registry.LocalMachine;
                // The key is only read. When the 64-bit path is missing (null) or throws, this
                // falls back to the Wow6432Node path.
                rk = rk.OpenSubKey("SOFTWARE\\Sentinel\\Settings") ?? rk.OpenSubKey("SOFTWARE\\Wow6432Node\\Sentinel\\Settings");
            }
            catch (Exception e)
            {
                rk = Registry.LocalMachine;
                rk = rk.OpenSubKey("SOFTWARE\\Wow6432Node\\Sentinel\\Settings");
            }
                // DecryptConnectionString catches its own errors, so the catch below runs only
                // when reading the value fails. If neither key exists, rk is null and this line
                // throws out to Main's catch.
                strSettingConn= rk.GetValue("DbConnectionString").ToString();
                try
                {
                    strSettingConn = DecryptConnectionString(rk.GetValue("DbConnectionString").ToString());
                }
                catch (Exception e)
                {
                    strSettingConn = rk.GetValue("DbConnectionString").ToString();
                }

                rk.Close();
                
                
            

            // The date function used in the Log inserts is chosen by provider: NOW() for Access
            // (.mdb or .accdb) and GETDATE() otherwise, by the same test as IsAccess.
            if (IsAccess())
            {
                sDate = "NOW()";
            }
            else
            {
                sDate = "GETDATE()";
            }
            OleDbConnection oConn = new OleDbConnection(strSettingConn);
            OleDbCommand oCommand = new OleDbCommand();
            OleDbDataReader rs;
            string sSetting="";
            try
            {
                oConn.Open();
                oCommand.Connection = oConn;
                sSetting = "ADDomain";
                // Each query reads one setting by its fixed name, and only the first row is used.
                oCommand.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + sSetting + "'";
                rs = oCommand.ExecuteReader();
                if (rs.Read())
                {
                    sADDomain = rs["Value"].ToString();
                }
                rs.Close();

                sSetting = "ADUserName";
                oCommand.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + sSetting + "'";
                rs= oCommand.ExecuteReader();
                if (rs.Read())
                {
                    sADUserName = rs["Value"].ToString();
                }
                rs.Close();

                sSetting = "ADPass";
                oCommand.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + sSetting + "'";
                rs= oCommand.ExecuteReader();
                if (rs.Read())
                {
                    try
                    {
                        // The password may be stored Base64-encoded; DecryptConnectionString
                        // returns the stored text unchanged when it isn't valid Base64.
                        sADPass = DecryptConnectionString(rs["Value"].ToString());
                    }
                    catch (Exception e)
                    {
                        sADPass = rs["Value"].ToString();
                    }
                }
                rs.Close();

                sSetting = "ADCardCodeKey";
                oCommand.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + sSetting + "'";
                rs= oCommand.ExecuteReader();
                if (rs.Read())
                {
                    sADCardCodeKey = rs["Value"].ToString();
                }
                rs.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                AddToLog(Program.TRC_LEVEL.TRC_INFO, e.Message);
                oConn.Close();
                return;
            }
            oConn.Close();
        }

        /// <summary>
        /// The test is case-sensitive, so a string naming ".MDB" is treated as not Access.
        /// </summary>
        private static Boolean IsAccess()
        {
            if (strSettingConn.Contains(".mdb") || strSettingConn.Contains(".accdb"))
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }

        /// <summary>
        /// Levels passed to AddToLog: debug for LDAP mapping details, info for most other messages.
        /// </summary>
        public enum TRC_LEVEL
        {
            TRC_DEBUG,
            TRC_INFO,
            TRC_ERROR
        };

        /// <summary>
        /// Decodes Base64 to ASCII text; a value that fails to parse, such as one containing ; or
        /// spaces, is returned unchanged. A plain value made only of Base64 characters with a valid
        /// length would be decoded.
        /// </summary>
        public static string DecryptConnectionString(String connection)
        {
            string DecryptedString = "";

            try
            {
                byte[] decBytes = Convert.FromBase64String(connection);
                DecryptedString = System.Text.Encoding.ASCII.GetString(decBytes);
                
                return DecryptedString; 
            }
            catch (Exception e)
            {

            }
            return connection;

        }




        /// <summary>
        /// Runs a query without parameters and returns column skey of the first row as text; no
        /// row, a NULL value or any error gives "", and errors are logged.
        /// </summary>
        public static string GetFromDB(string szConnection, string szCmdString,string skey)
        {
            OleDbConnection objConn = new OleDbConnection(szConnection);
            OleDbCommand objCommand = new OleDbCommand();
            OleDbDataReader objRS = null;
            
            string sValue="";

            try
            {
                objConn.Open();
                objCommand.Connection = objConn;
                objCommand.CommandText = szCmdString;
                objRS = objCommand.ExecuteReader();

                if (objRS.Read())
                {
                    sValue=objRS[skey].ToString();
                }
            }catch(Exception e)
            {
                Console.WriteLine(e.Message + "  : " + szCmdString);
                AddToLog(Program.TRC_LEVEL.TRC_INFO, e.Message + "  : " + szCmdString);
            }
            try
            {
                // objRS stays null when Open or ExecuteReader throws; the connection is closed
                // then too.
                if (objRS != null) objRS.Close();
                objConn.Close();
            }
            catch { }

            return sValue;
        }

        /// <summary>
        /// Same as the overload above, with ? parameters filled in order by AddParameters.
        /// </summary>
        private static string GetFromDB(string szConnection, string szCmdString, string skey, params object[] values)
        {
            OleDbConnection objConn = new OleDbConnection(szConnection);
            OleDbCommand objCommand = new OleDbCommand();
            OleDbDataReader objRS = null;

            string sValue = "";

            try
            {
                objConn.Open();
                objCommand.Connection = objConn;
                objCommand.CommandText = szCmdString;
                AddParameters(objCommand, values);
                objRS = objCommand.ExecuteReader();

                if (objRS.Read())
                {
                    sValue = objRS[skey].ToString();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message + "  : " + szCmdString);
                AddToLog(Program.TRC_LEVEL.TRC_INFO, e.Message + "  : " + szCmdString);
            }
            try
            {
                // This follows the same rule as the other overload: the reader is closed when it
                // was created, and the connection either way.
                if (objRS != null) objRS.Close();
                objConn.Close();
            }
            catch { }

            return sValue;
        }

        public static DirectoryEntry GetDirectoryEntry(string szDomain, string szUserName, string szPassword)
        {
            de = new DirectoryEntry();
            de.Path = "LDAP://" + szDomain;
            de.Username = szUserName;
            de.Password = szPassword;
            // Secure asks for Windows authentication, and Signing and Sealing ask for signed and
            // encrypted traffic.
            de.AuthenticationType = AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing;
            return de;
        }

        /// <summary>
        /// Appends one line, timestamp as dd/MM/yyyy HH:mm:ss:fff then the message, opening and
        /// closing the file on each call; any file error is swallowed. The local sDate hides the
        /// static SQL field of the same name.
        /// </summary>
        public static void AddToLog(Program.TRC_LEVEL trc, string sMsg)
        {
            string sDate;
            DateTime currentTime = System.DateTime.Now;
            sDate = string.Format("{0:dd/MM/yyyy HH:mm:ss:fff}", currentTime);

            FileStream fs = null;
            StreamWriter sw = null;
            try
            {
                fs = new FileStream(TrcFile, FileMode.Append, FileAccess.Write);
                sw = new StreamWriter(fs);
                sw.Write(sDate + " ");
                sw.WriteLine(sMsg);
                if (sw != null) sw.Close();
                if (fs != null) fs.Close();
            }
            catch
            {
                if (sw != null) sw.Close();
                if (fs != null) fs.Close();
            }

        }

        /// <summary>
        /// Deletes the trace file if present and creates an empty one; errors are swallowed, and
        /// AddToLog's FileMode.Append still creates the file on its first write.
        /// </summary>
        public static void CreateLog()
        {
            FileStream fs = null;
            StreamWriter sw = null;
            try
            {
                if (File.Exists(TrcFile))
                {
                    File.Delete(TrcFile);
                }
                fs = new FileStream(TrcFile, FileMode.OpenOrCreate, FileAccess.Write);
                sw = new StreamWriter(fs);
                if (sw != null) sw.Close();
                if (fs != null) fs.Close();
            }
            catch
            {
                if (sw != null) sw.Close();
                if (fs != null) fs.Close();
            }

        }


    }
}
