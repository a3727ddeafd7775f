/*
 * Builds the e-mail activation page on TemplateNew. Each time the page is entered, enter reads the
 * installed licence file from Configuration.path, takes its licenceID and fills a read-only box
 * with the application name, the first local MAC, the CallManager ID, the phone count and that ID.
 * The page has no input: validateFields always passes and saveData does nothing.
 * InitializeComponent lays the text, the label, the icon and the box out inside one group box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Configuration;
using System.Drawing.Printing;
using System.Drawing.Design;
using System.Threading;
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
using System.Runtime.InteropServices;

using Shared.Licensing;
using Shared.Logging;
using Shared.Net;
using Shared.IO;
using Shared.Forms;
using Shared.Setup;
using Shared.Setup.Forms;

using LicenseUtility.Properties;


namespace LicenseUtility
{
	/// <summary>
	/// Final wizard page for e-mail activation: it shows the system identification, including the
	/// current licence ID, for the user to copy and send in.
	/// </summary>
	public class ActivationByEmailForm : TemplateNew
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.TextBox activationByEmail;
		
		public ActivationByEmailForm()
		{
			InitializeComponent();

			this.Text="Activation By Email";
			
			title.Text = "Activation Wizard";

			configLabel.Text = "License Utility";
		}
		
		/// <summary>
		/// Called by Workflow when this page becomes current. Any failure, such as a missing
		/// licence file or no local MAC, is logged and shown, and the page stays up.
		/// </summary>
		public override void enter()
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				System.Threading.Thread.Sleep(100);
				
				// The licence is read again on every enter, so a licence file replaced while the
				// wizard runs shows up the next time the page is entered.
				Shared.Licensing.License license = Shared.Licensing.License.readXmlAsLicense(FileUtils.readFile(Path.Combine(App_Galmetra.Configuration.path, "MeldaLor.license")));
				// The Guid constructor throws if the licenceID parameter is not a valid GUID, so a
				// malformed licence ends up in the catch below.
				Guid licenseID = new Guid(license.xmlParameters["licenseID"].value);
			
				// The box is hidden while its text is rebuilt and shown again before Select, so
				// the whole block starts out selected for copying.
				activationByEmail.Visible = false;
				// Guid.ToString gives the default hyphenated lower-case form. A licenceID stored
				// in braces or upper case is therefore shown normalised.
				activationByEmail.Text = 
					$"Application Name: {App_Galmetra.Configuration.APPLICATION_NAME}\r\n" +
					$"MAC Address: {App_Galmetra.Configuration.localMACs[0]}\r\n" +
					$"CMID: {App_Galmetra.Configuration.callManagerId}\r\n" +
					$"Device count: {App_Galmetra.Configuration.numberOfPhones}\r\n" +
					$"License ID: {licenseID}\r\n"
					;
				activationByEmail.Visible = true;
				// Selecting from 0 to Text.Length highlights the whole block, so a single copy
				// takes all five lines.
				activationByEmail.Select(0,activationByEmail.Text.Length);

			}
			catch (Exception e)
			{
				// LogError(Exception) logs exc.ToString(), which includes the stack trace. The
				// user sees only the message.
				App_Galmetra.Configuration.logger.LogError(e);
				MessageBox.Show(e.Message, "Registration");
			}
			finally
			{
				// Restoring the cursor in finally keeps the wait cursor from staying after a
				// failure.
				Cursor = Cursors.Arrow;
				System.Threading.Thread.Sleep(100);
			}

		}


		/// <summary>
		/// No input on this page, so Next always passes validation.
		/// </summary>
		public override bool validateFields()
		{
			return true;
		}

		public override void saveData()
		{
		}

		/// <summary>
		/// The SetChildIndex calls each move a control to index 0 in turn. groupBox1 comes last, so
		/// it ends up at the top of the z-order, above the base page's controls.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivationByEmailForm));
			this.activationByEmail = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// activationByEmail
			// 
			this.activationByEmail.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.activationByEmail.Location = new System.Drawing.Point(286, 60);
			this.activationByEmail.Multiline = true;
			this.activationByEmail.Name = "activationByEmail";
			this.activationByEmail.ReadOnly = true;
			this.activationByEmail.Size = new System.Drawing.Size(286, 192);
			this.activationByEmail.TabIndex = 106;
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.label2.Location = new System.Drawing.Point(286, 34);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(136, 16);
			this.label2.TabIndex = 112;
			this.label2.Text = "System Identification:";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(70, 34);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(204, 144);
			this.label1.TabIndex = 126;
			this.label1.Text = resources.GetString("label1.Text");
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Controls.Add(this.activationByEmail);
			this.groupBox1.Location = new System.Drawing.Point(18, 83);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(607, 269);
			this.groupBox1.TabIndex = 127;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "License Activation by Email";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::LicenseUtility.Properties.Resources.realvista_general_mailbox_32;
			this.pictureBox1.Location = new System.Drawing.Point(32, 34);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 127;
			this.pictureBox1.TabStop = false;
			// 
			// ActivationByEmailForm
			// 
			this.ClientSize = new System.Drawing.Size(644, 432);
			this.Controls.Add(this.groupBox1);
			this.Name = "ActivationByEmailForm";
			this.Controls.SetChildIndex(this.statusBar, 0);
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}		
	}
}
