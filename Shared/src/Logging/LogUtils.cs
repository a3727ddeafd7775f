/*
 * Builds composite loggers that send entries to trace output, a Log.txt file and, optionally,
 * e-mail, and keeps one shared default logger created on first use.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Diagnostics;
using System.Web;

namespace Shared.Logging
{
	/// <summary>
	/// Summary description for LogUtils.
	/// </summary>
	public class LogUtils
	{
		#region Static properties & methods

		private static Logger logger_ = null;
		/// <summary>
		/// The getter creates the default at Error threshold under a lock on the type; the setter
		/// replaces it without taking the lock.
		/// </summary>
		public static Logger logger 
		{ 
			get 
			{
				lock (typeof(LogUtils)) 
				{
					if (logger_ == null) 
					{
						logger_ = createLogger("LogUtils", null, null, LogSeverity.Error);
					}
					return logger_;
				}
			} 
			set 
			{
				LogUtils.logger_ = value;
			} 
		}

		private static string currentLogSeverity_ = "";

		public static Logger createLogger(string applicationName, string smtpServer, string administratorEmail, LogSeverity logSeverity)
		{
			lock (typeof(LogUtils))
			{
				CompositeLogger logger = new CompositeLogger();
				logger.Application = applicationName;
				Logger aLogger = new TraceLogger();
				aLogger.Application = applicationName;
				aLogger.SeverityThreshold = logSeverity;
				logger.AddLogger("Trace", aLogger);
				// Log.txt sits beside the executing assembly, or one directory up when running
				// inside an HTTP request context.
				string fileName = Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath);
				if (HttpContext.Current != null) 
				{
					fileName = fileName + @"\..\Log.txt";
				}
				else 
				{
					fileName = fileName + @"\Log.txt";
				}
				// 40 MB log max size
				if (File.Exists(fileName) && new FileInfo(fileName).Length > 40000000) 
				{
					// An oversized file is deleted outright, not kept, before the file logger is
					// created for that path.
					File.Delete(fileName);
				}
				aLogger = new FileLogger(fileName);
				aLogger.Application = applicationName;
				aLogger.SeverityThreshold = logSeverity;
				logger.AddLogger("File", aLogger);
				// E-mail is added only when both server and address are non-null and non-empty,
				// and always at Error threshold, whatever logSeverity is.
				if (smtpServer!=null && !smtpServer.Equals("") && administratorEmail!=null && !administratorEmail.Equals("")) 
				{
					aLogger = new EmailLogger(smtpServer, "robot@" + Dns.GetHostName(), administratorEmail);
					aLogger.Application = applicationName;
					aLogger.SeverityThreshold = LogSeverity.Error;
					logger.AddLogger("Email", aLogger);
				}
				return logger;
			}
		}

		#endregion
	}
}
