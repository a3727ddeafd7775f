namespace Shared.Logging
{
	/// <summary>
	/// Summary description for NullLogger.
	/// </summary>
	public class NullLogger : Logger
	{
		/// <summary>
		/// Overrides nothing, so it behaves exactly as the base Logger.
		/// </summary>
		public NullLogger()
		{
		}
	}
}
