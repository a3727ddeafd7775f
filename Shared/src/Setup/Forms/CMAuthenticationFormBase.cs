/*
 * Wizard page, derived from Template, that collects an admin user name and password and will not
 * proceed while either field is blank or whitespace. When askPasswordTwice is set, leaving the
 * password box asks for the password again and clears the box if the two entries differ.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Shared.DB;
using Shared.Net;

namespace Shared.Setup.Forms
{
	/// <summary>
	/// Summary description for CallManagerAuthenticationForm.
	/// </summary>
	public class CMAuthenticationFormBase : Template
	{
		protected System.Windows.Forms.TextBox cmAdminUser;
		protected System.Windows.Forms.TextBox cmAdminPassword;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Text last accepted or cleared when focus left the password box; leaving again with this
		/// same text skips the second prompt.
		/// </summary>
		private string lastValidatedPassword;

		protected bool askPasswordTwice;
	
		public CMAuthenticationFormBase()
		{
			InitializeComponent();		

			// On by default; a subclass constructor runs after this one and can turn it off.
			askPasswordTwice = true;
		}
	
		public override bool validateFields()
		{
			if (cmAdminUser.Text.Trim() == "" || cmAdminPassword.Text.Trim() == "")
			{
				MessageBox.Show("Please enter data in all fields before going to the next step.", "Configuration");
				return false;
			}
			return true;
		}

		private void cmAdminPassword_Leave(object sender, System.EventArgs e)
		{
			if (askPasswordTwice)
			{
				if (cmAdminPassword.Text != "" && cmAdminPassword.Text != lastValidatedPassword)
				{
					Shared.Forms.AskPassword askPassword = new Shared.Forms.AskPassword("Reenter the password.", "Password:");
					if (cmAdminPassword.Text != askPassword.password)
					{
						MessageBox.Show("The password was not the same. Please try again.");
						cmAdminPassword.Text = "";
						cmAdminPassword.Focus();
					}
				}
				lastValidatedPassword = cmAdminPassword.Text;
			}
		}	

		private void InitializeComponent()
		{
			this.cmAdminUser = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cmAdminPassword = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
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
			// cmAdminUser
			// 
			this.cmAdminUser.Location = new System.Drawing.Point(272, 136);
			this.cmAdminUser.Name = "cmAdminUser";
			this.cmAdminUser.Size = new System.Drawing.Size(248, 20);
			this.cmAdminUser.TabIndex = 1;
			this.cmAdminUser.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(272, 120);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(248, 16);
			this.label2.TabIndex = 16;
			this.label2.Text = "Call Manager Admin User:";
			// 
			// cmAdminPassword
			// 
			this.cmAdminPassword.Location = new System.Drawing.Point(272, 192);
			this.cmAdminPassword.Name = "cmAdminPassword";
			this.cmAdminPassword.PasswordChar = '*';
			this.cmAdminPassword.Size = new System.Drawing.Size(248, 20);
			this.cmAdminPassword.TabIndex = 3;
			this.cmAdminPassword.Text = "";
			this.cmAdminPassword.Leave += new System.EventHandler(this.cmAdminPassword_Leave);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(272, 176);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(248, 16);
			this.label1.TabIndex = 104;
			this.label1.Text = "Call Manager Admin Password:";
			// 
			// CallManagerAuthenticationForm
			// 
			this.Controls.Add(this.cmAdminPassword);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmAdminUser);
			this.Controls.Add(this.label2);
			this.Name = "CallManagerAuthenticationForm";
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.Controls.SetChildIndex(this.description, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.cmAdminUser, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.cmAdminPassword, 0);
			this.ResumeLayout(false);

		}
	}
}
