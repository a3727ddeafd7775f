/*
 * A named system mutex serves as an on/off flag shared between processes: the signal is ON while
 * some thread holds the mutex named signalName. sendSignal starts a thread that holds the mutex
 * until stopSending is called or the time runs out. status probes the mutex by trying to take it
 * briefly.
 */
using System;
using System.Threading;

namespace Shared.InterProcess
{
	/// <summary>
	/// Summary description for SimpleSignal.
	/// </summary>
	public class SimpleSignal
	{

		public string signalName;
		/// <summary>
		/// Written by the caller and read by the send thread, hence volatile; sendSignal clears it
		/// before each send.
		/// </summary>
		internal volatile bool stopSending_=false;
		

		public SimpleSignal(string signalName)
		{
			this.signalName = signalName;
		}

		public void sendSignal(TimeSpan timeToSend)
		{
			stopSending_ = false;
			SimpleSignalSendThread sendThread = new SimpleSignalSendThread(this, timeToSend);
			Thread t = new Thread(new ThreadStart(sendThread.sendThreadMethod));
			t.Start();
		}

		public void stopSending()
		{
			stopSending_ = true;
		}

		public SignalStatus status
		{
			get
			{
				try
				{
					Mutex mySharedMutex = new Mutex(false, signalName);
					bool owned;
					try
					{
						// Taking the mutex means nobody held it, so it is released at once and OFF
						// is reported.
						owned = mySharedMutex.WaitOne(1, false);
					}
					catch (AbandonedMutexException)
					{
						// The wait took over the mutex that its owner left.
						owned = true;
					}
					if (owned)
					{
						mySharedMutex.ReleaseMutex();
						mySharedMutex.Close();
						return SignalStatus.OFF;
					}
					mySharedMutex.Close();
					return SignalStatus.ON;
				}
				catch
				{
					// Any failure opening or probing the mutex is reported as ON.
					return SignalStatus.ON;
				}

			}
		}

		public bool waitForStatus(SignalStatus statusToWait, TimeSpan timeToWait)
		{
			DateTime startTime = DateTime.Now;
			do
			{
				// Status is checked at least once, even for a zero wait, and then every 5 ms until
				// the time is up.
				Thread.Sleep(5);
				if (this.status == statusToWait)
					return true;
			}
				while (DateTime.Now - startTime < timeToWait);
			return false;
		}


	
	}

	internal class SimpleSignalSendThread
	{
		private SimpleSignal simpleSignal;
		private TimeSpan timeToSend;

		public SimpleSignalSendThread(SimpleSignal simpleSignal, TimeSpan timeToSend)
		{
			this.simpleSignal = simpleSignal;
			this.timeToSend = timeToSend;
		}
	
		public void sendThreadMethod()
		{
			try
			{
				// Taken before the wait for the mutex, so waiting counts against the total: with
				// 1000 ms to send and a 300 ms wait, the signal stays ON for about 700 ms.
				DateTime timeStarted = DateTime.Now;
				Mutex mySharedMutex = new Mutex(false, simpleSignal.signalName);
				bool owned;
				try
				{
					owned = mySharedMutex.WaitOne(timeToSend, false);
				}
				catch (AbandonedMutexException)
				{
					// The wait took over the mutex that its owner left.
					owned = true;
				}
				if (owned)
				{
					do
					{
						Thread.Sleep(1);
					}
					while (!simpleSignal.stopSending_ && (DateTime.Now - timeStarted <  timeToSend));

					mySharedMutex.ReleaseMutex();
				}
				mySharedMutex.Close();
			}
			catch (Exception)
			{

			}
		}
	}

}
