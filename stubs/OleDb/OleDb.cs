// Stand-in for the Jet OLE DB provider (System.Data.OleDb with Microsoft.Jet.OLEDB.4.0), which
// cannot be had on Linux and which Mono leaves unimplemented. It holds only the members that IPMAN
// and its helper service call, and hands them on to Mono.Data.Sqlite: "Data Source" names an SQLite
// file. As Jet does, it binds parameters by their order (each ? or @name), reads #date# literals,
// gives in-range integers from ExecuteScalar as Int32 and raises OleDbException on database errors.
namespace System.Data.OleDb
{
	using System.Collections;
	using System.Text.RegularExpressions;
	using Mono.Data.Sqlite;

	public enum OleDbType { Integer = 3, Date = 7 }

	public class OleDbException : Exception
	{
		public OleDbException(string message, Exception inner) : base(message, inner) { }
	}

	public class OleDbConnection
	{
		internal SqliteConnection inner;

		public OleDbConnection(string connectionString)
		{
			string file = null;
			foreach(string part in connectionString.Split(';'))
			{
				int eq = part.IndexOf('=');
				if(eq > 0 && part.Substring(0, eq).Trim().ToLowerInvariant() == "data source")
					file = part.Substring(eq + 1).Trim();
			}
			inner = new SqliteConnection("Data Source=" + file + ";Version=3;Default Timeout=5");
		}

		public void Open()
		{
			try { inner.Open(); }
			catch(SqliteException e) { throw new OleDbException(e.Message, e); }
		}

		public void Close()
		{
			inner.Close();
		}
	}

	public class OleDbParameter
	{
		public object Value;

		// Parameters bind by their order, so the name is not kept.
		public OleDbParameter(string name, object value) { Value = value; }
		public OleDbParameter(string name, OleDbType type) { }
	}

	public class OleDbParameterCollection
	{
		internal ArrayList list = new ArrayList();

		public OleDbParameter Add(OleDbParameter parameter) { list.Add(parameter); return parameter; }
		public OleDbParameter Add(string name, object value) { return Add(new OleDbParameter(name, value)); }
		public OleDbParameter Add(string name, OleDbType type) { return Add(new OleDbParameter(name, type)); }
		public OleDbParameter AddWithValue(string name, object value) { return Add(name, value); }
		public void Clear() { list.Clear(); }
	}

	public class OleDbCommand
	{
		public string CommandText;
		public OleDbConnection Connection;
		public CommandType CommandType = CommandType.Text;
		public readonly OleDbParameterCollection Parameters = new OleDbParameterCollection();

		// Jet's placeholders, its #date# literals, and the quoted text in which neither counts.
		static readonly Regex Token = new Regex(@"'(?:[^']|'')*'|#([^#]+)#|\?|@\w+");

		public OleDbCommand() { }
		public OleDbCommand(string commandText, OleDbConnection connection) { CommandText = commandText; Connection = connection; }

		// Each SQLite command is disposed once it has run: an undisposed one keeps its connection's
		// file open after Close.
		internal SqliteCommand Build()
		{
			SqliteCommand cmd = new SqliteCommand(Connection.inner);
			cmd.CommandText = Token.Replace(CommandText, delegate(Match m) {
				if(m.Value.StartsWith("'")) return m.Value;
				if(m.Groups[1].Success) return "'" + DateTime.Parse(m.Groups[1].Value).ToString("yyyy-MM-dd HH:mm:ss") + "'";
				return "?";
			});
			foreach(OleDbParameter p in Parameters.list)
			{
				object value = p.Value is DateTime ? ((DateTime)p.Value).ToString("yyyy-MM-dd HH:mm:ss") : p.Value;
				cmd.Parameters.Add(new SqliteParameter { Value = value ?? DBNull.Value });
			}
			return cmd;
		}

		public int ExecuteNonQuery()
		{
			try { using(SqliteCommand cmd = Build()) return cmd.ExecuteNonQuery(); }
			catch(SqliteException e) { throw new OleDbException(e.Message, e); }
		}

		public object ExecuteScalar()
		{
			object value;
			try { using(SqliteCommand cmd = Build()) value = cmd.ExecuteScalar(); }
			catch(SqliteException e) { throw new OleDbException(e.Message, e); }
			if(value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
				return (int)(long)value;
			return value;
		}

		public OleDbDataReader ExecuteReader()
		{
			DataSet rows = new DataSet();
			new OleDbDataAdapter(this).Fill(rows, "rows");
			return new OleDbDataReader(rows.Tables["rows"]);
		}
	}

	/// <summary>Rows are read in full when the command runs, so no statement stays open.</summary>
	public class OleDbDataReader
	{
		DataTableReader rows;

		internal OleDbDataReader(DataTable table) { rows = table.CreateDataReader(); }

		public bool Read() { return rows.Read(); }
		public object this[string name] { get { return rows[name]; } }
		public void Close() { rows.Close(); }
	}

	public class OleDbDataAdapter
	{
		public OleDbCommand SelectCommand;

		public OleDbDataAdapter(OleDbCommand selectCommand) { SelectCommand = selectCommand; }
		public OleDbDataAdapter(string selectCommandText, OleDbConnection connection) : this(new OleDbCommand(selectCommandText, connection)) { }

		public int Fill(DataSet dataSet, string srcTable)
		{
			try { using(SqliteCommand cmd = SelectCommand.Build()) return new SqliteDataAdapter(cmd).Fill(dataSet, srcTable); }
			catch(SqliteException e) { throw new OleDbException(e.Message, e); }
		}
	}
}
