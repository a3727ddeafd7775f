// Stand-in for Microsoft SQL Server: the T-SQL that the project sends, rewritten and run against one SQLite file per database.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	/// <summary>
	/// An error that reaches the client with SQL Server's number and message.
	/// </summary>
	class SqlError : Exception
	{
		public int Number;
		public SqlError(int number, string message) : base(message) { Number = number; }
	}

	/// <summary>
	/// The current database of a session. Text columns compare without case, like SQL Server's
	/// default collation; uniqueidentifier values are kept as upper-case text, datetime as
	/// 'yyyy-MM-dd HH:mm:ss.fff', bit as 0/1; stored procedures are kept by name in __procs, and
	/// views over another database's tables in __views.
	/// </summary>
	class Engine : IDisposable
	{
		public static string DataDir;
		public string Name;
		SqliteConnection C;
		TdsWriter W;
		bool InRpc;
		/// <summary>SET NO_BROWSETABLE ON (a client asking for key columns): result sets say which columns are keys.</summary>
		bool Browse;
		/// <summary>Counts the changes to __views; a session that has made fewer makes its views again.</summary>
		static int ViewsMade;
		int viewsMade;
		Dictionary<string, (long id, string type)> catalog = new Dictionary<string, (long, string)>(StringComparer.OrdinalIgnoreCase);

		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		const string Now = "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))";
		static readonly HashSet<string> Starts = new HashSet<string> { "select", "insert", "update", "delete", "exec", "execute", "truncate", "use", "backup", "create", "drop", "alter", "if", "else", "set", "begin", "end", "declare" };
		static readonly Regex CatalogNames = new Regex(@"\b(sysobjects|syscolumns|systypes|sysdatabases|object_id|objectproperty)\b", RegexOptions.IgnoreCase);
		const string Types = "image 34,text 35,uniqueidentifier 36,tinyint 48,smallint 52,int 56,smalldatetime 58,real 59,money 60,datetime 61,float 62,sql_variant 98,ntext 99,bit 104,decimal 106,numeric 108,bigint 127,varbinary 165,varchar 167,binary 173,char 175,timestamp 189,nvarchar 231,nchar 239,xml 241";

		public Engine(string name) { Open(name); }

		public void Dispose() { C?.Dispose(); }

		#region Databases

		static string FileOf(string name)
		{
			foreach (var f in Directory.GetFiles(DataDir, "*.db"))
			{
				if (Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase)) return f;
			}
			return Path.Combine(DataDir, name + ".db");
		}

		public static bool Exists(string name) { return name.Equals("master", StringComparison.OrdinalIgnoreCase) || File.Exists(FileOf(name)); }

		static SqliteConnection Connect(string file)
		{
			var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
			c.Open();
			using (var cmd = c.CreateCommand())
			{
				cmd.CommandText = "pragma journal_mode=wal; pragma synchronous=normal";
				cmd.ExecuteNonQuery();
			}
			c.CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant());
			// checksum(a, b, ...): equal for equal values, text compared without case.
			c.CreateFunction("checksum", (object[] a) => (long)string.Join("\u0001", a.Select(x => System.Convert.ToString(x, Inv).ToUpperInvariant())).GetHashCode(), true);
			return c;
		}

		void Open(string name)
		{
			C?.Dispose();
			string file = FileOf(name);
			Name = name.Equals("master", StringComparison.OrdinalIgnoreCase) ? "master" : Path.GetFileNameWithoutExtension(file);
			C = Connect(file);
			viewsMade = -1;
			// Only the last part of the name is looked up, and only in the current database, so a
			// name qualified with another database finds this one's object or null, where SQL
			// Server's OBJECT_ID resolves the named database.
			C.CreateFunction("object_id", (string n) => catalog.TryGetValue(Unquote(n), out var o) ? o.id : (long?)null);
			C.CreateFunction("objectproperty", (long? id, string property) =>
			{
				string type = catalog.Values.FirstOrDefault(o => o.id == id).type;
				if (type == null) return (long?)null;
				string p = property.ToLowerInvariant();
				// Only IsUserTable, IsView and IsProcedure can give 1 here; any other property SQL
				// Server answers, IsTable among them, gives 0.
				return (long?)(p == "isusertable" && type == "U" || p == "isview" && type == "V" || p == "isprocedure" && type == "P" ? 1 : 0);
			});
		}

		/// <summary>
		/// A connection reset (pooled connection reused) goes back to the login's database and options.
		/// </summary>
		public void Reset(string database)
		{
			Browse = false;
			if (!Name.Equals(database, StringComparison.OrdinalIgnoreCase)) Open(database);
		}

		/// <summary>
		/// sysobjects, syscolumns, systypes and sysdatabases as temporary tables, made anew for the
		/// statement that reads them.
		/// </summary>
		void RefreshCatalog()
		{
			catalog.Clear();
			using (var r = Command("select rowid, name, type from sqlite_master where type in ('table', 'view') and name not like 'sqlite%' and name not like '\\_\\_%' escape '\\'").ExecuteReader())
			{
				while (r.Read()) catalog[r.GetString(1)] = (r.GetInt64(0), r.GetString(2) == "table" ? "U" : "V");
			}
			if (HasTable("__procs"))
			{
				using (var r = Command("select rowid, name from __procs").ExecuteReader())
				{
					while (r.Read()) catalog[r.GetString(1)] = (100000 + r.GetInt64(0), "P");
				}
			}
			Do("drop table if exists temp.sysobjects; drop table if exists temp.syscolumns; drop table if exists temp.systypes; drop table if exists temp.sysdatabases");
			// These tables have only the columns made here, and sysobjects lists only this
			// database's tables, views and procedures, where SQL Server's also list system objects
			// and constraints and give column lengths.
			Do("create temp table sysobjects (id int, name nvarchar collate nocase, xtype nvarchar collate nocase, type nvarchar collate nocase)");
			Do("create temp table syscolumns (id int, name nvarchar collate nocase, xtype int, colid int)");
			Do("create temp table systypes (name nvarchar collate nocase, xtype int)");
			Do("create temp table sysdatabases (name nvarchar collate nocase, dbid int)");
			var types = Types.Split(',').Select(t => t.Split(' ')).ToDictionary(t => t[0], t => long.Parse(t[1]));
			foreach (var t in types) Do("insert into systypes values (@a, @b)", t.Key, t.Value);
			foreach (var o in catalog)
			{
				Do("insert into sysobjects values (@a, @b, @c, @c)", o.Value.id, o.Key, o.Value.type);
				if (o.Value.type == "P") continue;
				var columns = new List<(string, string)>();
				using (var r = Command("select name, type from pragma_table_info(@a)", o.Key).ExecuteReader())
				{
					while (r.Read()) columns.Add((r.GetString(0), r.GetString(1)));
				}
				for (int i = 0; i < columns.Count; i++)
				{
					string type = Regex.Match(columns[i].Item2.ToLowerInvariant(), @"^\w*").Value;
					types.TryGetValue(type == "integer" ? "int" : type, out long xtype);
					Do("insert into syscolumns values (@a, @b, @c, @d)", o.Value.id, columns[i].Item1, xtype, i + 1);
				}
			}
			var names = new List<string> { "master" };
			names.AddRange(Directory.GetFiles(DataDir, "*.db").Select(Path.GetFileNameWithoutExtension).Where(n => n != "master"));
			// dbid is the position in this list, master first, whereas SQL Server gives its own
			// tempdb, model and msdb the ids 2 to 4, and those databases are not listed here.
			for (int i = 0; i < names.Count; i++) Do("insert into sysdatabases values (@a, @b)", names[i], i + 1);
		}

		SqliteCommand Command(string sql, params object[] values)
		{
			var cmd = C.CreateCommand();
			cmd.CommandText = sql;
			for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@" + (char)('a' + i), values[i]);
			return cmd;
		}

		void Do(string sql, params object[] values)
		{
			using var cmd = Command(sql, values);
			cmd.ExecuteNonQuery();
		}

		long Count(string sql, params object[] values)
		{
			using var cmd = Command(sql, values);
			return (long)cmd.ExecuteScalar();
		}

		bool HasTable(string name) { return Count("select count(*) from sqlite_master where name = @a", name) > 0; }

		#endregion

		#region Batches

		/// <summary>
		/// Runs a batch (or the statement of sp_executesql) and ends it with DONE, or with DONEPROC for an RPC.
		/// </summary>
		public void Batch(string sql, Dictionary<string, object> parameters, TdsWriter w, bool rpc)
		{
			W = w;
			InRpc = rpc;
			End(Try(() => Run(Split(Lex(sql)), parameters)));
		}

		/// <summary>
		/// A stored procedure called by RPC, its parameters named.
		/// </summary>
		public void Procedure(string name, List<(string name, object value)> args, TdsWriter w)
		{
			W = w;
			InRpc = true;
			End(Try(() => Call(Unquote(name), args)));
		}

		int Try(Action run)
		{
			// The first error ends the whole batch or procedure, whereas after many run-time
			// errors, such as a constraint violation, SQL Server goes on with the next statement.
			try
			{
				run();
				return 0;
			}
			catch (Exception e)
			{
				var (number, message) = Translate(e);
				W.Error(number, message);
				return 2;
			}
		}

		void End(int status)
		{
			if (!InRpc)
			{
				W.Done(0xFD, status, 0, 0);
				return;
			}
			// The return status is always 0, whatever the procedure does, while SQL Server sends
			// the value of the procedure's RETURN.
			W.B(0x79);
			W.U32(0);
			W.Done(0xFE, status, 0, 0);
		}

		void Done(int command, long count, bool counted) { W.Done(InRpc ? 0xFF : 0xFD, counted ? 0x11 : 0x01, command, counted ? count : 0); }

		static (int, string) Translate(Exception e)
		{
			if (e is SqlError s) return (s.Number, s.Message);
			string m = e is SqliteException ? Regex.Match(e.Message, "'(.*)'", RegexOptions.Singleline).Groups[1].Value : e.Message;
			var x = Regex.Match(m, @"^no such table: (?:\w+\.)?(.*)$");
			if (x.Success) return (208, "Invalid object name '" + x.Groups[1].Value + "'.");
			x = Regex.Match(m, @"^no such column: (.*)$");
			if (x.Success) return (207, "Invalid column name '" + x.Groups[1].Value + "'.");
			x = Regex.Match(m, "^near \"(.*)\": syntax error$");
			if (x.Success) return (102, "Incorrect syntax near '" + x.Groups[1].Value + "'.");
			x = Regex.Match(m, @"^NOT NULL constraint failed: (\w+)\.(\w+)");
			if (x.Success) return (515, "Cannot insert the value NULL into column '" + x.Groups[2].Value + "', table '" + x.Groups[1].Value + "'; column does not allow nulls.");
			x = Regex.Match(m, @"^(?:table|view|index) ""?(\w+)""? already exists");
			if (x.Success) return (2714, "There is already an object named '" + x.Groups[1].Value + "' in the database.");
			x = Regex.Match(m, @"^UNIQUE constraint failed: (\w+)");
			// Any UNIQUE failure gets this text without a constraint name, unlike SQL Server,
			// whose message names the constraint.
			if (x.Success) return (2627, "Violation of PRIMARY KEY constraint. Cannot insert duplicate key in object 'dbo." + x.Groups[1].Value + "'.");
			return (50000, m == "" ? e.Message : m);
		}

		void Run(List<List<string>> statements, Dictionary<string, object> p)
		{
			for (int i = 0; i < statements.Count; i++)
			{
				var t = statements[i];
				var s = Sig(t);
				string verb = s[0].ToLowerInvariant(), what = s.Count > 1 ? s[1].ToLowerInvariant() : "";
				switch (verb)
				{
					case "if":
						var condition = t.Skip(t.IndexOf(s[0]) + 1).ToList();
						// A false condition skips only the one next statement; BEGIN, END and ELSE
						// are statements of their own that do nothing, so the rest of a BEGIN
						// block, and the statement after ELSE, run either way, unlike SQL Server.
						if (!Equals(Scalar(condition, "select case when ", " then 1 else 0 end", p), 1L)) i++;
						break;
					// DECLARE and SET assign no variable and BEGIN TRANSACTION opens none, unlike
					// SQL Server; only SET NO_BROWSETABLE has an effect.
					case "else": case "set": case "begin": case "end": case "declare":
						if (verb == "set" && what == "no_browsetable") Browse = s[2].Equals("on", StringComparison.OrdinalIgnoreCase);
						break;
					case "use":
						string old = Name;
						if (!Exists(Unquote(s[1]))) throw new SqlError(911, "Database '" + Unquote(s[1]) + "' does not exist. Make sure that the name is entered correctly.");
						Open(Unquote(s[1]));
						W.EnvChange(1, Name, old);
						Done(0, 0, false);
						break;
					case "exec": case "execute":
						Exec(s, p);
						break;
					case "create": case "alter":
						if (what == "database") CreateDatabase(Unquote(s[2]));
						else if (what == "proc" || what == "procedure") CreateProcedure(t, verb == "alter");
						else if (what == "table") Query(CreateTable(t), new HashSet<string>(), p, verb);
						else if (what == "view") CreateView(t, s, p, verb == "alter");
						else Query(t.Where(x => !Regex.IsMatch(x, "^(non)?clustered$", RegexOptions.IgnoreCase)).ToList(), p, verb);
						break;
					case "drop":
						if (what == "database") DropDatabase(Unquote(s[2]));
						else if (what == "proc" || what == "procedure")
						{
							if (HasTable("__procs")) Do("delete from __procs where name = @a", ObjectName(s, 2));
							Done(0, 0, false);
						}
						else Query(t, p, verb);
						break;
					case "truncate":
						Query("delete from " + Quote(ObjectName(s, 2)), new HashSet<string>(), p, "delete");
						if (HasTable("sqlite_sequence"))
						{
							Do("delete from sqlite_sequence where name = @a", ObjectName(s, 2));
						}
						break;
					case "backup":
						// The last token is taken as the path, so a WITH clause after it is not
						// understood, and the result is a SQLite copy rather than a SQL Server
						// backup file.
						Backup(Literal(s[2], p), Literal(s[s.Count - 1], p));
						break;
					default:
						Query(t, p, verb);
						break;
				}
			}
		}

		void Query(List<string> t, Dictionary<string, object> p, string verb)
		{
			var used = new HashSet<string>();
			Query(Rewrite(t, used), used, p, verb);
		}

		/// <summary>
		/// Runs one statement: a result set with its DONE, or a DONE with the rows changed.
		/// </summary>
		void Query(string sql, HashSet<string> used, Dictionary<string, object> p, string verb)
		{
			using var cmd = Prepare(sql, used, p);
			using var r = cmd.ExecuteReader();
			if (r.FieldCount == 0)
			{
				Done(0xC3, r.RecordsAffected, verb == "insert" || verb == "update" || verb == "delete");
				return;
			}
			int n = r.FieldCount;
			var names = new string[n];
			var declared = new string[n];
			for (int i = 0; i < n; i++)
			{
				names[i] = r.GetName(i);
				try { declared[i] = r.GetDataTypeName(i); } catch (Exception) { declared[i] = ""; }
			}
			var rows = new List<object[]>();
			while (r.Read())
			{
				var row = new object[n];
				r.GetValues(row);
				rows.Add(row);
			}
			var kinds = new char[n];
			var scales = new int[n];
			for (int i = 0; i < n; i++)
			{
				kinds[i] = Kind(declared[i], rows, i);
				foreach (var row in rows)
				{
					row[i] = Convert(kinds[i], row[i]);
					if (row[i] is decimal m) scales[i] = Math.Max(scales[i], decimal.GetBits(m)[3] >> 16 & 0xFF);
				}
			}
			W.Result(names, kinds, scales, rows, Browse ? r.GetSchemaTable().Rows.Cast<System.Data.DataRow>().Select(x => x["IsKey"] is true).ToArray() : null);
			Done(0xC1, rows.Count, true);
		}

		SqliteCommand Prepare(string sql, HashSet<string> used, Dictionary<string, object> p)
		{
			Views();
			if (CatalogNames.IsMatch(sql)) RefreshCatalog();
			var cmd = C.CreateCommand();
			cmd.CommandText = sql;
			foreach (var name in used)
			{
				if (!p.TryGetValue(name, out object v)) throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".");
				cmd.Parameters.AddWithValue(name, ToSqlite(v));
			}
			return cmd;
		}

		object Scalar(List<string> t, string before, string after, Dictionary<string, object> p)
		{
			var used = new HashSet<string>();
			using var cmd = Prepare(before + Rewrite(t, used) + after, used, p);
			return cmd.ExecuteScalar();
		}

		static object ToSqlite(object v)
		{
			switch (v)
			{
				case null: return DBNull.Value;
				case bool b: return b ? 1L : 0L;
				case Guid g: return g.ToString().ToUpperInvariant();
				case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
				// A decimal with a fraction goes in as a double, so it is stored with binary
				// rounding rather than exactly as SQL Server stores it.
				case decimal m: return m == decimal.Truncate(m) && Math.Abs(m) < long.MaxValue ? (object)(long)m : (double)m;
				case float f: return (double)f;
			}
			return v;
		}

		/// <summary>
		/// The TDS kind of a result column: from the declared T-SQL type of the table column, else from the values.
		/// </summary>
		static char Kind(string declared, List<object[]> rows, int i)
		{
			string d = declared.Trim().ToLowerInvariant();
			bool longText = rows.Any(r => r[i] is string s && s.Length > 4000);
			switch (d)
			{
				case "int": case "smallint": case "tinyint": return 'i';
				case "bigint": return 'l';
				case "bit": return 'b';
				case "float": case "real": return 'f';
				case "decimal": case "numeric": case "money": case "smallmoney": return 'm';
				case "datetime": case "smalldatetime": case "date": case "datetime2": return 'd';
				case "uniqueidentifier": return 'g';
				case "varbinary": case "binary": case "image": return 'x';
			}
			if (d.Contains("char") || d.Contains("text") || d == "sysname") return longText ? 'S' : 's';
			object v = rows.Select(r => r[i]).FirstOrDefault(x => !(x is DBNull));
			if (v is long) return rows.All(r => !(r[i] is long l) || l >= int.MinValue && l <= int.MaxValue) ? 'i' : 'l';
			if (v is double) return 'f';
			if (v is byte[]) return 'x';
			return v == null && d == "integer" ? 'i' : longText ? 'S' : 's';
		}

		static object Convert(char kind, object v)
		{
			if (v is DBNull) return v;
			string s = v as string;
			switch (kind)
			{
				case 'i': return s != null ? (int.TryParse(s, out int n) ? n : 0) : System.Convert.ToInt32(v, Inv);
				case 'l': return s != null ? (long.TryParse(s, out long l) ? l : 0L) : System.Convert.ToInt64(v, Inv);
				case 'b': return s != null ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : System.Convert.ToDouble(v, Inv) != 0;
				case 'f': return s != null ? (double.TryParse(s, NumberStyles.Float, Inv, out double f) ? f : 0d) : System.Convert.ToDouble(v, Inv);
				case 'm': return s != null ? (decimal.TryParse(s, NumberStyles.Float, Inv, out decimal m) ? m : 0m) : System.Convert.ToDecimal(v, Inv);
				case 'd': return s != null ? DateTime.Parse(s, Inv) : DateTime.FromOADate(System.Convert.ToDouble(v, Inv));
				case 'g': return v is byte[] b && b.Length == 16 ? new Guid(b) : Guid.TryParse(s, out Guid g) ? g : Guid.Empty;
				case 'x': return v is byte[] ? v : Encoding.UTF8.GetBytes(System.Convert.ToString(v, Inv));
			}
			return v is byte[] bytes ? Encoding.UTF8.GetString(bytes) : System.Convert.ToString(v, Inv);
		}

		#endregion

		#region Statements

		void CreateDatabase(string name)
		{
			if (Exists(name)) throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
			Connect(Path.Combine(DataDir, name + ".db")).Dispose();
			Done(0, 0, false);
		}

		void DropDatabase(string name)
		{
			if (name.Equals("master", StringComparison.OrdinalIgnoreCase) || !Exists(name)) throw new SqlError(3701, "Cannot drop the database '" + name + "', because it does not exist or you do not have permission.");
			if (Name.Equals(name, StringComparison.OrdinalIgnoreCase)) throw new SqlError(3702, "Cannot drop database \"" + name + "\" because it is currently in use.");
			string file = FileOf(name);
			foreach (var f in new[] { file, file + "-wal", file + "-shm" }) File.Delete(f);
			Done(0, 0, false);
		}

		/// <summary>
		/// BACKUP DATABASE name TO DISK = path: a copy of the database's SQLite file.
		/// </summary>
		void Backup(string name, string path)
		{
			if (!Exists(name)) throw new SqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
			using var source = Connect(FileOf(name));
			using var target = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path.Replace('\\', '/'), Pooling = false }.ToString());
			target.Open();
			source.BackupDatabase(target);
			Done(0, 0, false);
		}

		/// <summary>
		/// CREATE TABLE with SQLite's forms: an identity column becomes the integer rowid key,
		/// text and uniqueidentifier columns compare without case.
		/// </summary>
		string CreateTable(List<string> t)
		{
			int open = t.IndexOf("("), close = Close(t, open);
			var parts = Commas(t, open + 1, close).Select(Sig).ToList();
			var used = new HashSet<string>();
			bool identity = parts.Any(s => s.Any(x => x.Equals("identity", StringComparison.OrdinalIgnoreCase)));
			var columns = new List<string>();
			foreach (var s in parts)
			{
				var lower = s.Select(x => x.ToLowerInvariant()).ToList();
				lower.RemoveAll(x => x == "clustered" || x == "nonclustered");
				int collate = lower.IndexOf("collate");
				if (collate >= 0) lower.RemoveRange(collate, 2);
				if (lower[0] is "constraint" or "primary" or "unique" or "foreign" or "check")
				{
					if (!(identity && lower.Contains("primary"))) columns.Add(Rewrite(Spaced(s.Where(x => lower.Contains(x.ToLowerInvariant()))), used));
					continue;
				}
				if (lower.Contains("identity"))
				{
					// IDENTITY's seed and increment are dropped: keys start at 1 and step by 1
					// whatever the declaration says.
					columns.Add(Quote(Unquote(s[0])) + " integer primary key autoincrement");
					continue;
				}
				int end = lower.Count > 2 && lower[2] == "(" ? lower.IndexOf(")") + 1 : 2;
				// A length such as varchar(50) stays in the declared type, but SQLite does not
				// enforce it, so longer text is stored where SQL Server raises a truncation error.
				string type = Regex.Replace(string.Concat(lower.Skip(1).Take(end - 1)), @"[\[\]]|\(max\)", "");
				bool text = type.Contains("char") || type.Contains("text") || type == "uniqueidentifier" || type == "sysname";
				columns.Add(Quote(Unquote(s[0])) + " " + type + (text ? " collate nocase " : " ") + Rewrite(Spaced(s.Skip(end).Where(x => lower.Contains(x.ToLowerInvariant()))), used));
			}
			return "create table " + Quote(ObjectName(Sig(t), 2)) + " (" + string.Join(", ", columns) + ")";
		}

		/// <summary>
		/// CREATE PROCEDURE name @a type [= default], ... AS body: kept in __procs, the body as T-SQL.
		/// </summary>
		void CreateProcedure(List<string> t, bool alter)
		{
			var s = Sig(t);
			string name = ObjectName(s, 2);
			int at = 3;
			while (at < s.Count && s[at] == ".") at += 2;
			int depth = 0, body = -1;
			for (int i = 0; i < t.Count && body < 0; i++)
			{
				depth += t[i] == "(" ? 1 : t[i] == ")" ? -1 : 0;
				if (depth == 0 && t[i].Equals("as", StringComparison.OrdinalIgnoreCase)) body = i;
			}
			var declaration = s.Skip(at).TakeWhile(x => !x.Equals("as", StringComparison.OrdinalIgnoreCase)).ToList();
			if (declaration.Count > 0 && declaration[0] == "(") declaration = declaration.Skip(1).Take(declaration.Count - 2).ToList();
			var lines = new List<string>();
			foreach (var d in Commas(declaration, 0, declaration.Count))
			{
				int eq = d.IndexOf("=");
				lines.Add(d[0].ToLowerInvariant() + "\t" + (eq < 0 ? "" : string.Join(" ", d.Skip(eq + 1).Where(x => !Regex.IsMatch(x, "^(output|out)$", RegexOptions.IgnoreCase)))));
			}
			Do("create table if not exists __procs (name text primary key collate nocase, params text, body text)");
			if (!alter && Count("select count(*) from __procs where name = @a", name) > 0)
			{
				throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
			}
			Do("insert or replace into __procs values (@a, @b, @c)", name, string.Join("\n", lines), string.Concat(t.Skip(body + 1)));
			Done(0, 0, false);
		}

		/// <summary>
		/// CREATE or ALTER VIEW name AS select. SQLite stores no view over another database, so such
		/// a view is kept by name in __views and each session makes it as a temporary view. The old
		/// view is dropped only once the new one reads.
		/// </summary>
		void CreateView(List<string> t, List<string> s, Dictionary<string, object> p, bool alter)
		{
			string name = ObjectName(s, 2);
			var body = t.Skip(t.FindIndex(x => x.Equals("as", StringComparison.OrdinalIgnoreCase)) + 1).ToList();
			Views();
			bool other = Attach(body);
			Do("savepoint view");
			try
			{
				if (alter) Do("drop view if exists main." + Quote(name));
				if (HasTable("__views")) Do("delete from __views where name = @a", name);
				if (other)
				{
					Do("create table if not exists __views (name text primary key collate nocase, body text)");
					Do("insert into __views values (@a, @b)", name, string.Concat(body));
					MakeView(name, body);
					Done(0, 0, false);
				}
				else
				{
					Do("drop view if exists temp." + Quote(name));
					if (alter) t[t.FindIndex(x => x.Equals("alter", StringComparison.OrdinalIgnoreCase))] = "create";
					Query(t, p, "create");
				}
				Do("release view");
			}
			catch (Exception)
			{
				Do("rollback to view");
				Do("release view");
				throw;
			}
			Interlocked.Increment(ref ViewsMade);
		}

		/// <summary>
		/// Attaches each other database that t names before a '.'; true when there is one.
		/// </summary>
		bool Attach(List<string> t)
		{
			bool other = false;
			for (int i = 0; i < t.Count; i++)
			{
				if (Blank(t[i]) || Next(t, i) >= t.Count || t[Next(t, i)] != ".") continue;
				string database = Unquote(t[i]);
				if (database.Equals(Name, StringComparison.OrdinalIgnoreCase) || database.Equals("master", StringComparison.OrdinalIgnoreCase) || !File.Exists(FileOf(database))) continue;
				other = true;
				if (Count("select count(*) from pragma_database_list where name = @a", database) == 0) Do("attach database @a as " + Quote(database), FileOf(database));
			}
			return other;
		}

		/// <summary>
		/// The view as a temporary one of this session; reading it checks that it can run.
		/// </summary>
		void MakeView(string name, List<string> body)
		{
			Do("drop view if exists temp." + Quote(name));
			Do("create temp view " + Quote(name) + " as " + Rewrite(body, new HashSet<string>()));
			Do("select * from temp." + Quote(name) + " limit 0");
		}

		/// <summary>
		/// Makes the views of __views again when they changed since this session made them; one
		/// that can't run is left out, so that reading it fails. A stored view can't read a
		/// temporary one, so the views of this database over them are made temporary too.
		/// </summary>
		void Views()
		{
			int changes = ViewsMade;
			if (viewsMade == changes) return;
			viewsMade = changes;
			var views = new List<(string, string)>();
			if (HasTable("__views"))
			{
				using var r = Command("select name, body from __views").ExecuteReader();
				while (r.Read()) views.Add((r.GetString(0), r.GetString(1)));
			}
			using (var r = Command("select name from temp.sqlite_master where type = 'view'").ExecuteReader())
			{
				while (r.Read()) views.Add((r.GetString(0), null));
			}
			foreach (var (name, body) in views.OrderBy(v => v.Item2 != null))
			{
				if (body == null) Do("drop view if exists temp." + Quote(name));
				else
				{
					try
					{
						var t = Lex(body);
						Attach(t);
						MakeView(name, t);
					}
					catch (Exception)
					{
						Do("drop view if exists temp." + Quote(name));
					}
				}
			}
			var made = new HashSet<string>(views.Where(v => v.Item2 != null).Select(v => v.Item1), StringComparer.OrdinalIgnoreCase);
			if (made.Count == 0) return;
			var stored = new List<(string, string)>();
			using (var r = Command("select name, sql from sqlite_master where type = 'view'").ExecuteReader())
			{
				while (r.Read()) stored.Add((r.GetString(0), r.GetString(1)));
			}
			for (int before = -1; before != made.Count; )
			{
				before = made.Count;
				foreach (var (name, sql) in stored.Where(v => !made.Contains(v.Item1) && Lex(v.Item2).Any(x => made.Contains(Unquote(x)))))
				{
					Do(Regex.Replace(sql, @"^\s*create\s+view", "create temp view", RegexOptions.IgnoreCase));
					made.Add(name);
				}
			}
		}

		/// <summary>
		/// EXEC [@r =] name arg, @p = arg, ...: the values are taken in the caller's scope.
		/// </summary>
		void Exec(List<string> s, Dictionary<string, object> p)
		{
			int at = s.Count > 2 && s[1].StartsWith("@") && s[2] == "=" ? 3 : 1;
			while (at + 2 < s.Count && s[at + 1] == ".") at += 2;
			var args = new List<(string, object)>();
			foreach (var a in Commas(s, at + 1, s.Count))
			{
				string name = null;
				var v = a;
				if (a.Count > 2 && a[0].StartsWith("@") && a[1] == "=")
				{
					name = a[0].ToLowerInvariant();
					v = a.Skip(2).ToList();
				}
				// OUTPUT is dropped here and in the procedure's declaration, so no output value
				// reaches the caller as it does in SQL Server.
				v = v.Where(x => !Regex.IsMatch(x, "^(output|out)$", RegexOptions.IgnoreCase)).ToList();
				if (v.Count == 0 || v.Count == 1 && v[0].Equals("default", StringComparison.OrdinalIgnoreCase)) continue;
				if (v.Count == 1 && v[0].StartsWith("@"))
				{
					if (!p.TryGetValue(v[0].ToLowerInvariant(), out object value)) throw new SqlError(137, "Must declare the scalar variable \"" + v[0] + "\".");
					args.Add((name, value));
				}
				else
				{
					args.Add((name, Scalar(Spaced(v), "select ", "", p)));
				}
			}
			Call(Unquote(s[at]), args);
		}

		void Call(string name, List<(string name, object value)> args)
		{
			object[] proc = null;
			if (HasTable("__procs"))
			{
				using var r = Command("select params, body from __procs where name = @a", name).ExecuteReader();
				if (r.Read()) proc = new object[] { r.GetString(0), r.GetString(1) };
			}
			if (proc == null) throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
			var p = new Dictionary<string, object>();
			var positional = args.Where(a => a.name == null).Select(a => a.value).ToList();
			var declared = ((string)proc[0]).Split('\n', StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < declared.Length; i++)
			{
				var d = declared[i].Split('\t');
				var named = args.Where(a => d[0].Equals(a.name, StringComparison.OrdinalIgnoreCase)).ToList();
				if (named.Count > 0) p[d[0]] = named[0].value;
				else if (i < positional.Count) p[d[0]] = positional[i];
				else if (d[1] != "") p[d[0]] = Scalar(Lex(d[1]), "select ", "", p);
				else throw new SqlError(201, "Procedure or function '" + name + "' expects parameter '" + d[0] + "', which was not supplied.");
			}
			Run(Split(Lex((string)proc[1])), p);
		}

		#endregion

		#region T-SQL text

		static bool Blank(string x) { return char.IsWhiteSpace(x[0]); }

		static bool Word(char c) { return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$'; }

		/// <summary>
		/// Tokens, spaces and comments included (a comment becomes a space), so that the text joins back.
		/// </summary>
		static List<string> Lex(string s)
		{
			var r = new List<string>();
			for (int i = 0, j; i < s.Length; i = j)
			{
				char c = s[i];
				j = i + 1;
				char next = j < s.Length ? s[j] : '\0';
				if (char.IsWhiteSpace(c))
				{
					while (j < s.Length && char.IsWhiteSpace(s[j])) j++;
				}
				else if (c == '-' && next == '-' || c == '/' && next == '*')
				{
					j = c == '-' ? s.IndexOf('\n', j) : s.IndexOf("*/", j) + 2;
					if (j <= 1) j = s.Length;
					r.Add(" ");
					continue;
				}
				else if (c == '\'' || c == '[' || c == '"' || (c == 'N' || c == 'n') && next == '\'')
				{
					if (c != '\'' && c != '[' && c != '"') j++;
					char close = c == '[' ? ']' : c == '"' ? '"' : '\'';
					while (j < s.Length && !(s[j] == close && (j + 1 >= s.Length || s[j + 1] != close))) j += s[j] == close ? 2 : 1;
					j = Math.Min(j + 1, s.Length);
				}
				else if (Word(c))
				{
					while (j < s.Length && Word(s[j])) j++;
				}
				else if ("<>!|".IndexOf(c) >= 0 && "=>|".IndexOf(next) >= 0)
				{
					j++;
				}
				r.Add(s.Substring(i, j - i));
			}
			return r;
		}

		static List<string> Sig(List<string> t) { return t.Where(x => !Blank(x)).ToList(); }

		static List<string> Spaced(IEnumerable<string> s) { return s.SelectMany(x => new[] { x, " " }).ToList(); }

		/// <summary>
		/// Statements of a batch: at ';' or where a statement's first word stands outside parentheses.
		/// A CREATE PROCEDURE or VIEW takes the rest of the batch.
		/// </summary>
		static List<List<string>> Split(List<string> t)
		{
			var result = new List<List<string>>();
			var cur = new List<string>();
			string first = null, second = null, prev = null;
			int depth = 0, cases = 0;
			foreach (var x in t)
			{
				string l = x.ToLowerInvariant();
				if (Blank(x)) { cur.Add(x); continue; }
				bool whole = (first == "create" || first == "alter") && (second == "proc" || second == "procedure" || second == "view");
				bool start = depth == 0 && cases == 0 && first != null && !whole && (x == ";" || Starts.Contains(l)
					&& !(l == "set" && first == "update")
					&& !(l == "select" && (prev == "union" || prev == "all" || prev == "except" || prev == "intersect" || first == "insert" && !cur.Any(c => c.Equals("values", StringComparison.OrdinalIgnoreCase)))));
				if (start)
				{
					result.Add(cur);
					cur = new List<string>();
					first = second = null;
					if (x == ";") continue;
				}
				if (x == ";" && first == null) continue;
				if (first == null) first = l; else if (second == null) second = l;
				depth += x == "(" ? 1 : x == ")" ? -1 : 0;
				cases += l == "case" ? 1 : l == "end" && cases > 0 ? -1 : 0;
				cur.Add(x);
				prev = l;
			}
			result.Add(cur);
			return result.Where(c => c.Any(x => !Blank(x))).ToList();
		}

		static int Next(List<string> t, int i)
		{
			for (i++; i < t.Count && Blank(t[i]); i++) { }
			return i;
		}

		static int Close(List<string> t, int open)
		{
			int depth = 0;
			for (int i = open; i < t.Count; i++)
			{
				depth += t[i] == "(" ? 1 : t[i] == ")" ? -1 : 0;
				if (depth == 0) return i;
			}
			return t.Count - 1;
		}

		/// <summary>
		/// The significant tokens of t[from..to) split at the commas outside parentheses.
		/// </summary>
		static List<List<string>> Commas(List<string> t, int from, int to)
		{
			var r = new List<List<string>> { new List<string>() };
			int depth = 0;
			for (int i = from; i < to; i++)
			{
				depth += t[i] == "(" ? 1 : t[i] == ")" ? -1 : 0;
				if (t[i] == "," && depth == 0) r.Add(new List<string>());
				else if (!Blank(t[i])) r[r.Count - 1].Add(t[i]);
			}
			return r.Where(x => x.Count > 0).ToList();
		}

		static string Quote(string name) { return "\"" + name.Replace("\"", "\"\"") + "\""; }

		/// <summary>
		/// [dbo].[name], "name" or N'[dbo].[name]' to name.
		/// </summary>
		static string Unquote(string name)
		{
			if (name.StartsWith("N'") || name.StartsWith("n'")) name = name.Substring(1);
			if (name.StartsWith("'")) name = name.Substring(1, name.Length - 2).Replace("''", "'");
			var m = Regex.Match(name, @"(\[([^\]]|\]\])*\]|""[^""]*""|[^.\[\]""]+)$");
			string last = m.Success ? m.Value : name;
			if (last.StartsWith("[")) return last.Substring(1, last.Length - 2).Replace("]]", "]");
			return last.Trim('"');
		}

		static string ObjectName(List<string> s, int at)
		{
			while (at + 2 < s.Count && s[at + 1] == ".") at += 2;
			return Unquote(s[at]);
		}

		string Literal(string token, Dictionary<string, object> p)
		{
			if (token.StartsWith("'") || token.StartsWith("N'", StringComparison.OrdinalIgnoreCase)) return token.Substring(token.IndexOf('\'') + 1).TrimEnd('\'').Replace("''", "'");
			if (!token.StartsWith("@")) return Unquote(token);
			if (!p.TryGetValue(token.ToLowerInvariant(), out object v)) throw new SqlError(137, "Must declare the scalar variable \"" + token + "\".");
			return System.Convert.ToString(v, Inv);
		}

		/// <summary>
		/// T-SQL forms to SQLite: N'' literals, [names], @parameters (names compared without case),
		/// @@rowcount, dbo. and master.., sys.databases, top N, getdate(), newid(), scope_identity(),
		/// isnull, len, convert(type, x), (max), and + next to a string literal.
		/// </summary>
		string Rewrite(List<string> t, HashSet<string> used)
		{
			var o = new StringBuilder();
			string limit = null, prev = "";
			for (int i = 0; i < t.Count; i++)
			{
				string x = t[i], l = x.ToLowerInvariant();
				if (Blank(x)) { o.Append(x); continue; }
				int n = Next(t, i);
				string next = n < t.Count ? t[n].ToLowerInvariant() : "";
				string r = x;
				if (l.StartsWith("n'")) r = x.Substring(1);
				else if (x[0] == '[') r = Quote(Unquote(x));
				else if (l == "@@rowcount") r = "changes()";
				else if (l == "@@identity") r = "last_insert_rowid()";
				else if (x[0] == '@') used.Add(r = l);
				else if ((l == "dbo" || l == "[dbo]") && next == ".") { i = n; continue; }
				else if (l == "master" && next == ".")
				{
					for (i = n; Next(t, i) < t.Count && t[Next(t, i)] == "."; i = Next(t, i)) { }
					continue;
				}
				else if (l == "sys" && next == ".") { i = Next(t, n); r = "sys" + t[i].ToLowerInvariant(); }
				else if (l == "top" && (prev == "select" || prev == "distinct"))
				{
					// The limit is added after the whole rewritten text, so a TOP inside a
					// subquery limits the outer statement instead.
					i = next == "(" ? Close(t, n) : n;
					limit = next == "(" ? t[Next(t, n)] : t[n];
					continue;
				}
				else if (x == "(" && next == "max" && Next(t, n) < t.Count && t[Next(t, n)] == ")") { i = Next(t, n); continue; }
				else if (next == "(" && l == "convert")
				{
					int e = Close(t, n), comma = -1, style = e;
					for (int k = n + 1, depth = 0; k < e; k++)
					{
						depth += t[k] == "(" ? 1 : t[k] == ")" ? -1 : 0;
						if (depth == 0 && t[k] == ",") { if (comma < 0) comma = k; else if (style == e) style = k; }
					}
					// A third argument, the style, is left out, so the result is SQLite's cast
					// whatever date or number style SQL Server would apply.
					r = "cast(" + Rewrite(t.GetRange(comma + 1, style - comma - 1), used) + " as " + Rewrite(t.GetRange(n + 1, comma - n - 1), used) + ")";
					i = e;
				}
				else if (next == "(" && (l == "getdate" || l == "newid"))
				{
					r = l == "getdate" ? Now : "(newid())";
					i = Close(t, n);
				}
				else if (next == "(" && l == "scope_identity") r = "last_insert_rowid";
				else if (next == "(" && l == "isnull") r = "ifnull";
				else if (next == "(" && l == "len") r = "length";
				else if (x == "+" && (prev.StartsWith("'") || prev.StartsWith("n'") || next.StartsWith("'") || next.StartsWith("n'"))) r = "||";
				o.Append(r);
				prev = l;
			}
			if (limit != null) o.Append(" limit " + limit);
			return o.ToString();
		}

		#endregion
	}
}
