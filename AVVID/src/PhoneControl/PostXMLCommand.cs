using System;
using AVVID.XML;

using Phone = AVVID.PhoneControl.PhoneExecute;

namespace AVVID.PhoneControl
{
	/// <summary>
	/// One XML post to one device, run on the calling thread or on a new named thread.
	/// </summary>
	public class PostXMLCommand
	{
		IPPhoneClientType phoneClientType_;
		string phoneIpAddress_;
		string content_;
		string userName_;
		string password_;
		TimeSpan waitTime_;
		int retryNumber_;
		Shared.DataStructures.AsyncResults asyncResults_;
		/// <summary>
		/// Set only by asyncSendWithDelay; zero otherwise, which means no wait.
		/// </summary>
		int delayMs_;

		public PostXMLCommand(IPPhoneClientType ipPhoneClientType, string phoneIpAddress, string content, string userName, string password, TimeSpan waitTime, int retryNumber, Shared.DataStructures.AsyncResults asyncResults)
		{
			phoneClientType_ = ipPhoneClientType;
			phoneIpAddress_ = phoneIpAddress;
			content_ = content;
			userName_ = userName;
			password_ = password;
			waitTime_ = waitTime;
			retryNumber_ = retryNumber;
			asyncResults_ = asyncResults;
		}

		// Used to send command in a somewhat asynchronous way
		public void asyncSend()
		{
			// The thread is foreground, so an outstanding send can keep the process alive until it
			// finishes.
			System.Threading.Thread sendThread = 
				new System.Threading.Thread(new System.Threading.ThreadStart(syncSendThread));
			sendThread.Name = "PostXMLCommand to " + phoneIpAddress_;
			sendThread.Start();
		}

		// Used to send command in asynchronous way with a delay before sending
		public void asyncSendWithDelay(int delayMs)
		{
			delayMs_ = delayMs;
			System.Threading.Thread sendThread = 
				new System.Threading.Thread(new System.Threading.ThreadStart(syncSendWithDelayThread));
			sendThread.Name = "PostXMLCommand to " + phoneIpAddress_;
			sendThread.Start();
		}

		/// <summary>
		/// Thread entry point; swallows any exception so a failed send cannot end the process.
		/// </summary>
		public void syncSendThread()
		{
			try
			{
				syncSend();
			}
			catch (Exception)
			{
			}
		}
		
		public void syncSendWithDelayThread()
		{
			try
			{
				syncSendWithDelay();
			}
			catch (Exception)
			{
			}
		}
		
		// Used to send command
		public void syncSend()
		{
			try
			{
				// Member function to send xml to any client
				string retvalue = PhoneExecute.postXML(phoneClientType_, phoneIpAddress_, content_, userName_, password_, waitTime_, retryNumber_);

				// check the response here for stuff
				if(retvalue.ToLower().IndexOf("ciscoipphoneerror") != -1)
				{
					throw new Exception("IpPhoneError: " + retvalue);
				}
					
				if(asyncResults_ != null)
				{
					asyncResults_.IncrementSucceeded();
				}
			}
			catch (Exception e)
			{
				// issue with the phoneEventqueue, going to try to not throw an exception
				string exceptionMessage = "PostXMLCommand: send: Time: " + DateTime.Now.ToString() + " EXCEPTION: " + e.Message + " PhoneIpAddress: " + phoneIpAddress_ + " Trying to send: " + content_;

				// With a results holder, failures are recorded and counted instead of thrown;
				// without one they are wrapped and thrown.
				if(asyncResults_ != null)
				{
					asyncResults_.exceptions.add(new Exception(exceptionMessage));
					asyncResults_.IncrementFailed();
				}
				else
				{	
					throw new Exception("Error sending HTTP post command to device:[" + phoneIpAddress_ + "] content:[" + content_ + "].", e);
				}
			}
		}

		// Used to send command with a delay
		private void syncSendWithDelay()
		{
			try
			{
				// Wait here to delay this thread
				System.Threading.Thread.Sleep(delayMs_);
				// Member function to send xml to any client
				string retvalue = PhoneExecute.postXML(phoneClientType_, phoneIpAddress_, content_, userName_, password_, waitTime_, retryNumber_);

				// check the response here for stuff
				if(retvalue.ToLower().IndexOf("ciscoipphoneerror") != -1)
				{
					throw new Exception("IpPhoneError: " + retvalue);
				}

				if(asyncResults_ != null)
				{
					asyncResults_.IncrementSucceeded();
				}
			}
			catch (Exception e)
			{
				// issue with the phoneEventqueue, going to try to not throw an exception
				string exceptionMessage = "PostXMLCommand: send: Time: " + DateTime.Now.ToString() + " EXCEPTION: " + e.Message + " PhoneIpAddress: " + phoneIpAddress_ + " Trying to send: " + content_;
				
				if(asyncResults_ != null)
				{
					asyncResults_.exceptions.add(new Exception(exceptionMessage));
					asyncResults_.IncrementFailed();
				}
				else
				{
					// have to throw at this point
					throw;
				}
			}
		}
	}
}
