namespace AVVID.XML
{
	/// <summary>
	/// Image screen for the desktop client, which reads the Cisco XML objects.
	/// </summary>
	public class SADesktopImageFile : CiscoIPPhoneImageFile
	{
		public SADesktopImageFile(string title, string prompt, int locationX, int locationY, string url)
			: base(title, prompt, locationX, locationY, url)
		{
		}
	}
}
