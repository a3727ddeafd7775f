/*
 * Registration page that, when entered, opens the site's registration request page, passing the
 * application name, first local MAC, call manager ID and phone count in the query string.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Configuration;
using System.Threading;

using Shared.Setup.Forms;

using App_Galmetra;

using LicenseUtility.Properties;

namespace LicenseUtility
{
	public class RegistrationOnlineForm : Template
	{
		public RegistrationOnlineForm()
		{
			this.Text="Online Registration";

			// The help text comes from Configuration\Help under Configuration.path; if the file is
			// missing, the constructor throws inside Workflow.install, which reports the error.
			description.LoadFile(Path.Combine(Configuration.path,"Configuration\\Help\\OnlineRegistration.rtf"),RichTextBoxStreamType.RichText);
			title.Text = "Registration Wizard";
		}

		public override void enter()
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				System.Threading.Thread.Sleep(100);
				
				string siteUrl = System.Configuration.ConfigurationSettings.AppSettings["meldaLorSiteUrl"];
				// Process.Start hands the URL to the shell, and the user completes registration
				// outside this program.
				Process.Start(
					$"{siteUrl}/RegistrationRequest.aspx?AppName={Configuration.APPLICATION_NAME}&MAC={Configuration.localMACs[0]}&CMID={Configuration.callManagerId}&DevCount={Configuration.numberOfPhones}"
					);
			}
			catch (Exception e)
			{
				Configuration.logger.LogError(e);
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
	}
}
