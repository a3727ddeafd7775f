/*
 * A wizard step that maps columns of the chosen SQL table or view to an ID, first and last name,
 * three phone numbers and an optional filter column with its label and type. initFields fills the
 * drop-downs from the source database's system catalog and preselects the values held in
 * Configuration. The data source form calls it before showing this form. Next runs validateFields,
 * then saveFields, then configureSQL, and moves on to the call manager info form. When the ID
 * column changes, validateFields asks the user to confirm and saveFields clears the TenantUserMap
 * table in the target database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

using App_Galmetra;
using Shared;
using Shared.DB;

namespace AppGalmetraConfiguration
{
	public class SQLSelectColumnsForm : Template
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox idColumn;
		private System.Windows.Forms.ComboBox firstNameColumn;
		private System.Windows.Forms.ComboBox lastNameColumn;
		private System.Windows.Forms.ComboBox filterColumn;
		private System.Windows.Forms.ComboBox filterType;
		private System.Windows.Forms.ComboBox officePhoneColumn;
		private System.Windows.Forms.ComboBox mobilePhoneColumn;
		private System.Windows.Forms.ComboBox otherPhoneColumn;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox filterColumnLabel;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;

		/// <summary>
		/// The help text is loaded from an RTF file under Configuration.path. The two filter types
		/// are added here once, because initFields never clears filterType and would add duplicates
		/// on every call.
		/// </summary>
		public SQLSelectColumnsForm()
		{
			InitializeComponent();
			this.Text = "Select the data columns";
			this.description.LoadFile( System.IO.Path.Combine(Configuration.path, @"Configuration\Help\Select the data columns.rtf" ), System.Windows.Forms.RichTextBoxStreamType.RichText );
			btnBack.Click += new EventHandler( this.back_Click );
			btnNext.Click += new EventHandler( this.next_Click );
			filterType.Items.Add( "Numeric" );
			filterType.Items.Add( "Alpha" );
		}

		/// <summary>
		/// Each list except filterType is cleared first, so calling this again after a new table or
		/// view is chosen does not duplicate entries. There is no catch, so a failed query
		/// propagates to the caller after the cursor is restored.
		/// </summary>
		public override void initFields()
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;
				idColumn.Items.Clear();
				firstNameColumn.Items.Clear();
				lastNameColumn.Items.Clear();
				filterColumn.Items.Clear();
				officePhoneColumn.Items.Clear();
				mobilePhoneColumn.Items.Clear();
				otherPhoneColumn.Items.Clear();

				// The "no filter" and "no phone" entries are added before the column names;
				// validateFields and filterColumn_SelectedIndexChanged treat index 0 of
				// filterColumn as "no filter".
				filterColumn.Items.Add( Configuration.NO_OTHER_FILTER );
				mobilePhoneColumn.Items.Add( Configuration.NO_MOBILE_PHONE );
				otherPhoneColumn.Items.Add( Configuration.NO_OTHER_PHONE );

				// Image, timestamp, sql_variant, uniqueidentifier and binary columns are excluded here,
				// so they cannot be picked for names, phones or the filter.
				DataTable columns = DBTools.getDataTable( Configuration.sourceDbConnectionString, "select distinct sc.name from syscolumns sc inner join sysobjects so on so.id=sc.id inner join systypes st on st.xtype=sc.xtype where so.name = @tableViewName and st.name not in('image', 'timestamp', 'sql_variant', 'uniqueidentifier', 'binary', 'varbinary') " , new SqlParameter("@tableViewName", Configuration.sqlTableViewName ) );
				// Each column name from the first query goes into all six non-ID lists, after the
				// placeholder entries added above.
				for ( int i = 0; i < columns.Rows.Count; i++ )
				{
					firstNameColumn.Items.Add( columns.Rows[i]["name"] );
					lastNameColumn.Items.Add( columns.Rows[i]["name"] );
					officePhoneColumn.Items.Add( columns.Rows[i]["name"] );
					mobilePhoneColumn.Items.Add( columns.Rows[i]["name"] );
					otherPhoneColumn.Items.Add( columns.Rows[i]["name"] );
					filterColumn.Items.Add( columns.Rows[i]["name"] );
				}
				// The ID list uses a different exclusion set: uniqueidentifier is allowed, but
				// text and ntext are dropped because validateFields converts the ID to
				// nvarchar(100) and compares distinct values.
				DataTable idColumns = DBTools.getDataTable( Configuration.sourceDbConnectionString, "select distinct sc.name from syscolumns sc inner join sysobjects so on so.id=sc.id inner join systypes st on st.xtype=sc.xtype where so.name = @tableViewName and st.name not in('image', 'timestamp', 'sql_variant', 'binary', 'varbinary', 'text', 'ntext') " , new SqlParameter("@tableViewName", Configuration.sqlTableViewName ) );
				// The ID list gets its own loop because it is built from the second query's
				// result.
				for ( int i = 0; i < idColumns.Rows.Count; i++ )
				{
					idColumn.Items.Add( idColumns.Rows[i]["name"] );
				}
				// Setting Text on a DropDownList combo only selects a matching item, so a saved
				// column that no longer exists leaves the box empty and validation then fails.
				idColumn.Text = Configuration.idColumn;
				firstNameColumn.Text = Configuration.firstNameColumn;
				lastNameColumn.Text = Configuration.lastNameColumn;
				officePhoneColumn.Text = Configuration.officePhoneColumn;
				mobilePhoneColumn.Text = Configuration.mobilePhoneColumn;
				otherPhoneColumn.Text = Configuration.otherPhoneColumn;
				filterColumn.Text = Configuration.filterColumn;
				// These lines run after filterColumn.Text is set, because that assignment can fire
				// filterColumn_SelectedIndexChanged. That handler overwrites the label with the
				// column name and may clear the type, so assigning the saved values afterwards
				// restores them.
				filterType.Text = Configuration.filterType;
				filterColumnLabel.Text = Configuration.filterPrompt;
			}
			finally
			{
				// This runs even when a query throws, so the wait cursor never stays on.
				this.Cursor = Cursors.Arrow;
			}
		}
		#region Protected Functions
		/// <summary>
		/// This copies the controls into Configuration. The TenantUserMap cleanup runs only when
		/// the target database already exists, as reported by databaseExists on the master
		/// connection.
		/// </summary>
		protected override void saveFields()
		{
			// The saved ID column is compared before it is overwritten below, so this check must
			// stay ahead of the assignments. Existing TenantUserMap rows were keyed by the old ID
			// and are removed once the ID column changes.
			if( Configuration.idColumn != idColumn.Text && Shared.Setup.DbConfig.databaseExists( Configuration.masterConnectionString, Configuration.sqlDatabase ) )
			{
				//Have to delete associated data in good order to not violate constraints
				DBTools.executeNonQuery( Configuration.connectionString,			" if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[TenantUserMap]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) " +
																					" delete from TenantUserMap "
																				);
			}
			
			// From here on Configuration.idColumn holds the new value, so the comparison above
			// would no longer see a change.
			Configuration.idColumn = idColumn.Text;
			Configuration.firstNameColumn = firstNameColumn.Text;
			Configuration.lastNameColumn = lastNameColumn.Text;
			// An empty phone column is saved as the literal text null, not as an empty string.
			Configuration.officePhoneColumn = officePhoneColumn.Text.Trim();
			if( Configuration.officePhoneColumn == "" )
				Configuration.officePhoneColumn = "null";
			Configuration.mobilePhoneColumn = mobilePhoneColumn.Text.Trim();
			if( Configuration.mobilePhoneColumn == "" )
				Configuration.mobilePhoneColumn = "null";
			Configuration.otherPhoneColumn = otherPhoneColumn.Text.Trim();
			if( Configuration.otherPhoneColumn == "" )
				Configuration.otherPhoneColumn = "null";
			// When no filter is chosen, the placeholder entry's text is stored as the filter
			// column.
			Configuration.filterColumn = filterColumn.Text;
			Configuration.filterPrompt = filterColumnLabel.Text;
			Configuration.filterType = filterType.Text;
		}

		/// <summary>
		/// The checks run in order: required fields, then ID uniqueness against the source table,
		/// then confirmation of an ID change. The first failure shows a message and returns false.
		/// </summary>
		protected override bool validateFields()
		{
			// && binds tighter than ||, so the label and type are required only when a real filter
			// column is chosen, meaning the index is not 0. Mobile and other phone may be left
			// empty.
			if( idColumn.Text.Trim() == "" ||
				firstNameColumn.Text.Trim() == "" ||
				lastNameColumn.Text.Trim() == "" ||
				officePhoneColumn.Text.Trim() == "" ||
				filterColumn.Text.Trim() == "" ||
				filterColumn.SelectedIndex != 0 &&
				( filterColumnLabel.Text.Trim() == "" ||
				  filterType.Text == "" ) )
			{
				MessageBox.Show( "Please enter data in all fields before going to the next step.", "App-Galmetra Configuration" );
				return false;
			}

			// This is count of non-null values minus count of distinct values. For example, IDs 1,
			// 2, 2 and NULL give 3 - 2 = 1, so the check fails. NULLs are not counted as
			// duplicates, and values are compared by their first 100 characters.
			if( DBTools.executeScalar( Configuration.sourceDbConnectionString, " select  count( convert(nvarchar(100), " + quoteIdentifier( idColumn.Text.Trim() ) + ") ) -  count( distinct convert(nvarchar(100), " + quoteIdentifier( idColumn.Text.Trim() ) + ") ) as duplicates  from " + quoteIdentifier( Configuration.sqlTableViewName ) ) > 0 )
			{
				MessageBox.Show( "The ID column must have unique values.", "App-Galmetra Configuration" );
				return false;
			}
			
			// No prompt is shown on first setup, when no ID column has been saved yet. Cancel
			// keeps the user on this step, and nothing is deleted.
			if( Configuration.idColumn != idColumn.Text && Configuration.idColumn != "" )
			{
				return MessageBox.Show("Changing the id column for user table will result in deleting all the associations betwwen users and tenants. Are you sure you want to do this?", "App-Galmetra Configuration", System.Windows.Forms.MessageBoxButtons.OKCancel) == DialogResult.OK;
			}

			return true;
		}
		#endregion
		#region Private Functions
		/// <summary>
		/// This wraps the name in brackets and doubles any ] inside it, so the name is read as one
		/// identifier. For example, a]b becomes [a]]b].
		/// </summary>
		private static string quoteIdentifier( string name )
		{
			// A null name yields [].
			return "[" + ( name ?? "" ).Replace( "]", "]]" ) + "]";
		}

		/// <summary>
		/// Nothing on this form is saved to Configuration when going back. The controls keep their
		/// current selections.
		/// </summary>
		private void back_Click( object sender, System.EventArgs e )
		{
			Program.sqlSelectDataSourceForm.Show();
			// The next form takes this form's position so the wizard appears to stay in one place.
			Program.sqlSelectDataSourceForm.Location = this.Location;
			this.Hide();
		}

		private void next_Click( object sender, System.EventArgs e )
		{
			// The order is validate, save, then configure, because configureSQL runs after the
			// Configuration fields have been updated.
			if( this.validateFields() )
			{
				this.saveFields();
				// The status text is set before configureSQL runs.
				Program.sqlSelectColumnsForm.status = "Configure sql.";
				Configure.getInstance(null).configureSQL( false );
				//CallManagerInfo
				Program.callManagerInfoForm.Show();
				Program.callManagerInfoForm.Location = this.Location;
				this.Hide();
			}
		}

		/// <summary>
		/// Designer layout. The three phone boxes sit side by side at y 208 and share TabIndex 4.
		/// label9 and label10 have no text and sit at the origin.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.firstNameColumn = new System.Windows.Forms.ComboBox();
			this.lastNameColumn = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.filterColumn = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.filterColumnLabel = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.officePhoneColumn = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.filterType = new System.Windows.Forms.ComboBox();
			this.idColumn = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.mobilePhoneColumn = new System.Windows.Forms.ComboBox();
			this.otherPhoneColumn = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnNext
			// 
			this.btnNext.Name = "btnNext";
			this.btnNext.TabIndex = 100;
			// 
			// btnCancel
			// 
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 101;
			// 
			// btnBack
			// 
			this.btnBack.Name = "btnBack";
			this.btnBack.TabIndex = 102;
			// 
			// description
			// 
			this.description.Name = "description";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(272, 112);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(248, 16);
			this.label1.TabIndex = 7;
			this.label1.Text = "First Name Column:";
			// 
			// firstNameColumn
			// 
			this.firstNameColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.firstNameColumn.Location = new System.Drawing.Point(272, 128);
			this.firstNameColumn.Name = "firstNameColumn";
			this.firstNameColumn.Size = new System.Drawing.Size(264, 21);
			this.firstNameColumn.Sorted = true;
			this.firstNameColumn.TabIndex = 2;
			// 
			// lastNameColumn
			// 
			this.lastNameColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.lastNameColumn.Location = new System.Drawing.Point(272, 168);
			this.lastNameColumn.Name = "lastNameColumn";
			this.lastNameColumn.Size = new System.Drawing.Size(264, 21);
			this.lastNameColumn.Sorted = true;
			this.lastNameColumn.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(272, 152);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(248, 16);
			this.label2.TabIndex = 9;
			this.label2.Text = "Last Name Column:";
			// 
			// filterColumn
			// 
			this.filterColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.filterColumn.Location = new System.Drawing.Point(272, 248);
			this.filterColumn.Name = "filterColumn";
			this.filterColumn.Size = new System.Drawing.Size(264, 21);
			this.filterColumn.Sorted = true;
			this.filterColumn.TabIndex = 5;
			this.filterColumn.SelectedIndexChanged += new System.EventHandler(this.filterColumn_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(272, 232);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(248, 16);
			this.label3.TabIndex = 11;
			this.label3.Text = "Filter Column:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(272, 312);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(248, 16);
			this.label4.TabIndex = 13;
			this.label4.Text = "Label for Filter Column:";
			// 
			// filterColumnLabel
			// 
			this.filterColumnLabel.Location = new System.Drawing.Point(272, 328);
			this.filterColumnLabel.MaxLength = 12;
			this.filterColumnLabel.Name = "filterColumnLabel";
			this.filterColumnLabel.Size = new System.Drawing.Size(264, 20);
			this.filterColumnLabel.TabIndex = 7;
			this.filterColumnLabel.Text = "";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(224, 208);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(40, 16);
			this.label5.TabIndex = 15;
			this.label5.Text = "Phone:";
			// 
			// officePhoneColumn
			// 
			this.officePhoneColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.officePhoneColumn.Location = new System.Drawing.Point(272, 208);
			this.officePhoneColumn.Name = "officePhoneColumn";
			this.officePhoneColumn.Size = new System.Drawing.Size(88, 21);
			this.officePhoneColumn.Sorted = true;
			this.officePhoneColumn.TabIndex = 4;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(272, 272);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(248, 16);
			this.label6.TabIndex = 17;
			this.label6.Text = "Filter Column Type:";
			// 
			// filterType
			// 
			this.filterType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.filterType.Location = new System.Drawing.Point(272, 288);
			this.filterType.Name = "filterType";
			this.filterType.Size = new System.Drawing.Size(264, 21);
			this.filterType.TabIndex = 6;
			// 
			// idColumn
			// 
			this.idColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.idColumn.Location = new System.Drawing.Point(272, 88);
			this.idColumn.Name = "idColumn";
			this.idColumn.Size = new System.Drawing.Size(264, 21);
			this.idColumn.Sorted = true;
			this.idColumn.TabIndex = 1;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(272, 72);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(248, 16);
			this.label7.TabIndex = 19;
			this.label7.Text = "ID Column:";
			// 
			// mobilePhoneColumn
			// 
			this.mobilePhoneColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mobilePhoneColumn.Location = new System.Drawing.Point(360, 208);
			this.mobilePhoneColumn.Name = "mobilePhoneColumn";
			this.mobilePhoneColumn.Size = new System.Drawing.Size(88, 21);
			this.mobilePhoneColumn.Sorted = true;
			this.mobilePhoneColumn.TabIndex = 4;
			// 
			// otherPhoneColumn
			// 
			this.otherPhoneColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.otherPhoneColumn.Location = new System.Drawing.Point(448, 208);
			this.otherPhoneColumn.Name = "otherPhoneColumn";
			this.otherPhoneColumn.Size = new System.Drawing.Size(88, 21);
			this.otherPhoneColumn.Sorted = true;
			this.otherPhoneColumn.TabIndex = 4;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(272, 192);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(40, 16);
			this.label8.TabIndex = 104;
			this.label8.Text = "Office";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(0, 0);
			this.label9.Name = "label9";
			this.label9.TabIndex = 105;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(0, 0);
			this.label10.Name = "label10";
			this.label10.TabIndex = 104;
			// 
			// SQLSelectColumnsForm
			// 
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.idColumn);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.filterType);
			this.Controls.Add(this.filterColumn);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.officePhoneColumn);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.filterColumnLabel);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lastNameColumn);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.firstNameColumn);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mobilePhoneColumn);
			this.Controls.Add(this.otherPhoneColumn);
			this.Name = "SQLSelectColumnsForm";
			this.Controls.SetChildIndex(this.otherPhoneColumn, 0);
			this.Controls.SetChildIndex(this.mobilePhoneColumn, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.firstNameColumn, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.lastNameColumn, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			this.Controls.SetChildIndex(this.filterColumnLabel, 0);
			this.Controls.SetChildIndex(this.label5, 0);
			this.Controls.SetChildIndex(this.officePhoneColumn, 0);
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.Controls.SetChildIndex(this.description, 0);
			this.Controls.SetChildIndex(this.label6, 0);
			this.Controls.SetChildIndex(this.filterColumn, 0);
			this.Controls.SetChildIndex(this.filterType, 0);
			this.Controls.SetChildIndex(this.label7, 0);
			this.Controls.SetChildIndex(this.idColumn, 0);
			this.Controls.SetChildIndex(this.label8, 0);
			this.Controls.SetChildIndex(this.label9, 0);
			this.Controls.SetChildIndex(this.label10, 0);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Index 0 is the "no filter" entry. The default label copies the column name, cut to 12
		/// characters to match the text box MaxLength.
		/// </summary>
		private void filterColumn_SelectedIndexChanged( object sender, EventArgs e )
		{
			if( filterColumn.SelectedIndex != 0 )
			{
				filterColumnLabel.Enabled = true;
				filterType.Enabled = true;
				// The default label is capped at 12 characters. For example, a 14-character column
				// name such as EmployeeNumber gives len 12 and the label EmployeeNumb.
				int len = filterColumn.Text.Length;
				if( len > 12 )
					len = 12;
				filterColumnLabel.Text = filterColumn.Text.Substring( 0, len );
			}
			else
			{
				// Choosing the placeholder clears and disables both boxes, so validateFields does
				// not require them.
				filterColumnLabel.Text = "";
				filterType.Text = "";
				filterColumnLabel.Enabled = false;
				filterType.Enabled = false;
			}
		}
		#endregion
	}
}
