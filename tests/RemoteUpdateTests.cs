/*
 * Exercises RemoteUpdate against manifests served locally: one over plain http on a fixed port,
 * and one over https from a listener that the test starts itself. open builds the updater with a
 * status callback that does nothing, a function that always returns false, product "App-Galmetra",
 * file "Setup" and current version 2.0. serveHttps answers each connection on a background thread
 * with the given manifest or with a file from the vendor-site folder. The update tests then poll
 * for the log that the started setup program writes.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Remote Update's RemoteUpdate as MainForm uses it, against the vendor site stand-in's manifest.
	/// </summary>
	public class RemoteUpdateTests
	{
		/// <summary>
		/// Manifest served over plain http on a fixed local port from outside this test.
		/// </summary>
		const string Manifest = "http://127.0.0.1:8090/Product.manifest";

		static RemoteUpdate.RemoteUpdate open(string manifest, string targetDirectory)
		{
			return new RemoteUpdate.RemoteUpdate(status => { }, () => false, "App-Galmetra", "Setup", new Version("2.0"), new Uri(manifest), targetDirectory);
		}

		/// <summary>
		/// Serves https on listener with the CallManager stand-in's certificate (which start-site makes trusted):
		/// Product.manifest gives manifest, any other name the vendor site's file of that name.
		/// </summary>
		static void serveHttps(TcpListener listener, string manifest)
		{
			// The certificate is loaded once; the background thread then serves one connection at
			// a time until the process ends.
			X509Certificate2 certificate = new X509Certificate2(Path.Combine(Site.Root, ".run/callmanager/callmanager.pfx"));
			new Thread(() =>
			{
				while (true)
				{
					using (TcpClient client = listener.AcceptTcpClient())
					using (SslStream stream = new SslStream(client.GetStream()))
					{
						stream.AuthenticateAsServer(certificate);
						StreamReader reader = new StreamReader(stream);
						// Only the request line is parsed, and its second word is the path, e.g.
						// "GET /Product.manifest HTTP/1.1" gives "Product.manifest"; header lines
						// are read up to the blank line and ignored.
						string name = reader.ReadLine().Split(' ')[1].TrimStart('/');
						while (reader.ReadLine() != "")
						{
						}
						string file = Path.Combine(Site.Root, ".run/vendor-site", name);
						byte[] body = name == "Product.manifest" ? Encoding.UTF8.GetBytes(manifest) : File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
						// An empty or missing file gets a 404 with no body, and Connection: close
						// matches the connection being closed after each answer.
						stream.Write(Encoding.ASCII.GetBytes((body.Length > 0 ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
						stream.Write(body, 0, body.Length);
					}
				}
			}) { IsBackground = true }.Start();
		}

		[Fact]
		public void LatestVersionIsTheNewestReleasedBeforeMaintenanceEndsOnTheBranch()
		{
			RemoteUpdate.RemoteUpdate update = open(Manifest, Path.GetTempPath());
			// Each branch and cut-off day gives a different newest version, and a day before any
			// stable release gives 0.0.0.
			Assert.Equal(new Version("2.1.0"), update.getLatestVersion("stable", new DateTime(2025, 6, 30)));
			Assert.Equal(new Version("2.2.5"), update.getLatestVersion("beta", new DateTime(2025, 6, 30)));
			Assert.Equal(new Version("2.2.0"), update.getLatestVersion("stable", new DateTime(2025, 12, 31)));
			Assert.Equal(new Version("0.0.0"), update.getLatestVersion("stable", new DateTime(2024, 12, 31)));
		}

		[Fact]
		public void ManifestOfAnotherVersionIsRefused()
		{
			// The manifest under /next declares format 1.2, which the constructor rejects because
			// it reads at most 1.1.
			Exception e = Assert.Throws<Exception>(() => open("http://127.0.0.1:8090/next/Product.manifest", Path.GetTempPath()));
			Assert.StartsWith("Product Manifest version (1.2) higher than the current utility can understand (1.1)", e.Message);
		}

		[Fact]
		public void UpdateToVersionDownloadsTheNamedSetupAndStartsIt()
		{
			string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			try
			{
				open(Manifest, directory).updateToVersion("stable", new Version("2.2.0"));
				// The setup stand-in writes the arguments it was started with next to itself.
				string log = Path.Combine(directory, "App-Galmetra-Setup-2.2.0.exe.log");
				string arguments = "";
				// The setup runs on its own, so its log is polled every 200 ms for up to about 20
				// seconds until it has text.
				for (int i = 0; i < 100 && arguments == ""; i++)
				{
					Thread.Sleep(200);
					arguments = File.Exists(log) ? File.ReadAllText(log).Trim() : "";
				}
				Assert.Equal("/silent -patch", arguments);
			}
			finally
			{
				Directory.Delete(directory, true);
			}
		}

		[Fact]
		public void UpdateToVersionDownloadsAnAbsoluteHttpsUrlIntoTheTargetDirectory()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			// Port 0 lets the system choose a free port, which is read back from the listener.
			string site = "https://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
			serveHttps(listener, "<manifest version=\"1.1\"><product name=\"App-Galmetra\">" +
				"<file name=\"Setup\" branch=\"stable\" version=\"2.2.0\" releaseDate=\"09/15/2025\" url=\"" + site + "App-Galmetra-Setup-2.2.0.exe\" /></product></manifest>");
			string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			try
			{
				open(site + "Product.manifest", directory).updateToVersion("stable", new Version("2.2.0"));
				string log = Path.Combine(directory, "App-Galmetra-Setup-2.2.0.exe.log");
				for (int i = 0; i < 100 && !File.Exists(log); i++)
				{
					Thread.Sleep(200);
				}
				Assert.Equal("/silent -patch", File.ReadAllText(log).Trim());
			}
			finally
			{
				// Deleted only when it exists, since a failure may come before the directory is
				// created.
				if (Directory.Exists(directory))
				{
					Directory.Delete(directory, true);
				}
			}
		}
	}
}
