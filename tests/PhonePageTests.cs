/*
 * Drives the product's phone pages over HTTP the way a desk phone does, and checks the XML
 * objects, PNG images and redirects they return. xUnit makes one instance per test, so each test
 * gets its own letter-only tag, device name and device row, which the constructor inserts. addUser
 * and addDirectory insert data through the product's Db classes and record the keys so that
 * Dispose can delete everything afterwards. Expected links come from the pages' own getUrl
 * builders and pass through plain, so expected and returned URLs are compared in the same
 * unescaped form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
using App_Galmetra;
using App_Galmetra.DataModel;
using Shared.DB;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The phone pages called over HTTP as a Cisco phone calls them, on users, a device and
	/// directories that each test inserts through the product's Db classes and removes again.
	/// </summary>
	public class PhonePageTests : IDisposable
	{
		/// <summary>
		/// Only the host and port of the site address; the getUrl builders take it and return
		/// absolute links that start with Site.BaseUrl.
		/// </summary>
		static readonly string Host = new Uri(Site.BaseUrl).Authority;
		// Letters only, so that names typed on the keypad match none but this test's users.
		readonly string unique = "Q" + new string(Guid.NewGuid().ToByteArray().Take(6).Select(b => (char)('a' + b % 26)).ToArray());
		/// <summary>
		/// "SEP" followed by twelve upper-case hex digits from a new GUID, so that each test
		/// instance has a device name of its own; the pages receive it as the name parameter.
		/// </summary>
		readonly string device = "SEP" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
		/// <summary>
		/// Primary key of the device row, which Dispose deletes by.
		/// </summary>
		readonly Guid devicePkid = Guid.NewGuid();
		/// <summary>
		/// Keys of every user that addUser inserted, deleted together by Dispose.
		/// </summary>
		readonly List<Guid> users = new List<Guid>();
		/// <summary>
		/// IDs of the directories that addDirectory created, deleted one by one by Dispose.
		/// </summary>
		readonly List<int> directories = new List<int>();

		/// <summary>
		/// Runs before every test, because xUnit builds a new instance for each test method, so the
		/// settings are set again each time.
		/// </summary>
		public PhonePageTests()
		{
			// The tests own these settings: 1000 hours disables the refreshes that the pages would
			// start and that would replace the inserted users.
			Configuration.refreshCMDataHours = 1000;
			Configuration.refreshUsersHours = 1000;
			// A 7965 (model 436) shows PNG images on a 298 x 156 area.
			DeviceDb.insertDeviceData(devicePkid, device, "test phone", "436", Guid.Empty, Guid.Empty, 1);
		}

		/// <summary>
		/// Removes what the test inserted: the device, then all recorded users, then each
		/// directory.
		/// </summary>
		public void Dispose()
		{
			DeviceDb.delete(devicePkid.ToString());
			// The user delete runs only when at least one user was added, so it is never given an
			// empty list.
			if (users.Count > 0)
			{
				// The keys go in as one comma-separated list of GUIDs, each in single quotes.
				LdapUsersDb.delete(string.Join(",", users.Select(u => "'" + u + "'")));
			}
			directories.ForEach(DirectoryDb.delete);
		}

		/// <summary>
		/// Builds a typed LdapUsers row outside any table, fills it, computes its codes, inserts it
		/// and records its key for Dispose.
		/// </summary>
		Guid addUser(string givenName, string sn, string office, string mobile, byte[] photo = null)
		{
			LdapUsersDs.LdapUsersRow user = new LdapUsersDs().LdapUsers.NewLdapUsersRow();
			// Every string column starts as an empty string, so that columns not set below do not
			// hold null.
			foreach (DataColumn column in user.Table.Columns)
			{
				if (column.DataType == typeof(string))
				{
					user[column] = "";
				}
			}
			user.user_guid = Guid.NewGuid();
			user.dataSource_guid = Guid.Empty;
			user.updateTime = DateTime.Now;
			user.clusterNumber = 1;
			user["givenName"] = givenName;
			user["sn"] = sn;
			user["cn"] = givenName + " " + sn;
			user["company"] = "Acme";
			user["telephoneNumber"] = office;
			user["mobile"] = mobile;
			// Without a photo, jpegPhoto keeps the row's default.
			if (photo != null)
			{
				user.jpegPhoto = photo;
			}
			// Runs after the names and numbers are set and before the insert, so the stored row
			// carries codes computed from the filled values.
			Utils.calculateUserCodesLdapNew(user, "");
			LdapUsersDb.insertUserLdap(user);
			users.Add(user.user_guid);
			return user.user_guid;
		}

		/// <summary>
		/// A directory whose field 1 is the listed and searched name, field 2 "Office" and field 3
		/// "Mobile" its numbers; each row is given as "name|office|mobile".
		/// </summary>
		int addDirectory(string name, out int[] rowIDs, params string[] rows)
		{
			// The id is recorded at once, so Dispose removes the directory even if a later step
			// throws.
			int id = DirectoryDb.add(name, 0);
			directories.Add(id);
			// Field rows of the new directory; field(n) picks the one whose fieldNumber is n and
			// returns its id, throwing when there is none.
			DataTable fields = DirectoryFieldDb.getDirectoryFields(new SqlParameter("@directoryID", id));
			Func<int, int> field = number => (int)fields.Select("fieldNumber = " + number)[0]["id"];
			DirectoryFieldDb.update(field(1), id, "Name", DirectoryFieldDb.FIELD_TYPE_TEXT, DirectoryFieldDb.DIRECTORY_LIST_ROLE_ENTRY_NAME, DirectoryFieldDb.SEARCH_FIELD_ROLE_SEARCH_FIELD_1);
			DirectoryFieldDb.update(field(2), id, "Office", DirectoryFieldDb.FIELD_TYPE_NUMBER, DirectoryFieldDb.DIRECTORY_LIST_ROLE_PHONE_NUMBER1, 0);
			DirectoryFieldDb.update(field(3), id, "Mobile", DirectoryFieldDb.FIELD_TYPE_NUMBER, DirectoryFieldDb.DIRECTORY_LIST_ROLE_PHONE_NUMBER2, 0);
			// Each row string is split on '|' and must have three parts, even empty ones:
			// "Reception|100|" gives "Reception", "100" and "". The codes are filled in before the
			// insert, and the IDs that come back keep the order of rows.
			rowIDs = rows.Select(values =>
			{
				DirectoryRowDs.DirectoryRowRow row = new DirectoryRowDs().DirectoryRow.NewDirectoryRowRow();
				string[] parts = values.Split('|');
				row.directoryID = id;
				row.field1 = parts[0];
				row.field2 = parts[1];
				row.field3 = parts[2];
				return DirectoryRowDb.insert(Utils.calculateCustomCodes(row, id));
			}).ToArray();
			return id;
		}

		/// <summary>
		/// A URL as the phone reads it from XML, where the builders write "&amp;amp;" for "&amp;".
		/// </summary>
		static string plain(string url)
		{
			return url.Replace("&amp;", "&");
		}

		/// <summary>
		/// GETs a URL as the phone does.
		/// </summary>
		static byte[] fetch(string url, out string contentType)
		{
			// Every link a page hands out must point at the site under test; what follows the base
			// is the path that Site.get requests.
			url = plain(url);
			Assert.StartsWith(Site.BaseUrl, url);
			return Site.get(url.Substring(Site.BaseUrl.Length), out contentType);
		}

		/// <summary>
		/// The first XML object of the answer (after an error the page may append a second one).
		/// </summary>
		static XmlElement xml(string url)
		{
			string contentType;
			XmlDocument document = new XmlDocument();
			// Wrapping the body in <r> lets it parse even when an error answer holds two top-level
			// objects, which LoadXml would reject on its own.
			document.LoadXml("<r>" + Encoding.UTF8.GetString(fetch(url, out contentType)) + "</r>");
			return (XmlElement)document.DocumentElement.FirstChild;
		}

		static Bitmap png(string url)
		{
			string contentType;
			byte[] body = fetch(url, out contentType);
			Assert.Equal("image/png", contentType);
			// Besides the content type, the body must begin with the PNG signature bytes before it
			// is decoded.
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, body.Take(4));
			return new Bitmap(new MemoryStream(body));
		}

		/// <summary>
		/// The target of the 302 that the page answers with.
		/// </summary>
		static string redirect(string url)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(plain(url));
			// With redirects off, the response is the 302 itself, so its Location header can be
			// read.
			request.AllowAutoRedirect = false;
			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			{
				Assert.Equal(HttpStatusCode.Found, response.StatusCode);
				return response.Headers[HttpResponseHeader.Location];
			}
		}

		/// <summary>
		/// Inner text of each node that the XPath matches, in document order; an empty array when
		/// none match.
		/// </summary>
		static string[] texts(XmlElement root, string path)
		{
			return root.SelectNodes(path).Cast<XmlNode>().Select(n => n.InnerText).ToArray();
		}

		/// <summary>
		/// The user menu link as the search and keypad pages should produce it for this device; the
		/// tests compare it to returned links ignoring case.
		/// </summary>
		string userMenuUrl(Guid user)
		{
			return plain(UserMenu.getUrl(Host, user.ToString(), "", device));
		}

		[Fact]
		public void DirectoriesMenuListsCorporateAndCustomDirectoriesForTheDevice()
		{
			// The directory has no rows, yet it must still be listed by name.
			string name = unique + " Suppliers";
			int[] rowIDs;
			int id = addDirectory(name, out rowIDs);
			XmlElement menu = xml(AppGalmetraMenu.getUrl(Host) + "?name=" + device);
			Assert.Equal("CiscoIPPhoneMenu", menu.Name);
			Assert.Equal("Directories", menu["Title"].InnerText);
			XmlElement corporate = (XmlElement)menu.SelectSingleNode("MenuItem[Name='" + Configuration.corporateDirName + "']");
			// The corporate directory links to the service page with directory id 0, the custom
			// one with its own id.
			Assert.Equal(plain(AppGalmetraService.getUrl(Host, 0, device, "")), corporate["URL"].InnerText);
			XmlElement custom = (XmlElement)menu.SelectSingleNode("MenuItem[Name='" + name + "']");
			Assert.Equal(plain(AppGalmetraService.getUrl(Host, id, device, "")), custom["URL"].InnerText);
		}

		[Fact]
		public void PredictiveKeypadNarrowsByDigitsUntilOneUserLeadsToUserMenu()
		{
			Guid alpha = addUser("Ann", unique + "alpha", "4001", "");
			addUser("Bob", unique + "delta", "4002", "");
			addUser("Cy", unique + "echo", "4003", "");
			// The keys pressed for a name: its code read backwards (encodeT9 starts at the last letter).
			string typed = new string(Utils.encodeT9(unique).Reverse().ToArray());
			// keypad(filter) gives the predictive page URL for a string of keys; every other
			// argument stays fixed.
			Func<string, string> keypad = filter => AppGalmetraPredict.getUrl(Host, device, 0, filter, 1, "", 0, 0, "");

			// The typed keys match all three users, since every surname starts with the tag.
			XmlElement three = xml(keypad(typed));
			Assert.Equal("CiscoIPPhoneGraphicFileMenu", three.Name);
			Assert.StartsWith(unique, three["Title"].InnerText);
			Assert.Equal("3 users (site: ALL)", three["Prompt"].InnerText);
			Assert.Equal(Site.BaseUrl + "PhonePages/GetDirectoryMessage.aspx?model=436", three["URL"].InnerText);
			// The nine menu items each add one key, 1 to 9, to the current filter.
			Assert.Equal(Enumerable.Range(1, 9).Select(i => plain(keypad(typed)) + i), texts(three, "MenuItem/URL"));

			// Key 3 keeps delta and echo, whose next letters are on key 3, and drops alpha, whose
			// 'a' is on key 2.
			XmlElement two = xml(keypad(typed + "3"));
			Assert.Equal("2 users (site: ALL)", two["Prompt"].InnerText);
			// The submit soft key opens the plain list of the remaining users, each named
			// "surname, given " with a trailing space.
			XmlElement list = xml(two.SelectSingleNode("SoftKeyItem[Name='" + Configuration.submitSoftKeyLabel + "']/URL").InnerText);
			Assert.Equal(new[] { unique + "delta, Bob ", unique + "echo, Cy " }, texts(list, "MenuItem/Name"));

			// A filter that leaves one user answers with a redirect straight to that user's menu.
			Assert.Equal(userMenuUrl(alpha), redirect(keypad(typed + "2")), true);
		}

		[Fact]
		public void SearchListsMatchingUsersPageByPage()
		{
			int pageSize = Configuration.pageSize;
			// sn(i) appends two letters taken from i, e.g. i = 27 gives "bb", so surnames sort in
			// the order of i and the user at index pageSize is the only one on page 2.
			Func<int, string> sn = i => unique + (char)('a' + i / 26) + (char)('a' + i % 26);
			List<Guid> added = Enumerable.Range(0, pageSize + 1).Select(i => addUser("Page", sn(i), "5" + i, "")).ToList();

			// The search text is the tag, which only this test's users carry.
			XmlElement first = xml(AppGalmetra.getUrl(Host, "", unique, "", 1, 0, device, "", "", 0, 0, ""));
			Assert.Equal(Configuration.corporateDirName, first["Title"].InnerText);
			Assert.Equal("Page 1 of 2", first["Prompt"].InnerText);
			Assert.Equal(pageSize, first.SelectNodes("MenuItem").Count);
			Assert.Equal(sn(0) + ", Page", first["MenuItem"]["Name"].InnerText);
			Assert.Equal(userMenuUrl(added[0]), first["MenuItem"]["URL"].InnerText, true);
			string next = first.SelectSingleNode("SoftKeyItem[Name='Next Pg']/URL").InnerText;
			// Next Pg must repeat the same search with page 2.
			Assert.Equal(plain(AppGalmetra.getUrl(Host, "", unique, "", 2, 0, device, "", "", 0, 0, "")), next);

			XmlElement second = xml(next);
			Assert.Equal("Page 2 of 2", second["Prompt"].InnerText);
			Assert.Equal(new[] { sn(pageSize) + ", Page" }, texts(second, "MenuItem/Name"));
			// The last page offers a way back.
			Assert.NotNull(second.SelectSingleNode("SoftKeyItem[Name='Prev Pg']"));
		}

		[Fact]
		public void SearchMatchingOneUserLeadsToUserMenuWithItsNumbers()
		{
			Guid user = addUser("Olga", unique, "40-21", "(555) 0142");

			string target = redirect(AppGalmetra.getUrl(Host, "", unique, "", 1, 0, device, "", "", 0, 0, ""));
			Assert.Equal(userMenuUrl(user), target, true);
			XmlElement menu = xml(target);
			Assert.Equal("CiscoIPPhoneDirectory", menu.Name);
			Assert.Equal(unique + ", Olga ()", menu["Title"].InnerText);
			Assert.Equal(new[] { "Office", "Mobile" }, texts(menu, "DirectoryEntry/Name"));
			// Only digits are kept: "40-21" becomes "4021" and "(555) 0142" becomes "5550142".
			Assert.Equal(new[] { "4021", "5550142" }, texts(menu, "DirectoryEntry/Telephone"));
			// The Details soft key passes both cleaned numbers on to the contact card page.
			Assert.Equal(plain(GetContactCard.getContactCardURL(Host, user.ToString(), device, true, "4021", "5550142", "")),
				menu.SelectSingleNode("SoftKeyItem[Name='Details']/URL").InnerText, true);
		}

		[Fact]
		public void SearchWithinAnOuListsThatOusUsersOnly()
		{
			Guid sales = addUser("Sam", unique + "a", "4101", "");
			addUser("Sue", unique + "b", "4102", "");
			// Only Sam's dn places him in OU Sales; Sue keeps the value that addUser left.
			DBTools.executeNonQuery(Configuration.connectionString, "update LdapUsers set dn = @dn where user_guid = @user",
				new SqlParameter("@dn", "CN=Sam,OU=Sales,DC=galmetra,DC=test"), new SqlParameter("@user", sales));
			// Both settings are global, so they are saved here and restored in finally for the
			// tests that follow.
			string dataSourceType = Configuration.dataSourceType;
			bool siteCodeIsOU = Configuration.siteCodeIsOU;
			Configuration.dataSourceType = Configuration.DATASOURCE_TYPE_AD;
			Configuration.siteCodeIsOU = true;
			try
			{
				// With site "Sales" only Sam matches, so the search redirects straight to his
				// menu.
				Assert.Equal(userMenuUrl(sales), redirect(AppGalmetra.getUrl(Host, "", unique, "", 1, 0, device, "", "Sales", 0, 0, "")), true);
			}
			finally
			{
				Configuration.dataSourceType = dataSourceType;
				Configuration.siteCodeIsOU = siteCodeIsOU;
			}
		}

		[Fact]
		public void UserMenuShowsTheDetailsKeyWithTheLabelSavedOnTheSettingsPage()
		{
			string label = Configuration.detailsSoftKeyLabel;
			Guid user = addUser("Olga", unique, "4021", "");
			try
			{
				Browser browser = new Browser();
				browser.signIn(Configuration.cmNtAdminUser, AdminPageTests.adminPassword);
				browser.get("Services.aspx");
				// Posting the soft key form as an administrator saves "Info" as the label of the
				// details key; finally puts the old label back.
				browser.post("Services.aspx", "saveSoftKeysButton", null, "detailsSoftKeyText=Info");
				Assert.NotNull(xml(userMenuUrl(user)).SelectSingleNode("SoftKeyItem[Name='Info']"));
			}
			finally
			{
				Configuration.detailsSoftKeyLabel = label;
			}
		}

		[Fact]
		public void CustomDirectoryListsItsRowsAndOneRowsNumbers()
		{
			int[] rowIDs;
			// Reception has no mobile number.
			int id = addDirectory(unique + " Sites", out rowIDs, "Workshop|200|0170 55", "Reception|100|");

			XmlElement list = xml(AppGalmetra.getUrl(Host, "", "", "", 1, id, device, "", "", 0, 0, ""));
			Assert.Equal(unique + " Sites", list["Title"].InnerText);
			Assert.Equal("Page 1 of 1", list["Prompt"].InnerText);
			// Rows are listed by name, so Reception, inserted second, comes first, and the URLs
			// follow that order.
			Assert.Equal(new[] { "Reception", "Workshop" }, texts(list, "MenuItem/Name"));
			Assert.Equal(new[] { rowIDs[1], rowIDs[0] }.Select(row => plain(CustomDirNumberList.getUrl(Host, id, row))), texts(list, "MenuItem/URL"));

			// Index 1 is Workshop's link.
			XmlElement numbers = xml(texts(list, "MenuItem/URL")[1]);
			Assert.Equal("CiscoIPPhoneDirectory", numbers.Name);
			Assert.Equal("Workshop", numbers["Title"].InnerText);
			Assert.Equal(new[] { "Office", "Mobile" }, texts(numbers, "DirectoryEntry/Name"));
			// Numbers of custom rows come back as stored, spaces kept, unlike the cleaned user
			// numbers.
			Assert.Equal(new[] { "200", "0170 55" }, texts(numbers, "DirectoryEntry/Telephone"));
		}

		[Fact]
		public void ServiceListsACustomDirectoryWithoutSearchFieldWithLinksToTheRequestsHost()
		{
			int[] rowIDs;
			int id = addDirectory(unique + " Plain", out rowIDs, "Workshop|200|");
			DataTable fields = DirectoryFieldDb.getDirectoryFields(new SqlParameter("@directoryID", id));
			// Clearing field 1's search role leaves the directory without any search field.
			DirectoryFieldDb.update((int)fields.Select("fieldNumber = 1")[0]["id"], id, "Name", DirectoryFieldDb.FIELD_TYPE_TEXT, DirectoryFieldDb.DIRECTORY_LIST_ROLE_ENTRY_NAME, DirectoryFieldDb.SEARCH_FIELD_ROLE_NONE);

			// The list that AppGalmetraService.aspx answers with, on its request, behind its licence
			// check (which no page of this process has passed, so AppGalmetra.aspx has run on none).
			HttpContext.Current = new HttpContext(new HttpRequest("", Site.BaseUrl + "PhonePages/AppGalmetraService.aspx", "name=" + device + "&dID=" + id + "&pred=0"), new HttpResponse(new StringWriter()));
			try
			{
				XmlDocument list = new XmlDocument();
				list.LoadXml(AppGalmetra.getAppGalmetraDirectory("", "", "", device, 1, id, TenantDb.NO_TENANT, "", 0, 0, "").toXML());
				Assert.Equal(plain(CustomDirNumberList.getUrl(Host, id, rowIDs[0])), list.SelectSingleNode("CiscoIPPhoneMenu/MenuItem/URL").InnerText);
			}
			finally
			{
				// The static context is cleared so that no later code in this process sees this
				// request.
				HttpContext.Current = null;
			}
		}

		[Fact]
		public void ContactCardAndPhotoComeFromTheUsersRow()
		{
			byte[] photo;
			// A blank 40 x 50 JPEG serves as the user's photo; DisplayPhoto must return exactly
			// these bytes.
			using (Bitmap face = new Bitmap(40, 50))
			using (MemoryStream stream = new MemoryStream())
			{
				face.Save(stream, ImageFormat.Jpeg);
				photo = stream.ToArray();
			}
			Guid user = addUser("Olga", unique, "4021", "5550142", photo);

			XmlElement card = xml(GetContactCard.getContactCardURL(Host, user.ToString(), device, true, "4021", "5550142", ""));
			Assert.Equal("CiscoIPPhoneImageFile", card.Name);
			Assert.Equal("Olga " + unique, card["Title"].InnerText);
			Assert.Equal("Press Exit for user nums.", card["Prompt"].InnerText);
			Assert.Equal(plain(DisplayContactCard.getContactCardURL(Host, user.ToString(), device, true, "4021", "5550142", "")), card["URL"].InnerText);
			Assert.Equal(new[] { "Update", "Photo", "Exit" }, texts(card, "SoftKeyItem/Name"));
			// A number left out of the next request is not taken from this one.
			Assert.Equal(plain(DisplayContactCard.getContactCardURL(Host, user.ToString(), device, true, "4021", "", "")),
				xml(Site.BaseUrl + "GetContactCard.aspx?dn=" + user + "&name=" + device + "&details=True&n1=4021")["URL"].InnerText);
			// The card image is a PNG the size of the model 436 display area.
			using (Bitmap image = png(card["URL"].InnerText))
			{
				Assert.Equal(new Size(298, 156), image.Size);
			}

			string contentType;
			Assert.Equal(photo, fetch(Site.BaseUrl + "DisplayPhoto.aspx?dn=" + user, out contentType));
			Assert.Equal("image/jpeg", contentType);
		}

		[Fact]
		public void DirectoryMessageIsAPngSizedForThePhoneModel()
		{
			// The background that the keypad of a 7965 (model 436) shows: its area less 18 x 26.
			using (Bitmap image = png(Site.BaseUrl + "PhonePages/GetDirectoryMessage.aspx?model=436"))
			{
				Assert.Equal(new Size(298 - 18, 156 - 26), image.Size);
			}
		}

		[Fact]
		public void UnknownDirectoryOrUserAnswersWithThePhonesErrorText()
		{
			int[] rowIDs;
			int id = addDirectory(unique, out rowIDs);
			// A missing directory, a missing row, an unknown user and an unknown contact:
			// int.MaxValue and new GUIDs match nothing inserted.
			string[] messages = new[] {
				AppGalmetra.getUrl(Host, "", "", "", 1, int.MaxValue, device, "", "", 0, 0, ""),
				CustomDirNumberList.getUrl(Host, id, int.MaxValue),
				UserMenu.getUrl(Host, Guid.NewGuid().ToString(), "", device),
				GetContactCard.getContactCardURL(Host, Guid.NewGuid().ToString(), device, true, "", "", "")
			}.Select(url =>
			{
				XmlElement text = xml(url);
				Assert.Equal("CiscoIPPhoneText", text.Name);
				Assert.Equal("Error", text["Title"].InnerText);
				return text["Text"].InnerText;
			}).ToArray();
			// Only the first two texts are pinned; the others need only come back as error
			// objects.
			Assert.Equal("There is no directory entry field defined for this directory", messages[0]);
			Assert.Equal("Unable to load phone numbers.", messages[1]);
		}

		[Fact]
		public void ServiceAnswersWithTheLicenceErrorWhileNoLicenceFileExists()
		{
			// Precondition: with no licence file in the configured path, the service page must
			// answer with its licence error.
			Assert.False(File.Exists(Path.Combine(Configuration.path, "MeldaLor.license")));
			XmlElement text = xml(AppGalmetraService.getUrl(Host, 0, device, ""));
			Assert.Equal("CiscoIPPhoneText", text.Name);
			Assert.Equal("App-Galmetra license error", text["Title"].InnerText);
		}
	}
}
