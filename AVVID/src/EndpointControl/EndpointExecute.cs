/*
 * Sends XML commands to endpoint devices over HTTP and checks the authenticate.asp page on the
 * server at cmIPAddress. postXML turns a device type and address into a URL, a body and a content
 * type and hands them to Shared.Net.Http.httpPost; getXML is the GET counterpart for a full URL.
 * testFastAuthorize calls authenticate and turns its response text into descriptive exceptions.
 * All methods are static and share no mutable state.
 */
using System;
using AVVID.XML;
using Shared.Net;
using System.Web;

namespace AVVID.EndpointControl
{
	/// <summary>
	/// Same as PhoneExecute but also handles Atlas and MeldaLor endpoints and picks the content
	/// type per type.
	/// </summary>
	public class EndpointExecute
	{
		static string[] authorizeFolders = {"CCMUser", "CCMCIP"};

		static string contentTypeUrlEncoded = "application/x-www-form-urlencoded";
		static string contentTypeTextXml = "text/xml";

		static string testMethod()
		{
			return "";
		}

		/// <summary>
		/// Method that sends requests to the client endpoint
		/// </summary>
		public static string postXML(IPPhoneClientType phoneType, string phoneIpAddress, string content, string userName, string password, TimeSpan waitTime, int retryNumber)
		{
			Exception savedEx = new Exception();
			string url = "http://"+phoneIpAddress;
			string contentType = "";
			
			switch(phoneType)
			{
				case IPPhoneClientType.Cisco:
				{
					url += "/CGI/Execute";
					content = "XML=" + HttpUtility.UrlEncode(content);
					contentType = contentTypeUrlEncoded;
					break;
				}
				case IPPhoneClientType.Shoretel:
				{
					// Shoretel sends the content unchanged but still labels it as form data.
					url +=  "/push";
					contentType = contentTypeUrlEncoded;
					break;
				}
				case IPPhoneClientType.Atlas:
				{
					url += "/IPSpeakerExecute";
					contentType = contentTypeTextXml;
					break;
				}
				case IPPhoneClientType.MeldaLor:
				{
					// MeldaLor prefixes "XML=" without URL-encoding and labels the body as
					// text/xml; Atlas above sends the bare XML.
					url += "/test.html";
					content = "XML=" + content;
					contentType = contentTypeTextXml;
					break;
				}
				default:
				{
					url += "/CGI/Execute";
					content = "XML=" + HttpUtility.UrlEncode(content);
					contentType = contentTypeUrlEncoded;
					break;
				}
			}

			// Try the passed in execute path 
			try
			{
				return Shared.Net.Http.httpPost(url, content, contentType, userName, password, waitTime, retryNumber);
			}
			catch(Exception ex)
			{
				// The match ignores case, so "Access Is Denied" is also rethrown here; any other
				// failure is saved and thrown after the block, so every failure ends in an
				// exception from this method.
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
			if(cmVersion == "3.1" || cmVersion == "3.2")
			{
				auth_folder = "CCMUser";
			}
			else
			{
				auth_folder = "CCMCIP";
			}
			return  Shared.Net.Http.httpGet("http://"+cmIPAddress +  "/" + auth_folder + "/authenticate.asp?UserID=" + HttpUtility.UrlEncode(userName) + "&Password=" + HttpUtility.UrlEncode(password) + "&DontCache=" + Guid.NewGuid().ToString(), "", "", new TimeSpan(0, 0, 45), 2);
		}

		
	}
}
