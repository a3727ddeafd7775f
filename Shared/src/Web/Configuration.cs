using System.Web;

namespace Shared.Web
{
	public class Configuration
	{
		/// <summary>
		/// The address of the web application that serves the current request, ending with "/".
		/// </summary>
		public static string getBaseUrl()
		{
			HttpRequest request = HttpContext.Current.Request;
			return request.Url.Scheme + "://" + request.Url.Authority + request.ApplicationPath.TrimEnd('/') + "/";
		}
	}
}
