namespace AVVID.XML
{
	/// <summary>
	/// Text screen for the desktop client, which reads the Cisco XML objects.
	/// </summary>
	public class SADesktopText : CiscoIPPhoneText
	{
		public SADesktopText(string title, string prompt, string text)
			: base(title, prompt, text)
		{
		}
	}
}
