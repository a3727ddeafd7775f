/*
 * Small logging hierarchy. Log drops entries below SeverityThreshold and wraps the rest in a
 * LogEntry stamped with Application and the current time. DoLog then formats the entry with
 * Formatter and passes the text to WriteToLog. The base WriteToLog writes nothing and reports
 * success, so subclasses supply the output: FileLogger appends lines, and EmailLogger sends one
 * mail per entry. CompositeLogger overrides DoLog instead and replays each entry through its
 * children's Log.
 */
using System;

namespace Shared.Logging
{
	/// <summary>
	/// Base of every logger: entries below SeverityThreshold are dropped, the others go to DoLog,
	/// which writes the formatted entry through WriteToLog.
	/// </summary>
	public class Logger
	{
		#region Properties

		public string Application = "";
		public LogSeverity SeverityThreshold = LogSeverity.Debug;
		public LogFormatter Formatter = new LogFormatter();

		#endregion

		#region Methods

		public bool Log(LogSeverity severity, string message)
		{
			// The comparison uses the enum's underlying values. A dropped entry returns false, the
			// same as a failed write, so callers cannot tell the two apart.
			if (severity < SeverityThreshold)
			{
				return false;
			}
			return DoLog(new LogEntry(Application, severity, message));
		}

		public bool LogDebug(string message) { return Log(LogSeverity.Debug, message); }
		public bool LogInfo(string message) { return Log(LogSeverity.Info, message); }
		public bool LogStatus(string message) { return Log(LogSeverity.Status, message); }
		public bool LogWarning(string message) { return Log(LogSeverity.Warning, message); }
		public bool LogError(string message) { return Log(LogSeverity.Error, message); }
		/// <summary>
		/// exc.ToString() carries the exception type, message and stack trace. A null exc throws
		/// NullReferenceException here.
		/// </summary>
		public bool LogError(Exception exc) { return Log(LogSeverity.Error, exc.ToString()); }
		public bool LogCritical(string message) { return Log(LogSeverity.Critical, message); }

		protected internal virtual bool DoLog(LogEntry aLogEntry)
		{
			// Formatting happens before writing, so an exception thrown by a custom formatter
			// reaches the caller of Log.
			return WriteToLog(Formatter.AsString(aLogEntry));
		}

		protected virtual bool WriteToLog(string s)
		{
			return true;
		}

		#endregion
	}

	public class LogEntry
	{
		public DateTime TimeStamp = DateTime.Now;
		public string Application;
		public LogSeverity Severity;
		public string Message;
		public object Category;

		public LogEntry(string application, LogSeverity severity, string message)
		{
			Application = application;
			Severity = severity;
			Message = message;
			// Category holds the boxed severity. Nothing in these classes reads it.
			Category = severity;
		}
	}

	public class LogFormatter
	{
		public virtual string AsString(LogEntry aLogEntry)
		{
			// Severity prints as its enum name. For example, Application "Galmetra", Error and "x"
			// give the timestamp followed by "Galmetra Error: x". An empty Application leaves a
			// double space.
			return string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}: {3}", aLogEntry.TimeStamp, aLogEntry.Application, aLogEntry.Severity, aLogEntry.Message);
		}
	}

	/// <summary>
	/// Hands each entry to every named logger, each one applying its own threshold.
	/// </summary>
	public class CompositeLogger : Logger
	{
		private System.Collections.Specialized.ListDictionary loggers_ = new System.Collections.Specialized.ListDictionary();

		public void AddLogger(string name, Logger aLogger)
		{
			// The indexer replaces an existing logger with the same name instead of adding a
			// second one.
			loggers_[name] = aLogger;
		}

		protected internal override bool DoLog(LogEntry aLogEntry)
		{
			// Starting at true means a composite with no children reports success.
			bool logged = true;
			foreach (Logger aLogger in loggers_.Values)
			{
				// The non-short-circuit &= calls every child even after one fails. Each child
				// builds its own entry with its own Application and a new timestamp. A child whose
				// threshold drops the entry returns false and makes the whole result false.
				logged &= aLogger.Log(aLogEntry.Severity, aLogEntry.Message);
			}
			return logged;
		}
	}

	/// <summary>
	/// Appends each entry to a text file.
	/// </summary>
	public class FileLogger : Logger
	{
		private string fileName_;

		public FileLogger(string fileName)
		{
			fileName_ = fileName;
		}

		protected override bool WriteToLog(string s)
		{
			try
			{
				// lock(this) serialises appends from several threads through this one instance. It
				// does not cover other FileLogger instances writing the same file.
				lock (this)
				{
					System.IO.File.AppendAllText(fileName_, s + Environment.NewLine);
				}
				return true;
			}
			catch (Exception exc)
			{
				// Write failures go to Trace and return false instead of throwing, so a failing
				// log never interrupts the caller.
				System.Diagnostics.Trace.WriteLine(string.Format("ERROR : Shared.Logging.FileLogger : {0}", exc.Message));
				return false;
			}
		}
	}

	/// <summary>
	/// Mails each entry to the administrator.
	/// </summary>
	public class EmailLogger : Logger
	{
		private string smtpServer_, from_, to_;

		public EmailLogger(string smtpServer, string from, string to)
		{
			smtpServer_ = smtpServer;
			from_ = from;
			to_ = to;
		}

		protected override bool WriteToLog(string s)
		{
			try
			{
				// The subject is Application + " log", and each entry becomes its own message.
				Shared.Net.Mailer.sendMessage(smtpServer_, from_, to_, "", "", Application + " log", s, null, false);
				return true;
			}
			catch (Exception exc)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("ERROR : Shared.Logging.EmailLogger : {0}", exc.Message));
				return false;
			}
		}
	}
}
