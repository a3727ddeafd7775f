namespace AVVID.XML
{
	/// <summary>
	/// A KeyItem: the URL run when a phone key (e.g. "KeyPad1") is pressed, and optionally when
	/// it is released.
	/// </summary>
	public class CiscoIPKeyItem
	{
		#region Public Members

		public string name, url, urlDown;

		#endregion Public Members

		#region Constructor

		public CiscoIPKeyItem(string name, string url)
		{
			this.name = name;
			this.url = url;
		}

		public CiscoIPKeyItem(string name, string url, string urlDown)
		{
			this.name = name;
			this.url = url;
			this.urlDown = urlDown;
		}

		#endregion Constructor

		#region Public Methods

		public override string ToString()
		{
			// URLDown is written only when urlDown is set.
			string down = string.IsNullOrEmpty(urlDown) ? "" : "<URLDown>" + urlDown + "</URLDown>";
			return string.Format("<KeyItem><Key>{0}</Key><URL>{1}</URL>{2}</KeyItem>", name, url, down);
		}

		#endregion Public Methods
	}
}
