using System;
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Shared.Net
{
	/// <summary>
	/// Host addresses, network cards and mapped network drives.
	/// </summary>
	public class NetTools
	{
		/// <summary>
		/// The first IPv4 address of the host; throws when it has none.
		/// </summary>
		public static string getHostIP(string hostName)
		{
			foreach (IPAddress address in Dns.GetHostAddresses(hostName))
			{
				if (address.AddressFamily == AddressFamily.InterNetwork)
				{
					return address.ToString();
				}
			}
			throw new Exception("No IPv4 address for " + hostName);
		}

		public static string getHostIP()
		{
			return getHostIP(Dns.GetHostName());
		}

		/// <summary>
		/// As getHostIP, but gives back the host name itself when it can't be resolved.
		/// </summary>
		public static string safeGetHostIP(string hostName)
		{
			try
			{
				return getHostIP(hostName);
			}
			catch
			{
				return hostName;
			}
		}

		/// <summary>
		/// The MAC addresses of the network cards that have one, as 12 hexadecimal digits.
		/// </summary>
		public static string[] getLocalMACs()
		{
			ArrayList macs = new ArrayList();
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				string mac = nic.GetPhysicalAddress().ToString();
				if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && mac.Length == 12)
				{
					macs.Add(mac);
				}
			}
			return (string[])macs.ToArray(typeof(string));
		}

		#region Network drives

		[StructLayout(LayoutKind.Sequential)]
		private class NETRESOURCE
		{
			public int dwScope = 0;
			public int dwType = 1;
			public int dwDisplayType = 0;
			public int dwUsage = 0;
			public string lpLocalName;
			public string lpRemoteName;
			public string lpComment = null;
			public string lpProvider = null;
		}

		[DllImport("mpr.dll", CharSet = CharSet.Unicode)]
		private static extern int WNetAddConnection2(NETRESOURCE netResource, string password, string userName, int flags);

		[DllImport("mpr.dll", CharSet = CharSet.Unicode)]
		private static extern int WNetCancelConnection2(string name, int flags, bool force);

		/// <summary>
		/// Maps the share to the first free drive letter and returns the letter, as "Z".
		/// </summary>
		public static string mapNetworkDrive(string share, string userName, string password)
		{
			ArrayList used = new ArrayList(Environment.GetLogicalDrives());
			for (char letter = 'Z'; letter >= 'D'; letter--)
			{
				string drive = letter + ":";
				if (used.Contains(drive + "\\"))
				{
					continue;
				}
				NETRESOURCE resource = new NETRESOURCE();
				resource.lpLocalName = drive;
				resource.lpRemoteName = share;
				int result = WNetAddConnection2(resource, password, userName, 0);
				if (result != 0)
				{
					throw new Exception(string.Format("Unable to map {0} (error {1})", share, result));
				}
				return letter.ToString();
			}
			throw new Exception("No free drive letter to map " + share);
		}

		public static void disconnectNetworkDrive(string drive)
		{
			WNetCancelConnection2(drive + ":", 0, true);
		}

		#endregion
	}
}
