/*
 * Wizard page that activates a license over the network. When the workflow shows it, enter() reads
 * the local license file and sends its license ID to the activation page at the meldaLorSiteUrl
 * app setting, together with the machine's first MAC address, call manager ID and phone count. It
 * then backs up the license file and replaces it with the returned license. Validation and saving
 * do nothing, so this page's Finish button only closes the application.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Configuration;
using System.Drawing.Printing;
using System.Threading;
using System.Management;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ServiceProcess;
using System.Resources;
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
	public class ActivationOnlineForm : TemplateNew
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		
		public ActivationOnlineForm()
		{
			InitializeComponent();

			this.Text="Online Activation";
			
			title.Text = "Activation Wizard";

			configLabel.Text = "License Utility";
		}

		/// <summary>
		/// Runs as soon as Workflow has shown this page, so the request starts without a further
		/// click. Failures not handled by the inner blocks reach the outer catch, which logs them
		/// and shows the message, and the finally block restores the arrow cursor in every case.
		/// </summary>
		public override void enter()
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				System.Threading.Thread.Sleep(100);
				
				string licenseFilePath = Path.Combine(App_Galmetra.Configuration.path, "MeldaLor.license");
				
				Shared.Licensing.License license = Shared.Licensing.License.readXmlAsLicense(FileUtils.readFile(licenseFilePath));
				// The licenseID parameter must hold a GUID string; if it is missing or malformed,
				// the exception reaches the outer catch before any request is sent.
				Guid licenseID = new Guid(license.xmlParameters["licenseID"].value);
				
				string siteUrl = System.Configuration.ConfigurationSettings.AppSettings["meldaLorSiteUrl"];
				
				// Sent with a 60-second timeout; the query carries MAC, CMID, DevCount and
				// LicenseID taken from the configuration and the license above.
				string response = Http.httpGet(
					$"{siteUrl}/ActivationRequest.aspx?MAC={App_Galmetra.Configuration.localMACs[0]}&CMID={App_Galmetra.Configuration.callManagerId}&DevCount={App_Galmetra.Configuration.numberOfPhones}&LicenseID={licenseID}",
					"",
					"",
					new TimeSpan(0,0,60),
					2
					);

				// A response starting with ERROR: is shown to the user word for word, and the
				// license file is left untouched.
				if (response.IndexOf("ERROR:")==0)
				{
					MessageBox.Show(response,"App-Galmetra");
				}
				else
				{
					try
					{
						 // Parsed only to prove the response is a valid license; the parsed result
						 // is discarded, and the raw response text is what gets written below.
						 Shared.Licensing.License.readXmlAsLicense(response);
					}
					catch (Exception ex)
					{
						App_Galmetra.Configuration.logger.LogError("Activation request returned: " + response);
						App_Galmetra.Configuration.logger.LogError(ex);
						MessageBox.Show("Unexpected error during activation. Please request activation by email");
						return;
					}

					// Backup original license file
					System.IO.File.Copy(licenseFilePath, licenseFilePath + ".backup", true);
					

					// Write new license file
					while (true)
					{
						// Each failed write asks Retry or Cancel. Retry repeats the write, while
						// Cancel saves the response next to the original with a .new suffix and
						// leaves the loop. If that second write also throws, the outer catch
						// reports it.
						try
						{
							Shared.IO.FileUtils.writeFile(licenseFilePath, response);
							MessageBox.Show("Activation successful.", "App-Galmetra");
							// On success the whole wizard closes here, without waiting for Finish.
							Application.Exit();
							break;
						}
						catch (Exception fileException)
						{
							App_Galmetra.Configuration.logger.LogError(fileException);
							
							if (DialogResult.Cancel == MessageBox.Show("License file could not be changed. Please exit all other MeldaLor applications and retry.", "App-Galmetra", MessageBoxButtons.RetryCancel))
							{
								string alternateFile = licenseFilePath + ".new";
								Shared.IO.FileUtils.writeFile(alternateFile, response);
								MessageBox.Show("Your new license has been saved to " + alternateFile, "App-Galmetra");
								break;
							}
						}
					}
				}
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

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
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
			this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(95, 41);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(360, 106);
			this.label1.TabIndex = 127;
			this.label1.Text = "Press the Next button to attempt online license activation.  \r\n\r\nIf online activ" +
    "ation fails please activate using the Email option.\r\n\r\n";
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(48, 127);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(485, 179);
			this.groupBox1.TabIndex = 128;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Online License Activation";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::LicenseUtility.Properties.Resources.realvista_general_world_upload_32;
			this.pictureBox1.Location = new System.Drawing.Point(57, 41);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 128;
			this.pictureBox1.TabStop = false;
			// 
			// ActivationOnlineForm
			// 
			this.ClientSize = new System.Drawing.Size(644, 432);
			this.Controls.Add(this.groupBox1);
			this.Name = "ActivationOnlineForm";
			this.Controls.SetChildIndex(this.statusBar, 0);
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}		
	}
}
