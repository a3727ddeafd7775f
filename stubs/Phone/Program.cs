// Stand-in for a Cisco IP phone (the device): pushes to CGI/Execute and the endpoint paths, its device information page, and GET /sent listing what it was sent.
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Xml;

namespace PhoneStandIn
{
	static class Program
	{
		static string name = "SEP001122334455", user = "", password = "";
		static readonly List<string> sent = new List<string>();

		static void Main(string[] args)
		{
			int port = 8060;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--name": name = args[i + 1]; break;
					case "--user": user = args[i + 1]; break;
					case "--password": password = args[i + 1]; break;
				}
			}
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine($"phone {name} on http://127.0.0.1:{port}/ (push as {user})");
			while (true)
			{
				var client = listener.AcceptTcpClient();
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}

		/// <summary>
		/// One HTTP request per connection.
		/// </summary>
		static void Serve(TcpClient client)
		{
			using (client)
			using (var s = client.GetStream())
			{
				var head = new StringBuilder();
				while (!head.ToString().EndsWith("\r\n\r\n"))
				{
					int b = s.ReadByte();
					if (b < 0) return;
					head.Append((char)b);
				}
				string[] lines = head.ToString().Split("\r\n");
				var headers = lines.Skip(1).Where(l => l.Contains(':')).ToDictionary(l => l[..l.IndexOf(':')].Trim(), l => l[(l.IndexOf(':') + 1)..].Trim(), StringComparer.OrdinalIgnoreCase);
				if (headers.GetValueOrDefault("Expect", "").Equals("100-continue", StringComparison.OrdinalIgnoreCase))
				{
					s.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
				}
				var body = new byte[int.Parse(headers.GetValueOrDefault("Content-Length", "0"))];
				s.ReadExactly(body);
				string[] request = lines[0].Split(' ');
				Console.WriteLine(lines[0]);
				var (status, type, text) = Answer(request[0], request[1], headers, Encoding.UTF8.GetString(body));
				byte[] content = Encoding.UTF8.GetBytes(text);
				s.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: {type}\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n"));
				s.Write(content);
			}
		}

		static (string, string, string) Answer(string method, string path, Dictionary<string, string> headers, string body)
		{
			const string xml = "text/xml; charset=utf-8";
			if (method == "GET" && path == "/")
			{
				// The device information page, as the phone's web server shows it.
				return ("200 OK", "text/html; charset=utf-8", $"<html><head><title>Cisco Systems, Inc. IP Phone CP-7960G ( {name} )</title></head><body><h2>Device Information</h2><table>" +
					$"<tr><td>MAC Address</td><td>{name[3..]}</td></tr><tr><td>Host Name</td><td>{name}</td></tr><tr><td>Model Number</td><td>CP-7960G</td></tr></table></body></html>");
			}
			if (method == "GET" && path == "/sent")
			{
				lock (sent) return ("200 OK", xml, "<sent>" + string.Concat(sent) + "</sent>");
			}
			// Cisco (CGI/Execute), ShoreTel (push), Atlas speaker (IPSpeakerExecute) and desktop (test.html) pushes.
			if (method != "POST" || !new[] { "/CGI/Execute", "/push", "/IPSpeakerExecute", "/test.html" }.Contains(path))
			{
				return ("404 Not Found", "text/html", "<html><body>Not Found</body></html>");
			}
			if (body.StartsWith("XML="))
			{
				body = body[4..];
				if (headers.GetValueOrDefault("Content-Type", "").StartsWith("application/x-www-form-urlencoded")) body = WebUtility.UrlDecode(body);
			}
			lock (sent) sent.Add($"<request path=\"{path}\" contentType=\"{SecurityElement.Escape(headers.GetValueOrDefault("Content-Type", ""))}\">{SecurityElement.Escape(body)}</request>");
			// The phone asks for the credentials of a user allowed to control it; error 4 is the authentication error.
			if (headers.GetValueOrDefault("Authorization") != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)))
			{
				return ("200 OK", xml, "<CiscoIPPhoneError Number=\"4\"/>");
			}
			var doc = new XmlDocument();
			try
			{
				doc.LoadXml(body);
			}
			catch (XmlException)
			{
				// Error 1: the object could not be parsed.
				return ("200 OK", xml, "<CiscoIPPhoneError Number=\"1\"/>");
			}
			// An execute object gets one item per URL it names; any other object is shown on the screen.
			var items = doc.DocumentElement.LocalName == "CiscoIPPhoneExecute" ? doc.DocumentElement.SelectNodes("ExecuteItem").Cast<XmlElement>().Select(e => e.GetAttribute("URL")) : new[] { "" };
			return ("200 OK", xml, "<CiscoIPPhoneResponse>" + string.Concat(items.Select(u => $"<ResponseItem Status=\"0\" Data=\"Success\" URL=\"{SecurityElement.Escape(u)}\"/>")) + "</CiscoIPPhoneResponse>");
		}
	}
}
