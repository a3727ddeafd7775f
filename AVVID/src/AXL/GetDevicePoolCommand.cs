/*
 * Builds an AXL executeSQLQuery body that reads the pkid, name and fkRegion of every device pool,
 * and parses the reply rows into DevicePool objects. Only the root element's prefix and attributes
 * change with axlContext_.cucm10OrGreater_; the query text is fixed.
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
	public class GetDevicePoolCommand : AXLCommand
	{
		/// <summary>
		/// This field is never assigned or read.
		/// </summary>
		string name_;
		public GetDevicePoolCommand(AXLContext axlContext)
		{
			axlContext_ = axlContext;
		}
		override public string ToString()
		{
			System.IO.StringWriter s = new System.IO.StringWriter();
			XmlTextWriter w = new XmlTextWriter(s);
			w.Formatting = Formatting.Indented;
			w.QuoteChar = '\'';
			// The ns prefix is not declared here, so this branch depends on the enclosing envelope
			// carrying the matching declaration.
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
					w.WriteRaw("select pkid, name, fkRegion from DevicePool");
			        w.WriteEndElement();
			w.WriteEndElement();
			return s.ToString();
		}
		/// <summary>
		/// Creates one DevicePool per //return/row element; an empty result gives an empty array.
		/// </summary>
		public static DevicePool[] parseResponse( string response, bool cm5 )
		{
			ArrayList devicePools = new ArrayList();
			XmlDocument doc = new XmlDocument();
			doc.Load( new StringReader(response) );
			XmlNodeList nodes = doc.SelectNodes("//return/row");
			foreach( XmlNode node in nodes )
			{
				DevicePool d = new DevicePool();
				// When cm5 is true the lowercase fkregion element is read, otherwise fkRegion.
				// pkid and name are spelled the same in both branches.
				if( cm5 == true )
				{
					d.pkid = XmlUtils.getChildNodeInnerGuid(node,"pkid",Guid.Empty);
					d.name = XmlUtils.getChildNodeInnerText(node,"name","");
					d.fkRegion = XmlUtils.getChildNodeInnerGuid(node,"fkregion",Guid.Empty);
				}
				else
				{
					d.pkid = XmlUtils.getChildNodeInnerGuid(node,"pkid",Guid.Empty);
					d.name = XmlUtils.getChildNodeInnerText(node,"name","");
					d.fkRegion = XmlUtils.getChildNodeInnerGuid(node,"fkRegion",Guid.Empty);
				}
				devicePools.Add(d);
			}
			return (DevicePool[])devicePools.ToArray( typeof(DevicePool  ) );
		}
	}
}
