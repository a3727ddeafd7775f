using NorviTix;

namespace AVVID.XML
{
	/// <summary>
	/// A ShoreTel menu screen, written by NorviTix's STPAPIMenuObject.
	/// </summary>
	public class ShoretelIPPhoneMenu : IPPhoneMenu
	{
		private STPAPIMenuObject menu;

		public ShoretelIPPhoneMenu(string title, string prompt)
		{
			this.title = title;
			this.prompt = prompt;
			menu = new STPAPIObject(title, prompt).createPAPIMenuObject();
		}

		public override void AddSoftKey(IPPhoneURLType type)
		{
			STPAPISoftKeyObject softKey = ShoretelSoftKey.create(type);
			if (softKey != null)
			{
				menu.AddSoftKey(softKey);
			}
		}

		public override void AddSoftKey(string name, string url)
		{
			menu.AddSoftKey(new STPAPISoftKeyObject(name, url));
		}

		public override void AddItem(string name, string url)
		{
			menu.AddMenuItem(new STPAPIMenuItem(name, url));
		}

		public override string toXML()
		{
			// title and prompt may have been changed since the constructor.
			menu.Title = title;
			menu.Prompt = prompt;
			return menu.toXML();
		}
	}
}
