// Stand-in for Microsoft SQL Server: TDS tokens and values, written and read, and the NTLM challenge of a Windows login.
using System.Numerics;
using System.Security.Cryptography;
using System.Text;

namespace SqlServerStandIn
{
	/// <summary>
	/// Builds the bytes of one TDS response message.
	/// </summary>
	class TdsWriter
	{
		public MemoryStream M = new MemoryStream();
		/// <summary>SQL_Latin1_General_CP1_CI_AS</summary>
		public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		public static readonly DateTime Base = new DateTime(1900, 1, 1);

		public void B(int v) { M.WriteByte((byte)v); }
		public void U16(int v) { B(v); B(v >> 8); }
		public void U32(long v) { U16((int)v); U16((int)(v >> 16)); }
		public void U64(long v) { U32(v); U32(v >> 32); }
		public void Raw(byte[] b) { M.Write(b, 0, b.Length); }
		public void BStr(string s) { B(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
		public void UsStr(string s) { U16(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }

		void Token(int token, Action<TdsWriter> body)
		{
			var t = new TdsWriter();
			body(t);
			B(token);
			U16((int)t.M.Length);
			Raw(t.M.ToArray());
		}

		public void EnvChange(int type, string now, string old) { Token(0xE3, t => { t.B(type); t.BStr(now); t.BStr(old); }); }
		public void CollationChange() { Token(0xE3, t => { t.B(7); t.B(5); t.Raw(Collation); t.B(0); }); }
		public void Error(int number, string message, int severity = 16)
		{
			Token(0xAA, t => { t.U32(number); t.B(1); t.B(severity); t.UsStr(message); t.BStr(Environment.MachineName); t.BStr(""); t.U32(1); });
		}
		public void LoginAck()
		{
			// The login acknowledgement always carries the same fixed version bytes, while SQL
			// Server reports its own build.
			Token(0xAD, t => { t.B(1); t.Raw(new byte[] { 0x74, 0, 0, 4 }); t.BStr("Microsoft SQL Server"); t.Raw(new byte[] { 11, 0, 8, 0x34 }); });
		}
		public void Sspi(byte[] token) { B(0xED); U16(token.Length); Raw(token); }
		public void Done(int token, int status, int command, long count) { B(token); U16(status); U16(command); U64(count); }

		/// <summary>
		/// COLMETADATA and ROW tokens. Kinds: i int, l bigint, b bit, f float, m decimal, d datetime,
		/// g uniqueidentifier, x varbinary(max), s nvarchar(4000), S nvarchar(max); values are already of the kind's CLR type.
		/// </summary>
		public void Result(string[] names, char[] kinds, int[] scales, List<object[]> rows, bool[] keys = null)
		{
			// A key column goes as NOT NULL, so with the fixed-length type where its kind has one.
			bool[] fixedKey = names.Select((n, i) => keys != null && keys[i] && "ilbfd".Contains(kinds[i])).ToArray();
			B(0x81);
			U16(names.Length);
			for (int i = 0; i < names.Length; i++)
			{
				U32(0);
				U16(keys != null && keys[i] ? 0 : 1);
				if (fixedKey[i]) B(new byte[] { 0x38, 0x7F, 0x32, 0x3E, 0x3D }["ilbfd".IndexOf(kinds[i])]);
				else
				switch (kinds[i])
				{
					case 'i': B(0x26); B(4); break;
					case 'l': B(0x26); B(8); break;
					case 'b': B(0x68); B(1); break;
					case 'f': B(0x6D); B(8); break;
					case 'm': B(0x6A); B(17); B(38); B(scales[i]); break;
					case 'd': B(0x6F); B(8); break;
					case 'g': B(0x24); B(16); break;
					case 'x': B(0xA5); U16(0xFFFF); break;
					case 's': B(0xE7); U16(8000); Raw(Collation); break;
					default: B(0xE7); U16(0xFFFF); Raw(Collation); break;
				}
				BStr(names[i]);
			}
			// COLINFO: each column's number, table 0 and status (8 for a key column).
			if (keys != null) Token(0xA5, t => { for (int i = 0; i < keys.Length; i++) { t.B(i + 1); t.B(0); t.B(keys[i] ? 8 : 0); } });
			foreach (var row in rows)
			{
				B(0xD1);
				for (int i = 0; i < row.Length; i++)
				{
					Value(kinds[i], scales[i], row[i], fixedKey[i]);
				}
			}
		}

		void Value(char kind, int scale, object v, bool fixedLength = false)
		{
			if (fixedLength)
			{
				var t = new TdsWriter();
				t.Value(kind, scale, v);
				Raw(t.M.ToArray().Skip(1).ToArray());
				return;
			}
			if (v is DBNull && kind != 'x' && kind != 's' && kind != 'S')
			{
				B(0);
				return;
			}
			switch (kind)
			{
				case 'i': B(4); U32((int)v); break;
				case 'l': B(8); U64((long)v); break;
				case 'b': B(1); B((bool)v ? 1 : 0); break;
				case 'f': B(8); U64(BitConverter.DoubleToInt64Bits((double)v)); break;
				case 'm':
					decimal m = (decimal)v, f = 1;
					for (int i = 0; i < scale; i++) f *= 10;
					var mag = new BigInteger(decimal.Truncate(Math.Abs(m) * f)).ToByteArray(isUnsigned: true);
					B(17);
					B(m < 0 ? 0 : 1);
					Raw(mag);
					Raw(new byte[16 - mag.Length]);
					break;
				case 'd':
					var dt = (DateTime)v;
					int days = (dt.Date - Base).Days;
					long ticks = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
					if (ticks >= 25920000) { days++; ticks -= 25920000; }
					B(8); U32(days); U32(ticks);
					break;
				case 'g': B(16); Raw(((Guid)v).ToByteArray()); break;
				case 'x': Plp(v as byte[]); break;
				case 'S': Plp(v is string s ? Encoding.Unicode.GetBytes(s) : null); break;
				default:
					if (v is DBNull) { U16(0xFFFF); break; }
					var b = Encoding.Unicode.GetBytes((string)v);
					U16(b.Length);
					Raw(b);
					break;
			}
		}

		void Plp(byte[] b)
		{
			if (b == null) { U64(-1); return; }
			U64(b.Length);
			if (b.Length > 0) { U32(b.Length); Raw(b); }
			U32(0);
		}
	}

	/// <summary>
	/// Reads a client message: the RPC header and its typed parameters.
	/// </summary>
	class TdsReader
	{
		byte[] d;
		public int P;

		public TdsReader(byte[] data, int position) { d = data; P = position; }
		public bool More { get { return P < d.Length && d[P] != 0x80 && d[P] != 0xFF && d[P] != 0xFE; } }
		public int B() { return d[P++]; }
		public int U16() { P += 2; return d[P - 2] | d[P - 1] << 8; }
		public int I32() { P += 4; return BitConverter.ToInt32(d, P - 4); }
		public byte[] Take(int n) { P += n; return d.AsSpan(P - n, n).ToArray(); }
		public string UStr(int chars) { return Encoding.Unicode.GetString(Take(chars * 2)); }

		/// <summary>
		/// One parameter value after its TYPE_INFO; DBNull for null.
		/// </summary>
		public object Value()
		{
			int type = B();
			switch (type)
			{
				case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: case 0x6E:
				{
					B();
					int n = B();
					return n == 0 ? DBNull.Value : Fixed(type, Take(n));
				}
				case 0x30: case 0x32: return Fixed(type, Take(1));
				case 0x34: return Fixed(type, Take(2));
				case 0x38: case 0x3B: case 0x3A: case 0x7A: return Fixed(type, Take(4));
				case 0x7F: case 0x3E: case 0x3D: case 0x3C: return Fixed(type, Take(8));
				case 0x1F: return DBNull.Value;
				case 0x6A: case 0x6C:
				{
					B(); B();
					int scale = B(), n = B();
					if (n == 0) return DBNull.Value;
					var b = Take(n);
					decimal v = (decimal)new BigInteger(b.AsSpan(1), isUnsigned: true);
					for (int i = 0; i < scale; i++) v /= 10;
					return b[0] == 0 ? -v : v;
				}
				case 0xA5: case 0xA7: case 0xAD: case 0xAF: case 0xE7: case 0xEF:
				{
					int max = U16();
					if (type != 0xA5 && type != 0xAD) Take(5);
					if (max == 0xFFFF) return Text(type, Plp());
					int n = U16();
					return Text(type, n == 0xFFFF ? null : Take(n));
				}
				case 0x22: case 0x23: case 0x63:
				{
					I32();
					if (type != 0x22) Take(5);
					int n = I32();
					return Text(type, n == -1 ? null : Take(n));
				}
			}
			// Parameter types not listed above throw NotSupportedException here, while SQL Server
			// also accepts others, such as datetime2, date, time and sql_variant.
			throw new NotSupportedException("The parameter type 0x" + type.ToString("X2") + " is not supported.");
		}

		byte[] Plp()
		{
			P += 8;
			if (BitConverter.ToInt64(d, P - 8) == -1) return null;
			var m = new MemoryStream();
			for (int n = I32(); n != 0; n = I32()) m.Write(Take(n));
			return m.ToArray();
		}

		static object Text(int type, byte[] b)
		{
			if (b == null) return DBNull.Value;
			if (type == 0xE7 || type == 0xEF || type == 0x63) return Encoding.Unicode.GetString(b);
			if (type == 0xA7 || type == 0xAF || type == 0x23) return Encoding.Latin1.GetString(b);
			return b;
		}

		static object Fixed(int type, byte[] b)
		{
			switch (type)
			{
				case 0x68: case 0x32: return b[0] != 0;
				case 0x24: return new Guid(b);
				case 0x6D: case 0x3B: case 0x3E: return b.Length == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
				case 0x6F: case 0x3D: case 0x3A:
					if (b.Length == 4) return TdsWriter.Base.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
					return TdsWriter.Base.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds((int)(BitConverter.ToUInt32(b, 4) / 0.3 + 0.5));
				case 0x6E: case 0x3C: case 0x7A:
					return (b.Length == 4 ? BitConverter.ToInt32(b) : (long)BitConverter.ToInt32(b, 0) << 32 | BitConverter.ToUInt32(b, 4)) / 10000m;
			}
			return b.Length == 1 ? b[0] : b.Length == 2 ? BitConverter.ToInt16(b) : b.Length == 4 ? BitConverter.ToInt32(b) : BitConverter.ToInt64(b);
		}
	}

	/// <summary>
	/// The server side of an NTLM sign-in, raw or inside SPNEGO: it answers the client's NEGOTIATE
	/// with a CHALLENGE, and the AUTHENTICATE that follows is accepted as it is.
	/// </summary>
	static class Ntlm
	{
		static readonly byte[] Signature = Encoding.ASCII.GetBytes("NTLMSSP\0");
		static readonly byte[] MechOid = { 0x06, 0x0A, 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x02, 0x0A };

		public static bool IsNegotiate(byte[] token)
		{
			int i = token.AsSpan().IndexOf(Signature);
			return i >= 0 && token.Length >= i + 16 && token[i + 8] == 1;
		}

		public static byte[] Challenge(byte[] token)
		{
			int at = token.AsSpan().IndexOf(Signature);
			// The client's flags that this answer can keep, plus unicode, target, NTLM, domain target and target info.
			uint flags = BitConverter.ToUInt32(token, at + 12) & 0xE2088235u | 0x00810205u;
			// The challenge always names the domain WORKGROUP, while a Windows server names the
			// domain or workgroup it belongs to.
			byte[] domain = Encoding.Unicode.GetBytes("WORKGROUP"), host = Encoding.Unicode.GetBytes(Environment.MachineName.ToUpperInvariant());
			var info = new TdsWriter();
			info.U16(2); info.U16(domain.Length); info.Raw(domain);
			info.U16(1); info.U16(host.Length); info.Raw(host);
			info.U32(0);
			var m = new TdsWriter();
			m.Raw(Signature); m.U32(2);
			m.U16(domain.Length); m.U16(domain.Length); m.U32(56);
			m.U32(flags);
			m.Raw(RandomNumberGenerator.GetBytes(8)); m.U64(0);
			m.U16((int)info.M.Length); m.U16((int)info.M.Length); m.U32(56 + domain.Length);
			m.Raw(new byte[] { 6, 1, 0xB1, 0x1D, 0, 0, 0, 15 });
			m.Raw(domain); m.Raw(info.M.ToArray());
			byte[] challenge = m.M.ToArray();
			if (at == 0) return challenge;
			// SPNEGO NegTokenResp: accept-incomplete, NTLMSSP, the challenge.
			return Der(0xA1, Der(0x30, Der(0xA0, Der(0x0A, new byte[] { 1 })), Der(0xA1, MechOid), Der(0xA2, Der(0x04, challenge))));
		}

		static byte[] Der(int tag, params byte[][] parts)
		{
			byte[] body = parts.SelectMany(p => p).ToArray();
			var w = new TdsWriter();
			w.B(tag);
			if (body.Length < 128) w.B(body.Length);
			else { w.B(0x82); w.B(body.Length >> 8); w.B(body.Length); }
			w.Raw(body);
			return w.M.ToArray();
		}
	}
}
