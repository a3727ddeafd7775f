/*
 * Holds a route partition's key, name and description, along with a field-by-field equality check.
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
	public class RoutePartition
	{
		public Guid pkid = Guid.Empty;
		public string name = "";
		public string description = "";
		public RoutePartition() {}
		public RoutePartition( Guid id, string n, string d ) 
		{
			pkid = id;
			name = n;
			description = d;
		}
	    /// <summary>
	    /// Returns false for null. Otherwise it returns true only when pkid, name and description
	    /// all match, with strings compared ordinally and case-sensitively, so "A" and "a" differ.
	    /// </summary>
	    public bool EqualsRoutePartition(RoutePartition rp)
	    {
			bool equal = false;
			if( rp != null )
			{
				equal = true;
				equal &= pkid == rp.pkid;
				equal &= name == rp.name;
				equal &= description == rp.description;
			}
			return equal;
	    }
	}
}
