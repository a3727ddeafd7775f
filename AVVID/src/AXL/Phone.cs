/*
 * Holds the fields GetPhoneCommand.parseResponse reads for one phone. callingSearchSpaceName
 * starts as "Default" rather than "", while the other strings start empty.
 */
using System;
using System.Security;				// SecureString
using System.Net.Sockets;
using System.Xml;
using System.Xml.Serialization;		// XmlSerializer
using System.Runtime.InteropServices;
using AVVID.EndpointControl;
using AVVID.XML;

namespace AVVID.AXL
{
	public class Phone
	{
		public Guid pkid = Guid.Empty;
		public string name = "";
		public string description = "";
		public string model = "";
		public string phoneClass = "";
		public string devicePoolName = "";
		public string callingSearchSpaceName = "Default";
		public int ctiid = 0;
		public Phone() {}
	}
}
