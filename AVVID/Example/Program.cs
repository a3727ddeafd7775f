using System;
using AVVID.AXL;
using AVVID.CallManager;
using AVVID.PhoneControl;
using AVVID.XML;
using Shared.Logging;

namespace AvvidExample
{
	/// <summary>
	/// Pushes a text screen to a phone and lists the phones of a CallManager (version 10) by name.
	/// Arguments: phone address, CallManager address, AXL user, AXL password.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			string screen = IPPhoneText.CreateText(IPPhoneClientType.Cisco, "Message", "", "Hello from the directory").toXML();
			Console.WriteLine("Phone " + PhoneUtils.getPhoneName(args[0]) + " answers: " + PhoneExecute.postXML(IPPhoneClientType.Cisco, args[0], screen, CMSetup.MELDALOR_PHONE_USER, CMSetup.MELDALOR_PHONE_PASSWORD, new TimeSpan(0, 0, 10), 1));
			AXLContext context = new AXLContext(new string[] { args[1] }, args[2], args[3], new NullLogger(), false, true, false, true);
			foreach (PhoneListItem phone in ListPhoneByNameCommand.parseResponse(new ListPhoneByNameCommand(context, "%").send()))
			{
				Console.WriteLine(phone.name + "\t" + phone.product);
			}
		}
	}
}
