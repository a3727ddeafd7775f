/*
 * Runs a wizard page for the Call Manager address, AXL user, password and version. On Next it
 * checks the fields, writes them to Configuration and to the cluster 1 site details, then moves
 * on. Back goes to the column page that matches the data source type.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

using App_Galmetra;
using App_Galmetra.DataModel;

namespace AppGalmetraConfiguration
{
	/// <summary>
	/// The Call Manager that the phones belong to: its address, the AXL account and its version.
	/// Saved in the settings and as cluster 1 of the site details.
	/// </summary>
	public class CallManagerInfoForm : TemplateNew
	{
		private TextBox callManagerAddress;
		private TextBox cmAdminUser;
		private TextBox cmAdminPassword;
		private ComboBox cmVersion;

		public CallManagerInfoForm()
		{
			title.Text = "Call Manager";
			callManagerAddress = addField("callManagerAddress", "Call Manager Address:", new TextBox(), 0);
			cmAdminUser = addField("cmAdminUser", "AXL User Name:", new TextBox(), 1);
			cmAdminPassword = addField("cmAdminPassword", "AXL Password:", new TextBox(), 2);
			// The password is masked on screen and is never trimmed when saved.
			cmAdminPassword.PasswordChar = '*';
			cmVersion = addList("cmVersion", "Call Manager Version:", 3, "5", "6", "7", "8", "9", "10");
			btnBack.Click += new EventHandler(back_Click);
			btnNext.Click += new EventHandler(next_Click);
			initFields();
		}

		public override void initFields()
		{
			callManagerAddress.Text = Configuration.callManagerAddress;
			cmAdminUser.Text = Configuration.cmAdminUser;
			cmAdminPassword.Text = Configuration.cmAdminPassword;
			cmVersion.Text = Configuration.cmVersion;
		}

		/// <summary>
		/// Every site of cluster 1 gets the address, account and version, keeping its own
		/// details; with none, the cluster's first site is added.
		/// </summary>
		protected override void saveFields()
		{
			// Address and user are trimmed, and the password is kept exactly as typed.
			// Configuration is written before the database calls, so a failing call leaves these
			// settings in place.
			Configuration.callManagerAddress = callManagerAddress.Text.Trim();
			Configuration.cmAdminUser = cmAdminUser.Text.Trim();
			Configuration.cmAdminPassword = cmAdminPassword.Text;
			Configuration.cmVersion = cmVersion.Text;

			// The list offers only "5" to "10"; picking "8", for example, stores 8 as the version
			// for every site.
			int version = int.Parse(cmVersion.Text);
			CUCMSiteDetailsDs.CUCMSiteDetailsDataTable sites = CUCMSiteDetailsDb.get(new SqlParameter("@clusterNumber", 1));
			foreach (CUCMSiteDetailsDs.CUCMSiteDetailsRow site in sites)
			{
				// Each site keeps its own code, location, address, prefix and label. ToString
				// turns DBNull into an empty string. A DBNull cmid gives null under as Guid?, so a
				// new Guid takes its place, while an existing cmid is kept.
				CUCMSiteDetailsDb.updateCUCMSiteDetails((int)site["id"], Configuration.callManagerAddress, Configuration.cmAdminUser, Configuration.cmAdminPassword,
					site["siteCode"].ToString(), site["location"].ToString(), site["siteAddress"].ToString(), site["prefix"].ToString(), 1, version, site["cmid"] as Guid? ?? Guid.NewGuid(), site["label"].ToString());
			}
			// With no cluster 1 rows the loop above did nothing. One site is then inserted with
			// empty site fields, a new Guid and the label Cluster 1.
			if (sites.Count == 0)
				CUCMSiteDetailsDb.insertCUCMSiteDetails(Configuration.callManagerAddress, Configuration.cmAdminUser, Configuration.cmAdminPassword, "", "", "", "", 1, version, Guid.NewGuid(), "Cluster 1");
		}

		protected override bool validateFields()
		{
			// Address and user must be non-blank after trimming, and a version must be chosen. The
			// password may be empty.
			if (callManagerAddress.Text.Trim() == "" || cmAdminUser.Text.Trim() == "" || cmVersion.Text == "")
			{
				ShowMessageBox("Please enter data in all fields before going to the next step.", Configuration.CONFIG_ALERT_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		private void back_Click(object sender, EventArgs e)
		{
			// Back leads to the column page of whichever data source was chosen.
			if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_SQL)
				moveTo(Program.sqlSelectColumnsForm);
			else
				moveTo(Program.adSelectColumnsForm);
		}

		private void next_Click(object sender, EventArgs e)
		{
			if (validateFields())
			{
				// The save, and with it the database update, happens only after validation passes
				// and before the page changes.
				saveFields();
				moveTo(Program.miscellaneousForm);
			}
		}
	}
}
