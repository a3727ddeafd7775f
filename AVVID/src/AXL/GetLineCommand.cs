/*
 * Builds the body of an AXL getLine request that names one line by its uuid; this class has no
 * response parser of its own.
 */
using System.IO;
using System.Security;				// SecureString
using System.Net.Sockets;
using System.Xml;
using System.Xml.Serialization;		// XmlSerializer
using AVVID.EndpointControl;
using AVVID.XML;
using Shared.Setup;

namespace AVVID.AXL
{
	public class GetLineCommand : AXLCommand
	{
		string lineId_;
		public GetLineCommand(AXLContext axlContext, string lineId)
		{
			axlContext_ = axlContext;
			lineId_ = lineId;
		}
		override public string ToString()
		{
			System.IO.StringWriter s = new System.IO.StringWriter();
			XmlTextWriter w = new XmlTextWriter(s);
			w.Formatting = Formatting.Indented;
			w.QuoteChar = '\'';
			// The element prefix follows axlContext_.cucm10OrGreater_ and so depends on the
			// envelope declaring ns in that case.
			if( axlContext_.cucm10OrGreater_ == true )
			{
				w.WriteStartElement("ns" + ":getLine");
			}
			else
			{
				w.WriteStartElement("axl" + ":getLine");
				w.WriteAttributeString("xmlns:axl","http://www.cisco.com/AXL/1.0");
				w.WriteAttributeString("xsi:schemaLocation","http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
				w.WriteAttributeString("xsi:type","XRequest");
			}
				w.WriteAttributeString("sequence","1234");
				w.WriteStartElement("uuid");
					// lineId_ is written raw, so it appears inside the uuid element exactly as
					// passed, with no escaping.
					w.WriteRaw(lineId_);
			        w.WriteEndElement();
			w.WriteEndElement();
			return s.ToString();
		}
	}
}
