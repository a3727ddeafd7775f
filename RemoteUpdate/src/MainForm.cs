/*
 * Runs a wizard-style window that upgrades the installed application either to the newest release
 * allowed by the license or to a version the user types. On load it reads the installed version
 * from the registry and creates a RemoteUpdate, which fetches the manifest right away. It then
 * checks the license and shows the newest version released on or before the maintenance end date.
 * The Upgrade button works out a branch and version, passes them to RemoteUpdate.updateToVersion
 * and then closes the form. Status text and cancellation reach RemoteUpdate through the
 * statusEvent and isCancellingCallback delegates.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Forms;
using Shared.Setup;
using Shared.Net;
using Shared;
using Shared.Licensing;
using App_Galmetra;

namespace RemoteUpdate
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm : Shared.Setup.Forms.TemplateNew
	{
		private System.Windows.Forms.Button updateButton;
		private System.Windows.Forms.Button exitButton;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Created in MainForm_Load and used by onUpdate, so the load handler must have completed
		/// first.
		/// </summary>
		RemoteUpdate update;

		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.RadioButton latestRadio;
		private System.Windows.Forms.Label latestVersionText;
		private System.Windows.Forms.RadioButton customRadio;
		private System.Windows.Forms.Label currentVersionLabel;
		private System.Windows.Forms.TextBox customVersionText;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;

		/// <summary>
		/// Set by the Cancel button and polled by RemoteUpdate during the download; nothing resets
		/// it to false.
		/// </summary>
		private bool isCancelling = false;

		#region Constructor/Destructor Methods
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The template's Next button becomes the Upgrade button. Cancel sets the cancel flag
			// before it closes the form.
			this.btnBack.Visible = false;
			this.btnCancel.Click += new EventHandler(exitButton_Click);
			
			this.btnNext.Text = "Upgrade";
			this.btnNext.Click  += new System.EventHandler(this.updateButton_Click);

			this.Text = String.Format("{0} Update", Configuration.APPLICATION_NAME);
			this.title.Text = "Software Update";
			this.configLabel.Text = "Update Utility";
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.EnableVisualStyles();

			Application.Run(new MainForm());
		}

		private void updateButton_Click(object sender, System.EventArgs e)
		{
			onUpdate();
		}

		private void onUpdate()
		{
			try
			{
				// DateTime.MinValue means the license has no maintenanceEndDate entry, which stops
				// the upgrade. A date already passed only shows a warning, and the upgrade goes
				// on. Each call re-reads the license and rewrites the license details label.
				if(getMaintenanceEndDate() == DateTime.MinValue)
				{
					MessageBox.Show("Your license does not contain maintenance information. Please contact MeldaLor to obtain a new license.");
					return;
				}
				else if(getMaintenanceEndDate() <= DateTime.Now)
				{
					MessageBox.Show(String.Format("Your maintenance contract has expired on {0}. You will not be able to download versions that are released after maintenance period has ended.", getMaintenanceEndDate().ToShortDateString()));
				}


				this.Cursor = Cursors.WaitCursor;
				String branch;
				Version version;

				if (latestRadio.Checked)
				{
					branch = RemoteUpdate.Branch.stable.ToString();
					version = update.getLatestVersion(branch, getMaintenanceEndDate());
				}
				else
				{
					// Text such as stable:2.1.0 is split at the first colon into branch stable and
					// version 2.1.0. Text without a colon uses the stable branch. A colon in the
					// first position fails the > 0 test, so the whole text goes to new Version,
					// which throws.
					if (customVersionText.Text.IndexOf(":") > 0)
					{
						branch = customVersionText.Text.Substring(0, customVersionText.Text.IndexOf(":"));
						version = new Version(customVersionText.Text.Substring(customVersionText.Text.IndexOf(":") + 1));
					}
					else
					{
						branch = RemoteUpdate.Branch.stable.ToString();
						version = new Version(customVersionText.Text);
					}
				}

				// Runs synchronously on the UI thread; progress appears through statusEvent.
				update.updateToVersion(branch, version);

				// After a cancel, updateToVersion returns normally, so the flag is checked here to
				// tell the user.
				if (isCancellingCallback())
				{
					MessageBox.Show("The update was aborted");
				}

				this.Close();
			}
			catch (Exception ee)
			{
				MessageBox.Show("Error: " + ee.Message);
			}
			finally
			{
				this.Cursor = Cursors.Arrow;
				// Runs in finally so the status text resets after an error as well.
				statusEvent("Ready");
			}
		}

		private void exitButton_Click(object sender, System.EventArgs e)
		{
			this.isCancelling = true;
			this.Close();
		}
		/// <summary>
		/// Passed to RemoteUpdate as its StatusCallback. Refresh repaints at once so the text shows
		/// while the UI thread is busy with the download.
		/// </summary>
		private void statusEvent(String statusMessage)
		{
			this.status = statusMessage;
			this.Refresh();
		}

		private void customRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			// The custom version box can be edited only while the custom option is selected.
			this.customVersionText.Enabled = customRadio.Checked;
		}

		private bool isCancellingCallback()
		{
			return isCancelling;
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			try
			{
				string software_key = "";
				// Under WOW64 the product keys are read through the Wow6432Node branch.
				if (Win32Utility.isWow6432())
					software_key = "Software\\Wow6432Node\\MeldaLor\\";
				else
					software_key = "Software\\MeldaLor\\";
				// If setupVersion is missing the fallback is 0.0, so any published release
				// compares as newer.
				Version currentVersion = new Version(Registry.read(software_key + "App-Galmetra", "setupVersion", "0.0"));

				this.currentVersionLabel.Text = currentVersion.ToString();
				// The constructor downloads and checks the manifest immediately. A network or
				// format error lands in the outer catch, which closes the form.
				update = new RemoteUpdate(new RemoteUpdate.StatusCallback(statusEvent), new RemoteUpdate.IsCancellingCallback(isCancellingCallback), 
					"App-Galmetra", "Setup", currentVersion, 
					new Uri(Configuration.manifestURL), 
					Environment.GetEnvironmentVariable("TEMP"));

				String defaultBranch = System.Configuration.ConfigurationSettings.AppSettings["defaultBranch"];

				try
				{
					// An activation-required result only shows a message; any other license
					// exception reaches the outer catch.
					Utils.checkApplicationLicense(false);
				}
				catch (ActivationRequiredException are)
				{
					MessageBox.Show(are.Message, "App-Galmetra");
				}

				// Uses defaultBranch from the app settings, while onUpdate always uses the stable
				// branch for the latest option.
				Version latestVersion = update.getLatestVersion(defaultBranch, getMaintenanceEndDate());
				// getLatestVersion returns 0.0.0 when no release qualifies, which is shown as
				// none.
				if (latestVersion.Major == 0 && latestVersion.Minor == 0)
				{
					latestVersionText.Text = "none";
				}
				else
				{
					latestVersionText.Text = defaultBranch + ":" + latestVersion;
				}

				// When nothing qualifies, latestVersion is 0.0.0, which every installed version
				// meets or exceeds, so this message also appears then.
				if (currentVersion >= latestVersion)
				{
					MessageBox.Show("No new updates found");
				}
			}
			catch (Exception ee)
			{
				MessageBox.Show(String.Format("An error has occured: \"{0}\"\n\nYou must download the setup from the site yourself.\nThe program will now exit. ", ee));
				this.Close();
			}
		}

		/// <summary>
		/// Loads the license from the path stored in the registry. As a side effect it fills the
		/// license details panel. It returns the license's maintenanceEndDate parsed with US rules,
		/// or DateTime.MinValue when the entry is absent. It throws when the license is not found
		/// or the date cannot be read.
		/// </summary>
		private DateTime getMaintenanceEndDate()
		{
			string value = "";
			string productName = "App-Galmetra";

			string registryPath = "";
			if (Win32Utility.isWow6432())
				registryPath = "Software\\Wow6432Node\\MeldaLor\\";
			else
				registryPath = "Software\\MeldaLor\\";

			Shared.Licensing.License l = ApplicationLicenses.getLicenseFromPath(Registry.read(registryPath + productName, "path", ""), productName);
			if(l == null)
				throw new Exception("The license file was not found.");

			String maintenanceEndDate = "";
			try
			{
				// This text is only shown in the panel; the returned date is read from the license
				// parameters below.
				maintenanceEndDate = Utils.getMaintEndDate();
			}
			catch(Exception)
			{
				throw new Exception("Unable to parse maintenanceEndDate");
			}
			Guid licenseId = new Guid(l.xmlParameters["licenseID"].value);
			String customerName = l.xmlParameters["customerName"].value.ToString();
			label2.Text = String.Format("Application Name: {0}\r\n" +
				"Customer Name: {1}\r\n" + 
				"Maint End Date: {2}\r\n" + 
				"MAC Address: {3}\r\n" +
				"Device count: {4}\r\n" +
				"License ID: {5}\r\n", 
				"App-Galmetra", customerName, maintenanceEndDate, Configuration.localMACs[0], Configuration.numberOfPhones, licenseId);

			if(l.xmlParameters["maintenanceEndDate"] != null)
				value = l.xmlParameters["maintenanceEndDate"].value;
			else
				return DateTime.MinValue;

			try
			{
				// Parsed with en-US rules so the result does not depend on the machine's culture;
				// 03/04 means March 4.
				return DateTime.Parse(value, new CultureInfo("en-US").DateTimeFormat);
			}
			catch(Exception)
			{
				throw new Exception("Unable to parse maintenanceEndDate");
			}
		}

		#region Windows Form Designer generated code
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.latestRadio = new System.Windows.Forms.RadioButton();
			this.latestVersionText = new System.Windows.Forms.Label();
			this.customRadio = new System.Windows.Forms.RadioButton();
			this.currentVersionLabel = new System.Windows.Forms.Label();
			this.customVersionText = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnNext
			// 
			this.btnNext.Location = new System.Drawing.Point(474, 397);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(570, 397);
			// 
			// btnBack
			// 
			this.btnBack.Location = new System.Drawing.Point(402, 397);
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(9, 383);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Location = new System.Drawing.Point(337, 39);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(232, 226);
			this.groupBox2.TabIndex = 11;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "License Details";
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.label2.Location = new System.Drawing.Point(6, 27);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(220, 185);
			this.label2.TabIndex = 10;
			this.label2.Text = "License Details will be filled in here....";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.pictureBox1);
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Controls.Add(this.latestRadio);
			this.groupBox3.Controls.Add(this.latestVersionText);
			this.groupBox3.Controls.Add(this.customRadio);
			this.groupBox3.Controls.Add(this.currentVersionLabel);
			this.groupBox3.Controls.Add(this.customVersionText);
			this.groupBox3.Controls.Add(this.label1);
			this.groupBox3.Location = new System.Drawing.Point(16, 39);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(301, 226);
			this.groupBox3.TabIndex = 13;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Update Selector";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::RemoteUpdate.Properties.Resources.realvista_general_reload_32;
			this.pictureBox1.Location = new System.Drawing.Point(19, 27);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 12;
			this.pictureBox1.TabStop = false;
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.label3.Location = new System.Drawing.Point(57, 27);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(235, 51);
			this.label3.TabIndex = 11;
			this.label3.Text = "If an update is available the latest available versoin will be shown here.  Press" +
    " the Update button to begin the update.";
			// 
			// latestRadio
			// 
			this.latestRadio.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.latestRadio.Checked = true;
			this.latestRadio.Location = new System.Drawing.Point(44, 106);
			this.latestRadio.Name = "latestRadio";
			this.latestRadio.Size = new System.Drawing.Size(114, 24);
			this.latestRadio.TabIndex = 0;
			this.latestRadio.TabStop = true;
			this.latestRadio.Text = "Latest available:";
			this.latestRadio.UseVisualStyleBackColor = false;
			// 
			// latestVersionText
			// 
			this.latestVersionText.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.latestVersionText.Location = new System.Drawing.Point(169, 111);
			this.latestVersionText.Name = "latestVersionText";
			this.latestVersionText.Size = new System.Drawing.Size(99, 16);
			this.latestVersionText.TabIndex = 9;
			this.latestVersionText.Text = "Unknown";
			// 
			// customRadio
			// 
			this.customRadio.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.customRadio.Location = new System.Drawing.Point(44, 133);
			this.customRadio.Name = "customRadio";
			this.customRadio.Size = new System.Drawing.Size(115, 24);
			this.customRadio.TabIndex = 1;
			this.customRadio.Text = "Custom version:";
			this.customRadio.UseVisualStyleBackColor = false;
			this.customRadio.CheckedChanged += new System.EventHandler(this.customRadio_CheckedChanged);
			// 
			// currentVersionLabel
			// 
			this.currentVersionLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.currentVersionLabel.Location = new System.Drawing.Point(169, 86);
			this.currentVersionLabel.Name = "currentVersionLabel";
			this.currentVersionLabel.Size = new System.Drawing.Size(96, 16);
			this.currentVersionLabel.TabIndex = 6;
			this.currentVersionLabel.Text = "Unknown";
			// 
			// customVersionText
			// 
			this.customVersionText.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.customVersionText.Enabled = false;
			this.customVersionText.Location = new System.Drawing.Point(169, 135);
			this.customVersionText.Name = "customVersionText";
			this.customVersionText.Size = new System.Drawing.Size(100, 23);
			this.customVersionText.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.label1.Location = new System.Drawing.Point(60, 86);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(99, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Current version:";
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.groupBox1.Controls.Add(this.groupBox3);
			this.groupBox1.Controls.Add(this.groupBox2);
			this.groupBox1.Location = new System.Drawing.Point(18, 83);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(607, 276);
			this.groupBox1.TabIndex = 126;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Update Utility";
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(644, 432);
			this.Controls.Add(this.groupBox1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "MeldaLor Update Utility";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.Controls.SetChildIndex(this.statusBar, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.btnNext, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
