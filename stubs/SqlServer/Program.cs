// Stand-in for Microsoft SQL Server: TDS on 127.0.0.1:1433, the SQL Browser on UDP 1434, one session per connection.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
	static class Program
	{
		public static string Login = "sa", Password = "", Instance = "MeldaLorEnt";

		static void Main(string[] args)
		{
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--data": Engine.DataDir = Path.GetFullPath(args[i + 1]); break;
					case "--login": Login = args[i + 1]; break;
					case "--password": Password = args[i + 1]; break;
				}
			}
			if (Engine.DataDir == null)
			{
				Console.Error.WriteLine("usage: SqlServer --data DIR [--login NAME] [--password PASSWORD]");
				Environment.Exit(2);
			}
			Directory.CreateDirectory(Engine.DataDir);
			new Thread(Browser) { IsBackground = true }.Start();
			var listener = new TcpListener(IPAddress.Loopback, 1433);
			listener.Start();
			Console.WriteLine("SQL Server stand-in on 127.0.0.1:1433 (instance " + Instance + " on UDP 1434), databases in " + Engine.DataDir);
			while (true)
			{
				var client = listener.AcceptTcpClient();
				new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
			}
		}

		/// <summary>
		/// SQL Browser: an instance request (0x04 name) or a listing (0x02, 0x03) gets the instance's TCP port.
		/// </summary>
		static void Browser()
		{
			using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
			while (true)
			{
				IPEndPoint from = null;
				byte[] q = udp.Receive(ref from);
				if (q.Length == 0 || q[0] < 2 || q[0] > 4 || q[0] == 4 && !Encoding.ASCII.GetString(q, 1, q.Length - 1).TrimEnd('\0').Equals(Instance, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				// The reply always names this one instance with a fixed version and TCP port 1433,
				// whereas the real SQL Browser reports each installed instance's own version and
				// port.
				byte[] s = Encoding.ASCII.GetBytes("ServerName;" + Environment.MachineName + ";InstanceName;" + Instance + ";IsClustered;No;Version;11.0.2100.60;tcp;1433;;");
				var r = new byte[s.Length + 3];
				r[0] = 5; r[1] = (byte)s.Length; r[2] = (byte)(s.Length >> 8);
				s.CopyTo(r, 3);
				udp.Send(r, r.Length, from);
			}
		}
	}

	/// <summary>
	/// One client connection: pre-login, login, then SQL batches and RPC calls.
	/// </summary>
	class Session
	{
		TcpClient client;
		NetworkStream stream;
		int packetSize = 4096;
		Engine db;
		string loginDb;

		public Session(TcpClient client) { this.client = client; }

		public void Run()
		{
			try
			{
				client.NoDelay = true;
				stream = client.GetStream();
				for (var (type, status, data) = Read(); data != null; (type, status, data) = Read())
				{
					var w = new TdsWriter();
					if (type == 0x12) { Send(PreLogin()); continue; }
					if (type == 0x10) { if (Login(data)) continue; break; }
					if ((status & 0x18) != 0) db.Reset(loginDb);
					if (type == 0x01) db.Batch(Encoding.Unicode.GetString(data, Headers(data), data.Length - Headers(data)), new Dictionary<string, object>(), w, false);
					else if (type == 0x03) Rpc(data, w);
					else w.Done(0xFD, type == 0x06 ? 0x20 : 0, 0, 0);
					Send(w.M.ToArray());
				}
			}
			catch (IOException) { }
			catch (Exception e) { Console.Error.WriteLine(e); }
			finally
			{
				db?.Dispose();
				client.Close();
			}
		}

		static int Headers(byte[] d) { return d.Length >= 4 ? BitConverter.ToInt32(d, 0) : 0; }

		(int type, int status, byte[] data) Read()
		{
			var m = new MemoryStream();
			var h = new byte[8];
			int type = 0, status = 0;
			for (bool first = true; ; first = false)
			{
				if (stream.ReadAtLeast(h, 8, false) < 8) return (0, 0, null);
				if (first) { type = h[0]; status = h[1]; }
				var b = new byte[(h[2] << 8 | h[3]) - 8];
				stream.ReadExactly(b);
				m.Write(b);
				if ((h[1] & 1) != 0) return (type, status, m.ToArray());
			}
		}

		void Send(byte[] data)
		{
			int at = 0, id = 1;
			do
			{
				int n = Math.Min(packetSize - 8, data.Length - at);
				var packet = new byte[n + 8];
				packet[0] = 4; packet[1] = (byte)(at + n == data.Length ? 1 : 0); packet[2] = (byte)((n + 8) >> 8); packet[3] = (byte)(n + 8); packet[5] = 51; packet[6] = (byte)id++;
				Array.Copy(data, at, packet, 8, n);
				stream.Write(packet);
				at += n;
			} while (at < data.Length);
		}

		/// <summary>
		/// Version 11.0.2100, no encryption, the instance matches, no MARS.
		/// </summary>
		static byte[] PreLogin()
		{
			var options = new (int token, byte[] value)[] { (0, new byte[] { 11, 0, 8, 0x34, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (4, new byte[] { 0 }) };
			var w = new TdsWriter();
			int at = options.Length * 5 + 1;
			foreach (var o in options)
			{
				w.B(o.token); w.B(at >> 8); w.B(at); w.B(0); w.B(o.value.Length);
				at += o.value.Length;
			}
			w.B(0xFF);
			foreach (var o in options) w.Raw(o.value);
			return w.M.ToArray();
		}

		/// <summary>
		/// LOGIN7: a Windows login answers the NTLM negotiation and is accepted once the client
		/// sent its AUTHENTICATE; a SQL login must match the one the stand-in was started with.
		/// </summary>
		bool Login(byte[] d)
		{
			int U16(int at) { return d[at] | d[at + 1] << 8; }
			string Str(int at) { return Encoding.Unicode.GetString(d, U16(at), U16(at + 2) * 2); }
			string user = Str(40), database = Str(68);
			var w = new TdsWriter();
			if ((d[25] & 0x80) != 0)
			{
				int length = U16(80) == 0xFFFF ? BitConverter.ToInt32(d, 90) : U16(80);
				byte[] token = d.AsSpan(U16(78), length).ToArray();
				// The client's final NTLM AUTHENTICATE message is never checked here, so any
				// Windows identity is accepted, whereas SQL Server validates it.
				while (Ntlm.IsNegotiate(token))
				{
					var c = new TdsWriter();
					c.Sspi(Ntlm.Challenge(token));
					Send(c.M.ToArray());
					token = Read().data;
					if (token == null) return false;
				}
			}
			else
			{
				var p = new byte[U16(46) * 2];
				for (int i = 0; i < p.Length; i++)
				{
					int b = d[U16(44) + i] ^ 0xA5;
					p[i] = (byte)(b << 4 | b >> 4);
				}
				// Only the one login and password given at start-up are accepted, whereas SQL
				// Server checks the name against its own defined logins.
				if (user != Program.Login || Encoding.Unicode.GetString(p) != Program.Password)
				{
					w.Error(18456, "Login failed for user '" + user + "'.", 14);
					w.Done(0xFD, 2, 0, 0);
					Send(w.M.ToArray());
					return false;
				}
			}
			if (database == "") database = "master";
			if (!Engine.Exists(database))
			{
				w.Error(4060, "Cannot open database \"" + database + "\" requested by the login. The login failed.", 11);
				w.Error(18456, "Login failed for user '" + user + "'.", 14);
				w.Done(0xFD, 2, 0, 0);
				Send(w.M.ToArray());
				return false;
			}
			db = new Engine(database);
			loginDb = db.Name;
			int size = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
			w.EnvChange(1, db.Name, "master");
			w.CollationChange();
			w.EnvChange(4, size.ToString(), packetSize.ToString());
			w.LoginAck();
			w.Done(0xFD, 0, 0, 0);
			Send(w.M.ToArray());
			packetSize = size;
			return true;
		}

		/// <summary>
		/// sp_executesql (its statement, declarations, then the values) or a stored procedure by name.
		/// </summary>
		void Rpc(byte[] d, TdsWriter w)
		{
			var r = new TdsReader(d, Headers(d));
			int length = r.U16();
			// Of the numbered system procedures only sp_executesql is recognized; any other
			// procedure number gives an empty name here, whereas SQL Server also runs sp_prepare,
			// sp_execute and the others.
			string name = length == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "") : r.UStr(length);
			r.U16();
			var args = new List<(string name, object value)>();
			try
			{
				while (r.More)
				{
					string n = r.UStr(r.B()).ToLowerInvariant();
					r.B();
					args.Add((n, r.Value()));
				}
			}
			catch (NotSupportedException e)
			{
				w.Error(8016, e.Message);
				w.Done(0xFE, 2, 0, 0);
				return;
			}
			if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
			{
				db.Batch((string)args[0].value, args.Skip(2).ToDictionary(a => a.name, a => a.value), w, true);
			}
			else
			{
				db.Procedure(name, args, w);
			}
		}
	}
}
