/*
 * Drives the license utility's three-page wizard. init() reads the Type parameter of the local
 * license file and builds either the registration pages or the activation pages, in the order
 * chooser, online page, email page. It wires every page's Cancel, Back and Next buttons to shared
 * static handlers. install() shows the first page and runs the message loop. The handlers use
 * getEventForm to find which page raised a click, then switch pages through forms and currentForm.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Configuration;

using Shared.IO;
using Shared.Licensing;
using Shared.Setup.Forms;

using App_Galmetra;

namespace LicenseUtility
{
	public class Workflow
	{
		/// <summary>
		/// Index 0 is the type chooser, 1 the online page and 2 the email page; the click handlers
		/// depend on this order.
		/// </summary>
		public static TemplateNew[] forms;
		public static TemplateNew currentForm;
		
		static RegistrationTypeForm registrationTypeForm;
		static RegistrationOnlineForm registrationOnlineForm;
		static RegistrationByEmailForm registrationByEmailForm;
		
		static ActivationTypeForm activationTypeForm;
		static ActivationOnlineForm activationOnlineForm;
		static ActivationByEmailForm activationByEmailForm;
		
		public static void install()
		{
			try
			{
				init();
				
				Application.EnableVisualStyles();

				// enter() runs before Application.Run starts the message loop. Any exception from
				// init, such as for an already activated license, is shown here and ends the
				// program.
				currentForm = forms[0];
				forms[0].enter();
				Application.Run(forms[0]);
			}
			catch (Exception e)
			{
				Configuration.logger.LogError(e);
				MessageBox.Show("Error:" + e.Message, Configuration.APPLICATION_NAME);
			}
		}
		
		public static void init()
		{
			License license = License.readXmlAsLicense(FileUtils.readFile(Path.Combine(Configuration.path, "MeldaLor.license")));
			
			string licenseType = license.xmlParameters["Type"].value;

			ArrayList forms = new ArrayList();
			
			// For example, Type "Evaluation" selects the registration pages, while "Production"
			// and any unrecognised value throw instead.
			if (licenseType == "Evaluation")
			{
				registrationTypeForm = new RegistrationTypeForm();
				registrationOnlineForm = new RegistrationOnlineForm();
				registrationByEmailForm = new RegistrationByEmailForm();
				
				forms.Add(registrationTypeForm);
				forms.Add(registrationOnlineForm);
				forms.Add(registrationByEmailForm);
			}
			else if (licenseType == "Production Requiring Activation")
			{
				activationTypeForm = new ActivationTypeForm();
				activationOnlineForm = new ActivationOnlineForm();
				activationByEmailForm = new ActivationByEmailForm();

				forms.Add(activationTypeForm);
				forms.Add(activationOnlineForm);
				forms.Add(activationByEmailForm);
			}
			else if (licenseType == "Production")
			{
				throw new Exception("You already have an activated production license");
			}
			else
			{
				throw new Exception("Unknown current license type " + licenseType);
			}

			Workflow.forms = (TemplateNew[])forms.ToArray(typeof(TemplateNew));
			
			for (int i=0; i<Workflow.forms.Length; i++)
			{
				// The first page cannot go back, and every later page is the final step, so its
				// Next button is relabelled Finish.
				if (i==0)
				{
					Workflow.forms[0].btnBack.Enabled = false;
				}
				if (i!=0)
				{
					Workflow.forms[i].btnNext.Text = "Finish";
				}
				Workflow.forms[i].btnCancel.Click += new EventHandler(onExit);
				Workflow.forms[i].btnBack.Click += new EventHandler(onBackClick);
				Workflow.forms[i].btnNext.Click += new EventHandler(onNextClick);
			}
		}

	
		public static void onNextClick(object sender, EventArgs e)
		{
			int formIndex = getEventForm((Control)sender);
			
			if (forms[formIndex].validateFields())
			{
				forms[formIndex].saveData();
				if (formIndex==0)
				{
					// Determine if we use the online form or the by-email form.
					bool online = false;
					// Searches the first page's direct children for the control named online. If
					// that button is unchecked or absent, the email page at index 2 is chosen.
					for (int i=0; i<forms[0].Controls.Count; i++)
					{
						if (forms[0].Controls[i].Name == "online")
						{
							if (!((RadioButton)forms[0].Controls[i]).Checked)
							{
								break;
							}
							online = true;
							break;
						}
					}
					if (online)
					{
						currentForm = forms[1];
					}
					else
					{
						currentForm = forms[2];
					}
					// The new page is shown and the old one hidden before enter() runs, so slow
					// work such as the online activation request happens while its page is
					// visible.
					currentForm.Show();
					forms[formIndex].Hide();
					currentForm.enter();
				}
				else
				{
					// Finish on page 1 or 2 ends the application.
					Application.Exit();
				}
			}
		}
		
		public static void onBackClick(object sender, EventArgs e)
		{
			int formIndex = getEventForm((Control)sender);
			// Back from either later page returns to the chooser without running its enter()
			// again.
			if (formIndex!=0)
			{
				currentForm = forms[0];
				currentForm.Show();
				forms[formIndex].Hide();
			}
		}

		public static void onExit(object sender, EventArgs e)
		{
			Application.Exit();
		}

		/// <summary>
		/// Compares the clicked control's Parent with each page, so wired buttons must sit directly
		/// on a page; a click from any other control throws.
		/// </summary>
		private static int getEventForm(Control sender)
		{
			for (int i=0; i<forms.Length; i++)
			{
				if (sender.Parent==forms[i])
				{
					return i;
				}
			}
			throw new Exception("Critical error in workflow procedure");
		}
	}
}
