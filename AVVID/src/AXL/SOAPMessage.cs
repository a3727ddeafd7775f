/*
 * Wraps an already built AXL command string in an unindented SOAP envelope. When cucm10OrGreater
 * is true, it also declares the ns prefix that the command classes use in that case, so both flags
 * must agree.
 */
using System.IO;
using System.Security;				// SecureString
using System.Net.Sockets;
using System.Xml;
using System.Xml.Serialization;		// XmlSerializer

namespace AVVID.AXL
{
	public class SOAPMessage
	{
		private string axlCommand;
		private bool cucm10OrGreater;
		private string version;
		
		/// <summary>
		/// version is used only in the ns namespace URI, so the default 10 yields a URI ending in
		/// 10.0.
		/// </summary>
		public SOAPMessage( string axlCommand_, bool cucm10OrGreater_, int version = 10 )
		{
			axlCommand = axlCommand_;
			cucm10OrGreater = cucm10OrGreater_;
			this.version = version.ToString();
		}
		override public string ToString()
		{
			System.IO.StringWriter s = new System.IO.StringWriter();
			XmlTextWriter w = new XmlTextWriter(s);
			w.Formatting = Formatting.None;
			w.WriteStartElement("SOAP-ENV:Envelope");
			w.WriteAttributeString("xmlns:SOAP-ENV","http://schemas.xmlsoap.org/soap/envelope/");
			w.WriteAttributeString("xmlns:xsi","http://www.w3.org/2000/10/XMLSchema-instance");
			w.WriteAttributeString("xmlns:xsd","http://www.w3.org/1999/XMLSchema");
			if( cucm10OrGreater == true )
			{
				w.WriteAttributeString("xmlns:ns", string.Format("http://www.cisco.com/AXL/API/{0}.0", this.version) );
			}
			w.WriteStartElement("SOAP-ENV:Body");
				// The command is inserted raw, so it must already be well-formed XML.
				w.WriteRaw( axlCommand );
				w.WriteEndElement();
			w.WriteEndElement();
			return s.ToString();
		}
	}
}
