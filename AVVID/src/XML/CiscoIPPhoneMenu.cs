namespace AVVID.XML
{
	/// <summary>
	/// A CiscoIPPhoneMenu; after UseGraphicFileMenu it is written as a CiscoIPPhoneGraphicFileMenu
	/// showing that image above the same items.
	/// </summary>
	public class CiscoIPPhoneMenu : IPPhoneMenu
	{
		#region Constructor

		public CiscoIPPhoneMenu(string title, string prompt)
		{
			softKeyItemCollection = new CiscoIPItemCollection();
			menuItemCollection = new CiscoIPItemCollection();
			this.title = title;
			this.prompt = prompt;
		}

		#endregion Constructor

		#region IPhoneCommand Members

		public override void AddSoftKey(IPPhoneURLType type)
		{
			softKeyItemCollection.addSoftKey(type);
		}

		public override void AddSoftKey(string name, string url)
		{
			softKeyItemCollection.add(new CiscoIPSoftKeyItem(name, url, softKeyItemCollection.NextPosition().ToString()));
		}

		public override void AddItem(string name, string url)
		{
			menuItemCollection.add(new CiscoIPMenuItem(name, url));
		}

		/// <summary>
		/// Shows the PNG at url, placed at locationX, locationY, above the menu items.
		/// </summary>
		public void UseGraphicFileMenu(string url, int locationX, int locationY)
		{
			graphicFileUrl = url;
			graphicLocationX = locationX;
			graphicLocationY = locationY;
		}

		public override string toXML()
		{
			// Title, prompt and items go in as they are; callers escape them.
			if (graphicFileUrl != null)
			{
				return string.Format("<CiscoIPPhoneGraphicFileMenu><Title>{0}</Title><Prompt>{1}</Prompt><LocationX>{2}</LocationX><LocationY>{3}</LocationY><URL>{4}</URL>{5}{6}</CiscoIPPhoneGraphicFileMenu>",
					title, prompt, graphicLocationX, graphicLocationY, graphicFileUrl, menuItemCollection.ToString(), softKeyItemCollection.ToString());
			}
			return string.Format("<CiscoIPPhoneMenu><Title>{0}</Title><Prompt>{1}</Prompt>{2}{3}</CiscoIPPhoneMenu>",
				title, prompt, menuItemCollection.ToString(), softKeyItemCollection.ToString());
		}

		public override string ToString()
		{
			return toXML();
		}

		#endregion IPhoneCommand Members

		#region Members

		public CiscoIPItemCollection softKeyItemCollection;
		public CiscoIPItemCollection menuItemCollection;

		private string graphicFileUrl;
		private int graphicLocationX;
		private int graphicLocationY;

		#endregion Members
	}
}
