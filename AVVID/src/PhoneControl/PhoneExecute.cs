/*
 * Posts XML to phones and checks the authenticate.asp page on the server at cmIPAddress. postXML
 * builds the URL and body from the phone type and passes them to Shared.Net.Http.httpPost as form
 * data; getXML fetches a given URL. testFastAuthorize runs authenticate and maps its response text
 * to exceptions.
 */
using System;
using AVVID.XML;
using System.Web;



namespace AVVID.PhoneControl
{
	public class PhoneExecute
	{
		private static string[] authorizeFolders = {"CCMUser", "CCMCIP"};

		public static string postXML(IPPhoneClientType phoneType, string phoneIpAddress, string content, string userName, string password, TimeSpan waitTime, int retryNumber)
		{
			Exception savedEx = new Exception();
			string url = "http://"+phoneIpAddress;
			
			// Only Cisco and Shoretel have cases, and every type is posted as
			// application/x-www-form-urlencoded; Shoretel goes to "/push" with the content
			// unchanged, while all others get "/CGI/Execute" and "XML=" plus the URL-encoded XML.
			switch(phoneType)
			{
				case IPPhoneClientType.Cisco:
				{
					url += "/CGI/Execute";
					content = "XML=" + HttpUtility.UrlEncode(content);
					break;
				}
				case IPPhoneClientType.Shoretel:
				{
					url +=  "/push";
					break;
				}
				default:
				{
					url += "/CGI/Execute";
					content = "XML=" + HttpUtility.UrlEncode(content);
					break;
				}

			}

			// Try the passed in execute path 
			try
			{
				return Shared.Net.Http.httpPost(url, content, "application/x-www-form-urlencoded", userName, password, waitTime, retryNumber);
			}
			catch(Exception ex)
			{
				if(ex.Message.ToLower().IndexOf("access is denied") != -1)
				{
					throw ex;
				}
				savedEx = ex;
			}
			throw savedEx;
		}

		public static string getXML(string url,  string userName, string password, TimeSpan waitTime, int retryNumber)
		{
			Exception savedEx = new Exception();
			// Try the passed in execute path 
			try
			{
				return Shared.Net.Http.httpGet(url, userName, password, waitTime, retryNumber);
			}
			catch(Exception ex)
			{
				if(ex.Message.ToLower().IndexOf("access is denied") != -1)
				{
					throw ex;
				}
				savedEx = ex;
			}
			throw savedEx;
		}

		/// <summary>
		/// Used to make sure that the webservices are up
		/// </summary>
		public static void testFastAuthorize(string userName, string password, string cmIPAddress, string cmVersion)
		{
			string response = authenticate(userName, password, cmIPAddress, cmVersion).ToUpper();

			// The response was upper-cased, so both checks ignore case; the 404 check runs first
			// so a missing page gets its own message, and a response with neither string returns
			// normally.
			if(response.IndexOf("HTTP 404 - FILE NOT FOUND") != -1)
			{
				throw new Exception("authenticate.asp not found. Check the CallManager address in registry, verify that authenticate.asp is on Call Manager " + cmIPAddress);
			}

			if(response.IndexOf("ERROR") != -1)
			{
				throw new Exception("authenticate.asp found on Call Manager " + cmIPAddress + " but fast authorization process does not work. See Install\\authenticate install.txt for details on how to correct this.");
			}
		}

		public static string authenticate(string userName, string password, string cmIPAddress, string cmVersion)
		{
			string auth_folder = "";
			// Only the exact strings "3.1" and "3.2" select CCMUser; any other value, null
			// included, selects CCMCIP.
			if(cmVersion == "3.1" || cmVersion == "3.2")
			{
				auth_folder = "CCMUser";
			}
			else
			{
				auth_folder = "CCMCIP";
			}
			// A new GUID in DontCache makes each request URL unique; the request uses empty
			// credentials, a 45-second wait and 2 as the retry count.
			return  Shared.Net.Http.httpGet("http://"+cmIPAddress +  "/" + auth_folder + "/authenticate.asp?UserID=" + HttpUtility.UrlEncode(userName) + "&Password=" + HttpUtility.UrlEncode(password) + "&DontCache=" + Guid.NewGuid().ToString(), "", "", new TimeSpan(0, 0, 45), 2);
		}

		
	}
}
