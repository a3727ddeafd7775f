/*
 * Prepares a call manager server for this program and provides a registry-backed settings store.
 * CMSetup.setup runs a fixed sequence of SQL scripts against the server's master database, passing
 * the same phone user and password parameters to each. Between scripts it maps an administrative
 * share as a network drive and copies three support files onto the server. ReadWriteRegistry reads
 * and writes named strings under one registry key, and DeviceInfo pairs a device name with an IP
 * address.
 */
using System.IO;
using System.Data.SqlClient;
using Shared;
using Shared.DataStructures;
using Shared.DB;
using Shared.Net;
using Shared.Setup;
using Shared.Setup.InstallShield;

namespace AVVID.CallManager
{
    /// <summary>
    /// Adapter that routes ReadWriteBase reads and writes to Shared.Registry under the key given at
    /// construction.
    /// </summary>
    public class ReadWriteRegistry : ReadWriteBase
    {
        private string baseKey;

        public ReadWriteRegistry(string baseKey)
        {
            this.baseKey = baseKey;
        }

        public override string readString(string name)
        {
            return Shared.Registry.read(baseKey, name);
        }
        public override void write(string name, string value)
        {
            Shared.Registry.write(baseKey, name, value);
        }
    }

    public class CMSetup
    {
        public const string MELDALOR_PHONE_USER = "MeldaLor";
        public const string MELDALOR_PHONE_PASSWORD = "MeldaLor";
        
        public static void setup(string cmAddress, 
            string cmNTAdminUser, string cmNTAdminPassword,
            string setupFilesPath)
        {
            // drive stays empty until the share is mapped, which tells the finally block whether
            // there is anything to disconnect.
            string curScriptFile = ""; string drive = "";
            try
            {
                NamedParameter[] namedParams = new NamedParameter[]
				{	new NamedParameter("PhUser", MELDALOR_PHONE_USER),
					new NamedParameter("PhPwd", MELDALOR_PHONE_PASSWORD)
				};

                //we also need to connect to the master db to add a DB user
                string masterConnectionString = DBTools.getSSPIConnectionString(cmAddress, "master", 180);

                // Order matters: two scripts run before the files are copied and three after, all
                // through the same master database connection string.
                curScriptFile = Path.Combine(setupFilesPath, "Start MSDTC.sql");
                DbConfig.runScriptFile(masterConnectionString, curScriptFile, namedParams);

                curScriptFile = Path.Combine(setupFilesPath, "Server Setup1.sql");
                DbConfig.runScriptFile(masterConnectionString, curScriptFile, namedParams);

                drive = NetTools.mapNetworkDrive(@"\\" + cmAddress + @"\synsendtemp$", cmNTAdminUser, cmNTAdminPassword);
                copyFileToCallManager("authenticate.inc", drive, setupFilesPath);
                copyFileToCallManager("CMSetup.js", drive, setupFilesPath);
                copyFileToCallManager("getallips.asp", drive, setupFilesPath);
                
                curScriptFile = Path.Combine(setupFilesPath, "Server Setup2.sql");
                DbConfig.runScriptFile(masterConnectionString, curScriptFile, namedParams);

                curScriptFile = Path.Combine(setupFilesPath, "Server Setup3.sql");
                DbConfig.runScriptFile(masterConnectionString, curScriptFile, namedParams);

                curScriptFile = Path.Combine(setupFilesPath, "Restart w3svc.sql");
                DbConfig.runScriptFile(masterConnectionString, curScriptFile, namedParams);
            }
            finally
            {
                // Errors while disconnecting are swallowed, so an exception from the setup steps
                // above is the one that propagates.
                try
                {
                    if (drive != "")
                    {
                        NetTools.disconnectNetworkDrive(drive);
                    }
                }
                catch { }
            }
        }

        private static void copyFileToCallManager(string fileName, string networkDriveLetter, string setupFilesPath)
        {
            //Copy file from localhost to call manager
            string sourceFile = Path.Combine(setupFilesPath, fileName);
            // The mapped letter becomes a root path: drive Z gives Z:\CMSetup.js. Files that
            // already exist there are overwritten.
            string destFile = networkDriveLetter + ":\\" + fileName;
            File.Copy(sourceFile, destFile, true/*overwrite if exists*/);
        }

    }

    public class DeviceInfo
    {
        public string name;
        public string ip;
        public DeviceInfo(string name, string ip)
        {
            this.name = name;
            this.ip = ip;
        }
    }
}
