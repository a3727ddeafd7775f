/*
 * Logger that sends each formatted entry to trace output, using the entry's category as the trace
 * category when one is set; any exception makes DoLog return false.
 */
using System.Diagnostics;
using Shared.Logging;

namespace Shared.Logging
{
	/// <summary>
	/// Summary description for TraceLogger.
	/// </summary>
	public class TraceLogger : Logger
	{
		#region Overidden methods
		
		protected override internal bool DoLog(LogEntry aLogEntry)
		{
			try 
			{
				Trace.WriteLine(Formatter.AsString(aLogEntry), aLogEntry.Category==null ? null : aLogEntry.Category.ToString());
			}
			catch 
			{
				return false;
			}
			return true;
		}

		#endregion

		public TraceLogger()
		{
		}
	}
}
