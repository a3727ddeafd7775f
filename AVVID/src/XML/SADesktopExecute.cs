namespace AVVID.XML
{
	/// <summary>
	/// Execute push for the desktop client, which reads the Cisco XML objects.
	/// </summary>
	public class SADesktopExecute : CiscoIPPhoneExecute
	{
	}
}
