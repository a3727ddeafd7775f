/*
 * Builds the body of an AXL executeSQLQuery request that reads device rows, and turns the reply's
 * rows back into Device objects. ToString produces only the inner element, which must sit inside
 * an envelope whose ns prefix declaration agrees with axlContext_.cucm10OrGreater_. parseResponse
 * is static and needs no instance; its two flags only choose how the column element names are
 * spelled.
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
	public class GetDeviceCommand : AXLCommand
	{
		private string deviceNameSuffix_ = "";
		public GetDeviceCommand(AXLContext axlContext,string deviceNameSuffix)
		{
			axlContext_ = axlContext;
			deviceNameSuffix_ = deviceNameSuffix;
		}
		
		override public string ToString()
		{
			System.IO.StringWriter s = new System.IO.StringWriter();
			XmlTextWriter w = new XmlTextWriter(s);
			w.Formatting = Formatting.Indented;
			w.QuoteChar = '\'';
			// A null suffix becomes "" and each single quote is doubled, so O'B becomes O''B
			// inside the SQL literal. An empty suffix gives LIKE '%', which matches every non-null
			// name.
			string safeSuffix = (deviceNameSuffix_ ?? "").Replace("'", "''");
			// Matches names ending in the suffix, so "A1" yields name LIKE '%A1'. Rows are further
			// limited to tkClass 1 or 10, and tkModel 30016 is excluded.
			string sql = "select pkid, name, description, tkModel, tkClass, CtiID, fkDevicePool, fkCallingSearchSpace " +
						"from Device where name LIKE '%" + safeSuffix + "' " +
						"AND ( tkClass = 1 OR tkClass = 10 ) AND tkModel != 30016";
			// Tests the stored field, not safeSuffix. Exactly "16" replaces the whole query with
			// one on tkModel 30016 or tkClass 254, so those rows are fetched only through this
			// case.
			if( deviceNameSuffix_ == "16" )
			{
				sql = "select pkid, name, description, tkModel, tkClass, CtiID, fkDevicePool, fkCallingSearchSpace from Device " +
						"where tkModel = 30016 OR tkClass = 254";
			}
			// With the flag set, the element uses the ns prefix and declares nothing itself.
			// Otherwise it declares the axl namespace and uses the xsi prefix, which the enclosing
			// envelope must declare.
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
					// WriteRaw inserts the SQL text as it is, without XML escaping.
					w.WriteRaw(sql);
			        w.WriteEndElement();
			w.WriteEndElement();
			return s.ToString();
		}
		/// <summary>
		/// Each //return/row element becomes one Device, so a reply with no rows gives an empty
		/// array. A malformed reply makes Load throw XmlException.
		/// </summary>
		public static Device[] parseResponse( string response, bool cm5, bool cm6 )
		{
			ArrayList devices = new ArrayList();
			XmlDocument doc = new XmlDocument();
			doc.Load( new StringReader(response) );
			XmlNodeList nodes = doc.SelectNodes("//return/row");
			foreach( XmlNode node in nodes )
			{
				Device d = new Device();
				// cm6 is tested first, so it wins when both flags are true. Both flag branches
				// read lowercase element names, while the last branch reads mixed-case names such
				// as fkDevicePool and CtiID.
				if( cm6 == true )
				{
					d.pkid = XmlUtils.getChildNodeInnerGuid(node,"pkid",Guid.Empty);
					d.fkDevicePool = XmlUtils.getChildNodeInnerGuid(node,"fkdevicepool",Guid.Empty);
					d.fkCallingSearchSpace = XmlUtils.getChildNodeInnerGuid(node,"fkcallingsearchspace",Guid.Empty);
					d.ctiID = XmlUtils.getChildNodeInnerInt(node,"ctiid",0);
					d.tkModel = XmlUtils.getChildNodeInnerInt(node,"tkmodel",0);
					d.tkclass = XmlUtils.getChildNodeInnerInt(node,"tkclass",0);
					d.name = XmlUtils.getChildNodeInnerText(node,"name","");
					d.description = XmlUtils.getChildNodeInnerText(node,"description","");
				}
				else if( cm5 == true )
				{
					d.pkid = XmlUtils.getChildNodeInnerGuid(node,"pkid",Guid.Empty);
					d.fkDevicePool = XmlUtils.getChildNodeInnerGuid(node,"fkdevicepool",Guid.Empty);
					d.fkCallingSearchSpace = XmlUtils.getChildNodeInnerGuid(node,"fkcallingsearchspace",Guid.Empty);
					d.ctiID = XmlUtils.getChildNodeInnerInt(node,"ctiid",0);
					d.tkModel = XmlUtils.getChildNodeInnerInt(node,"tkmodel",0);
					d.tkclass = XmlUtils.getChildNodeInnerInt(node,"tkclass",0);
					d.name = XmlUtils.getChildNodeInnerText(node,"name","");
					d.description = XmlUtils.getChildNodeInnerText(node,"description","");
				}
				else
				{
					d.pkid = XmlUtils.getChildNodeInnerGuid(node,"pkid",Guid.Empty);
					d.fkDevicePool = XmlUtils.getChildNodeInnerGuid(node,"fkDevicePool",Guid.Empty);
					d.fkCallingSearchSpace = XmlUtils.getChildNodeInnerGuid(node,"fkCallingSearchSpace",Guid.Empty);
					d.ctiID = XmlUtils.getChildNodeInnerInt(node,"CtiID",0);
					d.tkModel = XmlUtils.getChildNodeInnerInt(node,"tkModel",0);
					d.tkclass = XmlUtils.getChildNodeInnerInt(node,"tkClass",0);
					d.name = XmlUtils.getChildNodeInnerText(node,"name","");
					d.description = XmlUtils.getChildNodeInnerText(node,"description","");
				}
				devices.Add(d);
			}
			return (Device[])devices.ToArray( typeof(Device  ) );
		}
	}
}
