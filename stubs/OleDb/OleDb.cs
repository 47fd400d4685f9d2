// Stand-in for System.Data.OleDb (Mono's throws NotImplementedException): the members this code calls, handing on to SQLite through Mono.Data.Sqlite.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbFactory : DbProviderFactory
    {
        public static readonly OleDbFactory Instance = new OleDbFactory();
        public override DbConnection CreateConnection() { return new OleDbConnection(); }
        public override DbCommand CreateCommand() { return new OleDbCommand(); }
        public override DbParameter CreateParameter() { return new OleDbParameter(); }
        public override DbDataAdapter CreateDataAdapter() { return new OleDbDataAdapter(); }
    }

    public sealed class OleDbConnection : DbConnection
    {
        string connectionString = "";
        internal SqliteConnection Inner;

        public OleDbConnection() { }
        public OleDbConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString { get { return connectionString; } set { connectionString = value ?? ""; } }
        public override string Database { get { return ""; } }
        public override string DataSource { get { return SqlitePath(); } }
        public override string ServerVersion { get { return "3"; } }
        public override ConnectionState State { get { return Inner == null ? ConnectionState.Closed : Inner.State; } }

        // The provider keys are dropped; Data Source names the SQLite file, |DataDirectory| being the site's App_Data.
        string SqlitePath()
        {
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            b.ConnectionString = connectionString;
            object path;
            if (!b.TryGetValue("Data Source", out path))
                throw new ArgumentException("The connection string names no Data Source.");
            string dir = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
            return path.ToString().Replace("|DataDirectory|", dir.TrimEnd('/', '\\') + "/");
        }

        public new OleDbCommand CreateCommand() { return new OleDbCommand("", this); }
        protected override DbCommand CreateDbCommand() { return CreateCommand(); }

        // WAL lets one connection write while another's reader is open, as Access and SQL Server do.
        public override void Open()
        {
            Inner = new SqliteConnection("Data Source=" + SqlitePath() + ";FailIfMissing=True;Default Timeout=30;Journal Mode=Wal");
            try { Inner.Open(); }
            catch (SqliteException e) { Inner = null; throw new OleDbException(e); }
        }

        public override void Close()
        {
            if (Inner != null) Inner.Close();
            Inner = null;
        }

        /// <summary>
        /// Database changes and transactions throw NotSupportedException here, whereas the real
        /// OleDbConnection hands both to the provider.
        /// </summary>
        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException(); }
        protected override void Dispose(bool disposing) { if (disposing) Close(); base.Dispose(disposing); }
    }

    public sealed class OleDbCommand : DbCommand
    {
        OleDbConnection connection;
        readonly OleDbParameterCollection parameters = new OleDbParameterCollection();

        public OleDbCommand() { }
        public OleDbCommand(string cmdText) { CommandText = cmdText; }
        public OleDbCommand(string cmdText, OleDbConnection connection) { CommandText = cmdText; this.connection = connection; }

        public override string CommandText { get; set; }
        /// <summary>
        /// CommandTimeout and CommandType are stored but never read, so the SQLite command gets
        /// neither, unlike the real OleDbCommand, which applies both.
        /// </summary>
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new OleDbConnection Connection { get { return connection; } set { connection = value; } }
        protected override DbConnection DbConnection { get { return connection; } set { connection = (OleDbConnection)value; } }
        protected override DbTransaction DbTransaction { get; set; }
        public new OleDbParameterCollection Parameters { get { return parameters; } }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }

        // T-SQL forms the SQL Server branches send, rewritten for SQLite.
        static string ToSqlite(string sql)
        {
            sql = Regex.Replace(sql, @"GETDATE\(\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"CONVERT\s*\(\s*DATETIME\s*,\s*('[^']*')\s*,\s*\d+\s*\)", "$1", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"UNION\s*\((.*)\)\s*$", "UNION $1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)\s", RegexOptions.IgnoreCase);
            if (top.Success)
                sql = "SELECT " + sql.Substring(top.Length).TrimEnd(' ', ';') + " LIMIT " + top.Groups[1].Value;
            return sql;
        }

        SqliteCommand Inner()
        {
            if (connection == null || connection.Inner == null)
                throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
            SqliteCommand cmd = new SqliteCommand(ToSqlite(CommandText), connection.Inner);
            foreach (OleDbParameter p in parameters)
                cmd.Parameters.Add(new SqliteParameter { Value = p.Value ?? DBNull.Value });
            return cmd;
        }

        public new OleDbDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }
        public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            try { return new OleDbDataReader(Inner().ExecuteReader(behavior)); }
            catch (SqliteException e) { throw new OleDbException(e); }
        }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return ExecuteReader(behavior); }

        public override int ExecuteNonQuery()
        {
            try { return Inner().ExecuteNonQuery(); }
            catch (SqliteException e) { throw new OleDbException(e); }
        }

        public override object ExecuteScalar()
        {
            // Scalars are narrowed like reader values, so a SQLite COUNT(*) that fits comes back
            // as Int32 rather than Int64.
            try { return OleDbDataReader.AsInt32(Inner().ExecuteScalar()); }
            catch (SqliteException e) { throw new OleDbException(e); }
        }

        /// <summary>
        /// Both do nothing here, while the real command asks the provider to cancel or to prepare
        /// the statement.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new OleDbParameter(); }
    }

    // Integers come back as Int32, as SQL Server gives them.
    public sealed class OleDbDataReader : DbDataReader
    {
        readonly DbDataReader inner;
        internal OleDbDataReader(DbDataReader inner) { this.inner = inner; }

        internal static object AsInt32(object value)
        {
            if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                return (int)(long)value;
            return value;
        }

        public override object GetValue(int ordinal) { return AsInt32(inner.GetValue(ordinal)); }
        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }
        public override Type GetFieldType(int ordinal)
        {
            Type t = inner.GetFieldType(ordinal);
            return t == typeof(long) ? typeof(int) : t;
        }
        public override DataTable GetSchemaTable()
        {
            DataTable schema = inner.GetSchemaTable();
            foreach (DataRow row in schema.Rows)
                if (row["DataType"] as Type == typeof(long)) row["DataType"] = typeof(int);
            return schema;
        }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int Depth { get { return inner.Depth; } }
        public override int FieldCount { get { return inner.FieldCount; } }
        public override bool HasRows { get { return inner.HasRows; } }
        public override bool IsClosed { get { return inner.IsClosed; } }
        public override int RecordsAffected { get { return inner.RecordsAffected; } }
        public override bool Read() { return inner.Read(); }
        public override bool NextResult() { return inner.NextResult(); }
        public override void Close() { inner.Close(); }
        public override string GetName(int ordinal) { return inner.GetName(ordinal); }
        public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
        public override string GetDataTypeName(int ordinal) { return inner.GetDataTypeName(ordinal); }
        public override bool IsDBNull(int ordinal) { return inner.IsDBNull(ordinal); }
        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal)); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
        public override Guid GetGuid(int ordinal) { return inner.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
        public override string GetString(int ordinal) { return (string)GetValue(ordinal); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
    }

    public sealed class OleDbParameter : DbParameter
    {
        public OleDbParameter() { }
        public OleDbParameter(string name, object value) { ParameterName = name; Value = value; }
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override int Size { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { }
    }

    // Positional, as OLE DB binds: names are kept but not used.
    public sealed class OleDbParameterCollection : DbParameterCollection
    {
        readonly ArrayList items = new ArrayList();

        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            OleDbParameter p = new OleDbParameter(parameterName, value);
            items.Add(p);
            return p;
        }

        public override int Add(object value) { return items.Add((OleDbParameter)value); }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() { items.Clear(); }
        public override bool Contains(object value) { return items.Contains(value); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { items.CopyTo(array, index); }
        public override int Count { get { return items.Count; } }
        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public override int IndexOf(object value) { return items.IndexOf(value); }
        public override int IndexOf(string parameterName)
        {
            for (int i = 0; i < items.Count; i++)
                if (((OleDbParameter)items[i]).ParameterName == parameterName) return i;
            return -1;
        }
        public override void Insert(int index, object value) { items.Insert(index, (OleDbParameter)value); }
        public override bool IsFixedSize { get { return false; } }
        public override bool IsReadOnly { get { return false; } }
        public override bool IsSynchronized { get { return false; } }
        public override void Remove(object value) { items.Remove(value); }
        public override void RemoveAt(int index) { items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
        public override object SyncRoot { get { return items; } }
        protected override DbParameter GetParameter(int index) { return (DbParameter)items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return GetParameter(IndexOf(parameterName)); }
        protected override void SetParameter(int index, DbParameter value) { items[index] = value; }
        protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = value; }
    }

    public sealed class OleDbDataAdapter : DbDataAdapter
    {
        public OleDbDataAdapter() { }
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }
    }

    public sealed class OleDbError
    {
        /// <summary>
        /// NativeError and SQLState both come from the SQLite error code, SQLState being its
        /// ToString text, not the five-character SQLSTATE a real OLE DB provider reports.
        /// </summary>
        internal OleDbError(SqliteException e) { Message = e.Message; NativeError = (int)e.ErrorCode; Source = e.Source; SQLState = e.ErrorCode.ToString(); }
        public string Message { get; private set; }
        public int NativeError { get; private set; }
        public string Source { get; private set; }
        public string SQLState { get; private set; }
    }

    public sealed class OleDbErrorCollection
    {
        readonly OleDbError[] errors;
        internal OleDbErrorCollection(OleDbError[] errors) { this.errors = errors; }
        public int Count { get { return errors.Length; } }
        public OleDbError this[int index] { get { return errors[index]; } }
    }

    public sealed class OleDbException : DbException
    {
        internal OleDbException(SqliteException e) : base(e.Message, e)
        {
            // Always exactly one error, taken from the SQLite exception, where a real
            // OleDbException can carry several.
            Errors = new OleDbErrorCollection(new[] { new OleDbError(e) });
        }
        public OleDbErrorCollection Errors { get; private set; }
    }
}
