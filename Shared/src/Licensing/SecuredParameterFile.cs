/*
 * Holds an application name and an ordered list of labeled parameters, signed by a token made from
 * the first eight bytes of a SHA-1 hash of the name followed by every parameter value. writeXml
 * stores the token next to the parameters, and readXml loads it into authenticationKey. isValid
 * then recomputes the token from the loaded values and compares. Labels and names are not hashed,
 * so only the values and their order affect the token.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using System.Xml;

namespace Shared.Licensing
{
	/// <summary>
	/// Summary description for SecuredParameterFile.
	/// </summary>
	public class SecuredParameterFile
	{
		protected static int TOKEN_LENGTH = 8;
		protected string applicationName_;
		protected string authenticationKey_;
		protected string ROOT_ELEMENT = "securedParameters";


		protected XMLParameterCollection xmlParameters_ = new XMLParameterCollection();

		public SecuredParameterFile(string applicationName)
		{
			applicationName_ = applicationName;
		}

		public SecuredParameterFile(string applicationName, XMLParameter[] xmlParameters)
		{
			applicationName_ = applicationName;
			for (int i=0; i<xmlParameters.Length;i++)
			{
				xmlParameters_.add(xmlParameters[i].label, xmlParameters[i].name, xmlParameters[i].value);
			}
		}

		public string applicationName
		{
			get
			{
				return applicationName_;
			}
		}
		
		public string authenticationKey
		{
			get
			{
				return authenticationKey_;
			}
		}

		internal XMLParameterCollection xmlParameters
		{
			get
			{
				return xmlParameters_;
			}
		}

		public bool isValid()
		{
			return isValid(authenticationKey_);
		}

		public bool isValid(string token)
		{
			// Splitting on whitespace must yield exactly eight parts, so the trailing space is
			// trimmed first; a wrong count throws instead of returning false.
			if (token.Trim().Split().Length != TOKEN_LENGTH)
			{
				throw new Exception("Invalid authorization token length");
			}

			return (generateToken().Trim() == token.Trim());
		}

		public string generateToken()
		{
			byte[] key = generateKey();
			string token = "";
			for (int i = 0; i < TOKEN_LENGTH; i++)
			{
				// Each byte becomes lowercase hex without padding, followed by a space; bytes 0x0a
				// and 0xff give "a ff ".
				token += key[i].ToString("x") + " ";
			}
			return token;
		}

		protected byte[] generateKey()
		{
			string text = applicationName_;
			for (int i=0; i<xmlParameters_.count; i++)
			{
				text += xmlParameters_[i].value;
			}
			
			byte[] textToEncode = new ASCIIEncoding().GetBytes(text);

			SHA1Managed provider = new SHA1Managed();
			return provider.ComputeHash(textToEncode);		
		}

		public void writeXml(TextWriter writer)
		{
			XmlTextWriter xmlWriter = new XmlTextWriter(writer);
			xmlWriter.Formatting = Formatting.Indented;
			xmlWriter.WriteStartElement(ROOT_ELEMENT);

			xmlWriter.WriteAttributeString("applicationName",applicationName_);
			// The token is recomputed here rather than taken from authenticationKey_; the caller's
			// writer is neither flushed nor closed.
			xmlWriter.WriteAttributeString("authenticationKey",generateToken());

			for (int i=0; i<xmlParameters_.count; i++)
			{
				xmlWriter.WriteStartElement("parameter");
				xmlWriter.WriteAttributeString("label",xmlParameters_[i].label);
				xmlWriter.WriteAttributeString("name",xmlParameters_[i].name);
				xmlWriter.WriteAttributeString("value",xmlParameters_[i].value);
				xmlWriter.WriteEndElement();
	
			}
			xmlWriter.WriteEndElement();
		}

		protected static SecuredParameterFile readXml(string xml)
		{
			
			XmlTextReader xmlReader = new XmlTextReader(new StringReader(xml));
			xmlReader.DtdProcessing = DtdProcessing.Prohibit;
			xmlReader.XmlResolver = null;

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(xmlReader);
			XmlNode rootNode = xmlDoc.DocumentElement;

			// The root element's name is not checked, so a file with another root, such as a
			// version file, also loads. A missing attribute fails with NullReferenceException.
			SecuredParameterFile sp = new SecuredParameterFile(rootNode.Attributes["applicationName"].Value);
			sp.authenticationKey_ = rootNode.Attributes["authenticationKey"].Value;

			foreach(XmlNode node in rootNode.ChildNodes)
			{
				if (node.Name != "parameter")
				{
					// A comment or any other child that is not a parameter element makes the whole
					// load fail.
					throw new Exception("Parsing error");
				}
				sp.xmlParameters_.add(node.Attributes["label"].Value, node.Attributes["name"].Value, node.Attributes["value"].Value);
			}

			xmlReader.Close();

			return sp;

		}
	}
}
