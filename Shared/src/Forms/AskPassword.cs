/*
 * Modal password prompt: the constructor sets the caption and label text and then shows the dialog
 * itself, so constructing it blocks until the form closes, after which the caller reads password.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;



namespace Shared.Forms
{
	/// <summary>
	/// Summary description for AskPassword.
	/// </summary>
	public class AskPassword : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Button btnOK;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Null unless OK was clicked; holds the text as typed, not the asterisks shown.
		/// </summary>
		public string password;

		public AskPassword(string formCaption, string passwordLabel)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			label1.Text = passwordLabel;
			this.Text = formCaption;
			ShowDialog();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(112, 32);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(168, 20);
			this.txtPassword.TabIndex = 1;
			this.txtPassword.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(112, 88);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 24);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "&OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// AskPassword
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(312, 133);
			this.ControlBox = false;
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(320, 160);
			this.MinimumSize = new System.Drawing.Size(320, 160);
			this.Name = "AskPassword";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "AskPassword";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Pressing Enter also lands here, since btnOK is the AcceptButton; with the control box
		/// hidden, this is the usual way to close the form.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			password = txtPassword.Text;
			this.Close();
		}
	}
}
