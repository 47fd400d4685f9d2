/*
 * Looks up one Active Directory account by the account name given on the command line. When a
 * matching card code is found in a client database, the user is inserted into a Users table and
 * the outcome is logged. Main calls GetSettings first. GetSettings reads a connection string from
 * the registry, then the other settings from a Settings table, and stores them in static fields
 * that the lookup and DB helpers read. GetDirectoryEntry keeps the directory entry in the static
 * de, which GetUserAndProperties closes. Lookups go through GetFromDB and writes through
 * SetInSentinelDB, and both bind values to positional ? placeholders.
 */
using System;
using System.Linq;
using System.Text;
using System.DirectoryServices;
using System.Data.OleDb;
using Microsoft.Win32;


namespace ComplexSync
{
    class Program
    {
        static string UserToFind = "";
        /// <summary>
        /// Holds the SQL timestamp function, not a value. GetSettings overwrites it with NOW() or
        /// GETDATE() to suit the settings database, and it is concatenated into log INSERT text.
        /// </summary>
        static string sDate = "NOW()";
        /// <summary>
        /// The settings database connection string, taken from the registry. SetInSentinelDB writes
        /// every Users and Log row through it.
        /// </summary>
        static string strSettingConn = "";
        static string sSQLConnection = "";
        static string sSQLCardCodeField = "";
        static string sSQLFirstNameField = "";
        static string sSQLLastNameField = "";
        static string sSQLTblName = "";
        static string sSQLDbUserName = "";
        static string sADCardCodeKey = "";
        static string sADUserName = "";
        static string sADPass = "";
        static string sADDomain = "";

        /// <summary>
        /// A shared scratch string that each log INSERT binds as its Info parameter.
        /// </summary>
        static string InfoStr = "";
        

        static void Main(string[] args)
        {
            // Exactly one argument is accepted. GetSettings must run before the lookup because it
            // fills every static field the lookup uses.
            if (args.Length == 1)
            {
                UserToFind = args[0];
                GetSettings();
                GetUserAndProperties();
            }
            else
            {
                Console.WriteLine();
                Console.WriteLine("Usage :UserToFind");
            }
        }

        #region Get data from Active Directory

        /// <summary>
        /// Finds the account and reads its attributes. If the card code attribute is present, it
        /// looks that value up in the client table and inserts a Users row only when the lookup
        /// returns a non-empty card ID. An empty lookup result writes nothing, not even a log row.
        /// </summary>
        public static void GetUserAndProperties()
        {
            string sCardCodeValue = "";
            string sADUserNameValue = "";
            string sDescrValue = "";
            string sMailValue = "";

            // GetDirectoryEntry also stores the new entry in the static de, which is closed on
            // each return path below.
            DirectorySearcher search = new DirectorySearcher(GetDirectoryEntry(sADDomain, sADUserName, sADPass));

            search.SearchRoot = de;
            // The user name is escaped before concatenation. For example, jo(e gives
            // (&(objectClass=user)(sAMAccountName=jo\28e)).
            search.Filter = "(&(objectClass=user)(sAMAccountName=" + EscapeLdapFilter(UserToFind) + "))";

            SearchResult rs;
            try
            {
                // FindOne returns null when no account matches. That case skips all the work and
                // only closes de.
                rs = search.FindOne();
            }
            catch (Exception ex)
            {
                InfoStr = ex.Message + " User= " + sADUserName;
                SetInSentinelDB("INSERT INTO [Log]([Type],[Code],[Event],[Logged],[Info])" +
                    "VALUES(1,2008,'Active directory connection error'," + sDate + ",?)", InfoStr);
                de.Close();

                return;
            }

            if(rs != null)
            {
                string cardCodeFromDB = ""; 

                try
                {
                    // Indexing [0] throws when the attribute has no values, so each optional
                    // attribute falls back to "" in its catch.
                    sADUserNameValue = rs.Properties["sAMAccountName"][0].ToString();
                }
                catch (Exception)
                {
                    sADUserNameValue = "";
                }

                // The card code attribute name comes from the ADCardCodeKey setting. Unlike the
                // other attributes, a missing value logs an event and ends the run.
                try
                {
                    sCardCodeValue =rs.Properties[sADCardCodeKey][0].ToString();
                }
                catch (Exception)
                {
                    InfoStr = "User = " + sADUserNameValue;
                    SetInSentinelDB("INSERT INTO [Log]([Type],[Code],[Event],[Logged],[Info])" +
                        "VALUES(0,1008,'User exists in the active directory but card ID field is empty'," + sDate + ",?)", InfoStr);
                    de.Close();
                    return;
                }

                try
                {
                    sDescrValue = rs.Properties["displayName"][0].ToString();
                }
                catch (Exception)
                {
                    sDescrValue = "";
                }

                try
                {
                    sMailValue = rs.Properties["mail"][0].ToString();
                }
                catch (Exception)
                {
                    sMailValue = "";
                }


                // The AD card code value is bound to the single ? and matched with LIKE against
                // the column named by the DbUserName setting. GetFromDB returns the
                // DbCardCodeField column of the first matching row, or "" if nothing matches or
                // the query fails.
                cardCodeFromDB = GetFromDB(sSQLConnection, "SELECT * FROM [" + sSQLTblName + "] WHERE [" + sSQLDbUserName + "] LIKE ?", sCardCodeValue);

                if (cardCodeFromDB.Length > 0)
                {
                    // The four values bind in order to the four ? placeholders, because OLE DB
                    // parameters are positional.
                    SetInSentinelDB("INSERT INTO [Users]([User],[CardID],[Descr],[Mail])" +
                        "VALUES(?,?,?,?)", sADUserNameValue, cardCodeFromDB, sDescrValue, sMailValue);

                    InfoStr = "User = " + sADUserNameValue + " CardId = " + cardCodeFromDB;
                    SetInSentinelDB("INSERT INTO [Log]([Type],[Code],[Event],[Logged],[Info])" +
                        "VALUES(4,5008,'User was successfully added from active directory to users table'," + sDate + ",?)", InfoStr);
                }
            }
            de.Close();
        }

