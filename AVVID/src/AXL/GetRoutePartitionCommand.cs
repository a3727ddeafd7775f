/*
 * Builds an executeSQLQuery request that selects pkid, name and description from RoutePartition,
 * and turns the rows of its reply back into RoutePartition objects. ToString writes the request,
 * with an element prefix chosen by the context's cucm10OrGreater_ flag, and the static
 * parseResponse reads a reply independently of any command instance.
 */
using System;
using System.IO;
using System.Collections;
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
	/// <summary>
	/// Lists every route partition, with no filter.
	/// </summary>
	public class GetRoutePartitionCommand : AXLCommand
	{
		public GetRoutePartitionCommand(AXLContext axlContext)
		{
			axlContext_ = axlContext;
		}
		override public string ToString()
		{
			System.IO.StringWriter s = new System.IO.StringWriter();
			XmlTextWriter w = new XmlTextWriter(s);
			w.Formatting = Formatting.Indented;
			w.QuoteChar = '\'';
			// With the flag set, the element takes the ns prefix and no namespace declaration is
			// written here; otherwise the axl prefix, its namespace, schema location and type are
			// declared on the element itself.
			if( axlContext_.cucm10OrGreater_ == true )
			{
				w.WriteStartElement("ns" + ":executeSQLQuery");
			}
			else
			{
				w.WriteStartElement("axl" + ":executeSQLQuery");
				w.WriteAttributeString("xmlns:axl","http://www.cisco.com/AXL/1.0");
				w.WriteAttributeString("xsi:schemaLocation","http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
				w.WriteAttributeString("xsi:type","XRequest");
			}
				w.WriteAttributeString("sequence","1234");
				w.WriteStartElement("sql");
					// The selected column names must match the child names parseResponse reads:
					// pkid, name and description.
					w.WriteRaw("select pkid, name, description from RoutePartition");
			        w.WriteEndElement();
			w.WriteEndElement();
			return s.ToString();
		}
		/// <summary>
		/// Names are read exactly as written, with no case variant, and an empty result gives an
		/// empty array.
		/// </summary>
		public static RoutePartition[] parseResponse( string response )
		{
			ArrayList routePartitions = new ArrayList();
			XmlDocument doc = new XmlDocument();
			doc.Load( new StringReader(response) );
			// Each row under any return element becomes one RoutePartition, and a row missing a
			// column keeps Guid.Empty or "" for it.
			XmlNodeList nodes = doc.SelectNodes("//return/row");
			foreach( XmlNode node in nodes )
			{
				RoutePartition d = new RoutePartition();
				d.pkid = XmlUtils.getChildNodeInnerGuid(node,"pkid",Guid.Empty);
				d.name = XmlUtils.getChildNodeInnerText(node,"name","");
				d.description = XmlUtils.getChildNodeInnerText(node,"description","");
				routePartitions.Add(d);
			}
			return (RoutePartition[])routePartitions.ToArray( typeof(RoutePartition  ) );
		}
	}
}
