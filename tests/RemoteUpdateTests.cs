using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Remote Update's RemoteUpdate as MainForm uses it, against the vendor site stand-in's manifest.
	/// </summary>
	public class RemoteUpdateTests
	{
		const string Manifest = "http://127.0.0.1:8090/Product.manifest";

		static RemoteUpdate.RemoteUpdate open(string manifest, string targetDirectory)
		{
			return new RemoteUpdate.RemoteUpdate(status => { }, () => false, "App-Galmetra", "Setup", new Version("2.0"), new Uri(manifest), targetDirectory);
		}

		[Fact]
		public void LatestVersionIsTheNewestReleasedBeforeMaintenanceEndsOnTheBranch()
		{
			RemoteUpdate.RemoteUpdate update = open(Manifest, Path.GetTempPath());
			Assert.Equal(new Version("2.1.0"), update.getLatestVersion("stable", new DateTime(2025, 6, 30)));
			Assert.Equal(new Version("2.2.5"), update.getLatestVersion("beta", new DateTime(2025, 6, 30)));
			Assert.Equal(new Version("2.2.0"), update.getLatestVersion("stable", new DateTime(2025, 12, 31)));
			Assert.Equal(new Version("0.0.0"), update.getLatestVersion("stable", new DateTime(2024, 12, 31)));
		}

		[Fact]
		public void ManifestOfAnotherVersionIsRefused()
		{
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
	}
}
