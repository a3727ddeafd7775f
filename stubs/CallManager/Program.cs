// Stand-in for Cisco CallManager: AXL (and the RisPort path) over HTTPS on 127.0.0.1:8443, answered from a SQLite copy of its data file.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Data.Sqlite;

namespace CallManagerStandIn
{
	static class Program
	{
		static string dataDir, user = "", password = "";
		static int port = 8443;
		static X509Certificate2 certificate;
		static DateTime loaded;
		static readonly object dbLock = new object();

		static void Main(string[] args)
		{
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--data": dataDir = Path.GetFullPath(args[i + 1]); break;
					case "--user": user = args[i + 1]; break;
					case "--password": password = args[i + 1]; break;
					case "--port": port = int.Parse(args[i + 1]); break;
				}
			}
			if (dataDir == null || !File.Exists(Path.Combine(dataDir, "data.sql")))
			{
				Console.Error.WriteLine("usage: CallManager --data DIR (holding data.sql) [--user NAME --password PASSWORD]");
				Environment.Exit(2);
			}
			certificate = Certificate(Path.Combine(dataDir, "callmanager.pfx"), Path.Combine(dataDir, "callmanager.crt"));
			// The listener binds to the loopback address only, so unlike CallManager it cannot be
			// reached from another machine.
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("CallManager stand-in on https://127.0.0.1:" + port + "/axl/ (and http:// for versions before 5), data " + Path.Combine(dataDir, "data.sql") + ", certificate " + Path.Combine(dataDir, "callmanager.crt"));
			while (true)
			{
				var client = listener.AcceptTcpClient();
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}

