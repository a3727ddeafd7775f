/*
 * Drives the running web site over HTTP, the way a browser would, and checks its admin pages, its
 * web directory and the tenant and custom-directory data classes against the site's database.
 * Browser keeps one cookie container per instance, so a new Browser always starts signed out. Its
 * post rebuilds the form from the HTML that the last get or post stored, so a page must be fetched
 * before its form can be posted. The tests change static Configuration values and database rows
 * that every test shares, and put them back or delete them in finally blocks so that a failed
 * assert leaves nothing behind for later tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using App_Galmetra;
using App_Galmetra.DataModel;
using Shared.DB;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Plays a browser against the site: keeps its cookies, follows redirects, and posts a page's
	/// form back with its fields as a browser would, plus the event that a click raises.
	/// </summary>
	class Browser
	{
		/// <summary>
		/// Every request of this instance uses this container, so the session cookie set at sign-in
		/// goes with every later get and post. HttpWebRequest follows redirects by default, so a
		/// post that redirects returns the page it lands on.
		/// </summary>
		CookieContainer cookies = new CookieContainer();
		/// <summary>
		/// Holds the body of the last response. post reads the form from it and name looks control
		/// names up in it, so both always see whichever page was fetched last.
		/// </summary>
		public string html;

		public string get(string page)
		{
			return send(page, null);
		}

		/// <summary>
		/// Posts the current page's form to page. target (a control id) and argument are the event;
		/// each field is "id=value" (the value replaces the form's), or "id" to leave it out.
		/// </summary>
		public string post(string page, string target, string argument, params string[] fields)
		{
			// Keyed by field name, so a later input, select or field with the same name replaces
			// an earlier one and only one value per name is posted.
			Dictionary<string, string> form = new Dictionary<string, string>();
			// Reads only tags written as '<input ' with double-quoted attributes. Submit and file
			// inputs are never sent, so a clicked button must be added through fields. A checkbox
			// is sent only when its tag has checked=, just as a browser sends only ticked boxes.
			foreach (Match tag in Regex.Matches(html, "<input [^>]*>"))
			{
				string type = attribute(tag.Value, "type"), name = attribute(tag.Value, "name");
				if (name != null && type != "submit" && type != "file" && (type != "checkbox" || tag.Value.Contains("checked=")))
				{
					// A ticked checkbox without a value posts "on", as browsers do. Any other
					// input without a value posts an empty string.
					form[name] = attribute(tag.Value, "value") ?? (type == "checkbox" ? "on" : "");
				}
			}
			// The name attribute must come right after '<select '. Without a selected option, a
			// single select posts its first option, as a browser does, while a multiple select
			// with none is left out. For a multiple select, only the first selected option is ever
			// posted.
			foreach (Match select in Regex.Matches(html, "<select name=\"([^\"]*)\"([^>]*)>(.*?)</select>", RegexOptions.Singleline))
			{
				Match option = Regex.Match(select.Groups[3].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
				if (!option.Success && !select.Groups[2].Value.Contains("multiple"))
				{
					option = Regex.Match(select.Groups[3].Value, "<option value=\"([^\"]*)\"");
				}
				if (option.Success)
				{
					form[HttpUtility.HtmlDecode(select.Groups[1].Value)] = HttpUtility.HtmlDecode(option.Groups[1].Value);
				}
			}
			// These are the hidden fields that the page's postback script fills in. The target id
			// is turned into the control's full name so that the page can find the control that
			// raised the event. Without a target, an empty string is sent and no control event is
			// raised.
			form["__EVENTTARGET"] = target == null ? "" : name(target);
			form["__EVENTARGUMENT"] = argument ?? "";
			// Each field first removes the entry under the control's full name, so "id" alone
			// drops it and "id=value" replaces it. For example, "predictiveCheckBox" unticks a box
			// that the page showed as checked, and "predictiveCheckBox=on" ticks it.
			foreach (string field in fields)
			{
				int equals = field.IndexOf('=');
				form.Remove(name(equals < 0 ? field : field.Substring(0, equals)));
				if (equals >= 0)
				{
					form[name(field.Substring(0, equals))] = field.Substring(equals + 1);
				}
			}
			StringBuilder body = new StringBuilder();
			foreach (KeyValuePair<string, string> field in form)
			{
				// Both key and value are percent-escaped, so the body is plain ASCII whatever the
				// text is.
				body.Append(Uri.EscapeDataString(field.Key) + "=" + Uri.EscapeDataString(field.Value) + "&");
			}
			return send(page, body.ToString());
		}

		/// <summary>
		/// The full name (UniqueID) of the control with this id on the current page.
		/// </summary>
		string name(string id)
		{
			// Matches the id inside a name attribute or inside a __doPostBack call with
			// HTML-encoded quotes, after any number of "word$" parent prefixes. For example, id
			// saveButton on a page with name="ctl00$main$saveButton" gives
			// "ctl00$main$saveButton". The lookahead needs a quote right after the id, so a longer
			// name that only starts with the id does not match. The first match wins, and without
			// one the id is returned as given.
			Match match = Regex.Match(html, "(?<=name=\"|__doPostBack\\(&#39;)(?:\\w+\\$)*" + Regex.Escape(id) + "(?=\"|&#39;)");
			return match.Success ? match.Value : id;
		}

		static string attribute(string tag, string name)
		{
			// Needs a space before the attribute and a double-quoted value, so a single-quoted or
			// unquoted attribute reads as missing (null). The value found is HTML-decoded.
			Match match = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
			return match.Success ? HttpUtility.HtmlDecode(match.Groups[1].Value) : null;
		}

		string send(string page, string form)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Site.BaseUrl + page);
			request.CookieContainer = cookies;
			if (form != null)
			{
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				// Disposing the writer closes the request stream, which must happen before
				// GetResponse sends the request.
				using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
				{
					writer.Write(form);
				}
			}
			// GetResponse throws a WebException for an error status, so a page that fails ends the
			// calling test at this point. The body is stored in html before it is returned.
			using (WebResponse response = request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				return html = reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Signs in on Login.aspx.
		/// </summary>
		public string signIn(string userName, string password)
		{
			get("Login.aspx");
			// The get loads the login form so that post can copy its hidden fields. "submit=Sign
			// in" adds the button that a click would send, because post leaves submit inputs out.
			return post("Login.aspx", null, null, "userName=" + userName, "password=" + password, "submit=Sign in");
		}
	}

	/// <summary>
	/// The admin pages and the web directory used as a browser uses them, and the tenant and custom
	/// directory jobs through the classes that those pages call behind their licence check.
	/// </summary>
	public class AdminPageTests
	{
		/// <summary>
		/// The administrator's password that scripts/start-site seeds.
		/// </summary>
		internal static readonly string adminPassword = Environment.GetEnvironmentVariable("ADMIN_PASSWORD") ?? "admin";
		/// <summary>
		/// The text by which the tests recognise the licence error on a page.
		/// </summary>
		const string LicenceError = "MeldaLor.license";

		/// <summary>
		/// xUnit builds a new instance for every test, so these two settings are set again before
		/// each test runs.
		/// </summary>
		public AdminPageTests()
		{
			Configuration.refreshCMDataHours = 1000;
			Configuration.refreshUsersHours = 1000;
		}

		[Fact]
		public void SignInShowsThePagesWithTheLicenceErrorAndSignOutEndsIt()
		{
			Browser browser = new Browser();
			// The wrong password is the right one with "wrong" in front, so it always differs from
			// the right one.
			Assert.Contains("Invalid password.", browser.signIn(Configuration.cmNtAdminUser, "wrong" + adminPassword));
			Assert.Contains("<h3>Custom Directories</h3>", browser.signIn(Configuration.cmNtAdminUser, adminPassword));
			Assert.Contains(LicenceError, browser.html);
			Assert.Contains(LicenceError, browser.get("Tenants.aspx"));
			Assert.Contains(LicenceError, browser.get("Services.aspx"));
			// The same browser that signed out no longer gets the Tenants heading, which shows
			// that the session has ended.
			Assert.Contains("Sign in", browser.get("Logoff.aspx"));
			Assert.DoesNotContain("<h3>Tenants</h3>", browser.get("Tenants.aspx"));
		}

		[Fact]
		public void ServicesStoresTheChangedSettings()
		{
			// Saves the three settings that the posts change, so that finally can restore them for
			// the other tests.
			string label = Configuration.officePhoneLabel;
			bool predictive = Configuration.usePredictiveDirectory;
			Shared.Logging.LogSeverity severity = Configuration.siteLogSeverity;
			try
			{
				Browser browser = new Browser();
				browser.signIn(Configuration.cmNtAdminUser, adminPassword);
				browser.get("Services.aspx");
				// Toggles the box from whatever it was. When predictive is set, the field is left
				// out so the box posts unticked; otherwise the box is posted ticked. The next
				// assert expects the opposite of the saved value.
				browser.post("Services.aspx", "saveButton", null, "officeLabel=Desk", predictive ? "predictiveCheckBox" : "predictiveCheckBox=on");
				Assert.Equal("Desk", Configuration.officePhoneLabel);
				Assert.Equal(!predictive, Configuration.usePredictiveDirectory);
				// The list itself is the event target, so the post raises the list's change event
				// and no button is clicked.
				browser.post("Services.aspx", "webSiteMinErrorLevel", null, "webSiteMinErrorLevel=Warning");
				Assert.Equal(Shared.Logging.LogSeverity.Warning, Configuration.siteLogSeverity);
				// Change with both password boxes left empty keeps the password.
				Assert.Contains("Type the new password", browser.post("Services.aspx", "updateTextButton", null, "newPassword=", "newPassword2="));
				// A new Browser has no session, so signing in with the unchanged password proves
				// that empty password boxes did not change it.
				Assert.Contains("<h3>Custom Directories</h3>", new Browser().signIn(Configuration.cmNtAdminUser, adminPassword));
			}
			finally
			{
				Configuration.officePhoneLabel = label;
				Configuration.usePredictiveDirectory = predictive;
				Configuration.siteLogSeverity = severity;
			}
		}

		[Fact]
		public void SupportShowsTheLicenceErrorAndTheSettingsWithPasswordsMasked()
		{
			string axlPassword = Configuration.cmAdminPassword;
			// Sets a known password so the test can check that the page never shows it, only the
			// mask.
			Configuration.cmAdminPassword = "axl-secret";
			try
			{
				Browser browser = new Browser();
				browser.signIn(Configuration.cmNtAdminUser, adminPassword);
				string page = browser.get("Support.aspx");
				Assert.Contains(LicenceError, page);
				// Whitespace and link tags are stripped first, so a setting's name cell and value
				// cell compare as adjacent text whatever the page's layout.
				Assert.Matches("sqlInstanceName</td><td>MeldaLorEnt<", Regex.Replace(page, "\\s|<a[^>]*>|</a>", ""));
				Assert.Matches("cmAdminPassword</td><td>\\*\\*\\*\\*\\*<", Regex.Replace(page, "\\s|<a[^>]*>|</a>", ""));
				Assert.DoesNotContain("axl-secret", page);
			}
			finally
			{
				Configuration.cmAdminPassword = axlPassword;
			}
		}

		[Fact]
		public void TroubleshootingReportIsUploadedWithLogsLicenceAndBackupAndMailed()
		{
			// A licence that the check refuses but that names the customer.
			string licence = Path.Combine(Configuration.path, "MeldaLor.license"), smtp = Configuration.smptServer, mark = Guid.NewGuid().ToString();
			File.WriteAllText(licence, "<license applicationName=\"App-Galmetra\" authenticationKey=\"1 2 3 4 5 6 7 8\"><parameter label=\"Customer name\" name=\"customerName\" value=\"Galmetra Test\"/>" +
				"<parameter label=\"Maintenance end date\" name=\"maintenanceEndDate\" value=\"1/31/2027\"/></license>");
			// Points mail at a local test SMTP server. Its messages are read back from
			// .run/mail/new further down.
			Configuration.smptServer = "127.0.0.1:2525";
			try
			{
				Browser browser = new Browser();
				browser.signIn(Configuration.cmNtAdminUser, adminPassword);
				browser.get("Support.aspx");
				// dbBackupCheckBox=on asks for the database backup, which the zip must then
				// contain.
				Assert.Contains("The report has been sent to MeldaLor Support.", browser.post("Support.aspx", "prepareReportButton", null, "report=" + mark, "email=admin@galmetra.test", "phoneNumber=555 0100", "dbBackupCheckBox=on"));
				// Takes the newest zip whose name ends with the customer name from the licence.
				// Last throws when the folder holds no such zip.
				string zip = new DirectoryInfo(Path.Combine(Site.Root, ".run/ftp")).GetFiles("*Galmetra Test.zip").OrderBy(file => file.LastWriteTime).Last().FullName;
				using (ZipArchive archive = ZipFile.OpenRead(zip))
				{
					// Backslashes are turned into slashes before the file name is taken, names
					// starting with '[' are skipped, and the rest are sorted ordinally, so exactly
					// these four files must be left.
					Assert.Equal(new[] { "App-Galmetra.bak", "Log.txt", "MeldaLor.license", "reportDescription.txt" }, archive.Entries.Select(entry => Path.GetFileName(entry.FullName.Replace('\\', '/'))).Where(name => !name.StartsWith("[")).OrderBy(name => name, StringComparer.Ordinal));
					using (StreamReader description = new StreamReader(archive.Entries.Single(entry => entry.FullName.EndsWith("reportDescription.txt")).Open()))
					{
						Assert.Contains(mark, description.ReadToEnd());
					}
				}
				// Single fails when the mark is in no mail or in more than one.
				string mail = new DirectoryInfo(Path.Combine(Site.Root, ".run/mail/new")).GetFiles().Select(file => File.ReadAllText(file.FullName)).Single(text => text.Contains(mark));
				Assert.Contains("To: " + Configuration.reportEmail, mail);
			}
			finally
			{
				File.Delete(licence);
				Configuration.smptServer = smtp;
			}
		}

		[Fact]
		public void PostInstallLinksReachTheirServers()
		{
			Browser browser = new Browser();
			browser.signIn(Configuration.cmNtAdminUser, adminPassword);
			MatchCollection links = Regex.Matches(browser.get("Post-Install.aspx"), "<li><a href=\"([^\"]*)\"");
			// The page must list exactly four links, and the first must point at the admin pages
			// of the expected server.
			Assert.Equal(4, links.Count);
			Assert.StartsWith("https://127.0.0.1:8443/ccmadmin/", links[0].Groups[1].Value);
			foreach (Match link in links)
			{
				// An answer of the server, whatever its status, and not a refused connection.
				WebException error = Record.Exception(() => new WebClient().DownloadData(HttpUtility.HtmlDecode(link.Groups[1].Value))) as WebException;
				// A WebException that carries a Response means the server answered with an error
				// status, which passes. One without a Response, such as a refused connection,
				// fails and names the link.
				Assert.True(error == null || error.Response != null, link.Groups[1].Value);
			}
		}

		[Fact]
		public void WebDirectoryListsUsersShowsDetailsAndPhotoAndRewritesNumbersForAnotherCluster()
		{
			// Two users: one with a photo and one with none. The photo is a few bytes that
			// DisplayPhoto must return unchanged.
			Guid withPhoto = Guid.NewGuid(), without = Guid.NewGuid();
			byte[] photo = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 };
			// Both users get data source Guid.Empty, cluster 1 and city LON, the site code that
			// the later cross-cluster check matches.
			string insert = "insert into LdapUsers (user_guid, dataSource_guid, updateTime, givenName, sn, telephoneNumber, department, city, clusterNumber, jpegPhoto) values (@user_guid, @source, getdate(), @givenName, @sn, @phone, 'Sales', 'LON', 1, @photo)";
			DBTools.executeNonQuery(Configuration.connectionString, insert, new SqlParameter("@user_guid", withPhoto), new SqlParameter("@source", Guid.Empty),
				new SqlParameter("@givenName", "Ada"), new SqlParameter("@sn", "Aabye"), new SqlParameter("@phone", "+44 20 7946 0123"), new SqlParameter("@photo", photo));
			DBTools.executeNonQuery(Configuration.connectionString, insert, new SqlParameter("@user_guid", without), new SqlParameter("@source", Guid.Empty),
				new SqlParameter("@givenName", "Bo"), new SqlParameter("@sn", "Aablad"), new SqlParameter("@phone", "555"), new SqlParameter("@photo", SqlBinary.Null));
			string filterColumn = Configuration.filterColumn;
			try
			{
				Browser browser = new Browser();
				// The directory page is fetched without signing in, and it shows the licence error
				// as well.
				Assert.Contains("Aablad", browser.get("DirectoryBrowser.aspx"));
				Assert.Contains("Aabye", browser.html);
				Assert.Contains(LicenceError, browser.html);
				// Posts Grid1 with "select:" and the user's GUID as the argument, as clicking that
				// user's row would.
				string details = browser.post("DirectoryBrowser.aspx", "Grid1", "select:" + withPhoto);
				Assert.Contains("Aabye, Ada", details);
				Assert.Contains("+44 20 7946 0123", details);
				Assert.Contains("src=\"DisplayPhoto.aspx?dn=" + withPhoto + "\"", details);
				// WebClient sends no cookies, so the photo is served without a session and must
				// equal the stored bytes.
				Assert.Equal(photo, new WebClient().DownloadData(Site.BaseUrl + "DisplayPhoto.aspx?dn=" + withPhoto));
				Assert.Contains("src=\"UserImages/noImage.png\"", browser.post("DirectoryBrowser.aspx", "Grid1", "select:" + without));

				// Cluster 2 dials cluster 1's office numbers as the site prefix and the last 4 digits.
				CUCMSiteDetailsDb.insertCUCMSiteDetails("", "", "", "LON", "", "", "77", 1, 8, Guid.Empty, "London");
				// With city as the filter column, a user's city LON links them to the site row
				// inserted just above with site code LON.
				Configuration.filterColumn = "city";
				Configuration.useCrossClusterPrefixing1 = true;
				Configuration.reduceDigits1 = 4;
				// For cluster 2, "+44 20 7946 0123" keeps its last 4 digits, 0123, behind the site
				// prefix 77, giving 770123. Cluster 1 sees the number unchanged.
				Assert.Contains("770123", browser.get("DirectoryOnlyBrowser.aspx?clusterNumber=2"));
				Assert.Contains("+44 20 7946 0123", browser.get("DirectoryOnlyBrowser.aspx?clusterNumber=1"));

				// Without a filter column there is no site code: the office prefix alone is added.
				Configuration.filterColumn = Configuration.NO_OTHER_FILTER;
				Configuration.useCrossClusterPrefixing1 = false;
				Configuration.reduceDigits1 = 0;
				Configuration.officePhoneTransformPattern = "9";
				// Bo's number 555, with the office pattern 9 in front, becomes 9555.
				Assert.Contains("9555", browser.get("DirectoryOnlyBrowser.aspx?clusterNumber=2"));
			}
			finally
			{
				Configuration.filterColumn = filterColumn;
				Configuration.useCrossClusterPrefixing1 = false;
				Configuration.reduceDigits1 = 0;
				Configuration.officePhoneTransformPattern = "";
				// Removes the site row by its code and both users, so that they do not show up in
				// later directory tests.
				DBTools.executeNonQuery(Configuration.connectionString, "delete from CUCMSiteDetails where siteCode = 'LON'; delete from LdapUsers where user_guid in (@a, @b)",
					new SqlParameter("@a", withPhoto), new SqlParameter("@b", without));
			}
		}

		[Fact]
		public void TenantIsCreatedRenamedGivenUsersSitesAndLoginAndDeleted()
		{
			// The GUID makes the name unique for each run. finally deletes by this name followed
			// by '%', so it covers both the first name and the renamed one.
			string name = "Tenant " + Guid.NewGuid().ToString("N");
			Guid user = Guid.NewGuid(), site = Guid.NewGuid();
			DBTools.executeNonQuery(Configuration.connectionString, "insert into LdapUsers (user_guid, dataSource_guid, updateTime, givenName, sn) values (@user_guid, @user_guid, getdate(), 'Tess', 'Tenant')",
				new SqlParameter("@user_guid", user));
			// The device pool stands as the site that is mapped to the tenant below.
			DevicePoolDb.insert(site, "Pool " + name, 1);
			try
			{
				int tenant = TenantDb.add(name, false, "", "");
				TenantDb.update(tenant, name + " renamed", false, "", "");
				Assert.Equal(tenant, TenantDb.getTenants(new SqlParameter("@name", name + " renamed"))[0].id);

				TenantUserMapDb.insert(tenant, user.ToString());
				TenantSiteMapDb.insert(tenant, site);
				// Only rows with isSelected = 1 count as mapped, so the same query gives 1 after
				// insert and 0 after delete.
				Assert.Equal(1, TenantUserMapDb.getTenantUsers(tenant).Select("userID = '" + user + "' and isSelected = 1").Length);
				Assert.Equal(1, TenantSiteMapDb.getTenantSites(tenant).Select("pkid = '" + site + "' and isSelected = 1").Length);
				TenantUserMapDb.delete(tenant, user.ToString());
				TenantSiteMapDb.delete(tenant, site);
				Assert.Equal(0, TenantUserMapDb.getTenantUsers(tenant).Select("userID = '" + user + "' and isSelected = 1").Length);
				Assert.Equal(0, TenantSiteMapDb.getTenantSites(tenant).Select("pkid = '" + site + "' and isSelected = 1").Length);

				// The tenant's login signs in on the web site, as a user without the admin pages.
				SecurityDb.updateTenantUser(name, FormsAuthentication.HashPasswordForStoringInConfigFile("tenant-pw", "SHA1"), tenant);
				// A name already taken is refused, and the tenant keeps its login.
				Assert.Throws<Exception>(() => SecurityDb.updateTenantUser(Configuration.cmNtAdminUser, "", tenant));
				Browser browser = new Browser();
				Assert.Contains("<h3>Custom Directories</h3>", browser.signIn(name, "tenant-pw"));
				Assert.DoesNotContain("<h3>Tenants</h3>", browser.get("Tenants.aspx"));

				TenantDb.delete(tenant);
				Assert.Equal(0, TenantDb.getTenants(new SqlParameter("@name", name + " renamed")).Count);
				// Deleting the tenant also removes its login, so the tenant name no longer finds a
				// user.
				Assert.Equal(0, SecurityDb.getUsers(new SqlParameter("@userName", name)).Count);
			}
			finally
			{
				foreach (TenantDs.TenantRow left in TenantDb.getTenants(new SqlParameter("@name", name + "%")))
				{
					TenantDb.delete(left.id);
				}
				DevicePoolDb.delete(site.ToString());
				DBTools.executeNonQuery(Configuration.connectionString, "delete from LdapUsers where user_guid = @user_guid", new SqlParameter("@user_guid", user));
			}
		}

		[Fact]
		public void CustomDirectoryIsCreatedRenamedGivenFieldsEntriesAndSitesAndDeleted()
		{
			// Sets up a tenant with one device pool mapped to it as a site. finally deletes both
			// of them.
			int tenant = TenantDb.add("Directories " + Guid.NewGuid().ToString("N"), false, "", "");
			Guid site = Guid.NewGuid();
			DevicePoolDb.insert(site, "Pool " + tenant, 1);
			TenantSiteMapDb.insert(tenant, site);
			try
			{
				int directory = DirectoryDb.add("Reception", tenant);
				DirectoryDb.rename(directory, "Front desk");
				Assert.Equal("Front desk", DirectoryDb.getDirectories(new SqlParameter("@tenantFk", tenant))[0].name);

				DirectoryFieldDs.DirectoryFieldDataTable fields = DirectoryFieldDb.getDirectoryFields(new SqlParameter("@directoryID", directory));
				// A new directory starts with 7 fields. Fields 1 and 2 are then named Name and
				// Phone for the entries below.
				Assert.Equal(7, fields.Count);
				DirectoryFieldDb.update((int)fields.Select("fieldNumber = 1")[0]["id"], directory, "Name", 0, 1, 1);
				DirectoryFieldDb.update((int)fields.Select("fieldNumber = 2")[0]["id"], directory, "Phone", 1, 2, 0);

				// An entry's first search code is the name typed on the keypad, reversed: "Bob" is 262.
				DirectoryRowDs.DirectoryRowRow row = new DirectoryRowDs().DirectoryRow.NewDirectoryRowRow();
				row.directoryID = directory;
				row.field1 = "Bob";
				row.field2 = "1000";
				DirectoryRowDb.insert(Utils.calculateCustomCodes(row, directory));
				// Reads the entry back from the database, so the stored code is checked, not the
				// one in memory.
				row = DirectoryRowDb.getDirectoryRows(new SqlParameter("@directoryID", directory))[0];
				Assert.Equal(262, row.firstSearchCode);
				row.field1 = "Ann";
				DirectoryRowDb.update(Utils.calculateCustomCodes(row, directory));
				// "Ann" is 2, 6, 6 on the keypad, which is 266, and reversed gives 662. "Bob"
				// gives 262 both ways.
				Assert.Equal(662, DirectoryRowDb.getDirectoryRows(new SqlParameter("@directoryID", directory))[0].firstSearchCode);

				DirectorySiteMapDb.insert(directory, site);
				Assert.Equal(1, DirectorySiteMapDb.getDirectorySites(directory).Select("pkid = '" + site + "' and isSelected = 1").Length);
				DirectorySiteMapDb.delete(directory, site);
				Assert.Equal(0, DirectorySiteMapDb.getDirectorySites(directory).Select("isSelected = 1").Length);

				// Deleting the directory also removes its fields and entries, as the next two
				// asserts check.
				DirectoryDb.delete(directory);
				Assert.Equal(0, DirectoryFieldDb.getDirectoryFields(new SqlParameter("@directoryID", directory)).Count);
				Assert.Equal(0, DirectoryRowDb.getDirectoryRows(new SqlParameter("@directoryID", directory)).Count);
			}
			finally
			{
				TenantDb.delete(tenant);
				DevicePoolDb.delete(site.ToString());
			}
		}
	}
}
