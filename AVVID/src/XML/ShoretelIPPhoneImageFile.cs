/*
 * Wraps a NorviTix STPAPIImageObject behind IPPhoneImageFile. The constructor builds the image
 * from the same values it stores in the inherited fields, and soft keys go straight into that
 * object. toXML copies the fields back onto the object before the object writes itself.
 */
using NorviTix;

namespace AVVID.XML
{
	/// <summary>
	/// A ShoreTel image screen, written by NorviTix's STPAPIImageObject.
	/// </summary>
	public class ShoretelIPPhoneImageFile : IPPhoneImageFile
	{
		private STPAPIImageObject image;

		public ShoretelIPPhoneImageFile(string title, string prompt, int locationX, int locationY, string url)
		{
			this.title = title;
			this.prompt = prompt;
			this.locationX = locationX;
			this.locationY = locationY;
			this.url = url;
			image = new STPAPIObject(title, prompt).createPAPIImageObject(url, locationX, locationY);
		}

		public override void AddSoftKey(IPPhoneURLType type)
		{
			STPAPISoftKeyObject softKey = ShoretelSoftKey.create(type);
			// create can return null for a type, and that key is then left out without an error.
			if (softKey != null)
			{
				image.AddSoftKey(softKey);
			}
		}

		public override void AddSoftKey(string name, string url)
		{
			image.AddSoftKey(new STPAPISoftKeyObject(name, url));
		}

		public override string toXML()
		{
			// Copying here means a change to title, prompt, url or location made after
			// construction still reaches the output.
			image.Title = title;
			image.Prompt = prompt;
			image.Image = url;
			image.X = locationX;
			image.Y = locationY;
			return image.toXML();
		}
	}
}