		/// <summary>
		/// A self-signed certificate for 127.0.0.1, made on the first start and kept in the data folder
		/// (also as PEM, for the trust store of the callers).
		/// </summary>
		static X509Certificate2 Certificate(string pfx, string crt)
		{
			if (!File.Exists(pfx))
			{
				using var key = RSA.Create(2048);
				var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				var names = new SubjectAlternativeNameBuilder();
				names.AddIpAddress(IPAddress.Loopback);
				request.CertificateExtensions.Add(names.Build());
				request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
				using var made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(10));
				File.WriteAllText(crt, made.ExportCertificatePem() + "\n");
				File.WriteAllBytes(pfx, made.Export(X509ContentType.Pfx));
			}
			return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
		}

		static void Serve(TcpClient client)
		{
			using (client)
			{
				try
				{
					client.NoDelay = true;
					// CallManager before version 5 answers AXL over plain HTTP: a connection that does not open with a TLS handshake is served as it is.
					Stream s = client.GetStream();
					var first = new byte[1];
					if (client.Client.Receive(first, SocketFlags.Peek) == 1 && first[0] == 0x16)
					{
						var ssl = new SslStream(s);
						ssl.AuthenticateAsServer(certificate);
						s = ssl;
					}
					while (Exchange(s)) { }
				}
				catch (Exception e) when (e is IOException || e is System.Security.Authentication.AuthenticationException) { }
			}
		}

		/// <summary>
		/// Reads one HTTP/1.1 request and writes its answer; false once the client has closed.
		/// </summary>
		static bool Exchange(Stream s)
		{
			var head = new StringBuilder();
			while (!head.ToString().EndsWith("\r\n\r\n"))
			{
				int b = s.ReadByte();
				if (b < 0) return false;
				head.Append((char)b);
			}
			string[] lines = head.ToString().Split("\r\n");
			var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string line in lines.Skip(1).Where(l => l.Contains(':')))
			{
				headers[line[..line.IndexOf(':')].Trim()] = line[(line.IndexOf(':') + 1)..].Trim();
			}
			if (headers.GetValueOrDefault("Expect", "").Equals("100-continue", StringComparison.OrdinalIgnoreCase))
			{
				s.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
			}
			var body = new byte[int.Parse(headers.GetValueOrDefault("Content-Length", "0"))];
			s.ReadExactly(body);
			string[] request = lines[0].Split(' ');
			var (status, text) = Reply(request.Length > 1 ? request[1] : "", headers.GetValueOrDefault("Authorization"), Encoding.UTF8.GetString(body));
			byte[] content = Encoding.UTF8.GetBytes(text);
			s.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " " + (status == 200 ? "OK" : status == 401 ? "Unauthorized" : status == 404 ? "Not Found" : "Internal Server Error") + "\r\n" +
				(status == 401 ? "WWW-Authenticate: Basic realm=\"Cisco AXL\"\r\n" : "") +
				"Content-Type: text/xml; charset=utf-8\r\nContent-Length: " + content.Length + "\r\n\r\n"));
			s.Write(content);
			s.Flush();
			return true;
		}

		/// <summary>
		/// Answers a SOAP post: the request is the first element of the Body, its answer goes back in
		/// [request]Response/return of the request's namespace; an error becomes a 500 with a Fault.
		/// </summary>
		static (int, string) Reply(string path, string authorization, string body)
		{
			// The RisPort path goes to the same request switch as AXL. RisPort's own requests,
			// such as SelectCmDevice, therefore end in the not-implemented fault here, unlike
			// CallManager, which answers them.
			if (path != "/axl/" && path != "/realtimeservice/services/RisPort" && path != "/CCMApi/AXL/V1/soapisapi.dll") return (404, "");
			if (authorization != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password))) return (401, "");
			string name = "";
			try
			{
				var doc = new XmlDocument();
				doc.LoadXml(body);
				var request = doc.DocumentElement?.SelectSingleNode("*[local-name()='Body']/*") as XmlElement ?? throw new Exception("No request in the SOAP body");
				name = request.LocalName;
				string result;
				lock (dbLock)
				{
					using var db = Open();
					result = Answer(db, request, path == "/CCMApi/AXL/V1/soapisapi.dll");
				}
				return (200, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"><SOAP-ENV:Body>" +
					"<axl:" + name + "Response xmlns:axl=\"" + request.NamespaceURI + "\" sequence=\"" + request.GetAttribute("sequence") + "\"><return>" + result + "</return></axl:" + name + "Response></SOAP-ENV:Body></SOAP-ENV:Envelope>");
			}
			catch (Exception e)
			{
				string message = SecurityElement.Escape(e.Message);
				return (500, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"><SOAP-ENV:Body><SOAP-ENV:Fault><faultcode>SOAP-ENV:Server</faultcode><faultstring>" + message +
					"</faultstring><detail><axlError><axlcode>-1</axlcode><axlmessage>" + message + "</axlmessage><request>" + name + "</request></axlError></detail></SOAP-ENV:Fault></SOAP-ENV:Body></SOAP-ENV:Envelope>");
			}
		}

		/// <summary>
		/// The SQLite copy of data.sql, made again whenever data.sql has changed since it was made.
		/// </summary>
		static SqliteConnection Open()
		{
			string data = Path.Combine(dataDir, "data.sql"), file = Path.Combine(dataDir, "callmanager.db");
			bool fresh = File.GetLastWriteTimeUtc(data) != loaded || !File.Exists(file);
			if (fresh)
			{
				File.Delete(file);
				loaded = File.GetLastWriteTimeUtc(data);
			}
			var db = new SqliteConnection("Data Source=" + file + ";Pooling=False");
			db.Open();
			if (fresh) Execute(db, File.ReadAllText(data));
			Execute(db, "pragma case_sensitive_like = on");
			return db;
		}

		static string Text(XmlElement request, string path) { return request.SelectSingleNode(path)?.InnerText ?? ""; }

		static string Id(string uuid) { return uuid.Trim('{', '}').ToLowerInvariant(); }

		static string Answer(SqliteConnection db, XmlElement q, bool before5)
		{
			const string uuid = "'{' || upper(pkid) || '}' \"@uuid\"";
			switch (q.LocalName)
			{
				case "executeSQLQuery":
					string sql = Text(q, "sql").Trim();
					if (!sql.StartsWith("select", StringComparison.OrdinalIgnoreCase)) throw new Exception("executeSQLQuery takes a select statement");
					// The select runs on SQLite, so Informix syntax that CallManager accepts, such
					// as select first n, fails here with a fault.
					return Rows(db, "row", sql, !before5, false);
				case "getPhone":
					return Rows(db, "device", "select '{' || upper(d.pkid) || '}' \"@uuid\", d.ctiid \"@ctiid\", d.name, d.description, m.name model, c.name class, p.name devicePoolName, s.name callingSearchSpaceName " +
						"from device d join typemodel m on m.enum = d.tkmodel join typeclass c on c.enum = d.tkclass left join devicepool p on p.pkid = d.fkdevicepool " +
						"left join callingsearchspace s on s.pkid = d.fkcallingsearchspace where d.name = $1", false, true, Text(q, "phoneName"));
				case "listPhoneByName":
					return Rows(db, "phone", "select '{' || upper(d.pkid) || '}' \"@uuid\", d.name, m.name product, m.name model from device d join typemodel m on m.enum = d.tkmodel " +
						"where d.tkclass = 1 and d.name like $1 order by d.name", false, false, Text(q, "searchString"));
				case "getLine":
					return Rows(db, "directoryNumber", "select '{' || upper(n.pkid) || '}' \"@uuid\", n.dnorpattern pattern, r.name routePartitionName from numplan n " +
						"left join routepartition r on r.pkid = n.fkroutepartition where n.pkid = $1", false, true, Id(Text(q, "uuid")));
				case "getCallManager":
					return Rows(db, "callManager", "select " + uuid + ", name from callmanager where pkid = $1 or name = $2", false, true, Id(Text(q, "uuid")), Text(q, "name"));
				case "getCallManagerGroup":
					string group = Rows(db, "callManagerGroup", "select " + uuid + ", name from callmanagergroup where pkid = $1 or name = $2", false, true, Id(Text(q, "uuid")), Text(q, "name"));
					string members = Rows(db, "member", "select '{' || upper(m.pkid) || '}' \"@uuid\", c.name callManagerName, m.priority from callmanagergroupmember m join callmanager c on c.pkid = m.fkcallmanager " +
						"join callmanagergroup g on g.pkid = m.fkcallmanagergroup where g.pkid = $1 or g.name = $2 order by m.priority", false, false, Id(Text(q, "uuid")), Text(q, "name"));
					return group.Replace("</callManagerGroup>", "<members>" + members + "</members></callManagerGroup>");
				// This only checks that the device exists and returns its uuid. No device is reset
				// or restarted, unlike CallManager.
				case "doDeviceReset":
					return Scalar(db, "select '{' || upper(pkid) || '}' from device where name = $1", "The device " + Text(q, "deviceName") + " was not found", Text(q, "deviceName"));
				case "addLine":
					string line = Guid.NewGuid().ToString();
					Execute(db, "insert into numplan (pkid, dnorpattern, fkroutepartition) values ($1, $2, $3)", line, Text(q, "newLine/pattern"), Id(Text(q, "newLine/routePartition/@uuid")));
					return "{" + line.ToUpperInvariant() + "}";
				case "addPhone":
					string phone = Guid.NewGuid().ToString();
					Execute(db, "insert into device (pkid, name, description, tkmodel, tkclass, ctiid, fkdevicepool, fkcallingsearchspace) " +
						"select $1, $2, $3, m.enum, c.enum, (select coalesce(max(ctiid), 0) + 1 from device), $6, $7 from typemodel m, typeclass c where m.name = $4 and c.name = $5",
						phone, Text(q, "newPhone/name"), Text(q, "newPhone/description"), Text(q, "newPhone/product"), Text(q, "newPhone/class"), Id(Text(q, "newPhone/devicePool/@uuid")), Id(Text(q, "newPhone/callingSearchSpace/@uuid")));
					Scalar(db, "select pkid from device where pkid = $1", "The product " + Text(q, "newPhone/product") + " or class " + Text(q, "newPhone/class") + " is not known", phone);
					foreach (XmlElement l in q.SelectNodes("newPhone/lines/line"))
					{
						Execute(db, "insert into devicenumplanmap (pkid, fkdevice, fknumplan, numplanindex) values ($1, $2, $3, $4)", Guid.NewGuid().ToString(), phone, Id(Text(l, "dirn/@uuid")), l.GetAttribute("index"));
					}
					return "{" + phone.ToUpperInvariant() + "}";
			}
			// Every request not handled above, such as getUser, gets a 500 fault here.
			// CallManager's AXL answers those requests.
			throw new Exception("The request " + q.LocalName + " is not implemented");
		}

		static SqliteCommand Command(SqliteConnection db, string sql, object[] values)
		{
			var c = db.CreateCommand();
			c.CommandText = sql;
			for (int i = 0; i < values.Length; i++) c.Parameters.AddWithValue("$" + (i + 1), values[i]);
			return c;
		}

		static void Execute(SqliteConnection db, string sql, params object[] values) { Command(db, sql, values).ExecuteNonQuery(); }

		static string Scalar(SqliteConnection db, string sql, string notFound, params object[] values)
		{
			return Command(db, sql, values).ExecuteScalar() as string ?? throw new Exception(notFound);
		}

		/// <summary>
		/// One element per row, a child per column; a column named "@x" becomes attribute x. As the
		/// CallManager database does, executeSQLQuery names its columns in lower case (before version 5,
		/// on SQL Server, as the query writes them).
		/// </summary>
		static string Rows(SqliteConnection db, string element, string sql, bool lowerCase, bool one, params object[] values)
		{
			var s = new StringBuilder();
			using (var r = Command(db, sql, values).ExecuteReader())
			{
				while (r.Read())
				{
					var attributes = new StringBuilder();
					var children = new StringBuilder();
					for (int i = 0; i < r.FieldCount; i++)
					{
						string column = lowerCase ? r.GetName(i).ToLowerInvariant() : Regex.Match(sql, "\\b" + Regex.Escape(r.GetName(i)) + "\\b", RegexOptions.IgnoreCase).Value is { Length: > 0 } written ? written : r.GetName(i);
						string value = SecurityElement.Escape(r.IsDBNull(i) ? "" : Convert.ToString(r.GetValue(i), System.Globalization.CultureInfo.InvariantCulture));
						if (column.StartsWith('@')) attributes.Append(" " + column[1..] + "=\"" + value + "\"");
						else children.Append("<" + column + ">" + value + "</" + column + ">");
					}
					s.Append("<" + element + attributes + ">" + children + "</" + element + ">");
				}
			}
			if (one && s.Length == 0) throw new Exception("Item not valid: the " + element + " was not found");
			return s.ToString();
		}
	}
}
