/*
 * Builds the CiscoIPPhoneImageFile XML that puts an image on a phone screen. The constructor
 * stores title, prompt, location and url in the inherited fields and creates an empty soft key
 * collection. The AddSoftKey overloads append to that collection, and toXML writes the fields and
 * the collection in one string, so a key added after a toXML call is missing from that string.
 */
namespace AVVID.XML
{
	/// <summary>
	/// A CiscoIPPhoneImageFile: the phone fetches the PNG at url and shows it at locationX,
	/// locationY.
	/// </summary>
	public class CiscoIPPhoneImageFile : IPPhoneImageFile
	{
		#region Constructor

		public CiscoIPPhoneImageFile(string title, string prompt, int locationX, int locationY, string url)
		{
			softKeyItemCollection = new CiscoIPItemCollection();
			this.title = title;
			this.prompt = prompt;
			this.locationX = locationX;
			this.locationY = locationY;
			this.url = url;
		}

		#endregion Constructor

		#region IPhoneCommand Members

		public override void AddSoftKey(IPPhoneURLType type)
		{
			softKeyItemCollection.addSoftKey(type);
		}

		public override void AddSoftKey(string name, string url)
		{
			// The key's position is the text of the value NextPosition() returns at the moment the
			// key is added.
			softKeyItemCollection.add(new CiscoIPSoftKeyItem(name, url, softKeyItemCollection.NextPosition().ToString()));
		}

		public override void AddSoftKey(string name, string url, string urlDown)
		{
			int position = softKeyItemCollection.NextPosition();
			softKeyItemCollection.add(new CiscoIPSoftKeyItem(name, url, position.ToString(), urlDown));
		}

		public override string toXML()
		{
			// Values are copied in as given, in the order Title, Prompt, LocationX, LocationY,
			// URL, then the soft keys, so characters such as < or & in them reach the XML
			// unchanged.
			return string.Format("<CiscoIPPhoneImageFile><Title>{0}</Title><Prompt>{1}</Prompt><LocationX>{2}</LocationX><LocationY>{3}</LocationY><URL>{4}</URL>{5}</CiscoIPPhoneImageFile>",
				title, prompt, locationX, locationY, url, softKeyItemCollection.ToString());
		}

		#endregion IPhoneCommand Members

		#region Members

		private CiscoIPItemCollection softKeyItemCollection;

		#endregion Members
	}
}
