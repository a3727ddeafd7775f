/*
 * Registration chooser page: it shows RTF help and two radio buttons, with Online checked by
 * default.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Configuration;

using Shared.Setup.Forms;

using App_Galmetra;

using LicenseUtility.Properties;


namespace LicenseUtility
{
	public class RegistrationTypeForm : Template
	{
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Named online so that Workflow.onNextClick can find it among the form's direct controls
		/// and pick the next page.
		/// </summary>
		public System.Windows.Forms.RadioButton online;
		public System.Windows.Forms.RadioButton byEmail;
		public RegistrationTypeForm()
		{
			this.Text="Registration Type";

			description.LoadFile(Path.Combine(App_Galmetra.Configuration.path,"Configuration\\Help\\RegistrationType.rtf"),RichTextBoxStreamType.RichText);
			title.Text = "Registration Wizard";

			InitializeComponent();
		}

		public override void enter()
		{
		}


		public override bool validateFields()
		{
			return true;
		}

		public override void saveData()
		{
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.online = new System.Windows.Forms.RadioButton();
			this.byEmail = new System.Windows.Forms.RadioButton();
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
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(288, 152);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(192, 16);
			this.label1.TabIndex = 110;
			this.label1.Text = "Select registration type:";
			// 
			// online
			// 
			this.online.Checked = true;
			this.online.Location = new System.Drawing.Point(288, 176);
			this.online.Name = "online";
			this.online.Size = new System.Drawing.Size(184, 24);
			this.online.TabIndex = 108;
			this.online.TabStop = true;
			this.online.Text = "Online";
			// 
			// byEmail
			// 
			this.byEmail.Location = new System.Drawing.Point(288, 208);
			this.byEmail.Name = "byEmail";
			this.byEmail.Size = new System.Drawing.Size(240, 16);
			this.byEmail.TabIndex = 109;
			this.byEmail.Text = "By Email";
			// 
			// RegistrationTypeForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(584, 405);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.online);
			this.Controls.Add(this.byEmail);
			this.Name = "RegistrationTypeForm";
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.Controls.SetChildIndex(this.description, 0);
			this.Controls.SetChildIndex(this.title, 0);
			this.Controls.SetChildIndex(this.byEmail, 0);
			this.Controls.SetChildIndex(this.online, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.ResumeLayout(false);

		}		
	}
}
