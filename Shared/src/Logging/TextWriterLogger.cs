/*
 * Logger that writes each formatted line to a supplied TextWriter, with a factory for console
 * output.
 */
using System;
using System.IO;

namespace Shared.Logging
{
	/// <summary>
	/// Summary description for TextWriterLogger.
	/// </summary>
	
	public class TextWriterLogger : Logger
	{
		#region Properties
	
		private TextWriter _textWriter;
		
		protected TextWriter TextWriter 
		{
			get
			{
				return this._textWriter;
			}
			set
			{
				this._textWriter = value;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// A write failure is reported to trace output and returned as false, not thrown.
		/// </summary>
		protected override bool WriteToLog(string s) 
		{
			try 
			{
				TextWriter.WriteLine(s);
				return true;
			}
			catch (Exception exc) 
			{
				System.Diagnostics.Trace.WriteLine(string.Format("ERROR : Shared.Logging.TextWriterLogger : {0}", exc.Message));
				return false;
			}
		}

		#endregion

		#region Constructors
		
		/// <summary>
		/// Private, so instances are built through the constructor that takes a writer.
		/// </summary>
		private TextWriterLogger()
		{
		}

		public TextWriterLogger(TextWriter aTextWriter) : this()
		{
			this.TextWriter = aTextWriter;
		}

		public static TextWriterLogger NewConsoleLogger() 
		{
			return new TextWriterLogger(Console.Out);
		}
		
		#endregion

	}
}
