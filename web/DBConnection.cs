/*
 * Static helpers for an OLE DB database and a plain-text trace log. ConnectionString reads the
 * "DatabaseConnection" entry once and keeps it in _dbConn. If the entry has no "Provider" text, it
 * is first Base64-decoded. The settings update, the schema check and IsAccess all get their
 * connection through that property. For logging, initLogFile builds TrcFile from the registry path
 * given by GetExePath and empties the file. It must run before AddToLog; until then TrcFile is
 * null, and AddToLog's failed open is swallowed.
 */
using System;
using System.Web;
using System.IO;
using System.Configuration;
using System.Text;
using Microsoft.Win32;
using System.Data.OleDb;
using System.Data;

public class DBConnection
{
    /// <summary>
    /// Null until ConnectionString is first read. After that the same string is returned for the
    /// life of the process.
    /// </summary>
    static string _dbConn;

    /// <summary>
    /// The private constructor stops instances from being made, so the class is only used through
    /// its static members.
    /// </summary>
    private DBConnection()
    { }

    public static string ConnectionString
    {
        get
        {
            if (_dbConn == null)
            {
                _dbConn = ConfigurationManager.ConnectionStrings["DatabaseConnection"].ConnectionString;
                // A plain OLE DB string contains "Provider", so a string without it is taken to be
                // Base64. If decoding fails, the text is returned unchanged.
                if (!_dbConn.Contains("Provider"))
                    _dbConn = DecryptConnectionString(_dbConn);
                // The test open throws away any failure, so a bad string is still cached and
                // returned.
                try
                {
                    OleDbConnection cn = new OleDbConnection(_dbConn);
                    cn.Open();
                    cn.Close();
                }
                catch (Exception)
                {
                }
            }
            return _dbConn;
        }
    }

    /// <summary>
    /// Returns the Base64 of the ASCII bytes, which DecryptConnectionString turns back into text.
    /// Non-ASCII characters become '?'. A null input throws inside the try, and the method returns
    /// "".
    /// </summary>
    public static string EncryptConnectionString(string connection)
    {
        try
        {
            byte[] encode_data = Encoding.ASCII.GetBytes(connection);
            string encode_data2 = Convert.ToBase64String(encode_data);

            return encode_data2;
        }
        catch (Exception)
        {
        }
        return "";
    }

    /// <summary>
    /// The test is a plain ".mdb" substring match. Calling it also triggers the first load of
    /// ConnectionString.
    /// </summary>
    public static bool IsAccess()
    {
        if (ConnectionString.Contains(".mdb"))
            return true;
        else
            return false;
    }

    /// <summary>
    /// Tries the native key first, then the Wow6432Node key. If a key is missing, OpenSubKey
    /// returns null, the GetValue call throws, and the catch moves on. If both attempts fail, the
    /// method returns whatever strExePath already held, which is null the first time.
    /// </summary>
    public static string GetExePath
    {
        get
        {
            RegistryKey regkey = null;
            try
            {
                regkey = Registry.LocalMachine;
                regkey = regkey.OpenSubKey(@"SOFTWARE\Sentinel\Settings");
                strExePath = regkey.GetValue("ExePath").ToString();
                regkey.Close();
            }
            catch (Exception)
            {
                if (regkey != null)
                    regkey.Close();
                try
                {
                    regkey = Registry.LocalMachine;
                    regkey = regkey.OpenSubKey(@"SOFTWARE\Wow6432Node\Sentinel\Settings");
                    strExePath = regkey.GetValue("ExePath").ToString();
                    regkey.Close();
                }
                catch (Exception)
                {
                    if (regkey != null)
                        regkey.Close();
                }
            }

            return strExePath;
        }
    }

    public static void SetSettingsValue(string Setting, string value)
    {
        OleDbConnection conn = new OleDbConnection(ConnectionString);
        conn.Open();
        // OLE DB binds '?' placeholders by position, not by name. The AddWithValue calls must stay
        // in the same order as the placeholders.
        OleDbCommand cmd = new OleDbCommand("UPDATE [Settings] SET [Value]=? WHERE [Setting]=?;", conn);
        // Nulls are sent as empty strings. If no row's Setting matches, nothing changes and no row
        // is inserted.
        cmd.Parameters.AddWithValue("@Value", value ?? "");
        cmd.Parameters.AddWithValue("@Setting", Setting ?? "");
        // Only the execute step is inside the try. If Open fails, it throws before the finally is
        // set up, so there is no open connection to close.
        try
        {
            cmd.ExecuteNonQuery();
        }
        finally
        {
            conn.Close();
        }
    }

