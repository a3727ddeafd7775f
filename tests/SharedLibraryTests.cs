/*
 * Tests of the shared library: inter-process signals and child processes, DBTools and Synchronize
 * on a throwaway SQL Server database, licence defaults, the loggers, the web.config and XML
 * helpers, and the setup wizard base forms. SharedDatabase is an xUnit class fixture, so the
 * database is dropped and recreated once for all DbToolsTests, and their constructor then empties
 * both tables before each test. The wizard tests subclass the base forms only to set or expose
 * their protected controls, and drive them through real focus changes and a timer that answers the
 * password dialog.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Shared.DB;
using Shared.ErrorHandling;
using Shared.Forms;
using Shared.InterProcess;
using Shared.Licensing;
using Shared.Logging;
using Shared.Setup;
using Shared.Setup.Forms;
using Xunit;

namespace Tests
{
	public class InterProcessTests
	{
		[Fact]
		public void SignalIsConfirmedByItsReceiverAndUnconfirmedWithoutOne()
		{
			// A fresh name, so no other signal shares it.
			string name = Guid.NewGuid().ToString();
			Thread receiver = new Thread(() =>
			{
				SignalWithConfirmation received = new SignalWithConfirmation(name);
				// The receiver waits up to five seconds for the signal and confirms only after it
				// arrives, which is what lets sendSignal return true.
				if (received.waitForStatus(SignalStatus.ON, TimeSpan.FromSeconds(5)))
				{
					received.sendConfirmation();
				}
			});
			receiver.Start();
			Assert.True(new SignalWithConfirmation(name).sendSignal(TimeSpan.FromSeconds(5), true));
			receiver.Join();
			// With no receiver on a new name, sendSignal gives up after 300 ms and returns false.
			Assert.False(new SignalWithConfirmation(Guid.NewGuid().ToString()).sendSignal(TimeSpan.FromMilliseconds(300), true));
		}

		[Fact]
		public void RunApplicationReturnsTheOutputAndThrowsTheErrorText()
		{
			// Standard output comes back as text with its trailing newline; anything written to
			// standard error becomes the message of the thrown exception.
			Assert.Equal("out\n", Tools.runApplication("/bin/sh", "-c \"echo out\"", TimeSpan.FromSeconds(10)));
			Exception e = Assert.Throws<Exception>(() => Tools.runApplication("/bin/sh", "-c \"echo failed >&2\""));
			Assert.Equal("failed\n", e.Message);
		}

		[Fact]
		public void RunApplicationStopsAProgramThatOutrunsItsTimeout()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			// The shell would create the file after two seconds, but the 300 ms timeout stops it,
			// so three seconds later the file must still be absent.
			Tools.runApplication("/bin/sh", "-c \"sleep 2; touch " + file + "\"", TimeSpan.FromMilliseconds(300));
			Thread.Sleep(3000);
			Assert.False(File.Exists(file));
		}
	}

	/// <summary>
	/// A database of its own on the SQL Server stand-in, with two tables keyed by id.
	/// </summary>
	public class SharedDatabase
	{
		public readonly string connection = DBTools.getSSPIConnectionString(Site.SqlServer, "SharedTests", 30);

		public SharedDatabase()
		{
			string master = DBTools.getSSPIConnectionString(Site.SqlServer, "master", 30);
			// master is used because SharedTests may not exist yet; any copy left from an earlier
			// run is dropped before the empty one is created.
			DBTools.executeNonQuery(master, "if exists (select * from master..sysdatabases where name = 'SharedTests') drop database [SharedTests]");
			DBTools.executeNonQuery(master, "create database [SharedTests]");
			DBTools.executeNonQuery(connection, "create table Reference (id int not null primary key, name nvarchar(50), guid uniqueidentifier)");
			DBTools.executeNonQuery(connection, "create table Target (id int not null primary key, name nvarchar(50), extra int)");
		}
	}

	public class DbToolsTests : IClassFixture<SharedDatabase>
	{
		string connection;

		public DbToolsTests(SharedDatabase db)
		{
			connection = db.connection;
			// The fixture is shared, so each test starts from empty tables.
			DBTools.executeNonQuery(connection, "delete from Reference; delete from Target");
		}

		[Fact]
		public void BackupWritesACopyOfTheDatabase()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bak");
			DBTools.backupDatabaseWithSSPI(Site.SqlServer, "SharedTests", file);
			// The backup is read as ASCII text so its header and table definition can be found.
			string copy = Encoding.ASCII.GetString(File.ReadAllBytes(file));
			File.Delete(file);
			Assert.StartsWith("SQLite format 3", copy);
			Assert.Contains("CREATE TABLE \"Reference\"", copy);
		}

		[Fact]
		public void BackupThrowsWhenItsFileCannotBeWritten()
		{
			// The file name is taken by a folder.
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(Path.Combine(folder, "SharedTests.bak"));
			try
			{
				// Writing the backup to a path that a folder already holds fails with
				// SqlException.
				Assert.Throws<SqlException>(() => DBTools.backupDatabaseSSPI(Site.SqlServer, "SharedTests", folder + "\\SharedTests.bak"));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ScalarsRowsByKeyAndTheSerializedTable()
		{
			Guid guid = Guid.NewGuid();
			DBTools.executeNonQuery(connection, "insert into Reference values (1, 'one', @guid); insert into Reference values (2, 'two', newid())", new SqlParameter("@guid", guid));
			Assert.Equal(guid, DBTools.executeScalarAsGuid(connection, "select guid from Reference where id = 1"));
			Assert.Equal("two", DBTools.executeScalarAsString(connection, "select name from Reference where id = @id", new SqlParameter("@id", 2)));
			// executeScalarAsGuid throws when the column holds a string rather than a GUID.
			Exception e = Assert.Throws<Exception>(() => DBTools.executeScalarAsGuid(connection, "select name from Reference where id = 1"));
			Assert.Equal("Function executeScalar returned unhandled type: System.String", e.Message);

			DataSet dataSet = new DataSet();
			DataTable table = dataSet.Tables.Add("Reference");
			// getTableByPk reads the table named by the DataSet's table through its key column: a
			// key value gives that one row and SqlInt32.Null gives all rows.
			table.PrimaryKey = new DataColumn[] { table.Columns.Add("id", typeof(int)) };
			Assert.Equal("two", DBTools.getTableByPk(connection, dataSet, 2).Rows.Cast<DataRow>().Single()["name"]);
			Assert.Equal(2, DBTools.getTableByPk(connection, dataSet, SqlInt32.Null).Rows.Count);
			// Each column is padded to its width, e.g. "id" in 4 gives "id  ", with the header, a
			// blank line, then the rows, all ending in CRLF.
			Assert.Equal("id  name  \r\n\r\n2   two   \r\n1   one   \r\n", DBTools.serializeTable(table, new string[] { "id", "name" }, new int[] { 4, 6 }));
			// Names and widths must pair up, so arrays of different lengths throw.
			Assert.Throws<Exception>(() => DBTools.serializeTable(table, new string[] { "id" }, new int[0]));
		}

		[Fact]
		public void SynchronizeMakesTheTargetMatchTheReference()
		{
			DBTools.executeNonQuery(connection, "insert into Reference values (1, 'one', newid()); insert into Reference values (2, 'two', newid()); insert into Reference values (3, 'three', newid())");
			DBTools.executeNonQuery(connection, "insert into Target values (2, 'old', 5); insert into Target values (3, 'three', 5); insert into Target values (4, 'gone', 5)");
			// Row 1 is added, row 2 is overwritten, row 4 is removed; extra, which only Target
			// has, ends empty on the rows written and keeps 5 on row 3, which already matched.
			Synchronize.synchronizeTables(connection, "Reference", "Target");
			DataTable target = DBTools.getDataTable(connection, "select * from Target order by id");
			Assert.Equal("id name  extra\r\n\r\n1  one        \r\n2  two        \r\n3  three 5    \r\n", DBTools.serializeTable(target, new string[] { "id", "name", "extra" }, new int[] { 3, 6, 5 }));
		}
	}

	public class LicensingTests
	{
		[Fact]
		public void SiteLimitsWithoutALicenceComeFromTheDefaultLicence()
		{
			// Without a licence, the ldapCount limit of App-Galmetra falls back to "1".
			Assert.Equal("1", ApplicationLicenses.getParameterDefault("App-Galmetra", "ldapCount"));
		}
	}

	public class LoggerTests
	{
		/// <summary>
		/// Records that PreStart ran and queues each line, so the test can wait for it.
		/// </summary>
		class ReceiverLogger : LogReceiverLogger
		{
			public BlockingCollection<string> lines = new BlockingCollection<string>();
			public bool started;

			protected override void PreStart()
			{
				started = true;
			}

			protected override bool WriteToLog(string s)
			{
				lines.Add(s);
				return true;
			}
		}

		/// <summary>
		/// Always returns the same logger, so the test can read what it received.
		/// </summary>
		class ReceiverFactory : LogReceiverLoggerFactory
		{
			public ReceiverLogger logger = new ReceiverLogger();

			protected override LogReceiverLogger CreateLogger(LogSocketReader aLogSocketReader)
			{
				return logger;
			}
		}

		[Fact]
		public void TextWriterLoggerWritesDatedLinesAndFailsOnAClosedWriter()
		{
			StringWriter text = new StringWriter();
			TextWriterLogger logger = new TextWriterLogger(text);
			logger.Application = "Tests";
			Assert.True(logger.LogError("error"));
			// Each line holds the date and time, the application, the level and the message.
			Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d Tests Error: error\r?\n$", text.ToString());
			text.Dispose();
			// Once the writer is disposed, LogError reports the failure by returning false.
			Assert.False(logger.LogError("lost"));
		}

		[Fact]
		public void LinesSentOverTheSocketReachTheReceiverLogger()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			using (TcpClient client = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port))
			{
				ReceiverFactory factory = new ReceiverFactory();
				// The accepted socket is handed to the factory, which must take it.
				Assert.True(factory.ReaderReady(new LogSocketReader(listener.AcceptSocket())));
				byte[] data = Encoding.UTF8.GetBytes("first\nsecond\n");
				client.GetStream().Write(data, 0, data.Length);
				string line;
				// TryTake waits up to five seconds for each line; every line arrives at level
				// Info.
				Assert.True(factory.logger.lines.TryTake(out line, 5000));
				Assert.EndsWith("Info: first", line);
				Assert.True(factory.logger.lines.TryTake(out line, 5000));
				Assert.EndsWith("Info: second", line);
				Assert.True(factory.logger.started);
			}
			listener.Stop();
		}

		[Fact]
		public void CLogWritesTheErrorToTheEventLog()
		{
			// Mono keeps its event log in files under the folder that MONO_EVENTLOG_TYPE names. CLog
			// names the source after the program, so it runs in one: Mono's C# shell.
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);
			string output;
			try
			{
				output = Tools.runApplication("csharp", "-r:" + typeof(CLog).Assembly.Location + " -nowarn:612 -e \"Shared.ErrorHandling.CLog.write(\\\"Import failed\\\", new System.Exception(\\\"boom\\\"));\"", TimeSpan.FromSeconds(60));
			}
			finally
			{
				Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
			}
			string entry = File.ReadAllText(Path.Combine(folder, "Application", "1.log"));
			Directory.Delete(folder, true);
			// The printed output and the event log entry both hold the text, an empty Source and
			// the exception's message.
			Assert.StartsWith("Import failed\nSource: \nMessage: boom", output);
			Assert.Contains("EntryType: 1\n", entry);
			Assert.Contains("Import failed\nSource: \nMessage: boom", entry);
		}
	}

	public class SetupTests
	{
		[Fact]
		public void WebConfigChangesAreSavedToItsFile()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "<configuration><appSettings><add key=\"old\" value=\"1\"/><add key=\"kept\" value=\"k\"/></appSettings><system.web><authentication mode=\"None\"/></system.web></configuration>");
			WebConfig config = new WebConfig(file);
			// kept is changed, new is added after it, and old is removed; the impersonation and
			// authentication changes reach the file with no separate save call.
			config.modifyWebConfigKey("kept", "2");
			config.modifyWebConfigKey("new", "3");
			config.deleteWebConfigKey("old");
			config.setImpersonation("user", "password");
			config.setAuthentication("Windows");
			XmlDocument saved = new XmlDocument();
			saved.Load(file);
			File.Delete(file);
			Assert.Equal("<appSettings><add key=\"kept\" value=\"2\" /><add key=\"new\" value=\"3\" /></appSettings>", saved.SelectSingleNode("configuration/appSettings").OuterXml);
			Assert.Equal("<system.web><authentication mode=\"Windows\" /><identity impersonate=\"true\" userName=\"user\" password=\"password\" /></system.web>", saved.SelectSingleNode("configuration/system.web").OuterXml);
			// A key that is missing gives the default.
			Assert.Equal("none", config.getWebConfigKey("old", "none"));
		}

		[Fact]
		public void XmlUtilsReadsDefaultsAndChangesOnlyExistingAttributes()
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml("<a><b id=\"7\"><c>5</c><e></e></b></a>");
			XmlNode b = document.SelectSingleNode("a/b");
			// A missing attribute gives its default, a numeric child its value, and an empty child
			// the given GUID.
			Assert.Equal(3, XmlUtils.getNodeAttributeAsInt(b, "missing", 3));
			Assert.Equal(5, XmlUtils.getChildNodeInnerInt(b, "c", 0));
			Assert.Equal(Guid.Empty, XmlUtils.getChildNodeInnerGuid(b, "e", Guid.Empty));
			XmlUtils.setNodeAttribute(document, "a/b", "id", "8");
			Assert.Equal(8, XmlUtils.getNodeAttributeAsInt(b, "id", 0));
			// setNodeAttribute changes only attributes and nodes that already exist, and throws
			// otherwise.
			Assert.Equal("Cannot find this attribute", Assert.Throws<Exception>(() => XmlUtils.setNodeAttribute(document, "a/b", "name", "x")).Message);
			Assert.Equal("Cannot find node to modify", Assert.Throws<Exception>(() => XmlUtils.setNodeAttribute(document, "a/z", "id", "x")).Message);
		}
	}

	/// <summary>
	/// The wizard page bases through pages derived from them, as a setup program makes them.
	/// </summary>
	public class WizardPageTests
	{
		/// <summary>
		/// Subclasses exist only to reach the protected controls of the base forms.
		/// </summary>
		class DatabasePage : DatabaseFormBase
		{
			public DatabasePage(string server, string instance, string database)
			{
				sqlServerName.Text = server;
				sqlInstanceName.Text = instance;
				sqlDatabaseName.Text = database;
			}
		}

		class CallManagersPage : CMsFormBase
		{
			public CallManagersPage(params string[] addresses)
			{
				for (int i = 0; i < addresses.Length; i++)
				{
					boxes[i].Text = addresses[i];
				}
			}

			/// <summary>
			/// The five address boxes in order, so they can be filled and read by position.
			/// </summary>
			public TextBox[] boxes { get { return new TextBox[] { callManager1, callManager2, callManager3, callManager4, callManager5 }; } }
		}

		class CallManagerAdminPage : CMAuthenticationFormBase
		{
			public TextBox userBox { get { return cmAdminUser; } }
			public TextBox passwordBox { get { return cmAdminPassword; } }
		}

		class AccountPage : AuthenticationFormBase
		{
			public AccountPage()
			{
				// Switches off the second password prompt for this page.
				askPasswordTwice = false;
			}

			public TextBox userBox { get { return user; } }
			public TextBox passwordBox { get { return password; } }
		}

		/// <summary>
		/// Fields marked Configurable are matched to controls of the same name; callManager3 is
		/// left null.
		/// </summary>
		class Settings
		{
			[Configurable] public string callManager2 = "127.0.0.2";
			[Configurable] public string mode = "b";
			[Configurable] public string callManager3;
		}

		class ConfigurableAttribute : Attribute
		{
		}

		[Fact]
		public void DatabasePageAcceptsAServerReachedWithWindowsAuthentication()
		{
			Assert.True(new DatabasePage("127.0.0.1", "MeldaLorEnt", "Any").validateFields());
		}

		[Fact]
		public void CallManagersPageKeepsEachAddressOnceAsAnIpInTheFirstBoxes()
		{
			CallManagersPage page = new CallManagersPage("", "localhost", "", "127.0.0.1", "");
			Assert.True(page.validateFields());
			Assert.Equal(new string[] { "127.0.0.1", "", "", "", "" }, page.boxes.Select(box => box.Text));
		}

		[Fact]
		public void LeavingAPasswordAsksForItAgainOnceUnlessThePageSaysNot()
		{
			int asked = 0;
			// The dialog is modal, so a timer on the UI thread answers it by typing into its only
			// text box and clicking its only button, counting each time it does.
			System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
			answer.Interval = 100;
			answer.Tick += delegate
			{
				AskPassword dialog = Application.OpenForms.OfType<AskPassword>().FirstOrDefault();
				if (dialog != null)
				{
					asked++;
					dialog.Controls.OfType<TextBox>().Single().Text = "secret";
					dialog.Controls.OfType<Button>().Single().PerformClick();
				}
			};
			answer.Start();
			CallManagerAdminPage adminPage = new CallManagerAdminPage();
			AccountPage accountPage = new AccountPage();
			foreach (Form page in new Form[] { adminPage, accountPage })
			{
				// Pages are shown so that focus changes raise their events.
				page.Show();
				Application.DoEvents();
			}
			// The admin page asks again when its password box is left; the account page does not,
			// because askPasswordTwice is false, so asked ends at 1.
			adminPage.passwordBox.Focus();
			adminPage.passwordBox.Text = "secret";
			adminPage.userBox.Focus();
			adminPage.passwordBox.Focus();
			adminPage.userBox.Focus();
			accountPage.passwordBox.Focus();
			accountPage.passwordBox.Text = "other";
			accountPage.userBox.Focus();
			answer.Stop();
			Assert.Equal(1, asked);
			Assert.Equal("secret", adminPage.passwordBox.Text);
			adminPage.userBox.Text = "admin";
			accountPage.userBox.Text = "user";
			Assert.True(adminPage.validateFields());
			Assert.True(accountPage.validateFields());
			adminPage.Close();
			accountPage.Close();
		}

		[Fact]
		public void UiLoadsAndSavesConfigurableFieldsThroughTheControlsOfTheSameName()
		{
			CallManagersPage page = new CallManagersPage();
			ComboBox mode = new ComboBox();
			mode.Name = "mode";
			mode.Items.AddRange(new object[] { "a", "b" });
			page.Controls.Add(mode);
			Settings settings = new Settings();
			// Text boxes and the combo box take their values from the fields, and a null field
			// gives empty text.
			UI.loadControls(page, settings);
			Assert.Equal("127.0.0.2", page.boxes[1].Text);
			Assert.Equal(1, mode.SelectedIndex);
			Assert.Equal("", page.boxes[2].Text);
			page.boxes[1].Text = "127.0.0.3";
			// "c" is not among the items, and the combo ends on "a", which saveControls writes
			// back.
			UI.safeSetSelectedValue(mode, "c", true);
			UI.saveControls(page, settings);
			Assert.Equal("127.0.0.3", settings.callManager2);
			Assert.Equal("a", settings.mode);
		}
	}
}
