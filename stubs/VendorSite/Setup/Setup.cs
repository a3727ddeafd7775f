// Stand-in for the product's setup program: installs nothing, records next to itself that it ran and with which arguments.
using System;
using System.IO;
using System.Reflection;

static class Setup
{
	static void Main(string[] args)
	{
		File.WriteAllText(Assembly.GetEntryAssembly().Location + ".log", string.Join(" ", args) + Environment.NewLine);
	}
}
