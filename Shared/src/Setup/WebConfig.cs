/*
 * Loads a web.config-style XML file once in the constructor and edits, in memory, its appSettings
 * add entries and its system.web identity and authentication elements. Most edits end with flush,
 * which clears the file's attributes and saves the whole document. setImpersonation does not
 * flush, so its change reaches the file only through a later flush or a later flushing edit.
 */
using System;
using System.IO;
using System.Xml;

namespace Shared.Setup
{
	public class WebConfig
	{
		string filePath;
		XmlDocument document;
	
		public WebConfig(string filePath)
		{
			this.filePath = filePath;
			document = new XmlDocument();
			document.Load(filePath);
		}

		public void flush()
		{
			File.SetAttributes(filePath, FileAttributes.Normal);
			document.Save(filePath);
		}

		public void deleteWebConfigKey(string key)
		{
			// Requires a configuration/appSettings element; when the key is absent nothing is
			// removed, but the file is still saved.
			XmlNode appSettings = document.SelectSingleNode("configuration/appSettings");
			XmlNode node = appSettings.SelectSingleNode(String.Format("add[@key='{0}']", key));
			if (node != null)
				appSettings.RemoveChild(node);
			flush();
		}
		public void modifyWebConfigKey(string key, string value)
		{
			XmlElement keyValueNode = document.CreateElement("add");
			keyValueNode.SetAttribute("key", key);
			keyValueNode.SetAttribute("value", value);
			// Replaces the first add element with this key, or appends the new one when no such
			// element exists.
			XmlUtils.setNode(document, "configuration/appSettings", String.Format("add[@key='{0}']", key), keyValueNode);
			flush();
		}


		public string getWebConfigKey(string key, string defaultValue)
		{
			XmlNode node = document.SelectSingleNode(String.Format("configuration/appSettings/add[@key='{0}']", key));
			if (node != null)
				return node.Attributes["value"].Value;
			// Returned only when no add element carries this key.
			return defaultValue;
		}

		public void setImpersonation(string userName, string password)
		{
			XmlElement impersonationNode = document.CreateElement("identity");
			impersonationNode.SetAttribute("impersonate", "true");
			impersonationNode.SetAttribute("userName", userName);
			impersonationNode.SetAttribute("password", password);

			XmlUtils.setNode(document, "configuration/system.web", impersonationNode);
		}
		public void setAuthentication(string authenticationMode)
		{
			XmlElement authenticationNode = document.CreateElement("authentication");
			authenticationNode.SetAttribute("mode", authenticationMode);

			XmlUtils.setNode(document, "configuration/system.web", authenticationNode);
			flush();
		}
	}
}
