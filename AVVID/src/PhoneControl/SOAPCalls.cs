/*
 * Asks the server at callManagerAddress to reset phones through SOAP. For each phone name,
 * resetPhones writes a fresh envelope holding a doDeviceReset request into its own StringWriter,
 * posts it as text/xml to the url built from callManagerAddress and writes the reply to Trace.
 * Names are handled one after another, so if a post throws, the later names are not sent.
 */
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using Shared.Net;
namespace AVVID.PhoneControl
{
	public class SOAPCalls
	{
		public static void resetPhones(string[] phoneNames, string callManagerAddress, string user, string password)
		{
			string url = "http://" + callManagerAddress + "/CCMApi/AXL/V1/soapisapi.dll";
			
			foreach(string phoneName in phoneNames)
			{
				StringWriter StringWriter = new StringWriter();
				XmlTextWriter SoapWriter = new XmlTextWriter(StringWriter);
				SoapWriter.Formatting = Formatting.Indented;
				// Attribute values are written in single quotes, and no XML declaration is written
				// because WriteStartDocument is never called.
				SoapWriter.QuoteChar = '\'';

				// <SOAP-ENV:Envelope
				SoapWriter.WriteStartElement("SOAP-ENV:Envelope");
				// 	xmlns:SOAP-ENV="http://schemas.xmlsoap.org/soap/envelope/"
				SoapWriter.WriteAttributeString("xmlns:SOAP-ENV", "http://schemas.xmlsoap.org/soap/envelope/");
				//  xmlns:xsi="http://www.w3.org/2000/10/XMLSchema-instance"
				SoapWriter.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2000/10/XMLSchema-instance");
				// xmlns:xsd="http://www.w3.org/1999/XMLSchema">
				SoapWriter.WriteAttributeString("xmlns:xsd", "http://www.w3.org/1999/XMLSchema");

				// 	<SOAP-ENV:Body>
				SoapWriter.WriteStartElement("SOAP-ENV:Body"); 

				// 		<axl:doDeviceReset
				SoapWriter.WriteStartElement("axl:doDeviceReset");
				//			xmlns:axl="http://www.cisco.com/AXL/1.0"
				SoapWriter.WriteAttributeString("xmlns:axl", "http://www.cisco.com/AXL/1.0");
				//			xsi:schemaLocation="http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd"
				SoapWriter.WriteAttributeString("xsi:schemaLocation", "http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
				//			xsi:type="XRequest" sequence="1234">
				SoapWriter.WriteAttributeString("xsi:type", "XRequest");
				SoapWriter.WriteAttributeString("sequence", "1234");

				//			<deviceName></deviceName>
				SoapWriter.WriteStartElement("deviceName");
				// The name is emitted with WriteName, as an XML name token rather than as escaped
				// text.
				SoapWriter.WriteName(phoneName);
				SoapWriter.WriteEndElement();

				//			<isHardReset></isHardReset>
				SoapWriter.WriteStartElement("isHardReset");
				SoapWriter.WriteName("false");
				SoapWriter.WriteEndElement();

				//		</axl:doDeviceReset>
				SoapWriter.WriteEndElement();
				//	</SOAP-ENV:Body>
				SoapWriter.WriteEndElement();
				// </SOAP-ENV:Envelope>
				SoapWriter.WriteEndElement();

				// Each post allows a 10-second wait and passes 5 as the retry count.
				Trace.WriteLine(Http.httpPost(url, StringWriter.ToString(), "text/xml", user, password, new TimeSpan(0, 0, 10), 5));
			}
		}
	}
}
