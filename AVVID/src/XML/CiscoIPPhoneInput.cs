/*
 * Builds a CiscoIPPhoneInput form as XML. Input fields and soft keys collect in two separate
 * collections, and toXML writes the fields ahead of the keys, after Title, Prompt and URL.
 * ToString returns the same text as toXML.
 */
namespace AVVID.XML
{
	/// <summary>
	/// A CiscoIPPhoneInput form: the phone sends the entered values to url, each under its
	/// QueryStringParam.
	/// </summary>
	public class CiscoIPPhoneInput : IPPhoneInput
	{
		#region Constructor

		public CiscoIPPhoneInput(string title, string prompt, string url)
		{
			softKeyItemCollection = new CiscoIPItemCollection();
			inputItemCollection = new CiscoIPItemCollection();
			this.title = title;
			this.prompt = prompt;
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
			softKeyItemCollection.add(new CiscoIPSoftKeyItem(name, url, softKeyItemCollection.NextPosition().ToString()));
		}

		/// <summary>
		/// A field that takes any text (flag A).
		/// </summary>
		public override void AddItem(string name, string param)
		{
			// With the default flag, a call such as AddItem("PIN", "pin") yields an item whose
			// InputFlags element holds A.
			AddItem(name, param, InputFlags.A);
		}

		public void AddItem(string name, string param, InputFlags flags)
		{
			// Each field is stored as a finished InputItem string with an empty DefaultValue, and
			// the flag is written by its enum name.
			inputItemCollection.add(string.Format("<InputItem><DisplayName>{0}</DisplayName><QueryStringParam>{1}</QueryStringParam><DefaultValue></DefaultValue><InputFlags>{2}</InputFlags></InputItem>",
				name, param, flags));
		}

		public override string toXML()
		{
			// Fields come before soft keys whatever order the calls were made in, and every value
			// is inserted unescaped.
			return string.Format("<CiscoIPPhoneInput><Title>{0}</Title><Prompt>{1}</Prompt><URL>{2}</URL>{3}{4}</CiscoIPPhoneInput>",
				title, prompt, url, inputItemCollection.ToString(), softKeyItemCollection.ToString());
		}

		public override string ToString()
		{
			// Because of this override, converting the object to a string gives the form XML.
			return toXML();
		}

		#endregion IPhoneCommand Members

		#region Members

		private CiscoIPItemCollection softKeyItemCollection;
		private CiscoIPItemCollection inputItemCollection;

		#endregion Members
	}
}
