// Seeds what the site needs on this machine, once: its settings in Mono's registry and its
// database from the schema script. Run by scripts/start-site through Mono's csharp.
using System;
using System.IO;
using Microsoft.Win32;
using App_Galmetra;
using Shared.DB;
using Shared.Setup;

string site = Environment.GetEnvironmentVariable("SITE");
RegistryKey key = Registry.LocalMachine.CreateSubKey(Configuration.getApplicationRegistryKeyString());
if (key.GetValue("Path") == null)
{
	key.SetValue("Path", site);
	Configuration.sqlServer = "127.0.0.1";
	Configuration.sqlInstanceName = "MeldaLorEnt";
	Configuration.dataSourceType = Configuration.DATASOURCE_TYPE_DC;
	Configuration.firstNameColumn = "givenName";
	Configuration.lastNameColumn = "sn";
	Configuration.officePhoneColumn = "telephoneNumber";
	Configuration.mobilePhoneColumn = "mobile";
	Configuration.otherPhoneColumn = "homePhone";
	Console.WriteLine("settings: seeded, Path " + site);
}
key.Close();
if (!DbConfig.databaseExists(Configuration.masterConnectionString, Configuration.sqlDatabase))
{
	DBTools.executeNonQuery(Configuration.masterConnectionString, "create database [" + Configuration.sqlDatabase + "]");
	DbConfig.runScriptFile(Configuration.connectionString, Path.Combine(site, "../App_Data/Schema.sql"), new Shared.DataStructures.NamedParameter[0]);
	Console.WriteLine("database: created " + Configuration.sqlDatabase);
}
