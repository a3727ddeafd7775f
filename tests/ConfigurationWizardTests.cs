/*
 * Drives the configuration wizard's pages in process by typing into their controls and pressing
 * Next. It then checks what each path wrote to the settings, the data sources and the cluster
 * table, and that the phone pages serve the imported users. The constructor takes a copy of the
 * application's registry values. Dispose writes them back exactly, removes any values that were
 * added, restores the saved LDAP source and cluster 1, and rebuilds the SQL objects. Each wizard
 * test calls install before showing the first page, because next finds the visible page among the
 * Program fields that install fills.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using App_Galmetra;
using App_Galmetra.DataModel;
using AppGalmetraConfiguration;
using Microsoft.Win32;
using Shared.DB;
using Shared.License;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The configuration wizard's pages as Program.install creates them, driven with the stand-ins'
	/// values. The settings, the LDAP source and cluster 1 are put back afterwards, and the users
	/// view made again for them.
	/// </summary>
	public class ConfigurationWizardTests : IDisposable
	{
		/// <summary>
		/// Registry values by name as they were before the test. Dispose deletes every name that is
		/// not in this map and then writes each entry back.
		/// </summary>
		readonly Dictionary<string, object> settings;
		/// <summary>
		/// Field initializers run before the constructor body and xUnit builds one instance per
		/// test, so this row is read before the test changes it. Dispose writes it back from these
		/// values.
		/// </summary>
		readonly DataSourcesDs.DataSourcesRow source = DataSourcesDb.get(new SqlParameter("@serverIpAddress", "127.0.0.1:3389"))[0];
		/// <summary>
		/// The saved cluster 1 row. Its user name and password are typed into the call manager
		/// page, and Dispose writes its address, user, password and version back.
		/// </summary>
		readonly CUCMSiteDetailsDs.CUCMSiteDetailsRow cluster = CUCMSiteDetailsDb.get(new SqlParameter("@clusterNumber", 1))[0];

		public ConfigurationWizardTests()
		{
			// The key must already exist. OpenSubKey returns null for a missing key, and the next
			// line would then throw.
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Configuration.getApplicationRegistryKeyString()))
			{
				settings = key.GetValueNames().ToDictionary(name => name, name => key.GetValue(name));
			}
			// The site starts no import of its own meanwhile (its settings would be written back).
			Configuration.refreshCMDataHours = 1000;
			Configuration.refreshUsersHours = 1000;
		}

		public void Dispose()
		{
			// The Where skips Program fields that install has not set, so Dispose still runs when
			// a test never reached install.
			foreach (Form page in pages.Concat(new Form[] { Program.selectLicense }).Where(page => page != null))
			{
				page.Dispose();
			}
			// CreateSubKey opens the key for writing (OpenSubKey without the writable flag is
			// read-only) and creates the key again if it was removed.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Configuration.getApplicationRegistryKeyString()))
			{
				// Values the wizard added are deleted first, so the key ends up with exactly the
				// saved names and data.
				foreach (string name in key.GetValueNames().Except(settings.Keys))
				{
					key.DeleteValue(name);
				}
				foreach (KeyValuePair<string, object> setting in settings)
				{
					key.SetValue(setting.Key, setting.Value);
				}
			}
			// Puts back the whole source row, including the password that the AD test first sets
			// to a wrong one.
			DataSourcesDb.updateDataSources(source.dataSource_guid, source.dataSourceName, source.userName, source.password, source.serverIpAddress, source.adFilter, source.dataSourceLabel);
			// Restores the cluster columns that the call manager page writes, including the
			// password that the call manager test first sets to a wrong one.
			DBTools.executeNonQuery(Configuration.connectionString, "update CUCMSiteDetails set address = @address, userName = @userName, password = @password, cucmVersion = @version where clusterNumber = 1",
				new SqlParameter("@address", cluster.address), new SqlParameter("@userName", cluster.userName), new SqlParameter("@password", cluster.password), new SqlParameter("@version", cluster.cucmVersion));
			// Runs only after the settings and rows are back, so the SQL objects are rebuilt for
			// the restored configuration and not for the last test's.
			Configure.getInstance(null).configureSQL(true);
		}

		/// <summary>
		/// Builds a new array on every read from Program's static fields, so it always holds the
		/// forms that install assigned last.
		/// </summary>
		static TemplateNew[] pages
		{
			get { return new TemplateNew[] { Program.dataSourceTypeForm, Program.sqlSelectDataSourceForm, Program.sqlSelectColumnsForm, Program.adSelectDataDestinationForm, Program.adSelectADInfoForm, Program.adSelectColumnsForm, Program.callManagerInfoForm, Program.miscellaneousForm }; }
		}

		/// <summary>
		/// The pages as Program.install creates them before Application.Run.
		/// </summary>
		static void install()
		{
			Program.selectLicense = new SelectLicense("App-Galmetra", Configuration.path);
			Program.dataSourceTypeForm = new DataSourceTypeForm();
			Program.sqlSelectDataSourceForm = new SQLSelectDataSourceForm();
			Program.sqlSelectColumnsForm = new SQLSelectColumnsForm();
			Program.adSelectDataDestinationForm = new ADSelectDataDestinationForm();
			Program.adSelectADInfoForm = new ADSelectADInfoForm();
			Program.adSelectColumnsForm = new ADSelectColumnsForm();
			Program.callManagerInfoForm = new CallManagerInfoForm();
			Program.miscellaneousForm = new MiscellaneousForm();
		}

		/// <summary>
		/// Fills the page's fields (name, value, ...) and presses Next; returns the page then shown.
		/// </summary>
		static TemplateNew next(TemplateNew page, params string[] fields)
		{
			// Fields alternate control name and text. For example ("sqlDatabaseName", "HRSource")
			// sets one control. Find searches nested controls, and [0] throws when no control has
			// that name.
			for (int i = 0; i < fields.Length; i += 2)
			{
				page.Controls.Find(fields[i], true)[0].Text = fields[i + 1];
			}
			// PerformClick runs the Next handler synchronously. Single then requires that the
			// handler left exactly one page visible, and throws otherwise.
			page.btnNext.PerformClick();
			return pages.Single(shown => shown.Visible);
		}

		TemplateNew destination()
		{
			install();
			Program.dataSourceTypeForm.Show();
			// The first page's Next, with nothing typed, must lead to the data destination page on
			// both directory paths.
			TemplateNew page = next(Program.dataSourceTypeForm);
			Assert.Same(Program.adSelectDataDestinationForm, page);
			// Names the application database as the destination. The page that follows depends on
			// Configuration.dataSourceType: the AD info page for AD, the columns page for DC.
			return next(page, "sqlServerName", "127.0.0.1", "sqlInstanceName", "MeldaLorEnt", "sqlDatabaseName", Configuration.sqlDatabase);
		}

		TemplateNew callManager(TemplateNew page)
		{
			Assert.Same(Program.callManagerInfoForm, page);
			// The version is typed as the text "10". The call manager test expects the written row
			// to hold the integer 10.
			return next(page, "callManagerAddress", "127.0.0.1", "cmAdminUser", cluster.userName, "cmAdminPassword", cluster.password, "cmVersion", "10");
		}

		/// <summary>
		/// The users that a phone's directory menu lists ("Last, First").
		/// </summary>
		static IEnumerable<string> users(string menu)
		{
			// Only Name elements whose text holds a comma followed by a space are captured, so
			// other menu entries are skipped. The results keep the menu's order, and the tests
			// compare that order exactly.
			return Regex.Matches(menu, "<Name>([^<]*, [^<]*)</Name>").Cast<Match>().Select(match => match.Groups[1].Value);
		}

		[Fact]
		public void ActiveDirectoryPathWritesTheSourceAndTheSiteServesItsUsers()
		{
			// Only the credentials that the wizard writes let the import read the directory.
			Configuration.dataSourceType = Configuration.DATASOURCE_TYPE_AD;
			// With a wrong password stored, the password check below can only pass if saving the
			// AD info page wrote the real one.
			DataSourcesDb.updateDataSources(source.dataSource_guid, source.dataSourceName, source.userName, "wrong", source.serverIpAddress, source.adFilter, source.dataSourceLabel);
			// Empties the imported users so the phone search can only return what this test's
			// import brings in.
			LdapUsersDb.deleteAll();

			TemplateNew page = destination();
			Assert.Same(Program.adSelectADInfoForm, page);
			page = next(page, "adDomainName", "galmetra.test", "adServerAddress", "127.0.0.1:3389", "adUserName", source.userName, "adUserPassword", source.password);
			Assert.Same(Program.adSelectColumnsForm, page);
			// The other phone column is left empty, and the settings check below expects the text
			// "null" for it.
			page = callManager(next(page, "firstNameColumn", "givenName", "lastNameColumn", "sn", "officePhoneColumn", "telephoneNumber", "otherPhoneColumn", "", "filterColumn", "l", "filterType", "Alpha", "filterColumnLabel", "City"));
			Assert.Same(Program.miscellaneousForm, page);
			// The address, filter column, other phone column and filter prompt must match what the
			// pages were given.
			Assert.Equal(new[] { "127.0.0.1:3389", "l", "null", "City" }, new[] { Configuration.adServerAddress, Configuration.filterColumn, Configuration.otherPhoneColumn, Configuration.filterPrompt });
			Assert.Equal(source.password, DataSourcesDb.get(new SqlParameter("@dataSource_guid", source.dataSource_guid))[0].password);

			// The site's imports, then a phone's search by the filter, which is the city as chosen.
			Utils.updateDirectoriesLdapNew(true, false);
			Utils.refreshCMData(true, false);
			// p3 carries the filter search. "Lond" must match the city chosen as the filter and
			// return exactly these two users, in this order.
			string found = Site.get("PhonePages/AppGalmetra.aspx?name=SEP00AABBCCDD01&p3=Lond");
			Assert.Equal(new[] { "Jones, Bob", "Smith, Anna" }, users(found));
		}

		[Fact]
		public void CallManagerPathWritesTheClusterAndTheSiteServesItsUsers()
		{
			Configuration.dataSourceType = Configuration.DATASOURCE_TYPE_DC;
			// The wrong password makes the check on the written row prove that the call manager
			// page saved the typed one.
			DBTools.executeNonQuery(Configuration.connectionString, "update CUCMSiteDetails set password = 'wrong' where clusterNumber = 1");

			TemplateNew page = destination();
			Assert.Same(Program.adSelectColumnsForm, page);
			// This path's columns page gets no other phone column, and it filters by department
			// with its own label.
			page = callManager(next(page, "firstNameColumn", "givenName", "lastNameColumn", "sn", "officePhoneColumn", "telephoneNumber", "filterColumn", "department", "filterType", "Alpha", "filterColumnLabel", "Dept"));
			Assert.Same(Program.miscellaneousForm, page);
			CUCMSiteDetailsDs.CUCMSiteDetailsRow written = CUCMSiteDetailsDb.get(new SqlParameter("@clusterNumber", 1))[0];
			Assert.Equal(new object[] { "127.0.0.1", cluster.userName, cluster.password, 10 }, new object[] { written.address, written.userName, written.password, written.cucmVersion });

			Utils.refreshCMData(true, false);
			Utils.refreshUsers(true, false);
			// A phone's search by the filter, which is the department as chosen.
			string found = Site.get("PhonePages/AppGalmetra.aspx?name=SEP00AABBCCDD01&p3=S");
			Assert.Equal(new[] { "Dupont, Pierre", "Smith, John", "Weber, Anna" }, users(found));
		}

		[Fact]
		public void SqlServerPathMakesTheUsersViewOverTheSourceTableAndTheSiteServesItsUsers()
		{
			// A separate database, filled here, that the SQL path reads as its source.
			string source = DBTools.getSSPIConnectionString(Site.SqlServer, "HRSource", 30);
			// The database is created only when missing, so it is reused across runs. The table is
			// dropped and made again so it always holds exactly the three rows.
			if (!Shared.Setup.DbConfig.databaseExists(Configuration.masterConnectionString, "HRSource"))
			{
				DBTools.executeNonQuery(Configuration.masterConnectionString, "create database HRSource");
			}
			DBTools.executeNonQuery(source, "if exists (select * from sysobjects where name = 'Employees') drop table Employees");
			DBTools.executeNonQuery(source, "create table Employees (EmployeeID int, GivenName nvarchar(50), Surname nvarchar(50), Extension nvarchar(20)); " +
				"insert into Employees values (1, 'Ann', 'Kane', '4001'); insert into Employees values (2, 'Bo', 'Karlsson', '4002'); insert into Employees values (3, 'Chiyo', 'Kato', '4003')");
			Configuration.dataSourceType = Configuration.DATASOURCE_TYPE_SQL;
			// The source is read with the password taken from the SA_PASSWORD environment
			// variable.
			Configuration.sqlPassword = Environment.GetEnvironmentVariable("SA_PASSWORD");
			Configuration.sqlSourceDB = "";

			install();
			Program.dataSourceTypeForm.Show();
			TemplateNew page = next(Program.dataSourceTypeForm);
			Assert.Same(Program.sqlSelectDataSourceForm, page);
			page = next(page, "sqlDatabaseName", "HRSource", "sqlTableViewName", "Employees");
			Assert.Same(Program.sqlSelectColumnsForm, page);
			// NO_OTHER_FILTER turns off the filter column. This Next must lead to the call manager
			// page, and the test stops there.
			page = next(page, "idColumn", "EmployeeID", "firstNameColumn", "GivenName", "lastNameColumn", "Surname", "officePhoneColumn", "Extension", "filterColumn", Configuration.NO_OTHER_FILTER);
			Assert.Same(Program.callManagerInfoForm, page);

			Utils.refreshCMData(true, false);
			// The p2 search with "Ka" must list exactly the three inserted rows, whose surnames
			// all begin with Ka, in the form "Last, First".
			Assert.Equal(new[] { "Kane, Ann", "Karlsson, Bo", "Kato, Chiyo" }, users(Site.get("PhonePages/AppGalmetra.aspx?name=SEP001122334455&p2=Ka")));
		}

		[Fact]
		public void LicenceSelectionRefusesAFileThatTheLicenceCheckRefuses()
		{
			string file = Path.GetTempFileName();
			// A licence file for the application whose key the licence check refuses.
			File.WriteAllText(file, "<license applicationName=\"App-Galmetra\" authenticationKey=\"0 1 2 3 4 5 6 7\"><parameter label=\"Type\" name=\"Type\" value=\"Production\"/></license>");
			install();
			Program.selectLicense.Show();
			Program.selectLicense.Controls.Find("licenseFile", true)[0].Text = file;
			// MessageBoxes.answer runs the click and returns the message texts shown. Exactly one
			// text is expected, the refusal.
			Assert.Equal(new[] { "The license is not valid. Please contact MeldaLor to get another license." }, MessageBoxes.answer(Program.selectLicense.btnNext.PerformClick));
			// A refused file must not be copied into the application's path.
			Assert.False(File.Exists(Path.Combine(Configuration.path, "MeldaLor.license")));
			File.Delete(file);
		}

		[Fact]
		public void RemoveDeletesTheSettingsKeyAndTheVirtualDirectory()
		{
			// On copies of the registry and of the web server's applications.
			string scratch = Path.Combine(Site.Root, ".run/remove-test");
			Directory.CreateDirectory(scratch);
			try
			{
				// Copies the registry and web application directories into the scratch folder, so
				// the remove run changes only these copies.
				Process.Start("cp", String.Format("-r \"{0}/.run/registry\" \"{0}/.run/webapps\" \"{1}\"", Site.Root, scratch)).WaitForExit();
				// Runs the built program under mono with -remove. The two environment variables
				// point Mono's registry and its FastCGI application config directory at the
				// copies.
				ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\" -remove") { UseShellExecute = false };
				start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(scratch, "registry");
				start.EnvironmentVariables["MONO_FCGI_APPCONFIGDIR"] = Path.Combine(scratch, "webapps");
				Process.Start(start).WaitForExit();
				Assert.False(Directory.Exists(Path.Combine(scratch, "registry/LocalMachine/software/meldalor/app-galmetra")));
				Assert.False(File.Exists(Path.Combine(scratch, "webapps/App-Galmetra.webapp")));
				// The other application's file must survive, which shows that remove deletes only
				// its own virtual directory.
				Assert.True(File.Exists(Path.Combine(scratch, "webapps/WebSharedControls.webapp")));
			}
			finally
			{
				// The finally block deletes the scratch copies even when an assertion fails.
				Directory.Delete(scratch, true);
			}
		}
	}
}
