/*
 * Entry point: creates an Info-level logger under the application name, then hands control to
 * Workflow.install(); any exception that escapes is logged and shown.
 */
using System;

using Shared.Logging;

using App_Galmetra;

using LicenseUtility.Properties;

namespace LicenseUtility
{
	public class Program
	{
		[STAThread]
		static void Main()
		{
			try
			{
				LogUtils.logger = LogUtils.createLogger(Configuration.APPLICATION_NAME, null, null, LogSeverity.Info);
				Workflow.install();
			}
			catch (Exception e)
			{
				Configuration.logger.LogError(e);
				System.Windows.Forms.MessageBox.Show("An error occured:" + e.Message,Configuration.APPLICATION_NAME);
			}
		}
	}
}
