using System;
using System.Net;
using AVVID.XML;

namespace AVVID.EndpointControl
{
	/// <summary>
	/// Always posts as Atlas, whatever client type was passed in, and stores the response body in
	/// the results on success.
	/// </summary>
	class PostAtlasXmlCommand : PostXMLCommand
	{
		public PostAtlasXmlCommand(IPPhoneClientType ipPhoneClientType, string phoneIpAddress, string content, string userName, string password, TimeSpan waitTime, int retryNumber, Shared.DataStructures.AsyncResults asyncResults)
			: base(ipPhoneClientType, phoneIpAddress, content, userName, password, waitTime, retryNumber, asyncResults)
		{
		}

		public override void syncSend()
		{
			try
			{
				// Member function to send xml to any client
				// using PostAtlas call rather then PostXML for Atlas 
				String retvalue = EndpointExecute.postXML(IPPhoneClientType.Atlas, this.phoneIpAddress_, this.content_, this.userName_, this.password_, this.waitTime_, this.retryNumber_);

				// check the response here for stuff
				if(retvalue.ToLower().IndexOf("error") != -1)
				{
					throw new Exception("AtlasError: " + retvalue);
				}
					
				if(asyncResults_ != null)
				{
					asyncResults_.IncrementSucceeded();
					asyncResults_.StoreResults(retvalue);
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
					// Rethrows the original exception unchanged, unlike the base class, which
					// wraps it.
					throw;
				}
			}
		}
		/// <summary>
		/// Throws NotSupportedException; asyncSendWithDelay swallows it on its worker thread, so
		/// nothing is sent and nothing is counted.
		/// </summary>
		public override void syncSendWithDelay()
		{
			throw new NotSupportedException("syncSendWithDelay not implemented for Atlas Speaker");
		}
	}

	/// <summary>
	/// One post to one endpoint; subclasses override syncSend and syncSendWithDelay for
	/// device-specific handling.
	/// </summary>
	public class PostXMLCommand
	{
		IPPhoneClientType phoneClientType_;
		protected string phoneIpAddress_;
		protected string content_;
		protected string userName_;
		protected string password_;
		protected TimeSpan waitTime_;
		protected int retryNumber_;
		protected Shared.DataStructures.AsyncResults asyncResults_;
		protected int delayMs_;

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

		protected void syncSendThread()
		{
			try
			{
				// Virtual call, so a subclass override runs here; exceptions are swallowed so the
				// thread never dies unhandled.
				syncSend();
			}
			catch (Exception)
			{
			}
		}
		
		protected void syncSendWithDelayThread()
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
		public virtual void syncSend()
		{
			try
			{
				// Member function to send xml to any client
				string retvalue = EndpointExecute.postXML(phoneClientType_, phoneIpAddress_, content_, userName_, password_, waitTime_, retryNumber_);

				// check the response here for stuff
				if(retvalue.ToLower().IndexOf("error") != -1)
				{
					throw new Exception("EndPoint Error: " + retvalue);
				}
					
				if(asyncResults_ != null)
				{
					asyncResults_.IncrementSucceeded();
					asyncResults_.StoreResults(retvalue);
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
					throw new Exception("Error sending HTTP post command to device:[" + phoneIpAddress_ + "] content:[" + content_ + "].", e);
				}
			}
		}

		// Used to send command with a delay
		public virtual void syncSendWithDelay()
		{
			try
			{
				// Wait here to delay this thread
				System.Threading.Thread.Sleep(delayMs_);
				// Member function to send xml to any client
				string retvalue = EndpointExecute.postXML(phoneClientType_, phoneIpAddress_, content_, userName_, password_, waitTime_, retryNumber_);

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
