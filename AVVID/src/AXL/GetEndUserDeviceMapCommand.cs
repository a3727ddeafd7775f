/*
 * Builds an AXL executeSQLQuery body that selects enduserdevicemap rows whose pkid ends with a
 * given suffix, and parses the reply into EndUserDeviceMap objects. parseResponse reads only
 * lowercase element names and has no variant per release flag.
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
	public class GetEndUserDeviceMapCommand : AXLCommand
	{
		string suffix_ = "";
		public GetEndUserDeviceMapCommand( AXLContext axlContext, string suffix )
		{
			axlContext_ = axlContext;
			suffix_ = suffix;
		}
		override public string ToString()
		{
			System.IO.StringWriter s = new System.IO.StringWriter();
			XmlTextWriter w = new XmlTextWriter(s);
			w.Formatting = Formatting.Indented;
			w.QuoteChar = '\'';
			// Null becomes "" and single quotes are doubled. Suffix "ab" produces pkid like '%ab',
			// and "" produces like '%', which matches every non-null pkid.
			string safeSuffix = (suffix_ ?? "").Replace("'", "''");
			// The ns branch relies on the envelope's declaration of the prefix, while the axl
			// branch declares its own namespace.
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
					w.WriteRaw("select pkid, fkenduser, fkdevice from enduserdevicemap where pkid like '%" + safeSuffix + "'");
			        w.WriteEndElement();
			w.WriteEndElement();
			return s.ToString();
		}
		/// <summary>
		/// Each lookup passes Guid.Empty as its default. A reply with no rows yields an empty
		/// array.
		/// </summary>
		public static EndUserDeviceMap[] parseResponse( string response)
		{
			ArrayList endUserDeviceMaps = new ArrayList();
			XmlDocument doc = new XmlDocument();
			doc.Load( new StringReader(response) );
			XmlNodeList nodes = doc.SelectNodes("//return/row");
			foreach( XmlNode node in nodes )
			{
				EndUserDeviceMap e = new EndUserDeviceMap();
				e.pkid = XmlUtils.getChildNodeInnerGuid(node,"pkid",Guid.Empty);
				e.fkEndUser = XmlUtils.getChildNodeInnerGuid(node,"fkenduser",Guid.Empty);
				e.fkDevice = XmlUtils.getChildNodeInnerGuid(node,"fkdevice",Guid.Empty);
				endUserDeviceMaps.Add(e);
			}
			return (EndUserDeviceMap[])endUserDeviceMaps.ToArray( typeof(EndUserDeviceMap  ) );
		}
	}
}
