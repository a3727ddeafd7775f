/*
 * Runs the site's LDAP import against the directory server reached through the saved data source.
 * It checks the imported rows, the per-user codes, the user count and the photos the web directory
 * serves. The fields keep the earlier Configuration settings, the constructor sets the column
 * mapping and import options, and Dispose writes the old settings back. Tests add and delete a
 * directory entry with ldap-utils. The entry's name is random for each instance, and Dispose
 * deletes it again.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using App_Galmetra;
using App_Galmetra.DataModel;
using Shared.DB;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The LDAP import as the site runs it, from the Active Directory stand-in (stubs/Ldap) that
	/// scripts/start-site starts and registers. Each test sets the settings it needs and puts back
	/// the ones it found; users it adds to the directory it removes again.
	/// </summary>
	public class LdapImportTests : IDisposable
	{
		/// <summary>
		/// Found by its name. Its address, user name and password are used for every ldap-utils
		/// call.
		/// </summary>
		readonly DataSourcesDs.DataSourcesRow source = DataSourcesDb.get(new SqlParameter("@dataSourceName", "galmetra.test"))[0];
		/// <summary>
		/// Field initializers run before the constructor body, so these hold the settings as found,
		/// for Dispose to restore.
		/// </summary>
		readonly string dataSourceType = Configuration.dataSourceType, firstName = Configuration.firstNameColumn, lastName = Configuration.lastNameColumn, filter = Configuration.filterColumn;
		readonly bool activeOnly = Configuration.onlyAddActiveUsers, images = Configuration.getImagesFromLdap, withNumbers = Configuration.onlyAddUsersWithConfiguredNumbers;
		/// <summary>
		/// Eight hex characters of a new guid make the entry's name differ on each run.
		/// </summary>
		readonly string temporaryDn = "CN=Temp " + Guid.NewGuid().ToString("N").Substring(0, 8) + ",OU=Sales,DC=galmetra,DC=test";

		public LdapImportTests()
		{
			Configuration.dataSourceType = Configuration.DATASOURCE_TYPE_AD;
			Configuration.firstNameColumn = "givenName";
			Configuration.lastNameColumn = "sn";
			Configuration.filterColumn = "l";
			Configuration.onlyAddActiveUsers = false;
			Configuration.getImagesFromLdap = true;
			Configuration.onlyAddUsersWithConfiguredNumbers = false;
		}

		public void Dispose()
		{
			// Runs even when the test has already deleted the entry. The tool's exit code is not
			// checked.
			ldap("ldapdelete", "\"" + temporaryDn + "\"", "");
			Configuration.dataSourceType = dataSourceType;
			Configuration.firstNameColumn = firstName;
			Configuration.lastNameColumn = lastName;
			Configuration.filterColumn = filter;
			Configuration.onlyAddActiveUsers = activeOnly;
			Configuration.getImagesFromLdap = images;
			Configuration.onlyAddUsersWithConfiguredNumbers = withNumbers;
		}

		/// <summary>
		/// Runs an ldap-utils tool against the stand-in with the source's credentials.
		/// </summary>
		void ldap(string tool, string arguments, string input)
		{
			// -x binds with a simple bind, -H gives the server URI, -D the bind DN and -w the
			// password. The extra arguments follow these options.
			ProcessStartInfo start = new ProcessStartInfo(tool, String.Format("-x -H ldap://{0} -D \"{1}\" -w {2} {3}", source.serverIpAddress, source.userName, source.password, arguments));
			start.UseShellExecute = false;
			// Standard input is redirected so ldapadd can read LDIF from it. Closing it ends the
			// input, and ldapdelete gets an empty input.
			start.RedirectStandardInput = true;
			using (Process process = Process.Start(start))
			{
				process.StandardInput.Write(input);
				process.StandardInput.Close();
				process.WaitForExit();
			}
		}

		void addTemporaryUser()
		{
			// One LDIF record, with each attribute on its own line. The telephoneNumber 3001 is
			// what the deletion test checks after import.
			ldap("ldapadd", "", "dn: " + temporaryDn + "\nobjectClass: user\nobjectCategory: CN=Person,CN=Schema,CN=Configuration,DC=galmetra,DC=test\ncn: Temp\ngivenName: Temp\nsn: User\ntelephoneNumber: 3001\n");
		}

		Dictionary<string, LdapUsersDs.LdapUsersRow> importUsers()
		{
			// Runs the import, then keys this source's rows by DN, ignoring letter case.
			// ToDictionary throws if two rows have the same DN.
			Utils.updateDirectoriesLdapNew(true, false);
			return LdapUsersDb.get(new SqlParameter("@dataSource_guid", source.dataSource_guid)).ToDictionary(user => user.dn, StringComparer.OrdinalIgnoreCase);
		}

		[Fact]
		public void ImportFillsUsersFromTheDirectoryAndLeavesDisabledOutWhenOnlyActiveAreAsked()
		{
			string[] seed = { "CN=Anna Smith,OU=Sales,DC=galmetra,DC=test", "CN=Bob Jones,OU=Sales,DC=galmetra,DC=test", "CN=Carol White,OU=Engineering,DC=galmetra,DC=test", "CN=David Brown,OU=Engineering,DC=galmetra,DC=test" };
			Configuration.onlyAddActiveUsers = true;
			// With only active users asked for, the fourth seed entry is left out and the other
			// three are imported.
			Assert.Equal(new[] { true, true, true, false }, seed.Select(importUsers().ContainsKey));

			Configuration.onlyAddActiveUsers = false;
			Dictionary<string, LdapUsersDs.LdapUsersRow> users = importUsers();
			Assert.Equal(new[] { true, true, true, true }, seed.Select(users.ContainsKey));
			LdapUsersDs.LdapUsersRow anna = users[seed[0]];
			Assert.Equal(new[] { "Anna", "Smith", "M", "Galmetra Ltd", "Sales", "Sales Manager", "1001", "1001", "+44 7700 900101", "London", "Greater London", "1 High Street", "London HQ", "http://galmetra.test/anna", "anna.smith@galmetra.test" },
				new[] { anna.givenName, anna.sn, anna.initials, anna.company, anna.department, anna.title, anna.telephoneNumber, anna.ipPhone, anna.mobile, anna.city, anna.st, anna.streetAddress, anna.physicalDeliveryOfficeName, anna.wWWHomePage, anna.mail });
			// Keypad digits, last letter first: Anna 2662, Smith 48467, London (the filter column l) 663665.
			Assert.Equal(new[] { 2662, 48467, 663665 }, new[] { anna.firstNameCode, anna.lastNameCode, anna.filterCode });
			// After the full import, the source's userCount must equal the four seed entries.
			Assert.Equal(4, DBTools.executeScalar(Configuration.connectionString, "select userCount from DataSources where dataSource_guid = @id", new SqlParameter("@id", source.dataSource_guid)));

			// The photos as the web directory shows them: Anna's jpegPhoto as the seed holds it, Bob's thumbnailPhoto.
			string contentType;
			// The first base64 jpegPhoto value in the seed LDIF, decoded, is what the photo page
			// must return byte for byte.
			byte[] seedPhoto = Convert.FromBase64String(Regex.Match(File.ReadAllText(Path.Combine(Site.Root, "stubs/Ldap/seed.ldif")), "jpegPhoto:: (\\S+)").Groups[1].Value);
			Assert.Equal(seedPhoto, Site.get("DisplayPhoto.aspx?dn=" + anna.user_guid, out contentType));
			Assert.Equal("image/jpeg", contentType);
			// The second seed user's photo comes from the thumbnailPhoto column, and no content
			// type is asserted for it.
			Assert.Equal(users[seed[1]].thumbnailPhoto, Site.get("DisplayPhoto.aspx?dn=" + users[seed[1]].user_guid, out contentType));
		}

		[Fact]
		public void UserDeletedFromTheDirectoryIsRemovedByTheNextImport()
		{
			addTemporaryUser();
			Assert.Equal("3001", importUsers()[temporaryDn].telephoneNumber);
			ldap("ldapdelete", "\"" + temporaryDn + "\"", "");
			// The import removes the row once the entry is gone from the directory.
			Assert.False(importUsers().ContainsKey(temporaryDn));
		}
	}
}
