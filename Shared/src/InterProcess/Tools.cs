/*
 * Runs an external program with redirected output and turns anything it writes to standard error
 * into an exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;


namespace Shared.InterProcess
{
	/// <summary>
	/// Summary description for Tools.
	/// </summary>
	public class Tools
	{
    /// <summary>
    /// Reads a whole stream on its own thread and sets doneReading when finished; stop does
    /// nothing.
    /// </summary>
    internal class ReadStreamThread
    {
			private StreamReader streamReader;
			public string result;
			public volatile  bool doneReading;

      public ReadStreamThread(StreamReader streamReader_)
      {
				streamReader = streamReader_;
				doneReading = false;
			}

			public void stop()
			{
			}

			public void read()
      {
				result = streamReader.ReadToEnd();
				doneReading = true;
      }
    }

		public static string runApplication(string path, string arguments, TimeSpan timeout)
		{
			string result="";
			Process process = new Process();
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardError = true;
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.FileName = path;
			process.StartInfo.Arguments = arguments;
			process.Start();
			// Each stream is drained on its own thread, so a full pipe on one cannot stall the
			// child while the other is being read.
			ReadStreamThread readOut = new ReadStreamThread(process.StandardOutput);
			Thread readOutThread = new Thread(new ThreadStart(readOut.read));
			readOutThread.Start();

			ReadStreamThread readErr = new ReadStreamThread(process.StandardError);
			Thread readErrThread = new Thread(new ThreadStart(readErr.read));
			readErrThread.Start();

			DateTime startTime = DateTime.Now;

			while (!readOut.doneReading || !readErr.doneReading)
			{
				Thread.Sleep(10);
				if (DateTime.Now - startTime > timeout)
				{
					// On timeout the process is killed and the loop left; a stream whose reading
					// has not finished still has a null result.
					process.Kill();
					break;
				}

			}
 
		
			result =readErr.result;

			// Any standard error text wins over the output, even when the program also wrote
			// output.
			if ((result != null) && (result != ""))
				throw new Exception(result);

			return readOut.result;

		}

		public static void runApplication(string path, string arguments)
		{
			string result="";
			Process process = new Process();
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardError = true;
			process.StartInfo.FileName = path;
			process.StartInfo.Arguments = arguments;
			process.Start();
			// Only standard error is redirected, so output goes to this process's console; this
			// overload has no timeout.
			result = process.StandardError.ReadToEnd();
			process.WaitForExit();

			if (result != "")
				throw new Exception(result);


		}


	}
}
