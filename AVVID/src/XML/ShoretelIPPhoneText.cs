using NorviTix;

namespace AVVID.XML
{
	/// <summary>
	/// A ShoreTel text screen, written by NorviTix's STPAPITextObject.
	/// </summary>
	public class ShoretelIPPhoneText : IPPhoneText
	{
		private STPAPITextObject textObject;

		public ShoretelIPPhoneText(string title, string prompt, string text)
		{
			this.title = title;
			this.prompt = prompt;
			this.text = text;
			textObject = new STPAPIObject(title, prompt).createPAPITextObject(text);
		}

		public override void AddSoftKey(IPPhoneURLType type)
		{
			STPAPISoftKeyObject softKey = ShoretelSoftKey.create(type);
			if (softKey != null)
			{
				textObject.AddSoftKey(softKey);
			}
		}

		public override void AddSoftKey(string name, string url)
		{
			textObject.AddSoftKey(new STPAPISoftKeyObject(name, url));
		}

		/// <summary>
		/// Text screens take no items, as in CiscoIPPhoneText.
		/// </summary>
		public override void AddItem(string name, string url)
		{
		}

		public override string toXML()
		{
			textObject.Title = title;
			textObject.Prompt = prompt;
			textObject.Text = text;
			return textObject.toXML();
		}
	}
}
