/*
 * Single-page licence installer for appName. Browse writes the chosen path into the text box. Next
 * calls validateFields, which reads and parses that file and runs License.check. Only when none of
 * these throws does saveData copy the file into path under the installed name, after which the
 * form closes. Cancel closes without copying anything.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Shared.IO;
using Shared.Setup.Forms;

namespace Shared.License
{
	// Inside Shared.* the name License is this namespace; the licence class is named here.
	using License = Shared.Licensing.License;

	/// <summary>
	/// Licence selection: the chosen file is installed as MeldaLor.license in the install folder
	/// when License.check accepts it for the application; otherwise its message is shown.
	/// </summary>
	public class SelectLicense : TemplateNew
	{
		/// <summary>
		/// This is passed to License.check and also used as the window title prefix and as the
		/// caption of every error message.
		/// </summary>
		private string appName;
		/// <summary>
		/// The folder that receives the installed licence file.
		/// </summary>
		private string path;
		private Label label1;
		private TextBox licenseFile;
		private Button browse;

		public SelectLicense(string appName, string path)
		{
			this.appName = appName;
			this.path = path;
			this.label1 = new Label();
			this.licenseFile = new TextBox();
			this.browse = new Button();
			this.SuspendLayout();
			this.label1.Location = new Point(40, 100);
			this.label1.Size = new Size(560, 20);
			this.label1.Text = "License file:";
			this.licenseFile.Name = "licenseFile";
			this.licenseFile.Location = new Point(40, 124);
			this.licenseFile.Size = new Size(470, 24);
			this.browse.Text = "Browse...";
			this.browse.Location = new Point(520, 123);
			this.browse.Size = new Size(80, 24);
			this.browse.Click += new EventHandler(this.browse_Click);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.licenseFile);
			this.Controls.Add(this.browse);
			this.Text = appName + " Configuration";
			this.title.Text = "License Selection";
			this.configLabel.Text = "Select the license file that you received for " + appName + ".";
			// No handler is attached to Back, and it is disabled.
			this.btnBack.Enabled = false;
			this.btnNext.Click += new EventHandler(this.next_Click);
			this.btnCancel.Click += new EventHandler(this.cancel_Click);
			this.ResumeLayout(false);
		}

		public override bool validateFields()
		{
			try
			{
				// Any exception, whether from reading an empty or wrong path, from parsing or from
				// check, lands in the catch. Its message is shown, and the page stays open.
				License.readXmlAsLicense(FileUtils.readFile(licenseFile.Text)).check(appName, true);
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, appName);
				return false;
			}
		}

		public override void saveData()
		{
			// Passing true lets the copy replace a licence that is already installed. A copy
			// failure is not caught here or in next_Click.
			File.Copy(licenseFile.Text, Path.Combine(path, "MeldaLor.license"), true);
		}

		private void browse_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			// The .license filter is listed first, so it is the one preselected. All files remains
			// a fallback.
			dialog.Filter = "License files (*.license)|*.license|All files (*.*)|*.*";
			if (dialog.ShowDialog(this) == DialogResult.OK)
				licenseFile.Text = dialog.FileName;
		}

		private void next_Click(object sender, EventArgs e)
		{
			if (validateFields())
			{
				saveData();
				Close();
			}
		}

		private void cancel_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
