/*
 * Builds a setup page that adds a user name box and a masked password box to the Template page's
 * buttons, title and description. validateFields refuses to continue while either box is blank.
 * When focus leaves the password box, an AskPassword prompt asks for the value again, unless
 * askPasswordTwice is cleared or the value equals the last confirmed one. A mismatch empties the
 * box and refocuses it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Shared.Setup.Forms
{
	/// <summary>
	/// Summary description for AuthenticationForm.
	/// </summary>
	public class AuthenticationFormBase : Template
	{
		protected System.Windows.Forms.TextBox user;
		protected System.Windows.Forms.TextBox password;
		protected System.Windows.Forms.Label userLabel;
		protected System.Windows.Forms.Label passwordLabel;
		/// <summary>
		/// Remembers the last accepted value so leaving the box unchanged does not prompt again.
		/// </summary>
		private string lastValidatedPassword;
		
		/// <summary>
		/// Defaults to true. Derived pages can clear it to skip the confirmation prompt.
		/// </summary>
		protected bool askPasswordTwice;
	
		public AuthenticationFormBase()
		{
			// The inherited Template controls already exist here, so InitializeComponent can
			// rename them and set their tab order.
			InitializeComponent();		

			askPasswordTwice = true;
		}
	
		public override bool validateFields()
		{
			// Whitespace-only input is rejected here. The confirmation compares the untrimmed
			// text.
			if (user.Text.Trim() == "" || password.Text.Trim() == "")
			{
				MessageBox.Show("Please enter data in all fields before going to the next step.", "Configuration");
				return false;
			}
			return true;
		}

		private void password_Leave(object sender, System.EventArgs e)
		{
			if (askPasswordTwice)
			{
				// An empty box is never confirmed.
				if (password.Text != "" && password.Text != lastValidatedPassword)
				{
					Shared.Forms.AskPassword askPassword = new Shared.Forms.AskPassword("Reenter the password.", "Password:");
					if (password.Text != askPassword.password)
					{
						MessageBox.Show("The password was not the same. Please try again.");
						password.Text = "";
						// Focus returns to the box, so leaving it again with new text starts
						// another confirmation.
						password.Focus();
					}
				}
				// After a mismatch this stores "", so the next non-empty entry prompts again.
				lastValidatedPassword = password.Text;
			}
		}	

		/// <summary>
		/// Tab indexes 1 and 3 put user before password, and 100 and 101 move Next and Cancel after
		/// them. Each SetChildIndex(…, 0) brings a control to the front, so password ends up
		/// topmost.
		/// </summary>
		private void InitializeComponent()
		{
			this.user = new System.Windows.Forms.TextBox();
			this.userLabel = new System.Windows.Forms.Label();
			this.password = new System.Windows.Forms.TextBox();
			this.passwordLabel = new System.Windows.Forms.Label();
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
			// user
			// 
			this.user.Location = new System.Drawing.Point(272, 136);
			this.user.Name = "user";
			this.user.Size = new System.Drawing.Size(248, 20);
			this.user.TabIndex = 1;
			this.user.Text = "";
			// 
			// userLabel
			// 
			this.userLabel.Location = new System.Drawing.Point(272, 120);
			this.userLabel.Name = "userLabel";
			this.userLabel.Size = new System.Drawing.Size(248, 16);
			this.userLabel.TabIndex = 16;
			this.userLabel.Text = "User:";
			// 
			// password
			// 
			this.password.Location = new System.Drawing.Point(272, 192);
			this.password.Name = "password";
			this.password.PasswordChar = '*';
			this.password.Size = new System.Drawing.Size(248, 20);
			this.password.TabIndex = 3;
			this.password.Text = "";
			this.password.Leave += new System.EventHandler(this.password_Leave);
			// 
			// passwordLabel
			// 
			this.passwordLabel.Location = new System.Drawing.Point(272, 176);
			this.passwordLabel.Name = "passwordLabel";
			this.passwordLabel.Size = new System.Drawing.Size(248, 16);
			this.passwordLabel.TabIndex = 104;
			this.passwordLabel.Text = "Password:";
			// 
			// AuthenticationFormBase
			// 
			this.Controls.Add(this.password);
			this.Controls.Add(this.passwordLabel);
			this.Controls.Add(this.user);
			this.Controls.Add(this.userLabel);
			this.Name = "AuthenticationFormBase";
			this.Controls.SetChildIndex(this.title, 0);
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.Controls.SetChildIndex(this.description, 0);
			this.Controls.SetChildIndex(this.userLabel, 0);
			this.Controls.SetChildIndex(this.user, 0);
			this.Controls.SetChildIndex(this.passwordLabel, 0);
			this.Controls.SetChildIndex(this.password, 0);
			this.ResumeLayout(false);

		}
	}
}
