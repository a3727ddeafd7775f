/*
 * Writes an error text to the Windows Application event log under a source named after the running
 * product, registering that source on first use, and echoes the text to the console. Any exception
 * is swallowed, so a logging failure never replaces the caller's error.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;


namespace Shared.ErrorHandling
{
  /// <summary>
  /// Summary description for CLog.
  /// </summary>
  [Obsolete]
  public class CLog
  {
    public static void write(string logText)
    {
      // we don't want any exeption to be thrown from here. We don't want to hide the primary error.
      try
      {
        string source = Application.ProductName;
        if (!EventLog.SourceExists(source))
        {
          EventLog.CreateEventSource(source, "Application");
        }

        using (EventLog myLog = new EventLog())
        {
          myLog.Source = source;

          myLog.WriteEntry(logText, EventLogEntryType.Error);
        }

        Console.WriteLine(logText);
      }
      catch (Exception)
      {

      }

    }
    public static void write(string logText, Exception ex)
    {
      // Appends the exception's source, message and stack trace, each on its own line.
      logText += "\n";
      logText += "Source: " + ex.Source + "\n";
      logText += "Message: " + ex.Message + "\n";
      logText += "Stack: " + ex.StackTrace;
      CLog.write(logText);

    }
  }
}
