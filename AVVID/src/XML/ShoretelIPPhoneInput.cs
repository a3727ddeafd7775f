/*
 * Wraps a NorviTix STPAPIInputObject behind IPPhoneInput. Fields and soft keys are handed to that
 * object as they are added. toXML refreshes the object's title, prompt and target URL from the
 * inherited fields before the object writes the XML.
 */
using NorviTix;

namespace AVVID.XML
{
	/// <summary>
	/// A ShoreTel input form, written by NorviTix's STPAPIInputObject.
	/// </summary>
	public class ShoretelIPPhoneInput : IPPhoneInput
	{
		private STPAPIInputObject input;

		public ShoretelIPPhoneInput(string title, string prompt, string url)
		{
			this.title = title;
			this.prompt = prompt;
			this.url = url;
			input = new STPAPIObject(title, prompt).createPAPIInputObject(url);
		}

		public override void AddSoftKey(IPPhoneURLType type)
		{
			STPAPISoftKeyObject softKey = ShoretelSoftKey.create(type);
			// A null from ShoretelSoftKey.create means the type yields no key, and nothing is
			// added.
			if (softKey != null)
			{
				input.AddSoftKey(softKey);
			}
		}

		public override void AddSoftKey(string name, string url)
		{
			input.AddSoftKey(new STPAPISoftKeyObject(name, url));
		}

		/// <summary>
		/// A field that takes any text.
		/// </summary>
		public override void AddItem(string name, string param)
		{
			input.AddInputItem(new STPAPIInputItem(name, param, STPAPIInputItem.eSTPAPIInputFlags.inputAllText));
		}

		public override string toXML()
		{
			// These three values are copied again here so that later changes to them show up.
			// Items and soft keys already live in input and are not touched.
			input.Title = title;
			input.Prompt = prompt;
			input.TargetUrl = url;
			return input.toXML();
		}
	}
}
