/*
 * First page of the activation wizard. It only offers the Online or By Email choice, and Workflow
 * reads that choice when Next is pressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing.Design;
using System.DirectoryServices;
using System.Management;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ServiceProcess;
using System.Resources;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;

using Shared.Logging;
using Shared.Forms;
using Shared.Setup;
using Shared.Setup.Forms;
using Shared.IO;

using LicenseUtility.Properties;

namespace LicenseUtility
{
	public class ActivationTypeForm : TemplateNew
	{
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Named online and added directly to the form's Controls, which is where
		/// Workflow.onNextClick looks for it. It is checked by default, so Online is the default
		/// path.
		/// </summary>
		public System.Windows.Forms.RadioButton online;
		public System.Windows.Forms.RadioButton byEmail;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.PictureBox pictureBox1;
		
		public ActivationTypeForm()
		{
			InitializeComponent();

			this.Text="Activation Type";
			
			title.Text = "Activation Wizard";

			configLabel.Text = "License Utility";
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.label1.Location = new System.Drawing.Point(91, 30);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(416, 34);
			this.label1.TabIndex = 113;
			this.label1.Text = "Select the license activation type.  Select Online if internet access is availabl" +
    "e otherwise select By Email.";
			// 
			// online
			// 
			this.online.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.online.Checked = true;
			this.online.Location = new System.Drawing.Point(124, 194);
			this.online.Name = "online";
			this.online.Size = new System.Drawing.Size(184, 24);
			this.online.TabIndex = 111;
			this.online.TabStop = true;
			this.online.Text = "Online";
			this.online.UseVisualStyleBackColor = false;
			// 
			// byEmail
			// 
			this.byEmail.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.byEmail.Location = new System.Drawing.Point(124, 219);
			this.byEmail.Name = "byEmail";
			this.byEmail.Size = new System.Drawing.Size(240, 23);
			this.byEmail.TabIndex = 112;
			this.byEmail.Text = "By Email";
			this.byEmail.UseVisualStyleBackColor = false;
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(30, 126);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(581, 143);
			this.groupBox1.TabIndex = 126;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "License Activation Type";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::LicenseUtility.Properties.Resources.realvista_security_exclude_32;
			this.pictureBox1.Location = new System.Drawing.Point(53, 30);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 114;
			this.pictureBox1.TabStop = false;
			// 
			// ActivationTypeForm
			// 
			this.ClientSize = new System.Drawing.Size(644, 432);
			this.Controls.Add(this.online);
			this.Controls.Add(this.byEmail);
			this.Controls.Add(this.groupBox1);
			this.Name = "ActivationTypeForm";
			this.Controls.SetChildIndex(this.statusBar, 0);
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.byEmail, 0);
			this.Controls.SetChildIndex(this.online, 0);
			((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}		
	}
}
