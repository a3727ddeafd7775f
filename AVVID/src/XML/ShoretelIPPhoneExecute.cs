using NorviTix;

namespace AVVID.XML
{
	/// <summary>
	/// A ShoreTel execute push, written by NorviTix's STPAPIExecuteObject.
	/// </summary>
	public class ShoretelIPPhoneExecute : IPPhoneExecute
	{
		private STPAPIExecuteObject execute = new STPAPIExecuteObject();

		/// <summary>
		/// ShoreTel execute items have neither name nor priority.
		/// </summary>
		public override void AddItem(string name, string url, int priority)
		{
			AddItem(name, url);
		}

		public override void AddItem(string name, string url)
		{
			execute.AddExecuteItem(new STPAPIExecuteItem(url));
		}

		public override string toXML()
		{
			return execute.toXML();
		}
	}
}
