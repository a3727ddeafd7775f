using System;
using System.IO;
using System.Net;
using System.Text;

// The tests share the site, its database and its settings, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Where the tests find the project and the running site (started by scripts/start-site).
	/// </summary>
	public static class Site
	{
		public static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Site).Assembly.Location), "../../../.."));
		public const string BaseUrl = "http://127.0.0.1:8080/App-Galmetra/";
		public const string SqlServer = @"127.0.0.1\MeldaLorEnt";

		/// <summary>
		/// GETs a page as a phone does; returns the body, and the content type in contentType.
		/// </summary>
		public static byte[] get(string relativeUrl, out string contentType)
		{
			using (WebClient client = new WebClient())
			{
				byte[] body = client.DownloadData(BaseUrl + relativeUrl);
				contentType = client.ResponseHeaders[HttpResponseHeader.ContentType];
				return body;
			}
		}

		public static string get(string relativeUrl)
		{
			string contentType;
			return Encoding.UTF8.GetString(get(relativeUrl, out contentType));
		}
	}
}
