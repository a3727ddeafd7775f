/*
 * Builds an AXL listPhoneByName request from a search string and parses the reply's phone elements
 * into PhoneListItem records. Unlike the other commands, it ignores axlContext_.cucm10OrGreater_
 * and always writes the axl-prefixed element with its own namespace declaration.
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
	/// One phone from a list reply: uuid comes from the element's attribute and the other three
	/// fields from child elements, all empty until parsed.
	/// </summary>
	public class PhoneListItem
	{
		public Guid uuid		= Guid.Empty;
		public string name		= "";
		public string product	= "";
		public string model		= "";
		public PhoneListItem() {}
	}
	public class ListPhoneByNameCommand : AXLCommand
	{
		string pattern_;
		public ListPhoneByNameCommand(AXLContext axlContext, string pattern)
		{
			axlContext_ = axlContext;
			pattern_ = pattern;
		}
		override public string ToString()
		{
			System.IO.StringWriter s = new System.IO.StringWriter();
			XmlTextWriter w = new XmlTextWriter(s);
			w.Formatting = Formatting.Indented;
			w.QuoteChar = '\'';
			w.WriteStartElement("axl" + ":listPhoneByName");
			w.WriteAttributeString("xmlns:axl","http://www.cisco.com/AXL/1.0");
			w.WriteAttributeString("xsi:schemaLocation","http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
			w.WriteAttributeString("xsi:type","XRequest");
			w.WriteAttributeString("sequence","1234");
			w.WriteStartElement("searchString");
				// The search pattern is written as escaped text.
				w.WriteString(pattern_);
			w.WriteEndElement();
			w.WriteEndElement();
			return s.ToString();
		}
		public static PhoneListItem[] parseResponse( string response)
		{
			ArrayList phones = new ArrayList();
			XmlDocument doc = new XmlDocument();
			doc.Load( new StringReader(response) );
			XmlNodeList nodes = doc.SelectNodes("//return/phone");
			foreach( XmlNode node in nodes )
			{
				PhoneListItem p = new PhoneListItem();
				p.uuid = XmlUtils.getNodeAttributeAsGuid(node,"uuid",Guid.Empty);
				p.name = XmlUtils.getChildNodeInnerText(node,"name","");
				p.product = XmlUtils.getChildNodeInnerText(node,"product","");
				p.model = XmlUtils.getChildNodeInnerText(node,"model","");
				// An item is kept only if its uuid is not Guid.Empty and its name is non-empty, so
				// a phone whose name is "" is dropped even when its uuid is valid.
				if( p.uuid != Guid.Empty && p.name != "" )
				{
					phones.Add(p);
				}
			}
			return (PhoneListItem[])phones.ToArray( typeof(PhoneListItem  ) );
		}
	}
}
