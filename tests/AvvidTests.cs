using System.Xml;
using AVVID.XML;
using Xunit;

namespace Tests
{
	public class PhoneScreenTests
	{
		static XmlElement parse(object screen)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(screen.ToString());
			return document.DocumentElement;
		}

		[Fact]
		public void MenuGivesACiscoIPPhoneMenuWithItemsAndSoftKeys()
		{
			IPPhoneMenu menu = IPPhoneMenu.CreateMenu(IPPhoneClientType.Cisco, "Directories", "Select");
			menu.AddItem("Corporate", "http://host/App-Galmetra/AppGalmetra.aspx?a=1&amp;b=2");
			menu.AddItem("Personal", "http://host/p");
			menu.AddSoftKey(IPPhoneURLType.select);
			menu.AddSoftKey(IPPhoneURLType.exit);
			XmlElement root = parse(menu.toXML());
			Assert.Equal("CiscoIPPhoneMenu", root.Name);
			Assert.Equal("Directories", root["Title"].InnerText);
			Assert.Equal("Select", root["Prompt"].InnerText);
			XmlNodeList items = root.SelectNodes("MenuItem");
			Assert.Equal(2, items.Count);
			Assert.Equal("Corporate", items[0]["Name"].InnerText);
			Assert.Equal("http://host/App-Galmetra/AppGalmetra.aspx?a=1&b=2", items[0]["URL"].InnerText);
			XmlNodeList keys = root.SelectNodes("SoftKeyItem");
			Assert.Equal("SoftKey:Select", keys[0]["URL"].InnerText);
			Assert.Equal("1", keys[0]["Position"].InnerText.Trim());
			Assert.Equal("SoftKey:Exit", keys[1]["URL"].InnerText);
			Assert.Equal("2", keys[1]["Position"].InnerText.Trim());
		}

		[Fact]
		public void TextGivesACiscoIPPhoneText()
		{
			IPPhoneText text = IPPhoneText.CreateText(IPPhoneClientType.Cisco, "Message", "Done", "No user found");
			text.AddSoftKey(IPPhoneURLType.back);
			XmlElement root = parse(text.toXML());
			Assert.Equal("CiscoIPPhoneText", root.Name);
			Assert.Equal("Message", root["Title"].InnerText);
			Assert.Equal("No user found", root["Text"].InnerText);
			Assert.Equal("SoftKey:Back", root["SoftKeyItem"]["URL"].InnerText);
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