    public static string DecryptConnectionString(string connection)
    {
        try
        {
            byte[] decode_data = Convert.FromBase64String(connection);
            string encode_data2 = Encoding.ASCII.GetString(decode_data);

            return encode_data2;
        }
        catch
        {
            // Input that is not valid Base64 is returned as given. That is what lets a plain
            // string pass through ConnectionString unchanged.
            return connection;
        }
    }

    /// <summary>
    /// Reads only the schema of the table and compares fieldName with each column's name.
    /// </summary>
    public static bool IsFiledExist(string inTable, string fieldName)
    {
        OleDbConnection objConnection = new OleDbConnection(ConnectionString);
        objConnection.Open();
        // The table name goes inside brackets, with any ']' doubled so it stays part of the name.
        OleDbCommand command = new OleDbCommand("SELECT * FROM [" + inTable.Replace("]", "]]") + "]", objConnection);
        System.Data.DataTable schema;
        try
        {
            System.Data.OleDb.OleDbDataReader reader = command.ExecuteReader();

            schema = reader.GetSchemaTable();
            reader.Close();
        }
        finally
        {
            objConnection.Close();
        }

        foreach (DataRow field in schema.Rows)
        {
            foreach (DataColumn property in schema.Columns)
            {
                // Each schema row describes one column, and its "ColumnName" cell holds the name.
                // The string == is an ordinal, case-sensitive comparison, so "name" does not match
                // a column called "Name".
                if (property.ColumnName == "ColumnName" && field[property].ToString() == fieldName)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The levels are ordered so one comparison can filter them. With trcLevel at TRC_INFO,
    /// TRC_DEBUG (0) is dropped, while TRC_INFO (1) and TRC_ERROR (2) are written.
    /// </summary>
    public enum TRC_LEVEL
    {
        TRC_DEBUG = 0,
        TRC_INFO = 1,
        TRC_ERROR = 2
    };

    /// <summary>
    /// This is private and only read in the code shown, so tracing stays on.
    /// </summary>
    private static bool bTraceEnabled = true;
    public static TRC_LEVEL trcLevel = TRC_LEVEL.TRC_DEBUG;
    static string strExePath;
    /// <summary>
    /// Set only by initLogFile, and null before that call.
    /// </summary>
    static string TrcFile;

    public static void AddToLog(TRC_LEVEL trc, string sMsg) // Add to Log
    {
        string strTime;

        DateTime dt = DateTime.Now;

        // The timestamp is day/month/year, a 24-hour time, and milliseconds after a colon. It is
        // followed by a space and then the message.
        strTime = String.Format("{0:dd/MM/yyyy HH:mm:ss:fff}", dt);

        if (bTraceEnabled == false)
            return;

        if (trc < trcLevel)
            return;

        FileStream TrcStream = null;

        StreamWriter TrcWriter = null;

        try
        {
            // FileMode.Append creates the file if it is missing. Each call opens and closes the
            // file, so no handle is held between calls. A write failure is swallowed and the
            // message is lost.
            TrcStream = new FileStream(TrcFile, FileMode.Append, FileAccess.Write);

            TrcWriter = new StreamWriter(TrcStream);

            TrcWriter.Write(strTime + " ");

            TrcWriter.WriteLine(sMsg);

            if (TrcWriter != null)
                TrcWriter.Close();
            if (TrcStream != null)
                TrcStream.Close();
        }
        catch
        {
            if (TrcWriter != null)
                TrcWriter.Close();
            if (TrcStream != null)
                TrcStream.Close();
        }

    }

    public static void CreateLog()
    {
        FileStream TrcStream = null;
        StreamWriter TrcWriter = null;

        try
        {
            if (bTraceEnabled == false)
                return;

            // The old file is deleted and an empty one is created, so each initLogFile starts a
            // fresh log.
            if (File.Exists(TrcFile))
                File.Delete(TrcFile);

            TrcStream = new FileStream(TrcFile, FileMode.OpenOrCreate, FileAccess.Write);
            TrcWriter = new StreamWriter(TrcStream);

            if (TrcWriter != null)
                TrcWriter.Close();
            if (TrcStream != null)
                TrcStream.Close();
        }
        catch
        {
            if (TrcWriter != null)
                TrcWriter.Close();
            if (TrcStream != null)
                TrcStream.Close();
        }

    }

    public static void initLogFile()
    {
        try
        {
            // There is no separator between the path and the name, so the registry value needs a
            // trailing backslash. For example, "C:\App\" gives "C:\App\App.trc". If GetExePath
            // returns null, the result is just "App.trc", relative to the process's working
            // directory.
            TrcFile = GetExePath + @"App.trc";
            CreateLog();
        }
        catch (Exception)
        {
        }
    }

}
