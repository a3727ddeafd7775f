namespace AVVID.XML
{
	/// <summary>
	/// This is the base for menus and inputs that carry the immediate-expire flag.
	/// </summary>
	public abstract class CiscoIPUIXml
	{				
		/// <summary>
		/// If true, the message will expire on the Cisco ip phone immediately
		/// Once it is no longer the active window
		/// </summary>
		public bool imediateExpire;

		protected CiscoIPUIXml()
		{}
	}
}
