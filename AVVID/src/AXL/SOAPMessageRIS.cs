/*
 * Wraps a command string in an indented SOAP envelope with single-quoted attributes. The envelope
 * adds an AstHeader holding a SessionId and marks the body with the SOAP encoding style. Unlike
 * SOAPMessage, it declares no ns prefix and uses different xsi and xsd namespaces.
 */
using System;
using System.IO;
using System.Security;				// SecureString
using System.Net.Sockets;
using System.Xml;
using System.Xml.Serialization;		// XmlSerializer
using System.Runtime.InteropServices;

namespace AVVID.AXL
{
	public class SOAPMessageRIS
	{
		private string axlCommand;
		public SOAPMessageRIS( string axlCommand_ )
		{
			axlCommand = axlCommand_;
		}
		override public string ToString()
		{
			// The SessionId text is the string form of Guid.Empty, written raw inside the header.
			string GUIDNull = Guid.Empty.ToString();
			System.IO.StringWriter s = new System.IO.StringWriter();
			XmlTextWriter w = new XmlTextWriter(s);
			w.Formatting = Formatting.Indented;
			w.QuoteChar = '\'';
			w.WriteStartElement("SOAP-ENV:Envelope");
			w.WriteAttributeString("xmlns:SOAP-ENV","http://schemas.xmlsoap.org/soap/envelope/");
			w.WriteAttributeString("xmlns:xsi","http://www.w3.org/2001/XMLSchema-instance");
			w.WriteAttributeString("xmlns:xsd","http://www.w3.org/2001/XMLSchema");
			w.WriteAttributeString("xmlns:soapenc","http://schemas.xmlsoap.org/soap/encoding/");
			w.WriteAttributeString("xmlns:tns","http://schemas.cisco.com/ast/soap/");
			w.WriteAttributeString("xmlns:types","http://schemas.cisco.com/ast/soap/encodedTypes");
			w.WriteStartElement("SOAP-ENV:Header");
				w.WriteStartElement("tns:AstHeader");
					w.WriteAttributeString("id","id1");
					w.WriteStartElement("SessionId");
					w.WriteAttributeString("xsi:type","xsd:string");
						w.WriteRaw( GUIDNull );
						w.WriteEndElement();
					w.WriteEndElement();
				w.WriteEndElement();
			w.WriteStartElement("SOAP-ENV:Body");
				w.WriteAttributeString("SOAP-ENV:encodingStyle","http://schemas.xmlsoap.org/soap/encoding/");
				// The command is inserted raw, so it must already be well-formed XML; it may use
				// the tns and types prefixes declared on the envelope.
				w.WriteRaw( axlCommand );
				w.WriteEndElement();
			w.WriteEndElement();
			return s.ToString();
		}
	}
}
