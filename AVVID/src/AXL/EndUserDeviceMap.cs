/*
 * Links one end user to one device by key, as read from enduserdevicemap rows; all three keys stay
 * Guid.Empty until a parser fills them.
 */
using System;
using System.Security;				// SecureString
using System.Net.Sockets;
using System.Xml;
using System.Xml.Serialization;		// XmlSerializer
using System.Runtime.InteropServices;
using AVVID.EndpointControl;
using AVVID.XML;
using Shared.Setup;

namespace AVVID.AXL
{
	public class EndUserDeviceMap
	{
		public Guid pkid		= Guid.Empty;
		public Guid fkEndUser	= Guid.Empty;
		public Guid fkDevice	= Guid.Empty;
		
		public EndUserDeviceMap()
		{
			;
		}
	}
}
