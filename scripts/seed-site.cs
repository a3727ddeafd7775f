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
// The troubleshooting report's uploads go to the FTP stand-in that start-site starts.
if (key.GetValue("ftpServerIP") == null)
{
	Configuration.ftpServerIP = "127.0.0.1:2121";
	Configuration.ftpUserID = Environment.GetEnvironmentVariable("FTP_USER");
	Configuration.ftpPassword = Environment.GetEnvironmentVariable("FTP_PASSWORD");
}
key.Close();
if (!DbConfig.databaseExists(Configuration.masterConnectionString, Configuration.sqlDatabase))
{
	DBTools.executeNonQuery(Configuration.masterConnectionString, "create database [" + Configuration.sqlDatabase + "]");
	DbConfig.runScriptFile(Configuration.connectionString, Path.Combine(site, "../App_Data/Schema.sql"), new Shared.DataStructures.NamedParameter[0]);
	Console.WriteLine("database: created " + Configuration.sqlDatabase);
}
// The administrator signs in with the name cmNtAdminUser and the password of ADMIN_PASSWORD (default "admin").
if (SecurityDb.getUsers(new System.Data.SqlClient.SqlParameter("@userName", Configuration.cmNtAdminUser)).Count == 0)
{
	string password = Environment.GetEnvironmentVariable("ADMIN_PASSWORD") ?? "admin";
	SecurityDb.insertUser(Configuration.cmNtAdminUser, System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(password, "SHA1"), System.Data.SqlTypes.SqlInt32.Null);
	Console.WriteLine("administrator: " + Configuration.cmNtAdminUser + ", password from ADMIN_PASSWORD");
}
// The Active Directory stand-in (stubs/Ldap) is the LDAP source.
if (DataSourcesDb.get(new System.Data.SqlClient.SqlParameter("@serverIpAddress", "127.0.0.1:3389")).Count == 0)
{
	DataSourcesDb.insertDataSources("galmetra.test", "CN=Administrator,CN=Users,DC=galmetra,DC=test", "Galmetra1", "127.0.0.1:3389", "", "Galmetra AD");
	Console.WriteLine("LDAP source: galmetra.test on 127.0.0.1:3389");
}
// The CallManager stand-in (stubs/CallManager, started by start-site) is cluster 1.
if (CUCMSiteDetailsDb.get(new System.Data.SqlClient.SqlParameter("@clusterNumber", 1)).Count == 0)
{
	CUCMSiteDetailsDb.insertCUCMSiteDetails("127.0.0.1", Environment.GetEnvironmentVariable("CM_USER"), Environment.GetEnvironmentVariable("CM_PASSWORD"), "", "", "", "", 1, 10, Guid.NewGuid(), "Cluster 1");
	Console.WriteLine("CallManager: cluster 1 is the stand-in on 127.0.0.1, version 10");
}
// Its address, as the wizard's CallManager page sets it.
if (Configuration.callManagerAddress == "")
{
	Configuration.callManagerAddress = "127.0.0.1";
}
// DATA_SOURCE (activeDirectory, ciscoDirectory or sqlServer) sets where users come from; activeDirectory imports them now.
if (Environment.GetEnvironmentVariable("DATA_SOURCE") != null)
{
	Configuration.dataSourceType = Environment.GetEnvironmentVariable("DATA_SOURCE");
}
if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_AD)
{
	Utils.updateDirectoriesLdapNew(true, false);
	Console.WriteLine("users: imported from the LDAP source");
}
