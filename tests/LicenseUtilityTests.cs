using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows.Forms;
using App_Galmetra;
using LicenseUtility;
using Shared.DB;
using Shared.Setup.Forms;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Answers the message boxes that a WinForms program shows while action runs, as a user pressing
	/// OK would, and returns their texts (read from Mono's message box form).
	/// </summary>
	public static class MessageBoxes
	{
		public static List<string> answer(Action action)
		{
			List<string> shown = new List<string>();
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
				{
					shown.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
					form.Close();
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Dispose();
			}
			return shown;
		}
	}

	/// <summary>
	/// Two phones and a CallManager site in the site's database, for the identification that the
	/// License Utility shows; removed afterwards.
	/// </summary>
	public class LicenseUtilityData : IDisposable
	{
		public readonly Guid cmid = Guid.NewGuid();

		public LicenseUtilityData()
		{
			for (int i = 0; i < 2; i++)
			{
				DBTools.executeNonQuery(Configuration.connectionString, "insert into Device (pkid, name, clusterNumber) values (@pkid, @name, 0)",
					new SqlParameter("@pkid", Guid.NewGuid()), new SqlParameter("@name", "SEP00C0FFEE000" + i));
			}
			DBTools.executeNonQuery(Configuration.connectionString, "insert into CUCMSiteDetails (address, userName, password, siteCode, location, siteAddress, prefix, clusterNumber, cucmVersion, cmid, label) values ('127.0.0.1', '', '', '', '', '', '', 0, 10, @cmid, '')", new SqlParameter("@cmid", cmid));
			Configuration.callManagerIds_ = null;
		}

		public void Dispose()
		{
			DBTools.executeNonQuery(Configuration.connectionString, "delete from Device where name like 'SEP00C0FFEE000%'");
			DBTools.executeNonQuery(Configuration.connectionString, "delete from CUCMSiteDetails where cmid = @cmid", new SqlParameter("@cmid", cmid));
		}
	}

	/// <summary>
	/// The License Utility's wizards, driven through Workflow as Program starts it, with licence files
	/// (never valid) put in the install folder for the test only.
	/// </summary>
	public class LicenseUtilityTests : IClassFixture<LicenseUtilityData>, IDisposable
	{
		string licenseFile = Path.Combine(Configuration.path, "MeldaLor.license");
		Guid licenseID = Guid.NewGuid();

		public void Dispose()
		{
			foreach (Form form in Workflow.forms ?? new TemplateNew[0])
			{
				form.Dispose();
			}
			Workflow.forms = null;
			File.Delete(licenseFile);
			File.Delete(licenseFile + ".backup");
		}

		void writeLicense(string type)
		{
			File.WriteAllText(licenseFile, "<license applicationName=\"App-Galmetra\" authenticationKey=\"not a valid key\">" +
				$"<parameter label=\"License ID\" name=\"licenseID\" value=\"{licenseID}\"/><parameter label=\"Type\" name=\"Type\" value=\"{type}\"/></license>");
		}

		/// <summary>
		/// Picks online or by e-mail on the first page and presses Next; returns the page shown.
		/// </summary>
		static TemplateNew next(string choice, List<string> messages)
		{
			((RadioButton)Workflow.forms[0].Controls[choice]).Checked = true;
			messages.AddRange(MessageBoxes.answer(() => Workflow.onNextClick(Workflow.forms[0].btnNext, EventArgs.Empty)));
			return Workflow.currentForm;
		}

		[Fact]
		public void WithoutALicenseToRegisterOrActivateInstallShowsTheErrorAndEnds()
		{
			Assert.Equal(new[] { "Error:Could not find file \"" + licenseFile + "\"" }, MessageBoxes.answer(Workflow.install));
			writeLicense("Production");
			Assert.Equal(new[] { "Error:You already have an activated production license" }, MessageBoxes.answer(Workflow.install));
		}

		[Fact]
		public void ByEmailPagesShowTheSystemIdentification()
		{
			string[] macs = NetworkInterface.GetAllNetworkInterfaces().Select(n => n.GetPhysicalAddress().ToString()).ToArray();
			int devices = DBTools.executeScalar(Configuration.connectionString, "select count(*) from Device where name like 'SEP00%'");
			Guid cmid = (Guid)DBTools.getDataTable(Configuration.connectionString, "select top 1 cmid from CUCMSiteDetails order by id", null).Rows[0][0];
			List<string> messages = new List<string>();
			foreach (string type in new[] { "Evaluation", "Production Requiring Activation" })
			{
				writeLicense(type);
				Workflow.init();
				TemplateNew page = next("byEmail", messages);
				Assert.Same(Workflow.forms[2], page);
				string[] lines = page.Controls.Find(type == "Evaluation" ? "registrationByEmail" : "activationByEmail", true)[0].Text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
				Assert.Equal("Application Name: App-Galmetra", lines[0]);
				Assert.Contains(lines[1].Substring("MAC Address: ".Length), macs);
				Assert.Equal("CMID: " + cmid, lines[2]);
				Assert.Equal("Device count: " + devices, lines[3]);
				Assert.Equal(type == "Evaluation" ? new string[0] : new[] { "License ID: " + licenseID }, lines.Skip(4));
				Dispose();
			}
			Assert.Empty(messages);
		}

		[Fact]
		public void OnlineActivationReportsTheRefusalAndKeepsTheLicense()
		{
			writeLicense("Production Requiring Activation");
			string before = File.ReadAllText(licenseFile);
			// The vendor site's address comes from the program's app.config, so the wizard runs in a
			// domain of its own with LicenseUtility.exe.config, as the program does.
			AppDomain program = AppDomain.CreateDomain("LicenseUtility", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = typeof(Workflow).Assembly.Location + ".config" });
			try
			{
				program.DoCallBack(() =>
				{
					Workflow.init();
					List<string> messages = new List<string>();
					next("online", messages);
					AppDomain.CurrentDomain.SetData("messages", messages.ToArray());
				});
				string message = Assert.Single((string[])program.GetData("messages"));
				Assert.StartsWith("ERROR: ", message);
				Assert.Contains(licenseID.ToString(), message);
			}
			finally
			{
				AppDomain.Unload(program);
			}
			Assert.Equal(before, File.ReadAllText(licenseFile));
			Assert.False(File.Exists(licenseFile + ".backup"));
		}
	}
}
