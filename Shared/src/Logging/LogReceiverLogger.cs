/*
 * Abstract base for loggers tied to a LogSocketReader, holding that reader and an arbitrary tag
 * value, set through the constructor or the properties.
 */
using Shared;

namespace Shared.Logging
{
	/// <summary>
	/// Summary description for LogReceiverLogger.
	/// </summary>
	
	public abstract class LogReceiverLogger : Logger
	{
		#region Properties
		
		private object _tagValue;
		
		protected internal object TagValue 
		{
			get
			{
				return _tagValue;
			}
			set
			{
				_tagValue = value;
			}
		}

		private LogSocketReader _logSocketReader;

		protected internal LogSocketReader LogSocketReader 
		{
			get
			{
				return _logSocketReader;
			}
			set
			{
				_logSocketReader = value;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// The factory argument is ignored; this only forwards to the parameterless hook, which is
		/// empty unless a subclass overrides it.
		/// </summary>
		protected internal virtual void PreStart(LogReceiverLoggerFactory aFactory)
		{
			this.PreStart();
		}

		protected virtual void PreStart()
		{
		}
		
		#endregion

		#region Constructors
		
		public LogReceiverLogger(LogSocketReader aLogSocketReader, object aTagValue)
		{
			this.LogSocketReader = aLogSocketReader;
			this.TagValue = aTagValue;
		}

		public LogReceiverLogger()
		{
		}

		#endregion

	}
}
