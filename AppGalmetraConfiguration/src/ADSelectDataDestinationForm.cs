using System;
using System.Windows.Forms;

using App_Galmetra;
using Shared.DB;
using Shared.Setup;

namespace AppGalmetraConfiguration
{
	/// <summary>
	/// Where the Active Directory or Call Manager users are kept: the SQL Server, its instance and
	/// the application database, which Next makes ready.
	/// </summary>
	public class ADSelectDataDestinationForm : TemplateNew
	{
		private TextBox sqlServerName;
		private TextBox sqlInstanceName;
		private TextBox sqlDatabaseName;

		public ADSelectDataDestinationForm()
		{
			title.Text = "Data Destination";
			sqlServerName = addField("sqlServerName", "SQL Server Name:", new TextBox(), 0);
			sqlInstanceName = addField("sqlInstanceName", "Instance Name:", new TextBox(), 1);
			sqlDatabaseName = addField("sqlDatabaseName", "Database:", new TextBox(), 2);
			btnBack.Click += new EventHandler(back_Click);
			btnNext.Click += new EventHandler(next_Click);
			initFields();
		}

		public override void initFields()
		{
			sqlServerName.Text = Configuration.sqlServer;
			sqlInstanceName.Text = Configuration.sqlInstanceName;
			// Emptied when the data source type changes between SQL Server and a directory, so
			// that the database is chosen again.
			sqlDatabaseName.Text = Configuration.sqlSourceDB;
		}

		protected override void saveFields()
		{
			Configuration.sqlServer = sqlServerName.Text.Trim();
			Configuration.sqlInstanceName = sqlInstanceName.Text.Trim();
			Configuration.sqlDatabase = sqlDatabaseName.Text.Trim();
			Configuration.sqlSourceDB = Configuration.sqlDatabase;
		}

		/// <summary>
		/// The server must answer with Windows authentication, as the site signs in.
		/// </summary>
		protected override bool validateFields()
		{
			if (sqlServerName.Text.Trim() == "" || sqlDatabaseName.Text.Trim() == "")
			{
				ShowMessageBox("Please enter data in all fields before going to the next step.", Configuration.CONFIG_ALERT_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			string server = sqlServerName.Text.Trim();
			if (sqlInstanceName.Text.Trim() != "")
				server += @"\" + sqlInstanceName.Text.Trim();
			if (!DbConfig.checkSqlServerConnection(DBTools.getSSPIConnectionString(server, "master", 60)))
			{
				ShowMessageBox("Could not connect to SQL Server " + server + " with Windows authentication.", Configuration.CONFIG_ALERT_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		private void back_Click(object sender, EventArgs e)
		{
			moveTo(Program.dataSourceTypeForm);
		}

		private void next_Click(object sender, EventArgs e)
		{
			if (validateFields())
			{
				saveFields();
				Configure.getInstance(this).configureSQL(false);
				// Call Manager users need no directory server.
				if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_AD)
					moveTo(Program.adSelectADInfoForm);
				else
					moveTo(Program.adSelectColumnsForm);
			}
		}
	}
}
