/*
 * Tests drive the shared licence reader and logger only through their public calls. Licences are
 * built from XML text by a helper and then checked for key, application name and expiry, while a
 * logger is created and its output file is read back.
 */
using System;
using System.IO;
using Shared.Licensing;
using Shared.Logging;
using Xunit;

namespace Tests
{
	public class LicenseTests
	{
		// A licence file as the product ships it; the key is never a matching one.
		static License read(string application, string expirationDate)
		{
			return License.readXmlAsLicense(
				"<license applicationName=\"" + application + "\" authenticationKey=\"1 2 3 4 5 6 7 8\">" +
				"<parameter label=\"Type\" name=\"Type\" value=\"Evaluation\"/>" +
				(expirationDate == null ? "" : "<parameter label=\"Expiration\" name=\"expirationDate\" value=\"" + expirationDate + "\"/>") +
				"</license>");
		}

		[Fact]
		public void CheckRefusesAKeyThatDoesNotMatchItsParameters()
		{
			Exception e = Assert.Throws<Exception>(() => read("App-Galmetra", null).check("App-Galmetra", true));
			Assert.Contains("not valid", e.Message);
		}

		[Fact]
		public void CheckRefusesALicenceForAnotherApplication()
		{
			// The key fails to match here too, yet the exact message names the application, so
			// that mismatch is reported first.
			Exception e = Assert.Throws<Exception>(() => read("Announce", null).check("App-Galmetra", true));
			Assert.Equal("The license file is not for App-Galmetra", e.Message);
		}

		[Fact]
		public void ExpiryIsReadAsAnEnglishDate()
		{
			// Month-first reading makes 1/31/2001 valid, and 31/31/2001 fails because 31 is no
			// month.
			Assert.True(read("App-Galmetra", "1/31/2001").isExpired());
			Assert.False(read("App-Galmetra", "12/31/2099").isExpired());
			// Without an expirationDate parameter the licence never counts as expired.
			Assert.False(read("App-Galmetra", null).isExpired());
			Assert.Throws<Exception>(() => read("App-Galmetra", "31/31/2001").isExpired());
		}
	}

	public class LoggingTests
	{
		[Fact]
		public void CreatedLoggerWritesEntriesAtOrAboveItsThresholdToItsFile()
		{
			Logger logger = LogUtils.createLogger("Tests", null, null, LogSeverity.Warning);
			// The fresh mark keeps earlier runs' entries in the shared log from satisfying the
			// assertions.
			string mark = Guid.NewGuid().ToString();
			logger.LogInfo("info " + mark);
			logger.LogWarning("warning " + mark);
			logger.LogError("error " + mark);
			string log = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(Logger).Assembly.Location), "Log.txt"));
			Assert.DoesNotContain("info " + mark, log);
			Assert.Contains("warning " + mark, log);
			Assert.Contains("error " + mark, log);
		}
	}
}
