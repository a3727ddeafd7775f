/*
 * Wizard page for the SQL Server name, an optional instance and the database name. Validation
 * needs the server and database fields filled, then tests a Windows-authenticated connection to
 * the master database.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Shared.Setup.Forms
{
	/// <summary>
	/// Summary description for DatabaseForm.
	/// </summary>
	public class DatabaseFormBase : Template
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Disabled at design time, as is sqlDatabaseName, so the user cannot edit it on this page.
		/// </summary>
		protected System.Windows.Forms.TextBox sqlServerName;
		protected System.Windows.Forms.TextBox sqlInstanceName;
		private System.Windows.Forms.Label label3;
		protected System.Windows.Forms.TextBox sqlDatabaseName;
	
		public DatabaseFormBase()
		{
			InitializeComponent();		
		}

		public override bool validateFields()
		{
			if (sqlServerName.Text.Trim() == "" || sqlDatabaseName.Text.Trim() == "")
			{
				MessageBox.Show("Please enter data in all fields before going to the next step.", "Configuration");
				return false;
			}
			
			string sqlServer = sqlServerName.Text.Trim();
			// A named instance is addressed as server\instance; a blank instance leaves the bare
			// server name, which selects the default instance.
			if (sqlInstanceName.Text.Trim() != "") 
				sqlServer += @"\" + sqlInstanceName.Text.Trim();
			if (!DbConfig.checkSqlServerConnection(Shared.DB.DBTools.getSSPIConnectionString(sqlServer, "master", 60)))
			{
				MessageBox.Show("Could not connect to Sql Server using NT Authentication. Verify the Instance Name. Do you have MSDE installed?", "Configuration");
				return false;
			}
			return true;
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.sqlServerName = new System.Windows.Forms.TextBox();
			this.sqlDatabaseName = new System.Windows.Forms.TextBox();
			this.sqlInstanceName = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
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
			// 
			// description
			// 
			this.description.Name = "description";
			// 
			// title
			// 
			this.title.Name = "title";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(272, 112);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(248, 24);
			this.label1.TabIndex = 3;
			this.label1.Text = "SQL Server:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(272, 224);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(248, 24);
			this.label2.TabIndex = 5;
			this.label2.Text = "Database Name:";
			// 
			// sqlServerName
			// 
			this.sqlServerName.Enabled = false;
			this.sqlServerName.Location = new System.Drawing.Point(272, 128);
			this.sqlServerName.Name = "sqlServerName";
			this.sqlServerName.Size = new System.Drawing.Size(248, 20);
			this.sqlServerName.TabIndex = 1;
			this.sqlServerName.Text = "";
			// 
			// sqlDatabaseName
			// 
			this.sqlDatabaseName.Enabled = false;
			this.sqlDatabaseName.Location = new System.Drawing.Point(272, 240);
			this.sqlDatabaseName.Name = "sqlDatabaseName";
			this.sqlDatabaseName.Size = new System.Drawing.Size(248, 20);
			this.sqlDatabaseName.TabIndex = 3;
			this.sqlDatabaseName.Text = "";
			// 
			// sqlInstanceName
			// 
			this.sqlInstanceName.Location = new System.Drawing.Point(272, 184);
			this.sqlInstanceName.Name = "sqlInstanceName";
			this.sqlInstanceName.Size = new System.Drawing.Size(248, 20);
			this.sqlInstanceName.TabIndex = 2;
			this.sqlInstanceName.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(272, 168);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(248, 24);
			this.label3.TabIndex = 103;
			this.label3.Text = "Instance Name (leave blank for default):";
			// 
			// DatabaseFormBase
			// 
			this.Controls.Add(this.sqlInstanceName);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.sqlDatabaseName);
			this.Controls.Add(this.sqlServerName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "DatabaseFormBase";
			this.Controls.SetChildIndex(this.title, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.sqlServerName, 0);
			this.Controls.SetChildIndex(this.sqlDatabaseName, 0);
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.Controls.SetChildIndex(this.description, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.sqlInstanceName, 0);
			this.ResumeLayout(false);

		}
	}
}
