using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Shared.DB;
using Shared.InterProcess;
using Shared.Setup;
using Shared.Setup.Forms;

namespace SharedExample
{
	/// <summary>
	/// Sends a signal and waits for its confirmation, backs up a database of the SQL Server, and
	/// shows a wizard page that checks the connection to that server.
	/// </summary>
	class Program
	{
		const string ServerName = "127.0.0.1", Instance = "MeldaLorEnt", Database = "SharedExample";

		[STAThread]
		static void Main()
		{
			// Under Mono a named signal is seen within its own process only, so the receiver that
			// confirms it is a thread here.
			Thread receiver = new Thread(delegate()
			{
				SignalWithConfirmation received = new SignalWithConfirmation(Database);
				if (received.waitForStatus(SignalStatus.ON, TimeSpan.FromSeconds(10)))
				{
					Console.WriteLine("Receiver: signal received, confirming");
					received.sendConfirmation();
				}
			});
			receiver.Start();
			Console.WriteLine("Signal confirmed: " + new SignalWithConfirmation(Database).sendSignal(TimeSpan.FromSeconds(10), true));

			string server = ServerName + "\\" + Instance;
			string master = DBTools.getSSPIConnectionString(server, "master", 30);
			if (!DbConfig.databaseExists(master, Database))
			{
				DBTools.executeNonQuery(master, "create database [" + Database + "]");
				DBTools.executeNonQuery(DBTools.getSSPIConnectionString(server, Database, 30), "create table Note (id int primary key, text nvarchar(100)); insert into Note values (1, 'kept by the backup')");
			}
			string file = Path.Combine(Path.GetTempPath(), Database + ".bak");
			DBTools.backupDatabaseWithSSPI(server, Database, file);
			Console.WriteLine("Backup: " + file + " (" + new FileInfo(file).Length + " bytes)");

			DatabasePage page = new DatabasePage(ServerName, Instance, Database);
			// Next is clicked after five seconds, so that the example also ends with nobody at the display.
			System.Windows.Forms.Timer next = new System.Windows.Forms.Timer();
			next.Interval = 5000;
			next.Tick += delegate
			{
				next.Stop();
				page.btnNext.PerformClick();
			};
			next.Start();
			Application.Run(page);
		}
	}

	/// <summary>
	/// The database page of a setup wizard: Next checks that the server answers.
	/// </summary>
	class DatabasePage : DatabaseFormBase
	{
		public DatabasePage(string server, string instance, string database)
		{
			Text = "Shared example";
			title.Text = "SQL Server";
			description.Text = "The server and database that were backed up. Next checks that the server answers with Windows authentication.";
			sqlServerName.Text = server;
			sqlInstanceName.Text = instance;
			sqlDatabaseName.Text = database;
			btnBack.Enabled = false;
			btnNext.Click += delegate
			{
				Console.WriteLine("Page: validateFields = " + validateFields());
				Close();
			};
			btnCancel.Click += delegate { Close(); };
		}
	}
}
