using System;
using System.IO;
using System.Net;
using System.Text;

namespace Shared.Net
{
	/// <summary>
	/// Plain HTTP calls that return the response body. Each call is tried up to retryNumber times
	/// (at least once); the last failure is thrown. A server error (HTTP 500) returns its body,
	/// as a SOAP fault comes with one.
	/// </summary>
	public class Http
	{
		public static string httpGet(string url, string userName, string password, TimeSpan timeout, int retryNumber)
		{
			return send(url, "GET", null, null, null, userName, password, timeout, retryNumber);
		}

		public static string httpPost(string url, string content, string contentType, string userName, string password, TimeSpan timeout, int retryNumber)
		{
			return send(url, "POST", content, contentType, null, userName, password, timeout, retryNumber);
		}

		/// <summary>
		/// CallManager Express: the same post.
		/// </summary>
		public static string httpPostCME(string url, string content, string contentType, string userName, string password, TimeSpan timeout, int retryNumber)
		{
			return send(url, "POST", content, contentType, null, userName, password, timeout, retryNumber);
		}

		/// <summary>
		/// A SOAP 1.1 post, which carries a SOAPAction header.
		/// </summary>
		public static string httpPostSoap(string url, string content, string contentType, string userName, string password, TimeSpan timeout, int retryNumber)
		{
			return send(url, "POST", content, contentType, "\"\"", userName, password, timeout, retryNumber);
		}

		private static string send(string url, string method, string content, string contentType, string soapAction, string userName, string password, TimeSpan timeout, int retryNumber)
		{
			for (int attempt = 1; ; attempt++)
			{
				try
				{
					HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
					request.Method = method;
					request.Timeout = (int)timeout.TotalMilliseconds;
					if (userName != null && userName != "")
					{
						request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
					}
					if (soapAction != null)
					{
						request.Headers["SOAPAction"] = soapAction;
					}
					if (content != null)
					{
						byte[] body = Encoding.UTF8.GetBytes(content);
						request.ContentType = contentType;
						request.ContentLength = body.Length;
						using (Stream output = request.GetRequestStream())
						{
							output.Write(body, 0, body.Length);
						}
					}
					using (WebResponse response = request.GetResponse())
					using (StreamReader reader = new StreamReader(response.GetResponseStream()))
					{
						return reader.ReadToEnd();
					}
				}
				catch (WebException e)
				{
					HttpWebResponse error = e.Response as HttpWebResponse;
					if (error != null && error.StatusCode == HttpStatusCode.InternalServerError)
					{
						using (StreamReader reader = new StreamReader(error.GetResponseStream()))
						{
							return reader.ReadToEnd();
						}
					}
					if (attempt >= retryNumber)
					{
						throw;
					}
				}
			}
		}
	}
}
