// Stand-in for the vendor web site: licence requests (activation always refused) and the update manifest and files, served from a folder.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;

namespace VendorSiteStandIn
{
	static class Program
	{
		static string files = "files";

		static void Main(string[] args)
		{
			int port = 8090;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--files": files = Path.GetFullPath(args[i + 1]); break;
				}
			}
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine($"vendor site on 127.0.0.1:{port}, files from {files}");
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => serve(client)).Start();
			}
		}

		/// <summary>
		/// One HTTP GET per connection: reads the request line and headers, answers, closes.
		/// </summary>
		static void serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				string request = reader.ReadLine();
				if (request == null)
				{
					return;
				}
				while (!string.IsNullOrEmpty(reader.ReadLine()))
				{
				}
				Console.WriteLine(request);
				string type = "text/plain; charset=utf-8";
				byte[] body = answer(new Uri(new Uri("http://127.0.0.1/"), request.Split(' ')[1]), ref type);
				string status = body == null ? "404 Not Found" : "200 OK";
				body = body ?? new byte[0];
				stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: {type}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
				stream.Write(body);
			}
		}

		static byte[] answer(Uri url, ref string type)
		{
			string path = url.AbsolutePath;
			var query = HttpUtility.ParseQueryString(url.Query);
			if (path.EndsWith("/ActivationRequest.aspx", StringComparison.OrdinalIgnoreCase))
			{
				// No licence is ever activated here: the request is refused with the reply that the
				// License Utility reads as an error.
				return Encoding.UTF8.GetBytes($"ERROR: License {query["LicenseID"]} can not be activated online for MAC {query["MAC"]}. Please activate by email.");
			}
			if (path.EndsWith("/RegistrationRequest.aspx", StringComparison.OrdinalIgnoreCase))
			{
				type = "text/html; charset=utf-8";
				StringBuilder page = new StringBuilder("<html><head><title>License Registration</title></head><body><h1>License Registration</h1><form method=\"post\">");
				foreach (string name in new[] { "AppName", "MAC", "CMID", "DevCount", "Company", "Contact", "Email" })
				{
					page.Append($"<p>{name}: <input name=\"{name}\" value=\"{WebUtility.HtmlEncode(query[name])}\"/></p>");
				}
				return Encoding.UTF8.GetBytes(page.Append("<input type=\"submit\" value=\"Request license\"/></form></body></html>").ToString());
			}
			string file = Path.Combine(files, Uri.UnescapeDataString(path).TrimStart('/'));
			type = "application/octet-stream";
			return File.Exists(file) ? File.ReadAllBytes(file) : null;
		}
	}
}
