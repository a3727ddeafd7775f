/*
 * Builds CiscoIPPhoneExecute documents and phone-safe text in the PhoneControl namespace.
 * audioControl and sendURL assemble a document and post it on a new thread through PostXMLCommand,
 * which records the outcome in the caller's AsyncResults and treats a reply containing
 * "ciscoipphoneerror" as a failure. The delayed sendURL overload runs SendUrlWithDelay on its own
 * thread; that thread sleeps, calls the immediate overload, waits on its results and logs a
 * failure. The encode helpers escape XML, some with a length cap, and getPhoneName reads a device
 * name from the phone's page.
 */
using System;
using System.Threading;
using AVVID.XML;
using Phone = AVVID.PhoneControl.PhoneExecute;
using Shared.Logging;
using System.Text.RegularExpressions;

namespace AVVID.PhoneControl
{
	public class PhoneUtils
	{
		public static void audioControl(string serverPhoneHost, string userName, string password, string remotePhoneHost, StreamDirection direction, bool connectCommand, string cmIPAddress, TimeSpan waitTime, int retryNumber, Shared.DataStructures.AsyncResults asyncResults)
		{
			string xml = "<CiscoIPPhoneExecute>";
			// connectCommand chooses between starting streams to remotePhoneHost on port 5000 and
			// stopping them; Both adds two items, receive first, so connecting with Both to host H
			// yields "RTPRx:H:5000" then "RTPTx:H:5000".
			if(connectCommand)
			{
				// Receive
				if(direction == StreamDirection.StreamDirectionReceive || direction == StreamDirection.StreamDirectionBoth)
				{
					xml += "<ExecuteItem Priority=\"0\" URL=\"RTPRx:" + remotePhoneHost + ":5000\" />";
				}
			
				// Transmit
				if(direction == StreamDirection.StreamDirectionTransmit || direction == StreamDirection.StreamDirectionBoth)
				{
					xml += "<ExecuteItem Priority=\"0\" URL=\"RTPTx:" + remotePhoneHost + ":5000\" />";
				}
			}
			else
			{
				// Receive
				if(direction == StreamDirection.StreamDirectionReceive || direction == StreamDirection.StreamDirectionBoth)
				{
					xml += "<ExecuteItem Priority=\"0\" URL=\"RTPRx:Stop\" />";
				}
			
				// Transmit
				if(direction == StreamDirection.StreamDirectionTransmit || direction == StreamDirection.StreamDirectionBoth)
				{
					xml += "<ExecuteItem Priority=\"0\" URL=\"RTPTx:Stop\" />";
				}
			}
			xml += "</CiscoIPPhoneExecute>";
			// The command goes to serverPhoneHost; remotePhoneHost appears only inside the URLs.
			PostXMLCommand postXMLCommand = new PostXMLCommand(IPPhoneClientType.Cisco, serverPhoneHost, xml, userName, password, waitTime, retryNumber, asyncResults);
			postXMLCommand.asyncSend();
		}

		public static void sendURL(string url, string userName, string password, string remotePhoneHost, TimeSpan waitTime, int retryNumber, Shared.DataStructures.AsyncResults asyncResults)
		{
			string xml = "<CiscoIPPhoneExecute>";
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

		// Used to encode text for cisco text message.  Will cut off text if
		// greater than 32 characters
		public static string phoneEncodeXML32Char(string text)
		{
			// Truncation comes before escaping, so no entity is cut in half.
			if(text.Length > 32)
			{
				// The cap applies to the raw text, so the escaped result can be longer than 32:
				// thirty-two '&' characters become 160.
				text = text.Substring(0,32);
			}
	
			text = text.Replace("&", "&amp;");
			text = text.Replace("\"", "&quot;");
			text = text.Replace("'", "&apos;");
			text = text.Replace("<", "&lt;");
			text = text.Replace(">", "&gt;");
			return text;
		}

		// used to encode text for cisco text message.  Will cut off text if
		// greater than 64 characters
		public static string phoneEncodeXML64Char(string text)
		{
			// Same order as the 32-character version: 70 characters are cut to the first 64, then
			// escaped.
			if(text.Length > 64)
			{
				text = text.Substring(0,64);
			}
	
			text = text.Replace("&", "&amp;");
			text = text.Replace("\"", "&quot;");
			text = text.Replace("'", "&apos;");
			text = text.Replace("<", "&lt;");
			text = text.Replace(">", "&gt;");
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

			// Match.Value is the first "SEP" plus twelve hex digits found, or an empty string when
			// there is none.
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
			// The sleep runs on this worker thread, so the caller of the delayed sendURL is not
			// held up.
			Thread.Sleep(delay);
			try
			{
				Shared.DataStructures.AsyncResults asyncResults = new Shared.DataStructures.AsyncResults();
				// The post runs on its own thread; its failure is read from asyncResults and thrown
				// here, so it is logged below.
				PhoneUtils.sendURL(url, userName, password, remotePhoneHost, timeToTrySending, retryNumber, asyncResults);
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
					// With a null logger the failure is dropped silently.
					logger.LogError(eventMessage);
				}
			}
		}
	}
}
