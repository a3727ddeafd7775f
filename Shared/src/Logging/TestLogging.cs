/*
 * Exercises createLogger with debug severity and e-mail enabled by writing 100 critical entries
 * 100 ms apart, about ten seconds in all, each stamped with the start time.
 */
using System;
using System.Diagnostics;

namespace Shared.Logging
{
	public class TestLogging
	{
		#region methods

		public void testLogging()
		{
			Logger logger = LogUtils.createLogger("Shared", "10.1.0.10:81", "admin@mail.example", LogSeverity.Debug);
			DateTime date = DateTime.Now;
			for (int currentIteration=1; currentIteration<=100; currentIteration++) 
			{ 
				System.Threading.Thread.Sleep(100);
				logger.LogCritical(string.Format("Thread started at: {0} Message: {1}" ,date, currentIteration));
			}
		}

		#endregion
	}
}
