using System;
using System.ServiceProcess;

namespace Shared.Service
{
	/// <summary>
	/// Starts, stops and reads a Windows service, waiting for each operation to finish.
	/// </summary>
	public class ServiceControllerEx
	{
		protected ServiceController controller;

		public ServiceControllerEx(string serviceName)
		{
			controller = new ServiceController(serviceName);
		}

		/// <summary>
		/// The current status; a service that can't be read (not installed, no rights) counts as stopped.
		/// </summary>
		public ServiceControllerStatus status()
		{
			try
			{
				controller.Refresh();
				return controller.Status;
			}
			catch
			{
				return ServiceControllerStatus.Stopped;
			}
		}

		/// <summary>
		/// The current status as text, or why it can't be read.
		/// </summary>
		public string getServiceStatus()
		{
			try
			{
				controller.Refresh();
				return controller.Status.ToString();
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// Throws System.ServiceProcess.TimeoutException when the service is not running within timeout.
		/// </summary>
		public void startService(TimeSpan timeout)
		{
			controller.Start();
			controller.WaitForStatus(ServiceControllerStatus.Running, timeout);
		}

		public void stopService(TimeSpan timeout)
		{
			controller.Stop();
			controller.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
		}

		/// <summary>
		/// Stops the service unless it is stopped, then starts it.
		/// </summary>
		public void restartService(TimeSpan timeout)
		{
			if (status() != ServiceControllerStatus.Stopped)
			{
				stopService(timeout);
			}
			startService(timeout);
		}
	}
}
