/*
 * Two-way handshake over two SimpleSignals whose names are the given name with different prefixes.
 * The sender raises the first signal and may wait for the receiver to raise the confirmation
 * signal, which then ends the first signal early. The receiver waits with waitForStatus and
 * answers with sendConfirmation.
 */
using System;

namespace Shared.InterProcess
{
	/// <summary>
	/// Summary description for SignalWithConfirmation.
	/// </summary>
	public class SignalWithConfirmation
	{
		private SimpleSignal firstSignal;
		private SimpleSignal confirmationSignal;
		private const string FIRST_SIGNAL_PREFIX = "FirstSignal_";
		private const string CONFIRMATION_PREFIX = "ConfirmationSignal_";


		public SignalWithConfirmation(string signalName)
		{
			firstSignal = new SimpleSignal(FIRST_SIGNAL_PREFIX+signalName);
			confirmationSignal = new SimpleSignal(CONFIRMATION_PREFIX + signalName);
		}

		public bool sendSignal(TimeSpan timeToSend, bool waitForConfirmation)
		{
			firstSignal.sendSignal(timeToSend);
			if (waitForConfirmation)
			{
				bool confirmationReceived = confirmationSignal.waitForStatus(SignalStatus.ON, timeToSend);
				if (confirmationReceived)
				{
					firstSignal.stopSending();
					return true;
				}
				// Without a confirmation, the first signal keeps running until its own time runs
				// out.
				return false;
			}
			return true;
		}

		public void sendConfirmation()
		{
			TimeSpan timeToSend = new TimeSpan(0,0,0,10);
			confirmationSignal.sendSignal(timeToSend);
		}

		public bool waitForStatus(SignalStatus statusToWait, TimeSpan timeToWait)
		{
			return firstSignal.waitForStatus(statusToWait, timeToWait);
		}

		public SignalStatus status
		{
			get
			{
				return firstSignal.status;
			}
		}
	}
}
