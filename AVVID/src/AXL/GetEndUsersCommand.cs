/*
 * Builds an AXL executeSQLQuery body that selects enduser rows whose pkid ends with a suffix, then
 * maps each returned row onto EndUser fields whose names differ from the column names. Only
 * fifteen columns are requested, so the parser sets only the EndUser fields that have a matching
 * column.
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
	public class GetEndUsersCommand : AXLCommand
	{
		string suffix_ = "";
		public GetEndUsersCommand( AXLContext axlContext, string suffix )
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
			// Null becomes "" and each ' is doubled before the value goes into the LIKE pattern,
			// so suffix "7f" gives pkid like '%7f'.
			string safeSuffix = (suffix_ ?? "").Replace("'", "''");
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
					// parseResponse looks up these same column names as child elements, so
					// renaming or removing a column here changes what those lookups find.
					w.WriteRaw("select pkid, building, userid, firstname, lastname, telephonenumber, homephone, mobile, pager, facsimiletelephonenumber, department, site, title, mailid, nickname from enduser where pkid like '%" + safeSuffix + "'");
			        w.WriteEndElement();
			w.WriteEndElement();
			return s.ToString();
		}
		/// <summary>
		/// Columns are matched by name, not by position: userid fills cn, site fills city, mailid
		/// fills mail and nickname fills initials. Each lookup passes "" or Guid.Empty as its
		/// default, and a reply with no rows gives an empty array.
		/// </summary>
		public static EndUser[] parseResponse( string response)
		{
			ArrayList endUsers = new ArrayList();
			XmlDocument doc = new XmlDocument();
			doc.Load( new StringReader(response) );
			XmlNodeList nodes = doc.SelectNodes("//return/row");
			foreach( XmlNode node in nodes )
			{
				EndUser e = new EndUser();
				e.user_guid = XmlUtils.getChildNodeInnerGuid(node,"pkid",Guid.Empty);
				e.dn = XmlUtils.getChildNodeInnerText(node,"building","");
				e.cn = XmlUtils.getChildNodeInnerText(node,"userid","");
				e.givenName = XmlUtils.getChildNodeInnerText(node,"firstname","");
				e.sn = XmlUtils.getChildNodeInnerText(node,"lastname","");
				e.telephoneNumber = XmlUtils.getChildNodeInnerText(node,"telephonenumber","");
				e.homePhone = XmlUtils.getChildNodeInnerText(node,"homephone","");
				e.ipPhone = XmlUtils.getChildNodeInnerText(node,"telephonenumber","");
				e.mobile = XmlUtils.getChildNodeInnerText(node,"mobile","");
				e.pager = XmlUtils.getChildNodeInnerText(node,"pager","");
				e.facsimileTelephoneNumber = XmlUtils.getChildNodeInnerText(node,"facsimiletelephonenumber","");
				e.department = XmlUtils.getChildNodeInnerText(node,"department","");
				e.city = XmlUtils.getChildNodeInnerText(node,"site","");
				e.title = XmlUtils.getChildNodeInnerText(node,"title","");
				e.mail = XmlUtils.getChildNodeInnerText(node,"mailid","");
				e.initials = XmlUtils.getChildNodeInnerText(node,"nickname","");
				endUsers.Add(e);
			}
			return (EndUser[])endUsers.ToArray( typeof(EndUser  ) );
		}
	}
}
