/*
 * Builds an AXL getPhone request for one phone name and reads the reply's device element into a
 * Phone. ToString picks the element prefix from axlContext_.cucm10OrGreater_; parseResponse is
 * static and needs no instance.
 */
using System;
using System.IO;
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
	public class GetPhoneCommand : AXLCommand
	{
		string phoneName_;
		public GetPhoneCommand(AXLContext axlContext, string phoneName)
		{
			axlContext_ = axlContext;
			phoneName_ = phoneName;
		}
		override public string ToString()
		{
			System.IO.StringWriter s = new System.IO.StringWriter();
			XmlTextWriter w = new XmlTextWriter(s);
			w.Formatting = Formatting.Indented;
			w.QuoteChar = '\'';
			if( axlContext_.cucm10OrGreater_ == true )
			{
				w.WriteStartElement("ns" + ":getPhone");
			}
			else
			{
				w.WriteStartElement("axl" + ":getPhone");
				w.WriteAttributeString("xmlns:axl","http://www.cisco.com/AXL/1.0");
				w.WriteAttributeString("xsi:schemaLocation","http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
				w.WriteAttributeString("xsi:type","XRequest");
			}
				w.WriteAttributeString("sequence","1234");
				w.WriteStartElement("phoneName");
					// The phone name is written raw, without escaping.
					w.WriteRaw(phoneName_);
			        w.WriteEndElement();
			w.WriteEndElement();
			return s.ToString();
		}
		/// <summary>
		/// Reads only the first //return/device match. The pkid comes from the device's uuid
		/// attribute and ctiid from its ctiid attribute; the other fields come from child elements.
		/// </summary>
		public static Phone parseResponse( string response)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load( new StringReader(response) );
			XmlNode node = doc.SelectSingleNode("//return/device");
			Phone p = new Phone();
			p.pkid = XmlUtils.getNodeAttributeAsGuid(node,"uuid",Guid.Empty);
			p.ctiid = XmlUtils.getNodeAttributeAsInt(node,"ctiid",0);
			p.name = XmlUtils.getChildNodeInnerText(node,"name","");
			p.description = XmlUtils.getChildNodeInnerText(node,"description","");
			p.model = XmlUtils.getChildNodeInnerText(node,"model","");
			p.phoneClass = XmlUtils.getChildNodeInnerText(node,"class","");
			p.devicePoolName = XmlUtils.getChildNodeInnerText(node,"devicePoolName","");
			// Passes "Default" as the fallback, the same value Phone's field starts with, rather
			// than the "" used for the other text fields.
			p.callingSearchSpaceName = XmlUtils.getChildNodeInnerText(node,"callingSearchSpaceName","Default");
			return p;
		}
	}
}
