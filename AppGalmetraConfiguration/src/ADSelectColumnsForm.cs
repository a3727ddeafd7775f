/*
 * Runs a wizard page that maps imported user attributes to first and last name, three phone
 * columns and an optional filter. The constructor builds the lists from Utils.ldapColums() and
 * loads the saved choices. Next checks the entries, writes them to Configuration, calls
 * configureSQL(false) and moves on. Back returns to a page that depends on the data source type.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using App_Galmetra;

namespace AppGalmetraConfiguration
{
	/// <summary>
	/// Which of the imported user attributes are the names, the phone numbers and the filter;
	/// Next builds the users view over them.
	/// </summary>
	public class ADSelectColumnsForm : TemplateNew
	{
		private ComboBox firstNameColumn;
		private ComboBox lastNameColumn;
		private ComboBox officePhoneColumn;
		private ComboBox mobilePhoneColumn;
		private ComboBox otherPhoneColumn;
		private ComboBox filterColumn;
		private ComboBox filterType;
		private TextBox filterColumnLabel;

		public ADSelectColumnsForm()
		{
			title.Text = "User Columns";
			// The text attributes that the import reads.
			string[] columns = Utils.ldapColums().Where(c => c != "" && c != "distinguishedname" && !c.EndsWith("Photo")).Distinct().ToArray();
			// The columns list has dropped empty names, distinguishedname, every name ending in
			// Photo and duplicates. jpegPhoto and thumbnailPhoto, for example, never appear.
			firstNameColumn = addList("firstNameColumn", "First Name Column:", 0, columns);
			lastNameColumn = addList("lastNameColumn", "Last Name Column:", 1, columns);
			officePhoneColumn = addList("officePhoneColumn", "Office Phone Column:", 2, columns);
			// The mobile, other phone and filter lists each start with a Configuration constant,
			// so their index 0 always means that entry and not an attribute.
			mobilePhoneColumn = addList("mobilePhoneColumn", "Mobile Phone Column:", 3, new[] { Configuration.NO_MOBILE_PHONE }.Concat(columns).ToArray());
			otherPhoneColumn = addList("otherPhoneColumn", "Other Phone Column:", 4, new[] { Configuration.NO_OTHER_PHONE }.Concat(columns).ToArray());
			filterColumn = addList("filterColumn", "Filter Column:", 5, new[] { Configuration.NO_OTHER_FILTER }.Concat(columns).ToArray());
			filterType = addList("filterType", "Filter Column Type:", 6, "Numeric", "Alpha");
			filterColumnLabel = addField("filterColumnLabel", "Label for Filter Column:", new TextBox(), 7);
			// The label is held to 12 characters.
			filterColumnLabel.MaxLength = 12;
			btnBack.Click += new EventHandler(back_Click);
			btnNext.Click += new EventHandler(next_Click);
			// initFields runs after every list is filled, so the saved text can match one of the
			// entries.
			initFields();
		}

		public override void initFields()
		{
			firstNameColumn.Text = Configuration.firstNameColumn;
			lastNameColumn.Text = Configuration.lastNameColumn;
			officePhoneColumn.Text = Configuration.officePhoneColumn;
			mobilePhoneColumn.Text = Configuration.mobilePhoneColumn;
			otherPhoneColumn.Text = Configuration.otherPhoneColumn;
			filterColumn.Text = Configuration.filterColumn;
			// A saved filter column that matches no entry leaves SelectedIndex at -1. The first
			// entry, NO_OTHER_FILTER, is then selected, so the test in validateFields sees 0.
			if (filterColumn.SelectedIndex < 0)
				filterColumn.SelectedIndex = 0;
			filterType.Text = Configuration.filterType;
			filterColumnLabel.Text = Configuration.filterPrompt;
		}

		/// <summary>
		/// As on the SQL Server page, no phone column is saved as the text null.
		/// </summary>
		protected override void saveFields()
		{
			Configuration.firstNameColumn = firstNameColumn.Text;
			Configuration.lastNameColumn = lastNameColumn.Text;
			Configuration.officePhoneColumn = officePhoneColumn.Text;
			Configuration.mobilePhoneColumn = mobilePhoneColumn.Text == "" ? "null" : mobilePhoneColumn.Text;
			Configuration.otherPhoneColumn = otherPhoneColumn.Text == "" ? "null" : otherPhoneColumn.Text;
			Configuration.filterColumn = filterColumn.Text;
			Configuration.filterType = filterType.Text;
			Configuration.filterPrompt = filterColumnLabel.Text;
		}

		/// <summary>
		/// The type and label of the filter are asked only when there is a filter column.
		/// </summary>
		protected override bool validateFields()
		{
			// && binds tighter than ||. The name and office columns are always required, while
			// type and label are checked only when SelectedIndex is not 0. For example, index 0
			// with an empty label passes, and index 2 with a label of spaces fails.
			if (firstNameColumn.Text == "" || lastNameColumn.Text == "" || officePhoneColumn.Text == "" ||
				filterColumn.SelectedIndex != 0 && (filterType.Text == "" || filterColumnLabel.Text.Trim() == ""))
			{
				ShowMessageBox("Please enter data in all fields before going to the next step.", Configuration.CONFIG_ALERT_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		private void back_Click(object sender, EventArgs e)
		{
			// Back returns to the page the flow came from for this data source type.
			if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_AD)
				moveTo(Program.adSelectADInfoForm);
			else
				moveTo(Program.adSelectDataDestinationForm);
		}

		private void next_Click(object sender, EventArgs e)
		{
			if (validateFields())
			{
				// Saving comes first so Configuration holds the new column choices when
				// configureSQL(false) runs. If validation fails, nothing is saved and the page
				// stays.
				saveFields();
				Configure.getInstance(this).configureSQL(false);
				moveTo(Program.callManagerInfoForm);
			}
		}
	}
}
