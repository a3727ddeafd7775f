/*
 * Builds CiscoIPPhoneDirectory XML from a title, a prompt and two item collections, which callers
 * fill through the public fields before calling ToString.
 */
namespace AVVID.XML
{
	/// <summary>
	/// A CiscoIPPhoneDirectory: named numbers that the user can dial from the list.
	/// ToString gives the XML.
	/// </summary>
	public class CiscoIPPhoneDirectory : CiscoIPUIXml
	{
		#region Constructor

		public CiscoIPPhoneDirectory(string title, string prompt)
		{
			// Both collections are created here because ToString calls ToString on each, so
			// neither field may later be set to null.
			directoryEntryCollection = new CiscoIPItemCollection();
			softKeyItemCollection = new CiscoIPItemCollection();
			this.title = title;
			this.prompt = prompt;
		}

		#endregion Constructor

		#region Public Methods

		public override string ToString()
		{
			// Entries come before soft keys; with both empty the result is just Title and Prompt
			// inside the root element.
			return string.Format("<CiscoIPPhoneDirectory><Title>{0}</Title><Prompt>{1}</Prompt>{2}{3}</CiscoIPPhoneDirectory>",
				title, prompt, directoryEntryCollection.ToString(), softKeyItemCollection.ToString());
		}

		#endregion Public Methods

		#region Members

		public CiscoIPItemCollection directoryEntryCollection;
		public CiscoIPItemCollection softKeyItemCollection;

		private string title;
		private string prompt;

		#endregion Members
	}
}
