using System;
using System.Data.SqlClient;
using System.Windows.Forms;

using App_Galmetra;
using App_Galmetra.DataModel;

namespace AppGalmetraConfiguration
{
	/// <summary>
	/// The Active Directory to import the users from: its domain, server and the account that
	/// reads it. Saved in the settings and as the data source of that domain.
	/// </summary>
	public class ADSelectADInfoForm : TemplateNew
	{
		private TextBox adDomainName;
		private TextBox adServerAddress;
		private TextBox adUserName;
		private TextBox adUserPassword;

		public ADSelectADInfoForm()
		{
			title.Text = "Active Directory";
			adDomainName = addField("adDomainName", "Domain Name:", new TextBox(), 0);
			adServerAddress = addField("adServerAddress", "Server Address[:Port]:", new TextBox(), 1);
			adUserName = addField("adUserName", "User Name:", new TextBox(), 2);
			adUserPassword = addField("adUserPassword", "Password:", new TextBox(), 3);
			adUserPassword.PasswordChar = '*';
			btnBack.Click += new EventHandler(back_Click);
			btnNext.Click += new EventHandler(next_Click);
			initFields();
		}

		public override void initFields()
		{
			adDomainName.Text = Configuration.adDomainName;
			adServerAddress.Text = Configuration.adServerAddress;
			adUserName.Text = Configuration.adUserName;
			adUserPassword.Text = Configuration.adUserPassword;
		}

		/// <summary>
		/// A data source of the same domain is updated, keeping its label and search base;
		/// otherwise one is added, labelled with the domain.
		/// </summary>
		protected override void saveFields()
		{
			Configuration.adDomainName = adDomainName.Text.Trim();
			Configuration.adServerAddress = adServerAddress.Text.Trim();
			Configuration.adUserName = adUserName.Text.Trim();
			Configuration.adUserPassword = adUserPassword.Text;

			DataSourcesDs.DataSourcesDataTable sources = DataSourcesDb.get(new SqlParameter("@dataSourceName", Configuration.adDomainName));
			if (sources.Count > 0)
				DataSourcesDb.updateDataSources(sources[0].dataSource_guid, Configuration.adDomainName, Configuration.adUserName, Configuration.adUserPassword, Configuration.adServerAddress, sources[0].adFilter, sources[0].dataSourceLabel);
			else
				DataSourcesDb.insertDataSources(Configuration.adDomainName, Configuration.adUserName, Configuration.adUserPassword, Configuration.adServerAddress, "", Configuration.adDomainName);
		}

		protected override bool validateFields()
		{
			if (adDomainName.Text.Trim() == "" || adServerAddress.Text.Trim() == "" || adUserName.Text.Trim() == "")
			{
				ShowMessageBox("Please enter data in all fields before going to the next step.", Configuration.CONFIG_ALERT_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		private void back_Click(object sender, EventArgs e)
		{
			moveTo(Program.adSelectDataDestinationForm);
		}

		private void next_Click(object sender, EventArgs e)
		{
			if (validateFields())
			{
				saveFields();
				moveTo(Program.adSelectColumnsForm);
			}
		}
	}
}
