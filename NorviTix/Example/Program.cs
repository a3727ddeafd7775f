using System;
using NorviTix;

namespace NorviTixExample
{
	/// <summary>
	/// Builds a menu and a text screen with the phone screen objects and prints their XML.
	/// </summary>
	class Program
	{
		static void Main()
		{
			STPAPIMenuObject menu = new STPAPIObject("Directories", "Select a directory").createPAPIMenuObject();
			menu.AddMenuItem(new STPAPIMenuItem("Corporate", "http://127.0.0.1:8080/App-Galmetra/PhonePages/AppGalmetra.aspx"));
			menu.AddMenuItem(new STPAPIMenuItem("Personal", "http://127.0.0.1:8080/App-Galmetra/PhonePages/CustomDirNumberList.aspx"));
			Console.WriteLine(menu.toXML());
			Console.WriteLine(new STPAPIObject("Message", "").createPAPITextObject("Hello from the directory").toXML());
		}
	}
}
