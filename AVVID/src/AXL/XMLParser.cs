/*
 * Builds AXL request bodies as XML fragments, sends them over HTTP to the configured call manager
 * servers, and parses the replies into strings or small data classes. Each AXLCommand subclass
 * stores its arguments in its constructor and renders its request in ToString. The inherited send
 * or sendRIS wraps that fragment in a SOAP message and tries each server address in turn until one
 * answers. The shared AXLContext supplies the server list, credentials, logger and version flags
 * that choose URLs, element prefixes and SQL text. Static parseResponse methods then read the
 * needed values from the returned text.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace AVVID.AXL
{
	#region AddLine command
	
	/// <summary>
	/// Builds an addLine request for a directory number in a given route partition; which optional
	/// elements are written depends on the version reported by the supplied profile.
	/// </summary>
	public class AddLineCommand : AXLCommand
	{
		string pattern_;
		string routePartitionId_;
		/// <summary>
		/// Only its getVersion result is used, to choose the version-specific elements in ToString.
		/// </summary>
		AVVID.CallManager.CallManagerProfile cmProfile_;

		public AddLineCommand(AXLContext axlContext, string pattern, string routePartitionId,
			AVVID.CallManager.CallManagerProfile cmProfile)
		{
			axlContext_ = axlContext;
			pattern_ = pattern;
			routePartitionId_ = routePartitionId;
			cmProfile_ = cmProfile;
		}

		/// <summary>
		/// Based on Call Manager version, generates
		/// addLine command.
		/// </summary>
		public override string ToString()
		{
			// The writer renders into a StringWriter, so the finished fragment is read back from
			// sw once every element has been closed; attribute values are written in single
			// quotes.
			StringWriter sw = new StringWriter();
			XmlTextWriter w = new XmlTextWriter(sw);
			w.Formatting = Formatting.Indented;
			w.QuoteChar = '\'';

			// The root always uses the axl prefix and carries the 1.0 namespace and schema
			// attributes itself; this command does not check the version 10 flag the way the
			// getter commands do.
			w.WriteStartElement("axl:addLine");
			w.WriteAttributeString("xmlns:axl", "http://www.cisco.com/AXL/1.0");
			w.WriteAttributeString("xsi:schemaLocation", "http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
			w.WriteAttributeString("xsi:type", "XRequest");

			// The sequence attribute has the same fixed value in every command in this file.
			w.WriteAttributeString("sequence", "1234");

			w.WriteStartElement("newLine");
			w.WriteAttributeString("xsi:type", "XNPDirectoryNumber");
			
			w.WriteStartElement("pattern");
			// WriteRaw inserts the pattern without escaping, so it must already be valid XML text;
			// a pattern containing & or < would produce malformed output.
			w.WriteRaw(pattern_);
			w.WriteEndElement();

			w.WriteStartElement("usage");
			w.WriteRaw("Device");
			w.WriteEndElement();
			
			w.WriteStartElement("routePartition");
			w.WriteAttributeString("uuid", routePartitionId_);
			w.WriteEndElement();

			// Each of the three call forward blocks carries a calling search space with an empty
			// uuid and an empty destination element.
			w.WriteStartElement("callForwardAll");
			w.WriteStartElement("callingSearchSpace");
			w.WriteAttributeString("uuid", ""); //Empty Calling Search Space
			w.WriteEndElement();
			w.WriteStartElement("destination");
            w.WriteEndElement();
            w.WriteEndElement();
            
            w.WriteStartElement("callForwardBusy");
			w.WriteStartElement("callingSearchSpace");
			w.WriteAttributeString("uuid", ""); //Empty Calling Search Space
			w.WriteEndElement();
			w.WriteStartElement("destination");
			w.WriteEndElement();
			w.WriteEndElement();
			
			w.WriteStartElement("callForwardNoAnswer");
			w.WriteStartElement("callingSearchSpace");
			w.WriteAttributeString("uuid", ""); //Empty Calling Search Space
			w.WriteEndElement();
			w.WriteStartElement("destination");
			w.WriteEndElement();
            w.WriteEndElement();

            w.WriteStartElement("callPickupGroup");
			w.WriteAttributeString("uuid", "");
			w.WriteEndElement();

            // getVersion's result is compared with version strings through its own operator; this
            // block is written only when it compares at or below 4.0, and the two nested checks
            // add mwiStatus and useFullyQualCallingPartyNum only at or below 3.3(2).
            if (cmProfile_.getVersion() <= "4.0")
            {
                w.WriteStartElement("callWaitingEnabled");
                w.WriteRaw("Default");
                w.WriteEndElement();

                w.WriteStartElement("cfaCSSClause");
                w.WriteEndElement();

                if (cmProfile_.getVersion() <= "3.3(2)")
                {
                    w.WriteStartElement("mwiStatus");
                    w.WriteEndElement();
                }

                w.WriteStartElement("shareLineAppearanceCSS");
                w.WriteAttributeString("uuid", "");
                w.WriteEndElement();

                if (cmProfile_.getVersion() <= "3.3(2)")
                {
                    w.WriteStartElement("useFullyQualCallingPartyNum");
                    w.WriteRaw("Default");
                    w.WriteEndElement();
                }
            }

            // Closes newLine; the next call closes the root addLine element.
            w.WriteEndElement();

			w.WriteEndElement();

			return sw.ToString();
		}

		/// <summary>
		/// Returns the id of the line.
		/// </summary>
		public static string parseResponse(string response)
		{
			// Load throws an XmlException if the response is not well-formed XML, before any
			// lookup is attempted.
			System.Xml.XmlDocument d = new System.Xml.XmlDocument();
			d.Load(new StringReader(response));

			// //return selects the first element named return with no namespace, at any depth of
			// the reply.
			System.Xml.XmlNode n = d.SelectSingleNode("//return");	//axl result
			if (n == null)
			{
				throw new Exception("AXL returned an error in response. Unable to parse lineId.");
			}
			// InnerText joins all text beneath that element; for addLine this is the id of the new
			// line.
			return n.InnerText;
		}
	}

	#endregion

	#region AddPhone command

	/// <summary>
	/// Builds an addPhone request for a device with fixed product, model, class and protocol values
	/// and one line entry for each directory number id passed in.
	/// </summary>
	public class AddPhoneCommand : AXLCommand
	{
		string deviceName_;
		string product_;
		string model_;
		string devicePoolId_;
		string callingSearchSpaceId_;
		string[] lines_;
		/// <summary>
		/// Checked in ToString, where only the exact strings 3.2, 3.3 and 4.0 are accepted.
		/// </summary>
		string cmVersion_;

		public AddPhoneCommand(AXLContext axlContext, string deviceName, string devicePoolId,
			string callingSearchSpaceId, string cmVersion, params string[] lines)
		{
			axlContext_ = axlContext;
            deviceName_ = deviceName;
            // Product and model are set here and are not taken from constructor arguments.
            product_ = "Cisco 30 VIP";
            model_ = "30 VIP"; 

			devicePoolId_ = devicePoolId;
			callingSearchSpaceId_ = callingSearchSpaceId;
			lines_ = lines;
			cmVersion_ = cmVersion;
		}

		/// <summary>
		/// Based on Call Manager version, generates
		/// addPhone command.
		/// </summary>
		public override string ToString()
		{
			// The check runs before any XML is written; any other value, such as "4.1" or null,
			// throws.
			if(cmVersion_ != "3.2"
				&& cmVersion_ != "3.3"
				&& cmVersion_ != "4.0")
			{
				throw new Exception("Unknown Call Manager version.");
			}

			StringWriter sw = new StringWriter();
			XmlTextWriter w = new XmlTextWriter(sw);
			w.Formatting = Formatting.Indented;
			w.QuoteChar = '\'';

			w.WriteStartElement("axl:addPhone");
			w.WriteAttributeString("xmlns:axl", "http://www.cisco.com/AXL/1.0");
			w.WriteAttributeString("xsi:schemaLocation", "http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
			w.WriteAttributeString("xsi:type", "XRequest");

			w.WriteAttributeString("sequence", "1234");

			w.WriteStartElement("newPhone");
			w.WriteAttributeString("xsi:type", "XIPPhone");
			
			w.WriteStartElement("name");
			// WriteName throws an ArgumentException if the device name is not a valid XML name,
			// for example one containing a space.
			w.WriteName(deviceName_);
			w.WriteEndElement();

			w.WriteStartElement("description");
			w.WriteRaw("MeldaLor Virtual Phone");
			w.WriteEndElement();

			w.WriteStartElement("product");
			w.WriteRaw(product_);
			w.WriteEndElement();

			w.WriteStartElement("model");
			w.WriteRaw(model_);
			w.WriteEndElement();

			w.WriteStartElement("class");
			w.WriteName("Phone");
			w.WriteEndElement();

			w.WriteStartElement("protocol");
			w.WriteName("Cisco-station");
			w.WriteEndElement();

			w.WriteStartElement("protocolSide");
			w.WriteName("User");
			w.WriteEndElement();

			w.WriteStartElement("devicePool");
			// devicePoolId must not be null, because ToString is called on it.
			w.WriteAttributeString("uuid", devicePoolId_.ToString());
			w.WriteEndElement();

			// A null calling search space id leaves the element out entirely; an empty string
			// still writes it, with an empty uuid.
			if(callingSearchSpaceId_ != null)
			{
				w.WriteStartElement("callingSearchSpace");
				w.WriteAttributeString("uuid", callingSearchSpaceId_);
				w.WriteEndElement();
			}

			w.WriteStartElement("lines");
			// Line indexes are one-based and follow the order of the ids: three ids give index 1,
			// 2 and 3. With no ids, an empty lines element is written.
			for(int i = 0; i < lines_.Length; i++)
			{
				w.WriteStartElement("line");
				w.WriteAttributeString("index", (i+1).ToString());
				w.WriteStartElement("label");
				w.WriteEndElement();
				w.WriteStartElement("display");
				w.WriteEndElement();
				w.WriteStartElement("dirn");
				w.WriteAttributeString("uuid", lines_[i]);
				w.WriteEndElement();
				w.WriteStartElement("ringSetting");
				w.WriteName("Ring");
				w.WriteEndElement();
				w.WriteEndElement();
			}
			w.WriteEndElement();

			w.WriteStartElement("numberOfButtons");
			// The button count is fixed and is not derived from the number of lines.
			w.WriteRaw("26");
			w.WriteEndElement();

			w.WriteEndElement();

			w.WriteEndElement();

			return sw.ToString();
		}

		/// <summary>
		/// Returns the id of the phone.
		/// </summary>
		public static string parseResponse(string response)
		{
			// Parses the same way as the addLine response: it returns the text of the first return
			// element, here the new phone's id, and throws when there is none.
			System.Xml.XmlDocument d = new System.Xml.XmlDocument();
            d.Load(new StringReader(response));
            
            System.Xml.XmlNode n = d.SelectSingleNode("//return");	//axl result
			if (n == null)
			{
				throw new Exception("AXL returned an error in response. Unable to parse phoneID.");
			}
			return n.InnerText;
		}
	}

	#endregion

	#region AXLCommand abstract class

	/// <summary>
	/// Base for every command here: a subclass sets axlContext_ in its constructor and overrides
	/// ToString to produce the request body, which send and sendRIS wrap and post.
	/// </summary>
	public abstract class AXLCommand
	{
		/// <summary>
		/// Must be set before send or sendRIS is called; every subclass shown here assigns it in
		/// each of its constructors.
		/// </summary>
		protected AXLContext axlContext_;

		public virtual string send()
		{
            // This sets the protocol on the process-wide ServicePointManager, not only for this
            // request, and it runs on every send.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            // ToString here dispatches to the subclass override, so the message holds the command
            // XML built from the context and the constructor arguments.
            SOAPMessage msg = new SOAPMessage(ToString(), axlContext_.cucm10OrGreater_, 10);
			string soapResponse = "";
			// success records whether any server answered; soapResponse keeps the text of that
			// answer.
			bool success = false;
			// Servers are tried in list order, and the first one that answers ends the loop; an
			// empty list goes straight to the final throw.
			foreach(string cmAddress in axlContext_.axlCallManagers_)
			{
				// Blank and whitespace-only entries are skipped without logging.
				if(cmAddress.Trim() != "")
				{
					// The URL starts as the older HTTP path and is replaced by the 8443 HTTPS path
					// when the 5, 6 or 10+ flag is set. The CME check runs last, so it wins: a
					// context with both the 6 and CME flags posts to the CME path.
					string axlURL = "http://"+cmAddress.Trim()+"/CCMApi/AXL/V1/soapisapi.dll";
					if (axlContext_.callManagerVer5_ || axlContext_.callManagerVer6_ || axlContext_.cucm10OrGreater_)
					{
						axlURL = "https://" + cmAddress.Trim() + ":8443/axl/";
					}
					if (axlContext_.callManagerVerCME_)
					{
						axlURL = "http://" + cmAddress.Trim() + "/ISApi/AXL/V1/soapisapi.is";
					}

					try
					{
						axlContext_.logger_.LogDebug("Sending AXL message: ["+msg.ToString()+"]");
						// CME servers go through a separate post helper, which is passed 0 instead
						// of 5 as its last argument; both calls use a 20-second timeout.
						if (!axlContext_.callManagerVerCME_)
						{
                            soapResponse = Shared.Net.Http.httpPost(axlURL, msg.ToString(), "text/xml", axlContext_.cmAdminUser_, axlContext_.cmAdminPassword_, new TimeSpan(0,0,20), 5);
						}
						else
						{
							soapResponse = Shared.Net.Http.httpPostCME(axlURL, msg.ToString(), "text/xml", axlContext_.cmAdminUser_, axlContext_.cmAdminPassword_, new TimeSpan(0,0,20), 0);
						}
						axlContext_.logger_.LogDebug("AXL response: ["+soapResponse+"]");
						// Only reached if the post returned without throwing.
						success = true;
					} 
					catch(Exception e) 
					{
						axlContext_.logger_.LogError(string.Format("Error sending AXL to Call Manager {0}", cmAddress.Trim()));
						axlContext_.logger_.LogError(e);
						// A failed server is logged and the next address is tried; the exception
						// is not rethrown here.
						continue;
					}
					// Stops at the first server that answered, even if its answer is a SOAP fault.
					break;
				}
			}
			if(success)
			{
				// Fault detection is a plain text search for the closing tag of a Fault element,
				// whatever its envelope prefix.
				if(isAXLFault(soapResponse))
				{
					// The exception text includes the full response, so the fault details reach
					// the caller.
					throw new Exception("AXL returned an error in response. "+soapResponse);
				}
				else
				{
					return soapResponse;
				}
			} 
			else 
			{
				// Reached when every address was blank or every post threw.
				throw new Exception("Cannot send AXL message");
			}
		}

		/// <summary>
		/// Uses the same failover loop as send, but wraps the body in a SOAPMessageRIS and posts it
		/// to the real-time service path. It has no CME branch and does not set the security
		/// protocol itself.
		/// </summary>
		public virtual string sendRIS()
		{
			SOAPMessageRIS soap = new SOAPMessageRIS(ToString());

			string soapResponse = "";
			bool success = false;
			foreach(string cmAddress in axlContext_.axlCallManagers_)
			{
				if(cmAddress.Trim() != "")
				{
					// Logged before the post for each non-blank address, so a message that is
					// retried is logged once per attempt.
					axlContext_.logger_.LogDebug("Sending AXL message: ["+soap.ToString()+"]");
					string axlURL = "http://"+cmAddress.Trim()+"/Soap/astsvc.dll";
					if (axlContext_.callManagerVer5_ || axlContext_.callManagerVer6_ || axlContext_.cucm10OrGreater_)
					{
						axlURL = "https://" + cmAddress.Trim() + ":8443/realtimeservice/services/RisPort";
					}
					try
					{
						soapResponse = Shared.Net.Http.httpPostSoap(axlURL, soap.ToString(), "text/xml", axlContext_.cmAdminUser_, axlContext_.cmAdminPassword_, new TimeSpan(0,0,20), 5);
						axlContext_.logger_.LogDebug("AXL response: "+soapResponse);
						success = true;
					} 
					catch(Exception e) 
					{
						axlContext_.logger_.LogError(string.Format("Error sending AXL to Call Manager {0}", cmAddress.Trim()));
						axlContext_.logger_.LogError(e);
						continue;
					}
					break;
				}
			}
			if(success)
			{
				if(isAXLFault(soapResponse))
				{
					// Unlike send, this fault exception does not include the response text.
					throw new Exception("AXL returned an error in response.");
				}
				else
				{
					return soapResponse;
				}
			} 
			else 
			{
				throw new Exception("Cannot send AXL message");
			}
		}

		protected bool isAXLFault(string axlResponse)
		{
			// Matches the text ":Fault>" anywhere in the response; for example, both
			// "</soapenv:Fault>" and "</SOAP-ENV:Fault>" match, while an empty response does not.
			if (axlResponse.IndexOf(":Fault>") != -1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// "&amp;amp;" is replaced last, so that a sequence like "&amp;amp;lt;" becomes "&amp;lt;"
		/// and is not decoded twice. A null input returns null.
		/// </summary>
		public static string HtmlDecode( string input ) 
		{ 
			string retVal = null;
 
			if( input != null ) 
			{ 
				// &nbsp; becomes an ordinary space, and only these five entities are handled;
				// numeric references such as &#39; pass through unchanged.
				retVal = input.Replace( "&quot;", "\"" ) 
					.Replace( "&gt;", ">" ) 
					.Replace( "&lt;", "<" ) 
					.Replace( "&nbsp;", " " ) 
					.Replace( "&amp;", "&" ); 
			} 

			return retVal; 
		}
	}
    #endregion

    #region AXLContext class

    //Class to hold general AXL request info. Basically data which is not
    //related to any specific command.
    //Used to shorten up/make it easier to create new AXL commands.
    public class AXLContext
	{
		/// <summary>
		/// Server addresses that send and sendRIS try in this order; blank entries are ignored.
		/// </summary>
		internal string[] axlCallManagers_;
		internal string cmAdminUser_;
		/// <summary>
		/// These credentials are passed with every post to every server.
		/// </summary>
		internal string cmAdminPassword_;
		internal Shared.Logging.Logger logger_;
		internal bool callManagerVer6_;
		internal bool callManagerVer5_;
		/// <summary>
		/// The version flags are independent booleans. send and sendRIS use the 5, 6 and 10+ flags
		/// to choose HTTPS paths, and the CME flag overrides the URL in send. The 10+ flag alone
		/// switches the getter request roots to the ns prefix.
		/// </summary>
		internal bool callManagerVerCME_;
        internal bool cucm10OrGreater_;
        /// <summary>
        /// Defaults to 10 when the constructor argument is omitted.
        /// </summary>
        internal int actualVersion_;

        public AXLContext(string[] axlCallManagers, string cmAdminUser, string cmAdminPassword,
			Shared.Logging.Logger logger, bool callManagerVer5, bool callManagerVer6, bool callManagerVerCME, bool cucm10OrGreater, int actualVersion = 10)
		{
			callManagerVerCME_ = callManagerVerCME;
			callManagerVer6_ = callManagerVer6;
			callManagerVer5_ = callManagerVer5;
			axlCallManagers_ = axlCallManagers;
			cmAdminUser_ = cmAdminUser;
			cmAdminPassword_ = cmAdminPassword;
			logger_ = logger;
            cucm10OrGreater_ = cucm10OrGreater;
            actualVersion_ = actualVersion;
        }
	}

    #endregion

    #region DoDeviceReset command

    /// <summary>
    /// Builds a doDeviceReset request naming one device and whether the reset is hard.
    /// </summary>
    public class DoDeviceResetCommand : AXLCommand
	{
		string deviceName_;
		bool isHardReset_;

		public DoDeviceResetCommand(AXLContext axlContext, string deviceName,
			bool isHardReset)
		{
			axlContext_ = axlContext;
			deviceName_ = deviceName;
			isHardReset_ = isHardReset;
		}

		/// <summary>
		/// Based on Call Manager version, generates
		/// doDeviceReset command.
		/// </summary>
		public override string ToString()
		{
			StringWriter sw = new StringWriter();
			XmlTextWriter w = new XmlTextWriter(sw);
			w.Formatting = Formatting.Indented;
			w.QuoteChar = '\'';

            // For version 10 and later, only the ns-prefixed element name is written, with no
            // namespace or schema attributes on it.
            if (axlContext_.cucm10OrGreater_)
            { w.WriteStartElement("ns:doDeviceReset"); }
            else
            {
                w.WriteStartElement("axl:doDeviceReset");
                w.WriteAttributeString("xmlns:axl", "http://www.cisco.com/AXL/1.0");
                w.WriteAttributeString("xsi:schemaLocation", "http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
                w.WriteAttributeString("xsi:type", "XRequest");
            }

            w.WriteAttributeString("sequence", "1234");
			
			w.WriteStartElement("deviceName");
			// WriteName rejects device names that are not valid XML names by throwing an
			// ArgumentException.
			w.WriteName(deviceName_);
			w.WriteEndElement();

			w.WriteStartElement("isHardReset");
			// bool.ToString gives True or False, which is lowered here to true or false.
			w.WriteName(isHardReset_.ToString().ToLower());
			w.WriteEndElement();

			w.WriteEndElement();

			return sw.ToString();
		}
	}
	#endregion

	#region CallManager classes
	/// <summary>
	/// Result of GetCallManagerCommand.parseResponse; its fields stay null and Guid.Empty until
	/// they are parsed.
	/// </summary>
	public class CallManager
	{
		public string	name;
		public Guid		uuid;
	}
	//Executes the getCallManager command
	public class GetCallManagerCommand : AXLCommand
	{
		/// <summary>
		/// With these defaults, the name constructor leaves uuid_ empty and the uuid constructor
		/// leaves name_ as an empty string.
		/// </summary>
		string name_ = "";
		Guid uuid_ = Guid.Empty;

		public GetCallManagerCommand(AXLContext axlContext, string name)
		{
			axlContext_ = axlContext;
			name_ = name;
		}
		public GetCallManagerCommand(AXLContext axlContext, Guid uuid)
		{
			axlContext_ = axlContext;
			uuid_ = uuid;
		}

		public override string ToString()
		{
			StringWriter sw = new StringWriter();
			XmlTextWriter w = new XmlTextWriter(sw);
			w.Formatting = Formatting.Indented;
			w.QuoteChar = '\'';


            if (axlContext_.cucm10OrGreater_)
            { w.WriteStartElement("ns:getCallManager"); }
            else
            { 
                w.WriteStartElement("axl:getCallManager");
                w.WriteAttributeString("xmlns:axl", "http://www.cisco.com/AXL/1.0");
                w.WriteAttributeString("xsi:schemaLocation", "http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
                w.WriteAttributeString("xsi:type", "XRequest");
            }


            w.WriteAttributeString("sequence", "1234");
			
			// A non-empty uuid takes priority; the uuid constructor given Guid.Empty falls back to
			// writing an empty name element.
			if(uuid_ != Guid.Empty)
			{
				w.WriteStartElement("uuid");
				// Guid.ToString gives the hyphenated 8-4-4-4-12 form, which is wrapped here in
				// braces as {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
				w.WriteRaw("{"+uuid_.ToString()+"}");
				w.WriteEndElement();
			}
			else
			{
				w.WriteStartElement("name");
				// WriteString escapes the name, unlike the WriteRaw call used for the uuid.
				w.WriteString(name_);
				w.WriteEndElement();
			}
			
			w.WriteEndElement();

			return sw.ToString();
		}

		/// <summary>
		/// Returns the call manager's uuid and name parsed from
		/// the getCallManager response.
		/// </summary>
		public static CallManager parseResponse(string response)
		{
			XmlDocument d = new XmlDocument();
			d.Load(new StringReader(response));

			CallManager cm = new CallManager();
			// Reads the first callManager element under return; a missing uuid or name comes back
			// as Guid.Empty or an empty string through the helper defaults.
			XmlNode cmNode = d.SelectSingleNode("//return/callManager");

			cm.uuid = Shared.Setup.XmlUtils.getNodeAttributeAsGuid(cmNode, "uuid", Guid.Empty);
			cm.name = Shared.Setup.XmlUtils.getChildNodeInnerText(cmNode, "name", "");
			return cm;
		}
	}
	#endregion

	#region CallManagerGroup classes

	/// <summary>
	/// Result of GetCallManagerGroupCommand.parseResponse, holding the names of the member call
	/// managers.
	/// </summary>
	public class CallManagerGroup
	{
		public Guid			uuid;
		public string		name;
		public string[]		members;
	}
	//Executes the getCallManagerGroup command
	public class GetCallManagerGroupCommand : AXLCommand
	{
		Guid	uuid_ = Guid.Empty;
		string	name_ = "";

		public GetCallManagerGroupCommand(AXLContext axlContext, Guid uuid)
		{
			axlContext_ = axlContext;
			uuid_ = uuid;
		}
		public GetCallManagerGroupCommand(AXLContext axlContext, string name)
		{
			axlContext_ = axlContext;
			name_ = name;
		}

		public override string ToString()
		{
			StringWriter sw = new StringWriter();
			XmlTextWriter w = new XmlTextWriter(sw);
			w.Formatting = Formatting.Indented;
			w.QuoteChar = '\'';

            if (axlContext_.cucm10OrGreater_)
            { w.WriteStartElement("ns:getCallManagerGroup"); }
            else
            { 
                w.WriteStartElement("axl:getCallManagerGroup");
                w.WriteAttributeString("xmlns:axl", "http://www.cisco.com/AXL/1.0");
                w.WriteAttributeString("xsi:schemaLocation", "http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
                w.WriteAttributeString("xsi:type", "XRequest");
            }

            w.WriteAttributeString("sequence", "1234");
			
			// Uses the same selection as GetCallManagerCommand: the uuid if it is non-empty,
			// otherwise the name.
			if(uuid_ != Guid.Empty)
			{
				w.WriteStartElement("uuid");
				w.WriteRaw("{"+uuid_.ToString()+"}");
				w.WriteEndElement();
			}
			else
			{
				w.WriteStartElement("name");
				w.WriteString(name_);
				w.WriteEndElement();
			}
			
			w.WriteEndElement();

			return sw.ToString();
		}

		/// <summary>
		/// Returns the call manager group's uuid, name and member
		/// call manager names parsed from the getCallManagerGroup response.
		/// </summary>
		public static CallManagerGroup parseResponse(string response)
		{
			XmlDocument d = new XmlDocument();
			d.Load(new StringReader(response));

			CallManagerGroup cmg = new CallManagerGroup();

			//Parse attributes
			XmlNode cmgNode = d.SelectSingleNode("//return/callManagerGroup");
			cmg.uuid = Shared.Setup.XmlUtils.getNodeAttributeAsGuid(
				cmgNode, "uuid", Guid.Empty);
			cmg.name = Shared.Setup.XmlUtils.getChildNodeInnerText(cmgNode, "name", "");
			
			//Parse members
			XmlNodeList cmMembers = d.SelectNodes("//return/callManagerGroup/members/member");
			ArrayList cmNames = new ArrayList();
			// Members are collected in document order; with no member elements the result is an
			// empty array, not null.
			foreach(XmlNode n in cmMembers)
			{
				// A member without a callManagerName child adds an empty string instead of being
				// skipped.
				string name = Shared.Setup.XmlUtils.getChildNodeInnerText(
					n, "callManagerName", "");
				cmNames.Add(name);
			}
			cmg.members = (string[])cmNames.ToArray(typeof(string));

			return cmg;
		}
	}
	#endregion
	#region CallManagerVersion classes
	/// <summary>
	/// Holds a version string while the rows of a version query are compared.
	/// </summary>
	public class CallManagerVersion
	{
		public string fullVersion;
	}
	//Executes the GetCallManagerVersion command
	public class GetCallManagerVersionCommand : AXLCommand
	{
		public GetCallManagerVersionCommand(AXLContext axlContext)
		{
			axlContext_ = axlContext;
		}

		public override string ToString()
		{
			StringWriter sw = new StringWriter();
			XmlTextWriter w = new XmlTextWriter(sw);
			w.Formatting = Formatting.Indented;
			w.QuoteChar = '\'';

            if (axlContext_.cucm10OrGreater_)
            { w.WriteStartElement("ns:executeSQLQuery"); }
            else
            { 
                w.WriteStartElement("axl:executeSQLQuery");
                w.WriteAttributeString("xmlns:axl", "http://www.cisco.com/AXL/1.0");
                w.WriteAttributeString("xsi:schemaLocation", "http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
                w.WriteAttributeString("xsi:type", "XRequest");
            }
			
			w.WriteAttributeString("sequence", "1234");
			
			w.WriteStartElement("sql");
			// The query, and so the column it returns, depends only on the 5 and 6 flags;
			// parseResponse must get a cm5or6 value matching this choice so that it reads the same
			// column.
			if (!axlContext_.callManagerVer5_ && !axlContext_.callManagerVer6_)
			{
                w.WriteRaw(" select installationComponent from ComponentVersion " +
                    " where SoftwareComponent='Cisco CallManager Administration'");

            }
			else
			{
                w.WriteRaw(" select version from ComponentVersion " +
                    " where softwareComponent='cm-ver'");
            }
			w.WriteEndElement();

			w.WriteEndElement();

			return sw.ToString();
		}

		/// <summary>
		/// Returns the highest call manager version of the response's rows
		/// </summary>
		public static string parseResponse(string response, bool cm5or6)
		{
			XmlDocument d = new XmlDocument();
			d.Load(new StringReader(response));

			CallManagerVersion ver = new CallManagerVersion();
			CallManagerVersion verHigh = new CallManagerVersion();
			// Starting value, returned unchanged when the response has no rows.
			verHigh.fullVersion = "3.0";

			//Parse version info
			foreach(XmlNode n in d.SelectNodes("//return/row"))
			{
				if(!cm5or6)
				{
					// Rows that lack installationComponent use the fallback CCM4.2(3).
					ver.fullVersion = Shared.Setup.XmlUtils.getChildNodeInnerText(
						n, "installationComponent", "CCM4.2(3)");
                    // Parses the three characters after a three-character prefix and compares them
                    // with the first three characters of the current best. CCM4.2(3) gives 4.2,
                    // which beats 3.0, so the best becomes 4.2(3); a later CCM3.3(2) gives 3.3 and
                    // does not replace it.
                    if (float.Parse(ver.fullVersion.Substring(3, 3)) > float.Parse(verHigh.fullVersion.Substring(0, 3)))
					{
						// Stores everything after the prefix, including the part in parentheses,
						// so the next comparison again reads its first three characters.
						verHigh.fullVersion = ver.fullVersion.Substring(3);
					}
				}
				else
				{
					ver.fullVersion = Shared.Setup.XmlUtils.getChildNodeInnerText(
						n, "version", "5.0(0)");
					// In this branch each row overwrites the result, so the value returned is the
					// last row's version, or 5.0(0) when that row lacks one.
					verHigh.fullVersion = ver.fullVersion;
                }
			}
			return verHigh.fullVersion;
		}
	}
    #endregion

    #region CSS Class

    /// <summary>
    /// Holds one calling search space row: its pkid, name and description.
    /// </summary>
    public class CSS
    {
        public Guid pkid = Guid.Empty;
        public string name = "";
        public string description = "";

        public CSS()
        {
        }

        public CSS(Guid id, string n, string d)
        {
            pkid = id;
            name = n;
            description = d;
        }
    }

    public class GetCSSCommand : AXLCommand
    {
        public GetCSSCommand(AXLContext axlContext)
        {
            axlContext_ = axlContext;
        }

        public override string ToString()
        {
            StringWriter sw = new StringWriter();
            XmlTextWriter w = new XmlTextWriter(sw);
            w.Formatting = Formatting.Indented;
            w.QuoteChar = '\'';

            if (axlContext_.cucm10OrGreater_)
            { w.WriteStartElement("ns:executeSQLQuery"); }
            else
            {
                w.WriteStartElement("axl:executeSQLQuery");
                w.WriteAttributeString("xmlns:axl", "http://www.cisco.com/AXL/1.0");
                w.WriteAttributeString("xsi:schemaLocation", "http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
                w.WriteAttributeString("xsi:type", "XRequest");
            }

            w.WriteAttributeString("sequence", "1234");

            w.WriteStartElement("sql");
            w.WriteRaw("select pkid, name, description from CallingSearchSpace");
            w.WriteEndElement();

            w.WriteEndElement();

            return sw.ToString();
        }

        /// <summary>
        /// Returns one CSS per row, in document order; no rows give an empty array, and missing
        /// columns take the empty defaults.
        /// </summary>
        public static CSS[] parseResponse(string response)
        {
            ArrayList a = new ArrayList();

            XmlDocument d = new XmlDocument();
            d.Load(new StringReader(response));

            foreach (XmlNode n in d.SelectNodes("//return/row"))
            {
                CSS c = new CSS();
                c.pkid = Shared.Setup.XmlUtils.getChildNodeInnerGuid(n, "pkid", Guid.Empty);
                c.name = Shared.Setup.XmlUtils.getChildNodeInnerText(n, "name", "");
                c.description = Shared.Setup.XmlUtils.getChildNodeInnerText(n, "description", "");

                a.Add(c);
            }
            return (CSS[])a.ToArray(typeof(CSS));
        }
    }
    #endregion

    #region Device Class

    /// <summary>
    /// Plain holder for one device row; Equals compares all eight fields.
    /// </summary>
    public class Device
    {
        public Guid pkid = Guid.Empty;
        public Guid fkCallingSearchSpace = Guid.Empty;
        public Guid fkDevicePool = Guid.Empty;
        public int tkModel = 0;
        public int tkclass = 0;
        public int ctiID = 0;
        public string name = "";
        public string description = "";

        public Device()
        {
        }

        public Device(Guid id, Guid css, Guid dp, int m, int c, int cti, string n, string d)
        {
            pkid = id;
            fkCallingSearchSpace = css;
            fkDevicePool = dp;
            tkModel = m;
            tkclass = c;
            ctiID = cti;
            name = n;
            description = d;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a Device, including null, makes the as-cast null, and the
            // result is false.
            return EqualsDevice(obj as Device);
        }

        /// <summary>
        /// The comparisons are chained, so once a field differs b stays false; strings are compared
        /// by value.
        /// </summary>
        public bool EqualsDevice(Device dev)
        {
            bool b = false;
            if (null != dev)
            {
                b = true;
                b = b && (this.pkid == dev.pkid);
                b = b && (this.fkCallingSearchSpace == dev.fkCallingSearchSpace);
                b = b && (this.fkDevicePool == dev.fkDevicePool);
                b = b && (this.tkModel == dev.tkModel);
                b = b && (this.tkclass == dev.tkclass);
                b = b && (this.ctiID == dev.ctiID);
                b = b && (this.name == dev.name);
                b = b && (this.description == dev.description);
            }
            return b;
        }

        /// <summary>
        /// Produces one line in field declaration order, in the form "pkid = ...:
        /// fkCallingSearchSpace = ...: ...: description = ...".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("pkid = " + pkid);
            sb.Append(": fkCallingSearchSpace = " + fkCallingSearchSpace);
            sb.Append(": fkDevicePool = " + fkDevicePool);
            sb.Append(": tkModel = " + tkModel);
            sb.Append(": tkclass = " + tkclass);
            sb.Append(": ctiID = " + ctiID);
            sb.Append(": name = " + name);
            sb.Append(": description = " + description);

            return sb.ToString();
        }
    }
    #endregion
}
