/*
 * The first SQL wizard step: the user types a server name and sa password, then picks a database
 * and a table or view. Leaving the password box reads the database list from master. Choosing a
 * database loads that database's user tables and views. Next validates and saves the four values
 * to Configuration, then calls initFields on the column form and shows it, so the column lists
 * reflect the saved table.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

using App_Galmetra;
using Shared.DB;

namespace AppGalmetraConfiguration
{
	public class SQLSelectDataSourceForm : Template
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox sqlDatabaseName;
		private System.Windows.Forms.TextBox saPassword;
		private System.Windows.Forms.TextBox sqlServerName;
		private System.Windows.Forms.ComboBox sqlTableViewName;

		/// <summary>
		/// initFields runs after InitializeComponent so that saved values can be put into controls
		/// that already exist.
		/// </summary>
		public SQLSelectDataSourceForm()
		{
			InitializeComponent();
			this.Text = "Select the data source";
			this.description.LoadFile( System.IO.Path.Combine(Configuration.path, @"Configuration\Help\Select the data source.rtf" ), System.Windows.Forms.RichTextBoxStreamType.RichText );
			btnBack.Click += new EventHandler( this.back_Click );
			btnNext.Click += new EventHandler( this.next_Click );
			initFields();
		}
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.sqlDatabaseName = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.sqlTableViewName = new System.Windows.Forms.ComboBox();
			this.saPassword = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.sqlServerName = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// btnNext
			// 
			this.btnNext.Name = "btnNext";
			this.btnNext.TabIndex = 5;
			// 
			// btnCancel
			// 
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 6;
			// 
			// btnBack
			// 
			this.btnBack.Name = "btnBack";
			this.btnBack.TabIndex = 7;
			// 
			// description
			// 
			this.description.Name = "description";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(272, 112);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(248, 24);
			this.label1.TabIndex = 3;
			this.label1.Text = "SQL Server Name:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(272, 224);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(248, 24);
			this.label2.TabIndex = 5;
			this.label2.Text = "Datasource Database:";
			// 
			// sqlDatabaseName
			// 
			this.sqlDatabaseName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.sqlDatabaseName.Location = new System.Drawing.Point(272, 240);
			this.sqlDatabaseName.Name = "sqlDatabaseName";
			this.sqlDatabaseName.Size = new System.Drawing.Size(248, 21);
			this.sqlDatabaseName.Sorted = true;
			this.sqlDatabaseName.TabIndex = 3;
			this.sqlDatabaseName.SelectedIndexChanged += new System.EventHandler(this.sqlDatabaseName_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(272, 280);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(248, 24);
			this.label3.TabIndex = 7;
			this.label3.Text = "Table or View:";
			// 
			// sqlTableViewName
			// 
			this.sqlTableViewName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.sqlTableViewName.Location = new System.Drawing.Point(272, 296);
			this.sqlTableViewName.Name = "sqlTableViewName";
			this.sqlTableViewName.Size = new System.Drawing.Size(248, 21);
			this.sqlTableViewName.Sorted = true;
			this.sqlTableViewName.TabIndex = 4;
			// 
			// saPassword
			// 
			this.saPassword.Location = new System.Drawing.Point(272, 184);
			this.saPassword.Name = "saPassword";
			this.saPassword.PasswordChar = '*';
			this.saPassword.Size = new System.Drawing.Size(248, 20);
			this.saPassword.TabIndex = 2;
			this.saPassword.Text = "";
			this.saPassword.Leave += new System.EventHandler(this.saPassword_Leave);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(272, 168);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(248, 16);
			this.label5.TabIndex = 12;
			this.label5.Text = "'sa' Account Password:";
			// 
			// sqlServerName
			// 
			this.sqlServerName.Location = new System.Drawing.Point(272, 128);
			this.sqlServerName.Name = "sqlServerName";
			this.sqlServerName.Size = new System.Drawing.Size(248, 20);
			this.sqlServerName.TabIndex = 1;
			this.sqlServerName.Text = "";
			// 
			// SQLSelectDataSourceForm
			// 
			this.Controls.Add(this.sqlServerName);
			this.Controls.Add(this.saPassword);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.sqlTableViewName);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.sqlDatabaseName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "SQLSelectDataSourceForm";
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.sqlDatabaseName, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.sqlTableViewName, 0);
			this.Controls.SetChildIndex(this.label5, 0);
			this.Controls.SetChildIndex(this.saPassword, 0);
			this.Controls.SetChildIndex(this.sqlServerName, 0);
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.Controls.SetChildIndex(this.description, 0);
			this.ResumeLayout(false);

		}

		public override void initFields()
		{
			sqlServerName.Text = Configuration.sqlServer;
			saPassword.Text = Configuration.sqlPassword;
			// When both values were already saved, the leave handler runs so the database box is
			// re-selected, which triggers loading of the table list.
			if( Configuration.sqlServer != null && Configuration.sqlPassword != null )
			{
				// The leave handler is called directly with null arguments, which it does not use.
				this.saPassword_Leave( null, null );
			}
			// This comes after the leave handler, which rebuilds the database list. On a
			// DropDownList the text only selects a matching item, and that selection loads the
			// table list before the table name is set on the next line.
			sqlDatabaseName.Text = Configuration.sqlSourceDB;
			sqlTableViewName.Text = Configuration.sqlTableViewName;
		}
		#region Protected Functions
		/// <summary>
		/// Values are stored as typed, without trimming, although validateFields checks trimmed
		/// text.
		/// </summary>
		protected override void saveFields()
		{
			Configuration.sqlServer = sqlServerName.Text;
			Configuration.sqlPassword = saPassword.Text;
			Configuration.sqlSourceDB = sqlDatabaseName.Text;
			Configuration.sqlTableViewName = sqlTableViewName.Text;
		}

		/// <summary>
		/// The password is not required here. The leave handler skips loading databases when it is
		/// empty, so the database list would stay empty and fail this check.
		/// </summary>
		protected override bool validateFields()
		{
			if( sqlServerName.Text.Trim() == "" ||
				sqlDatabaseName.Text.Trim() == "" ||
				sqlTableViewName.Text.Trim() == "" )
			{
				MessageBox.Show( "Please enter data in all fields before going to the next step.", "App-Galmetra Configuration" );
				return false;
			}

			return true;
		}
		#endregion
		#region Private Functions
		private void back_Click( object sender, System.EventArgs e )
		{
			Program.dataSourceTypeForm.Location = this.Location;
			Program.dataSourceTypeForm.Show();
			this.Hide();
		}

		private void next_Click( object sender, System.EventArgs e )
		{
			if( this.validateFields() )
			{
				this.saveFields();
				// initFields is called before Show so the column lists are read from the table or
				// view that was just saved.
				Program.sqlSelectColumnsForm.initFields();
				Program.sqlSelectColumnsForm.Location = this.Location;
				Program.sqlSelectColumnsForm.Show();
				this.Hide();
			}
		}

		/// <summary>
		/// The database list is loaded only when a server name and a non-empty password are
		/// present. It connects to master with Configuration.sqlUserName and the typed password.
		/// </summary>
		private void saPassword_Leave( object sender, System.EventArgs e )
		{
			if( sqlServerName.Text.Trim() != "" &&
				saPassword.Text != "" )
			{
				this.Cursor = Cursors.WaitCursor;
				// Leaving the password box resets the table choice. Re-setting the database text
				// reloads the tables through SelectedIndexChanged when a matching item exists.
				sqlTableViewName.Text = "";
				sqlDatabaseName.Items.Clear();
				try
				{
					foreach( System.Data.DataRow row in DBTools.getDataTable( DBTools.getConnectionString( sqlServerName.Text, Configuration.sqlUserName, saPassword.Text, "master" ), "select [name] from sysdatabases" ).Rows )
						sqlDatabaseName.Items.Add( row["name"] );
				}
				catch( System.Exception ex )
				{
					// A failed database query is only logged, with no message to the user, so the
					// database box simply stays empty.
					Configuration.logger.LogError(ex);
				}
				sqlDatabaseName.Text = Configuration.sqlSourceDB;
				this.Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// This fires whenever the selection changes, including when code sets
		/// sqlDatabaseName.Text, and the table list is reloaded each time.
		/// </summary>
		private void sqlDatabaseName_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;
				sqlTableViewName.Items.Clear();
				// The table list includes user tables, plus views whose names do not start with
				// sys. It connects with the typed server, password and database, not the saved
				// ones.
				System.Data.DataTable dt = DBTools.getDataTable( DBTools.getConnectionString( sqlServerName.Text, Configuration.sqlUserName, saPassword.Text, sqlDatabaseName.Text ), "select [name] from sysobjects where type='U' or (type='V' and name not like 'sys%')" );
				for( int i = 0; i < dt.Rows.Count; i++ )
				{
					sqlTableViewName.Items.Add( dt.Rows[i]["name"] );
				}
			}
			catch( System.Exception ex )
			{
				// On any failure the error is logged and shown, and the table list is left empty.
				Configuration.logger.LogError(ex);
				System.Windows.Forms.MessageBox.Show( "There was an error reading tables and views from database", "App-Galmetra Configuration" );
			}
			finally
			{
				this.Cursor = Cursors.Arrow;
			}
		}
		#endregion
	}
}
