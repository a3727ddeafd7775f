/*
 * Last page of the configuration wizard. The constructor adds a directory name box, a tenant-site
 * list and an hours box, then fills them from Configuration through initFields. Finish runs
 * validateFields, copies the values back into Configuration and exits the application. Back moves
 * to Program.callManagerInfoForm without saving anything.
 */
using System;
using System.Windows.Forms;

using App_Galmetra;

namespace AppGalmetraConfiguration
{
	/// <summary>
	/// The last page: the directory's name on the phones, what tenants are made of and how often
	/// the users and phones are imported again. Finish saves them and ends the wizard.
	/// </summary>
	public class MiscellaneousForm : TemplateNew
	{
		private TextBox corporateDirName;
		private ComboBox siteType;
		private TextBox refreshHours;

		public MiscellaneousForm()
		{
			title.Text = "Miscellaneous";
			corporateDirName = addField("corporateDirName", "Directory Name:", new TextBox(), 0);
			// In the order of SITE_TYPE.
			siteType = addList("siteType", "Tenant Sites:", 1, "No tenants", "Device pools", "Calling search spaces");
			refreshHours = addField("refreshHours", "Import Every (Hours, 1000 = Never):", new TextBox(), 2);
			btnNext.Text = "Finish";
			btnBack.Click += new EventHandler(back_Click);
			btnNext.Click += new EventHandler(finish_Click);
			initFields();
		}

		public override void initFields()
		{
			corporateDirName.Text = Configuration.corporateDirName;
			// SelectedIndex takes the enum's integer value directly and saveFields casts it
			// straight back, so list item 0 maps to SITE_TYPE value 0.
			siteType.SelectedIndex = (int)Configuration.siteType;
			refreshHours.Text = Configuration.refreshUsersHours.ToString();
		}

		protected override void saveFields()
		{
			Configuration.corporateDirName = corporateDirName.Text.Trim();
			Configuration.siteType = (SITE_TYPE)siteType.SelectedIndex;
			// int.Parse cannot fail when finish_Click calls this, because validateFields has just
			// accepted the same text with TryParse.
			Configuration.refreshUsersHours = int.Parse(refreshHours.Text);
			// Users and CallManager data are re-imported on one shared interval, because the page
			// has no separate field for the second.
			Configuration.refreshCMDataHours = Configuration.refreshUsersHours;
		}

		protected override bool validateFields()
		{
			int hours;
			// This refuses a name made only of spaces, and hours such as 0, -5 or 12.5. A value of
			// 1000 passes like any other.
			if (corporateDirName.Text.Trim() == "" || !int.TryParse(refreshHours.Text, out hours) || hours < 1)
			{
				ShowMessageBox("Please enter a directory name and a number of hours.", Configuration.CONFIG_ALERT_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		private void back_Click(object sender, EventArgs e)
		{
			moveTo(Program.callManagerInfoForm);
		}

		private void finish_Click(object sender, EventArgs e)
		{
			if (validateFields())
			{
				saveFields();
				// Exit is reached only after a successful save, so the values are already in
				// Configuration when the wizard ends.
				Application.Exit();
			}
		}
	}
}
