namespace AVVID.XML
{
	/// <summary>
	/// A MenuItem of a menu: the name shown and the URL fetched when it is chosen.
	/// </summary>
	public class CiscoIPMenuItem
	{
		#region Public Members

		public string name, url;

		#endregion Public Members

		#region Constructor

		public CiscoIPMenuItem(string name, string url)
		{
			this.name = name;
			this.url = url;
		}

		#endregion Constructor

		#region Public Methods

		public override string ToString()
		{
			return string.Format("<MenuItem><Name>{0}</Name><URL>{1}</URL></MenuItem>", name, url);
		}

		#endregion Public Methods
	}
}