        /// <summary>
        /// Replaces each LDAP filter special character with a backslash and its two-digit hex code,
        /// so the value cannot change the filter's structure. For example, a*b gives a\2ab, and
        /// other characters pass through unchanged.
        /// </summary>
        private static string EscapeLdapFilter(string value)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(ch); break;
                }
            }
            return escaped.ToString();
        }

        #endregion

        #region Common DB Methods
        //*******************************  COMMON DB ROUTINS *******
        private static string GetFromDB(string szConnection, string szCmdString, params object[] values)
        {
            // Each call opens and closes its own connection. No connection is kept between calls.
            OleDbConnection clientDBConn = new OleDbConnection(szConnection);
            OleDbCommand clientDBCmd = new OleDbCommand();
            OleDbDataReader reader = null;
            string res = "";

            try
            {
                clientDBConn.Open();

                clientDBCmd.Connection = clientDBConn;
                clientDBCmd.CommandText = szCmdString;
                // The ? placeholders are filled in the order of values. The name passed to
                // AddWithValue has no effect on which placeholder it fills.
                foreach (object value in values)
                    clientDBCmd.Parameters.AddWithValue("?", value);

                reader = clientDBCmd.ExecuteReader();

                if (reader.Read())
                {
                    // The column read is fixed by the DbCardCodeField setting, whatever query is
                    // passed in.
                    res = reader[sSQLCardCodeField].ToString() ;
                }
            }
            catch (Exception ex)
            {
                // Errors are only printed, and the caller then sees an empty result.
                Console.WriteLine(ex.Message + "  : " + szCmdString);
            }

            // reader stays null when opening or executing fails; the connection is closed then
            // too, and res is still returned as "".
            try
            {
                if (reader != null) reader.Close();
                clientDBConn.Close();
            }
            catch
            {

            }
            return res;
        }

        /// <summary>
        /// Runs one non-query against the settings database. Failures are printed and swallowed, so
        /// a failed log or insert does not stop the run.
        /// </summary>
        private static void SetInSentinelDB(string szCmdString, params object[] values)
        {
            OleDbConnection sentinelDBConn = new OleDbConnection(strSettingConn);
            OleDbCommand sentinelDBCmd = new OleDbCommand();

            try
            {
                sentinelDBConn.Open();

                sentinelDBCmd.Connection = sentinelDBConn;
                sentinelDBCmd.CommandText = szCmdString;
                foreach (object value in values)
                    sentinelDBCmd.Parameters.AddWithValue("?", value);

                sentinelDBCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + "  : " + szCmdString);
            }

            sentinelDBConn.Close();

        }

        /// <summary>
        /// The registry value is read raw first, then replaced by its Base64-decoded form when
        /// decoding succeeds.
        /// </summary>
        private static void GetSettings() //local db
        {
            RegistryKey registryKey = Registry.LocalMachine;
            // The key is only read. It must exist, because the next line reads from it
            // directly.
            registryKey = registryKey.OpenSubKey("SOFTWARE\\Sentinel\\Settings");

            strSettingConn = registryKey.GetValue("DbConnectionString").ToString();
            try
            {
                strSettingConn = DecryptConnectionString(registryKey.GetValue("DbConnectionString").ToString());
            }
            catch (Exception)
            {
                strSettingConn = registryKey.GetValue("DbConnectionString").ToString();
            }
            registryKey.Close();

            // The timestamp function is chosen from the settings connection string. An Access
            // one (see IsAccess) gets NOW() and anything else gets GETDATE(). sDate is pasted into
            // every log INSERT, so GetSettings must run before any logging.
            if (IsAccess(strSettingConn))
                sDate = "NOW()";
            else
                sDate = "GETDATE()";
            

            OleDbConnection sentinelDBConn = new OleDbConnection(strSettingConn);
            OleDbCommand sentinelDBCmd = new OleDbCommand();

            OleDbDataReader reader;
            string szSetting = "";
            try
            {
                sentinelDBConn.Open();
                sentinelDBCmd.Connection = sentinelDBConn;

                szSetting = "DbConnectionString";

                // Each setting is fetched by name with its own query. A missing row leaves the
                // field at its initial "".
                sentinelDBCmd.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='"+ szSetting + "'";
                reader = sentinelDBCmd.ExecuteReader();

                if (reader.Read())
                {try
                    {
                        // DbConnectionString and ADPass are the only table values passed through
                        // DecryptConnectionString. The others are used as stored.
                        sSQLConnection = DecryptConnectionString(reader["Value"].ToString());
                    }
                    catch (Exception)
                    {
                        sSQLConnection = reader["Value"].ToString();
                    }
                }
                reader.Close();

                //Client DB Settings                
                szSetting = "DbCardCodeField";

                sentinelDBCmd.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + szSetting + "'";
                reader = sentinelDBCmd.ExecuteReader();

                if (reader.Read())
                    sSQLCardCodeField = reader["Value"].ToString();
                reader.Close();

                szSetting = "DbUserName";

                sentinelDBCmd.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + szSetting + "'";
                reader = sentinelDBCmd.ExecuteReader();
                if (reader.Read())
                    sSQLDbUserName = reader["Value"].ToString();
                reader.Close();

                szSetting = "DbFirstNameField";

                sentinelDBCmd.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + szSetting + "'";
                reader = sentinelDBCmd.ExecuteReader();
                if (reader.Read())
                    sSQLFirstNameField = reader["Value"].ToString();
                reader.Close();

                szSetting = "DbLastNameField";

                sentinelDBCmd.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + szSetting + "'";
                reader = sentinelDBCmd.ExecuteReader();
                if (reader.Read())
                    sSQLLastNameField = reader["Value"].ToString();
                reader.Close();

                szSetting = "DbTblName";

                sentinelDBCmd.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + szSetting + "'";
                reader = sentinelDBCmd.ExecuteReader();
                if (reader.Read())
                    sSQLTblName = reader["Value"].ToString();
                reader.Close();

                //AD Settings                
                szSetting = "ADDomain";

                sentinelDBCmd.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + szSetting + "'";
                reader = sentinelDBCmd.ExecuteReader();
                if (reader.Read())
                    sADDomain = reader["Value"].ToString();
                reader.Close();

                szSetting = "ADUserName";

                sentinelDBCmd.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + szSetting + "'";
                reader = sentinelDBCmd.ExecuteReader();
                if (reader.Read())
                    sADUserName = reader["Value"].ToString();
                reader.Close();

                szSetting = "ADPass";

                sentinelDBCmd.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + szSetting + "'";
                reader = sentinelDBCmd.ExecuteReader();
                if (reader.Read())
                {try
                    {
                        sADPass = DecryptConnectionString(reader["Value"].ToString());
                    }
                    catch (Exception)
                    {
                        sADPass = reader["Value"].ToString();
                    }
                }
                reader.Close();

                szSetting = "ADCardCodeKey";

                sentinelDBCmd.CommandText = "SELECT [Value] FROM [Settings] WHERE [Setting]='" + szSetting + "'";
                reader = sentinelDBCmd.ExecuteReader();
                if (reader.Read())
                    sADCardCodeKey = reader["Value"].ToString();
                reader.Close();

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                sentinelDBConn.Close();
                // Without its settings the program cannot search or write: it stops here.
                Environment.Exit(1);
            }
            sentinelDBConn.Close();
        }

        static DirectoryEntry de;

        public static DirectoryEntry GetDirectoryEntry(string szDomain, string szUserName, string szPassword)
        {
            de = new DirectoryEntry();
            de.Path = "LDAP://" + szDomain;
            de.Username = szUserName;
            de.Password = szPassword;
            de.AuthenticationType = AuthenticationTypes.Secure;
            return de;
        }

        /// <summary>
        /// Returns true when ".mdb" or ".accdb" appears anywhere in the string, not only at the end.
        /// </summary>
        public static bool IsAccess(string strconn)
        {
            // A connection string naming a .mdb or .accdb file returns true here, so sDate becomes
            // NOW(). Any other connection string returns false and gets GETDATE().
            if (strconn.Contains(".mdb") == true || strconn.Contains(".accdb") == true)
                return true;
            else
                return false;
        }

        #endregion

        #region Encryption/Decryption

        /// <summary>
        /// Encodes the string's ASCII bytes as Base64, so abc gives YWJj. Characters outside ASCII
        /// are replaced before encoding, and an error returns "".
        /// </summary>
        public static string EncryptConnectionString(string connection)
        {
            try
            {
                byte[] b = System.Text.Encoding.ASCII.GetBytes(connection);
                string encodedpass = Convert.ToBase64String(b);

                return encodedpass;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return "";
        }

        /// <summary>
        /// Reverses the encoding above, so YWJj gives abc. Input that is not valid Base64 throws
        /// inside, prints the message and is returned unchanged, which lets plain values pass
        /// through.
        /// </summary>
        public static string DecryptConnectionString(string connection)
        {
            string result = "";

            try
            {
                byte[] b = Convert.FromBase64String(connection);

                result = System.Text.Encoding.ASCII.GetString(b);

                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return connection;
        }

        #endregion
            
    }
}
