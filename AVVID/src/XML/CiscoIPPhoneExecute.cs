namespace AVVID.XML
{
	/// <summary>
	/// A CiscoIPPhoneExecute pushed to a phone: each item is a URL or URI (e.g. "Dial:1234")
	/// that the phone runs.
	/// </summary>
	public class CiscoIPPhoneExecute : IPPhoneExecute
	{
		#region Constructor

		public CiscoIPPhoneExecute()
		{
			executeItemCollection = new CiscoIPItemCollection();
		}

		#endregion Constructor

		#region IPhoneCommand Members

		/// <summary>
		/// Execute items carry no name, so name is not written.
		/// </summary>
		public override void AddItem(string name, string url, int priority)
		{
			executeItemCollection.add(string.Format("<ExecuteItem Priority=\"{0}\" URL=\"{1}\"/>", priority, url));
		}

		public override void AddItem(string name, string url)
		{
			executeItemCollection.add(string.Format("<ExecuteItem URL=\"{0}\"/>", url));
		}

		public override string toXML()
		{
			return "<CiscoIPPhoneExecute>" + executeItemCollection.ToString() + "</CiscoIPPhoneExecute>";
		}

		#endregion IPhoneCommand Members

		#region Members

		private CiscoIPItemCollection executeItemCollection;

		#endregion Members
	}
}
