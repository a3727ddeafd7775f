/*
 * Holds one device pool row: its key, name and region key. Guid.Empty and "" are the starting
 * values until a parser or the three-argument constructor sets them.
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
	public class DevicePool
	{
		public Guid pkid	= Guid.Empty;
		public string name	= "";
		public Guid fkRegion = Guid.Empty;
		public DevicePool()
		{
		}
		public DevicePool( Guid id, string n, Guid r )
		{
			pkid = id;
			name = n;
			fkRegion = r;
		}
	}
}
