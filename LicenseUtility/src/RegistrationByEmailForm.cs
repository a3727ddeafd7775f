/*
 * E-mail registration page for evaluation licences, built on Template so that it has a help pane.
 * The constructor loads RegistrationByEmail.rtf from the install folder into description. enter
 * fills a read-only box with the application name, the first local MAC, the CallManager ID and the
 * phone count, and reads no licence file. Next always validates, and nothing is saved.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Configuration;
using System.Threading;

using Shared.Setup.Forms;

using App_Galmetra;

using LicenseUtility.Properties;


namespace LicenseUtility
{
	/// <summary>
	/// E-mail registration page for evaluation licences. It shows the identification without a
	/// licence ID.
	/// </summary>
	public class RegistrationByEmailForm : Template
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox registrationByEmail;
		
		public RegistrationByEmailForm()
		{
			this.Text="Registration By Email";

			// This runs before InitializeComponent, so the base class must already have created
			// description and title.
			description.LoadFile(Path.Combine(App_Galmetra.Configuration.path,"Configuration\\Help\\RegistrationByEmail.rtf"),RichTextBoxStreamType.RichText);
			
			title.Text = "Registration Wizard";

			InitializeComponent();
		}
		
		/// <summary>
		/// This fails into the catch if localMACs is empty.
		/// </summary>
		public override void enter()
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				System.Threading.Thread.Sleep(100);
				
				registrationByEmail.Visible = false;
				registrationByEmail.Text = 
					$"Application Name: {Configuration.APPLICATION_NAME}\r\n" +
					$"MAC Address: {Configuration.localMACs[0]}\r\n" +
					$"CMID: {Configuration.callManagerId}\r\n" +
					"Device count: " + Configuration.numberOfPhones + "\r\n"
					;
				// Unlike the activation page, the text is selected while the box is still hidden.
				registrationByEmail.Select(0,registrationByEmail.Text.Length);
				registrationByEmail.Visible = true;
			}
			catch (Exception e)
			{
				App_Galmetra.Configuration.logger.LogError(e);
				MessageBox.Show(e.Message, "Registration");
			}
			finally
			{
				Cursor = Cursors.Arrow;
				System.Threading.Thread.Sleep(100);
			}

		}

		public override bool validateFields()
		{
			return true;
		}

		public override void saveData()
		{
		}

		/// <summary>
		/// The label and box sit at x 280. That is right of the description pane, which Template
		/// places from x 8 to 264 (8 + 256).
		/// </summary>
		private void InitializeComponent()
		{
			this.registrationByEmail = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnNext
			// 
			this.btnNext.Name = "btnNext";
			// 
			// btnCancel
			// 
			this.btnCancel.Name = "btnCancel";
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
			// registrationByEmail
			// 
			this.registrationByEmail.Location = new System.Drawing.Point(280, 136);
			this.registrationByEmail.Multiline = true;
			this.registrationByEmail.Name = "registrationByEmail";
			this.registrationByEmail.ReadOnly = true;
			this.registrationByEmail.Size = new System.Drawing.Size(280, 192);
			this.registrationByEmail.TabIndex = 106;
			this.registrationByEmail.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(280, 112);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 16);
			this.label1.TabIndex = 107;
			this.label1.Text = "System Identification:";
			// 
			// RegistrationByEmailForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(584, 405);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.registrationByEmail);
			this.Name = "RegistrationByEmailForm";							
			this.Controls.SetChildIndex(this.registrationByEmail, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.Controls.SetChildIndex(this.description, 0);
			this.Controls.SetChildIndex(this.title, 0);
			this.ResumeLayout(false);

		}		
	}
}
