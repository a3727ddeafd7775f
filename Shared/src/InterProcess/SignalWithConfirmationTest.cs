/*
 * Sends a one-second signal without confirmation, expects it ON at once and OFF after sleeping
 * that second, and returns false at the first failed check.
 */
using System;
using System.Threading;

namespace Shared.InterProcess
{
	/// <summary>
	/// Summary description for SignalWithConfirmationTest.
	/// </summary>
	public class SignalWithConfirmationTest
	{
		public static bool simpleTest()
		{
			SignalWithConfirmation signal = new SignalWithConfirmation("testSignal");
			TimeSpan ts = new TimeSpan(0,0,0,0,1000);
			signal.sendSignal(ts, false);

			if (signal.status != SignalStatus.ON)
				return false;

			Thread.Sleep(ts);

			if (signal.status != SignalStatus.OFF)
				return false;

			return true;
		}
	}
}
