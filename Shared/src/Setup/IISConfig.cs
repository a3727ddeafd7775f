using System;
using System.IO;

namespace Shared.Setup
{
	/// <summary>
	/// The virtual directories of the web server at hostIp. The web server here is
	/// fastcgi-mono-server4 behind nginx: each application is a .webapp file, named after its
	/// virtual directory, in the folder that the server reads from MONO_FCGI_APPCONFIGDIR.
	/// </summary>
	public class IISConfig
	{
		private string hostIp;

		public IISConfig(string hostIp)
		{
			this.hostIp = hostIp;
		}

		public void removeVirtualDirectory(string virtualDirectory)
		{
			File.Delete(Path.Combine(Environment.GetEnvironmentVariable("MONO_FCGI_APPCONFIGDIR"), virtualDirectory + ".webapp"));
		}
	}
}
