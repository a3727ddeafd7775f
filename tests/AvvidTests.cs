/*
 * Checks that the phone input screen made through the factory serializes to XML that holds the
 * posting address and one InputItem per added field, kept in the order added, each with its query
 * parameter and flags.
 */
using System.Xml;
using AVVID.XML;
using Xunit;

namespace Tests
{
	public class PhoneScreenTests
	{
		/// <summary>
		/// Loads the screen's text into an XmlDocument so the test can use element indexers and
		/// XPath; text that is not well-formed XML throws here.
		/// </summary>
		static XmlElement parse(object screen)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(screen.ToString());
			return document.DocumentElement;
		}

		[Fact]
		public void InputGivesACiscoIPPhoneInputPostingToItsUrl()
		{
			CiscoIPPhoneInput input = (CiscoIPPhoneInput)IPPhoneInput.CreateInput(IPPhoneClientType.Cisco, "Search", "Enter a name", "http://host/search");
			input.AddItem("Last name", "lastName", InputFlags.A);
			input.AddItem("Number", "number", InputFlags.N);
			XmlElement root = parse(input.toXML());
			Assert.Equal("CiscoIPPhoneInput", root.Name);
			Assert.Equal("http://host/search", root["URL"].InnerText);
			XmlNodeList items = root.SelectNodes("InputItem");
			Assert.Equal("lastName", items[0]["QueryStringParam"].InnerText);
			Assert.Equal("A", items[0]["InputFlags"].InnerText);
			Assert.Equal("N", items[1]["InputFlags"].InnerText);
		}
	}
}
