/*
 * Static helpers that read and write XmlDocument content by XPath. The writers replace the first
 * child that matches an expression or append a new one, or overwrite an attribute that must
 * already exist. The readers return the supplied default when an attribute or child node is
 * absent; otherwise they convert its text and let any conversion error pass through.
 */
using System.Xml;

namespace Shared.Setup
{
	/// <summary>
	/// Summary description for XmlUtils.
	/// </summary>
	public class XmlUtils
	{
		public static void setNode(XmlDocument document, string parentXPath, XmlNode valueNode)
		{
			// Uses the new node's own name as the child expression, so an identity element
			// replaces the first existing identity child.
			setNode(document, parentXPath, valueNode.Name, valueNode);
		}

		public static void setNode(XmlDocument document, string parentXPath, string childXPath, XmlNode valueNode)
		{
			// The parent must exist, and valueNode must have been created by this document, for
			// AppendChild or ReplaceChild to accept it.
			XmlNode parent = document.SelectSingleNode(parentXPath);
			XmlNode existingNode = parent.SelectSingleNode(childXPath);
			if (existingNode == null)
			{
				parent.AppendChild(valueNode);
				return;
			}
			parent.ReplaceChild(valueNode, existingNode);
		}

		public static void setNodeAttribute(XmlDocument document, string nodeXPath,
			string attributeName, string attributeValue)
		{
			XmlNode node = document.SelectSingleNode(nodeXPath);

			if (node != null)
			{
				if (node.Attributes[attributeName] != null)
				{
					node.Attributes[attributeName].Value = attributeValue;
					return;
				}
				// Only an existing attribute is changed; a missing attribute or a missing node
				// each throws its own message.
				throw new System.Exception("Cannot find this attribute");
			}
			throw new System.Exception("Cannot find node to modify");	
		}
		
		public static string getNodeAttributeAsString(XmlNode node, string attributeName, string defaulValue)
		{
			if (node.Attributes[attributeName] != null)
				return node.Attributes[attributeName].Value;
			
			return defaulValue;
		}
		public static System.Guid getNodeAttributeAsGuid(XmlNode node, string attributeName, System.Guid defaulValue)
		{
			// The default applies only when the attribute is absent; malformed text makes the Guid
			// constructor throw.
			if (node.Attributes[attributeName] != null)
				return new System.Guid(node.Attributes[attributeName].Value);
			
			return defaulValue;
		}

		public static int getNodeAttributeAsInt(XmlNode node, string attributeName, int defaulValue)
		{
			if (node.Attributes[attributeName] != null)
				return int.Parse(node.Attributes[attributeName].Value);
			
			return defaulValue;
		}

		public static string getChildNodeInnerText(XmlNode node, string childName, string defaulValue)
		{
			XmlNode childNode = node.SelectSingleNode(childName);
			if (childNode != null)
				return childNode.InnerText;
			
			return defaulValue;
		}
		public static System.Guid getChildNodeInnerGuid(XmlNode node, string childName, System.Guid defaulValue)
		{
			XmlNode childNode = node.SelectSingleNode(childName);
			// Empty text counts as absent here, whereas getChildNodeInnerInt passes empty text to
			// int.Parse, which throws.
			if (childNode != null && childNode.InnerText != "")
				return new System.Guid(childNode.InnerText);
			
			return defaulValue;
		}

		public static System.Guid getChildNodeInnerGuidByte(XmlNode node, string childName, System.Guid defaulValue)
		{
			XmlNode childNode = node.SelectSingleNode(childName);
			if (childNode != null && childNode.InnerText != "")
				return new System.Guid(childNode.InnerText);
			
			return defaulValue;
		}
		public static int getChildNodeInnerInt(XmlNode node, string childName, int defaulValue)
		{
			XmlNode childNode = node.SelectSingleNode(childName);
			if (childNode != null)
				return int.Parse(childNode.InnerText);
			
			return defaulValue;
		}
	}
}
