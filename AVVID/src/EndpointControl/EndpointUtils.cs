/*
 * Builds and sends CiscoIPPhoneExecute documents and encodes text for phones in the
 * EndpointControl namespace. sendURL wraps one URL in an execute element and posts it on a new
 * thread through PostXMLCommand, which records the outcome in the caller's AsyncResults. The
 * delayed overload starts a thread running SendUrlWithDelay, which sleeps, calls that sendURL and
 * logs any failure. getPhoneName reads the phone's root page and extracts a device name.
 */
using System;
using System.Threading;
using AVVID.XML;
using Phone = AVVID.EndpointControl.EndpointExecute;
using Shared.Logging;
using System.Text.RegularExpressions;
using Shared.DataStructures;


namespace AVVID.EndpointControl
{
	public class PhoneUtils
	{
		public static void sendURL(string url, string userName, string password, string remotePhoneHost, TimeSpan waitTime, int retryNumber, Shared.DataStructures.AsyncResults asyncResults)
		{
			string xml = "<CiscoIPPhoneExecute>";
			// The url is placed in the attribute as given, with no escaping.
			xml += "<ExecuteItem URL=\"" + url + "\"/>";
			xml += "</CiscoIPPhoneExecute>";
			PostXMLCommand postXMLCommand = new PostXMLCommand(IPPhoneClientType.Cisco, remotePhoneHost, xml, userName, password, waitTime, retryNumber, asyncResults);
			postXMLCommand.asyncSend();
		}

		public static string phoneEncodeXML(string text)
		{
			// The ampersand is replaced first; done later, it would turn the "&lt;" made from "<"
			// into "&amp;lt;".
			text = text.Replace("&", "&amp;");
			text = text.Replace("\"", "&quot;");
			text = text.Replace("'", "&apos;");
			text = text.Replace("<", "&lt;");
			text = text.Replace(">", "&gt;");
			return text;
		}

		// URLEncoding Hack...
		public static string phoneEncodeURL(string text)
		{
			// Only these six characters are replaced: "a b/c" becomes "a%20b%2Fc", and a '%'
			// already in the text is left as is.
			text = text.Replace(" ", "%20");
			text = text.Replace("&", "%26");
			text = text.Replace("/", "%2F");
			text = text.Replace("<", "%3C");
			text = text.Replace(">", "%3E");
			text = text.Replace("\\", "%5C");

			return text;
		}

		public static string phoneEncodeMessageQueue(string text)
		{
			// For example "*67" becomes "_star_67".
			text = text.Replace("*", "_star_");
			return text;
		}

		/// <summary>
		/// Used to send delayed messages, will start a new thread and wait till after the
		/// delay to try to send to callmanager
		/// </summary>
		public static void sendURL(string url, string userName, string password, string remotePhoneHost, TimeSpan delay, TimeSpan timeToTrySending, int retryNumber, Logger logger)
		{
			Thread delayedSendThread = 
				new Thread(
				new ThreadStart(new SendUrlWithDelay(url, userName, password, remotePhoneHost, delay, timeToTrySending, retryNumber, logger).method));
			delayedSendThread.Start();
		}
	
		// Use this to get the phone name
		public static string getPhoneName(string phoneIP)
		{
			// The page is fetched without credentials, with a one-second wait and one try.
			string returnString = Shared.Net.Http.httpGet("http://" + phoneIP, null, null, TimeSpan.FromMilliseconds(1000), 1);

			Regex regex = new Regex("SEP[0-9a-fA-F]{12}");
			Match match = regex.Match(returnString);

			// Returns the first "SEP" followed by twelve hex digits, or an empty string when the
			// page has none.
			return match.Value;
		}
	}
	
	class SendUrlWithDelay
	{
		string url;
		string userName;
		string password;
		string remotePhoneHost;
		TimeSpan delay;
		TimeSpan timeToTrySending;
		int retryNumber;
		Logger logger;

		public SendUrlWithDelay(string url, string userName, string password, string remotePhoneHost, TimeSpan delay, TimeSpan timeToTrySending, int retryNumber, Logger logger)
		{
			this.url = url;
			this.userName = userName;
			this.password = password;
			this.remotePhoneHost = remotePhoneHost;
			this.delay = delay;
			this.timeToTrySending = timeToTrySending;
			this.retryNumber = retryNumber;
			this.logger = logger;
		}

		public void method()
		{
			Thread.Sleep(delay);
			try
			{
				AsyncResults asyncResults = new AsyncResults();
				PhoneUtils.sendURL(url, userName, password, remotePhoneHost, timeToTrySending, retryNumber, asyncResults);
				// A failure recorded by the send thread is rethrown here so that the catch below
				// logs it; with no logger it is dropped.
				asyncResults.join(1, TimeSpan.MaxValue);
				if(asyncResults.failed > 0)
				{
					throw (Exception)asyncResults.exceptions.items[0];
				}
			}
			catch(Exception e)
			{
				string eventMessage = string.Format("Error sending delayed message to phone {0}. Exception Message: {1} Stack: {2}", remotePhoneHost, e.Message, e.StackTrace);
				if(logger != null) 
				{
					logger.LogError(eventMessage);
				}
			}
		}
	}
}
