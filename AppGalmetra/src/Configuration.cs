/*
 * Exposes the application's settings as static properties backed by named string values under one
 * HKEY_LOCAL_MACHINE key, converting each to bool, int, enum or DateTime on the way out. Most
 * getters call read, which opens the key returned by getApplicationRegistryKeyString and falls
 * back to a per-setting default when the value is absent; setters call write with the converted
 * string. Two boolean formats coexist: some settings store "True"/"False" and go through
 * bool.Parse, others store "on"/"off". A few values are cached in static fields on first use (MAC
 * list, call manager ids, phone count, logger), while connection strings are rebuilt from the
 * current settings on every access. One password goes through writeEncrypted/readEncrypted and is
 * held as Base64 DES ciphertext.
 */
using Microsoft.Win32;
using Registry = Microsoft.Win32.Registry;
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

using Shared.DB;
using Shared.Net;
using Shared;
using App_Galmetra.DataModel;
using Shared.Logging;

namespace App_Galmetra
{
    /// <summary>
    ///  Configuration values are stored in the local registry in this dir 
    ///  SOFTWARE\\MeldaLor\\App-Galmetra
    /// </summary>


    #region public class Configuration
    // Variables and properties
    public class Configuration
    {
        /// <summary>
        /// APPLICATION_NAME also serves as the logger name, the default virtual directory and the
        /// last segment of the Wow6432Node registry path, so changing it moves all three.
        /// </summary>
        public const string APPLICATION_NAME = "App-Galmetra";
        public const string DB_VERSION = "1.2";
        public const string MAJOR_APPLICATION_VERSION = "1";
        // local meldalor registry
        public const string APPLICATION_REGISTRY_KEY = "SOFTWARE\\MeldaLor\\App-Galmetra";
        /// <summary>
        /// Same trailing path as APPLICATION_REGISTRY_KEY but under Wow6432Node, built from
        /// APPLICATION_NAME; getApplicationRegistryKeyString picks one of the two, and every
        /// registry access in this class goes to whichever it returns.
        /// </summary>
        private const string APPLICATION_REGISTRY_KEY_WOW6432 = "SOFTWARE\\Wow6432Node\\MeldaLor\\" + APPLICATION_NAME;

        //Labels
        public const string CONFIG_ALERT_CAPTION = "App-Galmetra Configuration";

        public const string ASPNET_SETREG_EXECUTABLE_NAME = "aspnet_setreg.exe";

        /// <summary>
        /// Getter only: this class has no setter for it, so the value is whatever the registry
        /// already holds, else the default.
        /// </summary>
        public static string releaseDate
        {
            get { return read("releaseDate", "12/05/2009"); }
        }

        public static string cmNtAdminUser
        {
            get { return read("cmNtAdminUser", "administrator"); }
            set { write("cmNtAdminUser", value); }
        }
        /// <summary>
        /// Unlike the other settings, this one goes through writeEncrypted/readEncrypted, so the
        /// registry holds Base64 ciphertext. A missing value yields the empty default; a stored
        /// value that fails to decrypt also yields empty, because Decrypt catches its own errors.
        /// </summary>
        public static string cmNtAdminPassword
        {
            get { return readEncrypted("cmNtAdminPassword", ""); }
            set { writeEncrypted("cmNtAdminPassword", value); }
        }
        //2.01 added path property - Path to install directory
        public static string path
        {
            // Reads the install path with OpenSubKey instead of read, so there is no default. A
            // missing key makes OpenSubKey return null and a missing value makes GetValue return
            // null; either null ends in a NullReferenceException, which is logged and replaced by
            // an exception naming the full key path.
            get
            {
                string keyString = getApplicationRegistryKeyString();
                try
                {
                    // The using block closes the key whether or not GetValue and ToString succeed.
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyString)) return key.GetValue("Path").ToString();
                }
                catch (Exception exc)
                {
                    // Going through the logger property creates the logger here if it doesn't
                    // exist yet.
                    logger.LogError(exc);
                    throw new Exception("Could not read AppGalmetra path from registry key " + keyString + "\\Path");
                }
            }
        }
        public static string manifestURL
        {
            get { return read("manifestURL", "http://www.vendor.example/Downloads/trial/App-Galmetra/Product.manifest"); }
            set { write("manifestURL", value); }
        }
        public static int largeSystemMaxListBoxItems
        {
            // int.Parse throws FormatException if the stored text is not an integer; once any
            // value is stored, the default is no longer used as a fallback.
            get { return int.Parse(read("largeSystemMaxListBoxItems", "2000")); }
            set { write("largeSystemMaxListBoxItems", value.ToString()); }
        }
        /// <summary>
        /// bool.ToString writes "True" or "False", and bool.Parse accepts either case, so the
        /// lower-case defaults and the values written back both parse. Any other stored text,
        /// including "on" or "1", throws FormatException.
        /// </summary>
        public static bool onlyAddUsersWithConfiguredNumbers
        {
            get { return bool.Parse(read("onlyAddUsersWithConfiguredNumbers", "false")); }
            set { write("onlyAddUsersWithConfiguredNumbers", value.ToString()); }
        }
        public static bool largeSystemFlag
        {
            get { return bool.Parse(read("largeSystemFlag", "true")); }
            set { write("largeSystemFlag", value.ToString()); }
        }
        public static bool showTelephoneNumber
        {
            get { return bool.Parse(read("showTelephoneNumber", "true")); }
            set { write("showTelephoneNumber", value.ToString()); }
        }
        public static bool showIPPhoneNumber
        {
            get { return bool.Parse(read("showIPPhoneNumber", "true")); }
            set { write("showIPPhoneNumber", value.ToString()); }
        }
        public static bool showMobileNumber
        {
            get { return bool.Parse(read("showMobileNumber", "true")); }
            set { write("showMobileNumber", value.ToString()); }
        }
        public static bool showHomePhone
        {
            get { return bool.Parse(read("showHomePhone", "true")); }
            set { write("showHomePhone", value.ToString()); }
        }
        public static bool showFaxNumber
        {
            get { return bool.Parse(read("showFaxNumber", "true")); }
            set { write("showFaxNumber", value.ToString()); }
        }
        public static bool showCity
        {
            get { return bool.Parse(read("showCity", "true")); }
            set { write("showCity", value.ToString()); }
        }
        public static bool showState
        {
            get { return bool.Parse(read("showState", "true")); }
            set { write("showState", value.ToString()); }
        }
        public static bool showAddress
        {
            get { return bool.Parse(read("showAddress", "true")); }
            set { write("showAddress", value.ToString()); }
        }
        public static bool showTitle
        {
            get { return bool.Parse(read("showTitle", "true")); }
            set { write("showTitle", value.ToString()); }
        }
        public static bool showMail
        {
            get { return bool.Parse(read("showMail", "true")); }
            set { write("showMail", value.ToString()); }
        }
        public static bool showHomePage
        {
            get { return bool.Parse(read("showHomePage", "true")); }
            set { write("showHomePage", value.ToString()); }
        }
        public static bool showOfficeName
        {
            get { return bool.Parse(read("showOfficeName", "true")); }
            set { write("showOfficeName", value.ToString()); }
        }
        public static bool showCompany
        {
            get { return bool.Parse(read("showCompany", "true")); }
            set { write("showCompany", value.ToString()); }
        }
        public static bool showDepartment
        {
            get { return bool.Parse(read("showDepartment", "true")); }
            set { write("showDepartment", value.ToString()); }
        }
        public static bool ldapErrorWorkAround
        {
            get { return bool.Parse(read("ldapErrorWorkAround", "false")); }
            set { write("ldapErrorWorkAround", value.ToString()); }
        }
        public static bool getImagesFromLdap
        {
            get { return bool.Parse(read("getImagesFromLdap", "true")); }
            set { write("getImagesFromLdap", value.ToString()); }
        }
        public static bool usingNonLocalDbInstance
        {
            get { return bool.Parse(read("usingNonLocalDbInstance", "false")); }
            set { write("usingNonLocalDbInstance", value.ToString()); }
        }
        public static bool onlyAddActiveUsers
        {
            get { return bool.Parse(read("onlyAddActiveUsers", "false")); }
            set { write("onlyAddActiveUsers", value.ToString()); }
        }
        //1.05
        public static string activeUserFilter
        {
            // The default LDAP filter is used only when no value is stored; the setter stores any
            // text without checking its syntax.
            get { return read("activeUserFilter", "(&(objectCategory=person)(objectClass=user)(!userAccountControl:1.2.840.113556.1.4.803:=2))"); }
            set { write("activeUserFilter", value); }
        }
        public static string adFilterBase
        {
            get { return read("adFilterBase", "*"); }
            set { write("adFilterBase", value); }
        }
        public static string NO_OTHER_FILTER = " No other filter"; //Add leading space so this will always be sorted first in the drop down list
        public static string NO_OTHER_PHONE = "";
        public static string NO_MOBILE_PHONE = "";
        /// <summary>
        /// The registry value name is the string passed to read and write, so renaming that string
        /// would stop this property from seeing values already stored under the old name. The same
        /// holds for every setting here.
        /// </summary>
        public static string smptServer
        {
            get { return read("smptServer", ""); }
            set { write("smptServer", value); }
        }
        public static string mailerFromAddress
        {
            get { return read("mailerFromAddress", "App-Galmetra@vendor.example"); }
            set { write("mailerFromAddress", value); }
        }
        public static string ftpServerIP
        {
            get { return read("ftpServerIP", "ftp.vendor.example"); }
            set { write("ftpServerIP", value); }
        }
        public static string ftpUserID
        {
            get { return read("ftpUserID", "ftpuser"); }
            set { write("ftpUserID", value); }
        }
        public static string ftpPassword
        {
            get { return read("ftpPassword", "<ftp-password>"); }
            set { write("ftpPassword", value); }
        }
        public static string reportEmail
        {
            get { return read("reportEmail", "support@vendor.example"); }
            set { write("reportEmail", value); }
        }
        public static string setupVersion
        {
            // Getter only, like releaseDate; the value comes from whatever wrote it to the
            // registry.
            get { return read("setupVersion", "6.9.9"); }
        }
        public static string virtualDirectory
        {
            // The default follows APPLICATION_NAME rather than a separate literal.
            get { return read("virtualDirectory", APPLICATION_NAME); }
            set { write("virtualDirectory", value); }
        }
        public static string sqlServer
        {
            get { return read("sqlServer", ""); }
            set { write("sqlServer", value); }
        }
        public static string sqlInstanceName
        {
            get { return read("sqlInstanceName", "MeldaLorEnt"); }
            set { write("sqlInstanceName", value); }
        }
        public static bool sqlServerAndInstanceNameUpdated
        {
            get { return bool.Parse(read("sqlServerAndInstanceNameUpdated", "false")); }
            set { write("sqlServerAndInstanceNameUpdated", value.ToString()); }
        }
        /// <summary>
        /// Joins server and instance with a backslash. Example: sqlServer "SRV" and sqlInstanceName
        /// "INST" give "SRV\INST"; an instance name that is empty or only spaces gives just "SRV".
        /// </summary>
        public static string sqlFullServerName
        {
            get
            {
                string server = sqlServer;
                // Only the emptiness test trims: an instance name with surrounding spaces is
                // appended with those spaces.
                if (sqlInstanceName.Trim().Length > 0)
                {
                    server = server + @"\" + sqlInstanceName;
                }
                return server;
            }
        }
        public static string sqlUserName
        {
            get { return read("sqlUserName", "sa"); }
            set { write("sqlUserName", value); }
        }
        public static string sqlPassword
        {
            get { return read("sqlPassword", ""); }
            set { write("sqlPassword", value); }
        }
        public static string sqlDatabase
        {
            // The default database name follows DB_VERSION. For "1.2" it is "App-Galmetra 1.2", so
            // changing DB_VERSION changes the default target for installs with no stored value.
            get { return read("sqlDatabase", @"App-Galmetra " + DB_VERSION); }
            set { write("sqlDatabase", value); }
        }
        public static string sqlSourceDB
        {
            get { return read("sqlSourceDB", ""); }
            set { write("sqlSourceDB", value); }
        }
        /// <summary>
        /// Integrated-security connection to sqlDatabase on sqlFullServerName, rebuilt from the
        /// registry on each access, so a changed setting takes effect on the next call.
        /// </summary>
        public static string connectionString
        {
            get
            {
                return DBTools.getSSPIConnectionString(sqlFullServerName, sqlDatabase, sqlTimeoutInSec);
            }
        }
        /// <summary>
        /// Same target and timeout as connectionString; the only difference is the extra 0 argument
        /// passed to DBTools.getSSPIConnectionString.
        /// </summary>
        public static string connectionStringNoCommandTimeout
        {
            get
            {
                return DBTools.getSSPIConnectionString(sqlFullServerName, sqlDatabase, sqlTimeoutInSec, 0);
            }
        }
        /// <summary>
        /// Unlike the other connection strings this one uses sqlUserName and sqlPassword rather
        /// than integrated security, and targets sqlSourceDB, which defaults to empty.
        /// </summary>
        public static string sourceDbConnectionString
        {
            get
            {
                return DBTools.getConnectionString(sqlFullServerName, sqlUserName, sqlPassword, sqlSourceDB, sqlTimeoutInSec);
            }
        }
        /// <summary>
        /// Integrated-security connection to the master database on the same server, independent of
        /// sqlDatabase.
        /// </summary>
        public static string masterConnectionString
        {
            get
            {
                return DBTools.getSSPIConnectionString(sqlFullServerName, "master", sqlTimeoutInSec);
            }
        }
        public static int pageSize
        {
            get
            {
                // Unlike the other integer settings, parsing goes through Converter.intValue with
                // 25 as the fallback rather than int.Parse.
                return Converter.intValue(
                    read("pageSize", "25"),
                    25);
            }
            set { write("pageSize", value.ToString()); }
        }
        //1.03
        public static string corporateDirName
        {
            get { return read("corporateDirName", "Corporate Directory"); }
            set { write("corporateDirName", value); }
        }
        public static string firstNamePrompt
        {
            get { return read("firstNamePrompt", "First Name"); }
            set { write("firstNamePrompt", value); }
        }
        public static string lastNamePrompt
        {
            get { return read("lastNamePrompt", "Last Name"); }
            set { write("lastNamePrompt", value); }
        }
        public static string filterPrompt
        {
            get { return read("filterPrompt", ""); }
            set { write("filterPrompt", value); }
        }
        public static string filterType
        {
            get { return read("filterType", ""); }
            set { write("filterType", value); }
        }
        public static string cluster1Name
        {
            get { return read("cluster1Name", ""); }
            set { write("cluster1Name", value); }
        }
        public static string cluster1URL
        {
            get { return read("cluster1URL", ""); }
            set { write("cluster1URL", value); }
        }
        public static bool useCrossClusterPrefixing1
        {
            // "on"/"off" format: the getter compares with ==, an ordinal case-sensitive match, so
            // "On", "ON" or "True" all read as false. The setter writes only "on" or "off".
            get { return "on" == read("useCrossClusterPrefixing1", "off"); }
            set { write("useCrossClusterPrefixing1", value ? "on" : "off"); }
        }

        public static bool useCrossClusterPrefixing2
        {
            get { return "on" == read("useCrossClusterPrefixing2", "off"); }
            set { write("useCrossClusterPrefixing2", value ? "on" : "off"); }
        }

        public static bool useCrossClusterPrefixing3
        {
            get { return "on" == read("useCrossClusterPrefixing3", "off"); }
            set { write("useCrossClusterPrefixing3", value ? "on" : "off"); }
        }

        // Show Location
        public static bool showLocationDetails
        {
            get { return "on" == read("showLocationDetails", "off"); }
            set { write("showLocationDetails", value ? "on" : "off"); }
        }

        public static bool usePredictiveDirectory
        {
            // Unlike most "on"/"off" settings, this one defaults to on when nothing is stored.
            get { return "on" == read("usePredictiveDirectory", "on"); }
            set { write("usePredictiveDirectory", value ? "on" : "off"); }
        }

        //Site Code
        public static bool siteCodeIsOU
        {
            // siteCodeIsOU, siteCodeIsCN and siteCodeIsDC are three separate stored values;
            // nothing in this class keeps more than one from being on, and siteCodeIsOU alone
            // defaults to on.
            get { return "on" == read("siteCodeIsOU", "on"); }
            set { write("siteCodeIsOU", value ? "on" : "off"); }
        }

        //Site Code
        public static bool siteCodeIsCN
        {
            get { return "on" == read("siteCodeIsCN", "off"); }
            set { write("siteCodeIsCN", value ? "on" : "off"); }
        }

        //Site Code
        public static bool siteCodeIsDC
        {
            get { return "on" == read("siteCodeIsDC", "off"); }
            set { write("siteCodeIsDC", value ? "on" : "off"); }
        }

        public static int reduceDigits1
        {
            // Defaults to 0; a stored value that is not an integer throws FormatException.
            get { return int.Parse(read("reduceDigits1", "0")); }
            set { write("reduceDigits1", value.ToString()); }
        }

        public static int reduceDigits2
        {
            get { return int.Parse(read("reduceDigits2", "0")); }
            set { write("reduceDigits2", value.ToString()); }
        }

        public static int reduceDigits3
        {
            get { return int.Parse(read("reduceDigits3", "0")); }
            set { write("reduceDigits3", value.ToString()); }
        }

        public static bool showDetailsCardBeforePhotoOnly
        {
            get { return bool.Parse(read("showDetailsCardBeforePhotoOnly", "true")); }
            set { write("showDetailsCardBeforePhotoOnly", value.ToString()); }
        }

        //MiroRio Site Specific Customization
        public static bool miroRioCustomNumberReplace
        {
            get { return "on" == read("miroRioCustomNumberReplace", "off"); }
            set { write("miroRioCustomNumberReplace", value ? "on" : "off"); }
        }

        //MiroRio Site Specific Customization

        public static int miroRioClusterNumber
        {
            // Unlike the other miroRio settings, this is an integer with default 1 and uses
            // int.Parse.
            get { return int.Parse(read("miroRioClusterNumber", "1")); }
            set { write("miroRioClusterNumber", value.ToString()); }
        }

        //MiroRio Site Specific Customization
        public static string miroRioDataSourceToReplace
        {
            get { return read("miroRioDataSourceToReplace", ""); }
            set { write("miroRioDataSourceToReplace", value); }
        }

        public static bool useNonPredSoftKey
        {
            get { return "on" == read("useNonPredSoftKey", "off"); }
            set { write("useNonPredSoftKey", value ? "on" : "off"); }
        }

        public static string predictSoftKeyLabel
        {
            get { return read("predictSoftKeyLabel", "Predict"); }
            set { write("predictSoftKeyLabel", value); }
        }

        public static string nonPredictSoftKeyLabel
        {
            get { return read("nonPredictSoftKeyLabel", "NonPred"); }
            set { write("nonPredictSoftKeyLabel", value); }
        }

        public static bool useSiteSearchSoftKey
        {
            get { return "on" == read("useSiteSearchSoftKey", "off"); }
            set { write("useSiteSearchSoftKey", value ? "on" : "off"); }
        }

        public static string siteSearchSoftKeyLabel
        {
            get { return read("siteSearchSoftKeyLabel", "Sites"); }
            set { write("siteSearchSoftKeyLabel", value); }
        }

        public static string siteSearchMenuItemLabel
        {
            get { return read("siteSearchMenuItemLabel", "Search Sites"); }
            set { write("siteSearchMenuItemLabel", value); }
        }

        public static bool useLocalSoftKey
        {
            get { return "on" == read("useLocalSoftKey", "off"); }
            set { write("useLocalSoftKey", value ? "on" : "off"); }
        }

        public static string localSearchSoftKeyLabel
        {
            get { return read("localSearchSoftKeyLabel", "Local"); }
            set { write("localSearchSoftKeyLabel", value); }
        }

        public static bool useCountrySoftKey
        {
            get { return "on" == read("useCountrySoftKey", "off"); }
            set { write("useCountrySoftKey", value ? "on" : "off"); }
        }

        public static string countrySearchSoftKeyLabel
        {
            get { return read("countrySearchSoftKeyLabel", "Country"); }
            set { write("countrySearchSoftKeyLabel", value); }
        }

        public static string submitSoftKeyLabel
        {
            get { return read("submitSoftKeyLabel", "Submit"); }
            set { write("submitSoftKeyLabel", value); }
        }

        public static bool showLocalMenuItem
        {
            get { return "on" == read("showLocalMenuItem", "off"); }
            set { write("showLocalMenuItem", value ? "on" : "off"); }
        }

        public static bool showSitesMenuItem
        {
            get { return "on" == read("showSitesMenuItem", "off"); }
            set { write("showSitesMenuItem", value ? "on" : "off"); }
        }

        public static bool showCountryMenuItem
        {
            get { return "on" == read("showCountryMenuItem", "off"); }
            set { write("showCountryMenuItem", value ? "on" : "off"); }
        }

        public static bool showPersonalDirectory
        {
            get { return "on" == read("showPersonalDirectory", "off"); }
            set { write("showPersonalDirectory", value ? "on" : "off"); }
        }

        public static bool showDetailsSoftKey
        {
            // Uses the "True"/"False" format with bool.Parse, unlike the "on"/"off" soft-key flags
            // around it.
            get { return bool.Parse(read("showDetailsSoftKey", "true")); }
            set { write("showDetailsSoftKey", value.ToString()); }
        }

        public static string detailsSoftKeyLabel
        {
            get { return read("detailsSoftKeyLabel", "Details"); }
            set { write("detailsSoftKeyLabel", value); }
        }

        //multiCluster
        public static bool multiCluster
        {
            get { return "on" == read("multiCluster", "off"); }
            set { write("multiCluster", value ? "on" : "off"); }
        }

        public static bool callManagerVerCME
        {
            // The call manager version flags are stored independently; more than one can be on at
            // once, and all default to off.
            get { return "on" == read("callManagerVerCME", "off"); }
            set { write("callManagerVerCME", value ? "on" : "off"); }
        }

        public static bool callManagerVer3
        {
            get { return "on" == read("callManagerVer3", "off"); }
            set { write("callManagerVer3", value ? "on" : "off"); }
        }

        public static bool callManagerVer6
        {
            get { return "on" == read("callManagerVer6", "off"); }
            set { write("callManagerVer6", value ? "on" : "off"); }
        }

        public static bool callManagerVer5
        {
            get { return "on" == read("callManagerVer5", "off"); }
            set { write("callManagerVer5", value ? "on" : "off"); }
        }

        public static bool cucm10OrGreater
        {
            get { return "on" == read("cucm10OrGreater", "off"); }
            set { write("cucm10OrGreater", value ? "on" : "off"); }
        }

        public static string cmVersion
        {
            get { return read("cmVersion", ""); }
            set { write("cmVersion", value); }
        }

        public static string predictiveDirectoryMessage
        {
            get { return read("predictiveDirectoryMessage", "Enter the Last or First Name using the Keypad."); }
            set { write("predictiveDirectoryMessage", value); }
        }

        public static string predictiveDirectoryFooterMessage
        {
            get { return read("predictiveDirectoryFooterMessage", "Predictive mode.  Wait for feedback between digits."); }
            set { write("predictiveDirectoryFooterMessage", value); }
        }

        public static string callManagerAddress
        {
            get { return read("callManagerAddress", ""); }
            set { write("callManagerAddress", value); }
        }

        public static string[] axlCallManagers
        {
            // Returns either an empty array, when callManagerAddress is the empty string, or a
            // one-element array holding that address. callManagerAddress is read from the registry
            // twice, once for the test and once for the Add.
            get
            {
                ArrayList axlCallManagers = new ArrayList();
                if (callManagerAddress != "")
                {
                    axlCallManagers.Add(callManagerAddress);
                }
                return (string[])axlCallManagers.ToArray(typeof(string));
            }
        }

        public static string cmAdminUser
        {
            get { return read("cmAdminUser", "administrator"); }
            set { write("cmAdminUser", value); }
        }

        public static string cmAdminPassword
        {
            get { return read("cmAdminPassword", ""); }
            set { write("cmAdminPassword", value); }
        }

        public static string dataSourceType
        {
            // The stored value is checked only on read: the setter accepts any string, so writing
            // "oracle" succeeds, and every later read of dataSourceType throws until a known value
            // is written.
            get
            {
                string ret = read("dataSourceType", DATASOURCE_TYPE_AD);

                // Comparisons are exact and case-sensitive against the three DATASOURCE_TYPE_
                // strings; "ActiveDirectory" would throw.
                if (DATASOURCE_TYPE_SQL != ret && DATASOURCE_TYPE_AD != ret && DATASOURCE_TYPE_DC != ret)
                {
                    throw new Exception("Unknown data source type");
                }

                return ret;
            }
            set { write("dataSourceType", value); }
        }
        /// <summary>
        /// These strings are also what gets stored in the registry, so changing one makes earlier
        /// stored values fail the check in dataSourceType.
        /// </summary>
        public static string DATASOURCE_TYPE_SQL = "sqlServer";
        public static string DATASOURCE_TYPE_AD = "activeDirectory";
        public static string DATASOURCE_TYPE_DC = "ciscoDirectory";
        public static string sqlTableViewName
        {
            get { return read("sqlTableViewName", ""); }
            set { write("sqlTableViewName", value); }
        }
        public static string idColumn
        {
            get { return read("idColumn", ""); }
            set { write("idColumn", value); }
        }
        public static string firstNameColumn
        {
            get { return read("firstNameColumn", ""); }
            set { write("firstNameColumn", value); }
        }
        public static string lastNameColumn
        {
            get { return read("lastNameColumn", ""); }
            set { write("lastNameColumn", value); }
        }
        // 1.05
        public static string plusReplacement
        {
            get { return read("plusReplacement", "011"); }
            set { write("plusReplacement", value); }
        }
        /// <summary>
        /// The constant is the registry value name for the office phone column, exposed so other
        /// code can refer to the same setting name; the mobile and other phone constants below work
        /// the same way.
        /// </summary>
        public const string OFFICE_PHONE_LOGICAL_NAME = "officePhoneColumn";
        public static string officePhoneColumn
        {
            get { return read(OFFICE_PHONE_LOGICAL_NAME, "telephoneNumber"); }
            set { write(OFFICE_PHONE_LOGICAL_NAME, value); }
        }
        public static string officePhoneTransformPattern
        {
            get { return read("officePhoneTransformPattern", ""); }
            set { write("officePhoneTransformPattern", value); }
        }
        public static string officePhoneLabel
        {
            get { return read("officePhoneLabel", "Office"); }
            set { write("officePhoneLabel", value); }
        }
        public const string MOBILE_PHONE_LOGICAL_NAME = "mobilePhoneColumn";
        public static string mobilePhoneColumn
        {
            get { return read(MOBILE_PHONE_LOGICAL_NAME, "mobile"); }
            set { write(MOBILE_PHONE_LOGICAL_NAME, value); }
        }

        public static string mobilePhoneTransformPattern
        {
            get { return read("mobilePhoneTransformPattern", ""); }
            set { write("mobilePhoneTransformPattern", value); }
        }

        public static string mobilePhoneLabel
        {
            get { return read("mobilePhoneLabel", "Mobile"); }
            set { write("mobilePhoneLabel", value); }
        }

        public const string OTHER_PHONE_LOGICAL_NAME = "otherPhoneColumn";
        public static string otherPhoneColumn
        {
            get { return read(OTHER_PHONE_LOGICAL_NAME, "homePhone"); }
            set { write(OTHER_PHONE_LOGICAL_NAME, value); }
        }

        public static string otherPhoneTransformPattern
        {
            get { return read("otherPhoneTransformPattern", ""); }
            set { write("otherPhoneTransformPattern", value); }
        }

        public static string otherPhoneLabel
        {
            get { return read("otherPhoneLabel", "Home"); }
            set { write("otherPhoneLabel", value); }
        }
        public static string filterColumn
        {
            get { return read("filterColumn", ""); }
            set { write("filterColumn", value); }
        }
        public static string adDomainName
        {
            get { return read("adDomainName", ""); }
            set { write("adDomainName", value); }
        }
        public static string adServerAddress
        {
            get { return read("adServerAddress", ""); }
            set { write("adServerAddress", value); }
        }

        public static string adUserName
        {
            get { return read("adUserName", ""); }
            set { write("adUserName", value); }
        }

        public static string adUserPassword
        {
            get { return read("adUserPassword", ""); }
            set { write("adUserPassword", value); }
        }

        public static SITE_TYPE siteType
        {
            get
            {
                // The enum is stored as its integer value, as the setter's int cast shows.
                string siteType = read("siteType", "0");
                try
                {
                    // The cast does not check membership: a stored "7" becomes (SITE_TYPE)7
                    // whether or not a member has that value. Only text that int.Parse rejects,
                    // such as "abc" or "", falls back to NO_TENANT.
                    return (SITE_TYPE)int.Parse(siteType);
                }
                catch
                {
                    return SITE_TYPE.NO_TENANT;
                }
            }
            set { write("siteType", ((int)value).ToString()); }
        }
        public static int refreshCMDataHours
        {
            get { return int.Parse(read("refreshCMDataHours", "12")); }
            set { write("refreshCMDataHours", value.ToString()); }
        }
        /// <summary>
        /// Stored with DateTime.ToString and read back with DateTime.Parse, both using the current
        /// culture. Text that does not parse yields DateTime.MinValue, which is earlier than any
        /// real refresh time.
        /// </summary>
        public static DateTime lastRefreshCMData
        {
            get
            {
                DateTime ret;
                try
                {
                    ret = DateTime.MinValue;
                    // With no stored value, the default is MinValue formatted as text and then
                    // parsed back, so the missing case passes through Parse as well; the catch
                    // covers a parse failure.
                    ret = DateTime.Parse(read("lastRefreshCMData", ret.ToString()));
                }
                catch
                {
                    ret = DateTime.MinValue;
                }
                return ret;
            }
            set { write("lastRefreshCMData", value.ToString()); }
        }
        public static int refreshUsersHours
        {
            get { return int.Parse(read("refreshUsersHours", "12")); }
            set { write("refreshUsersHours", value.ToString()); }
        }
        /// <summary>
        /// Same storage and MinValue fallback as lastRefreshCMData, under its own value name.
        /// </summary>
        public static DateTime lastRefreshUsers
        {
            get
            {
                DateTime ret;
                try
                {
                    ret = DateTime.MinValue;
                    ret = DateTime.Parse(read("lastRefreshUsers", ret.ToString()));
                }
                catch
                {
                    ret = DateTime.MinValue;
                }
                return ret;
            }
            set { write("lastRefreshUsers", value.ToString()); }
        }

        /// <summary>
        /// Static field initializer: NetTools.getHostIP runs once, when the class is first used,
        /// and the result is never refreshed. If that call throws, the type initializer fails and
        /// the whole class becomes unusable.
        /// </summary>
        public static string localIP = NetTools.getHostIP();

        /// <summary>
        /// -1 means not yet counted; numberOfPhones replaces it with the count on first access.
        /// Being internal, it can be reset to -1 elsewhere in the assembly to force a recount.
        /// </summary>
        internal static int numberOfPhones_ = -1;

        /// <summary>
        /// Null until localMACs first runs; then holds the array returned by NetTools.getLocalMACs.
        /// </summary>
        private static string[] localMACs_ = null;

        /// <summary>
        /// Cache behind callManagerIds, filled on first access. Because it is public, setting it
        /// back to null makes the next access reload from the CUCMSiteDetails table.
        /// </summary>
        public static Guid[] callManagerIds_ = null;
        /// <summary>
        /// Gets the first call manager Id. If there are none, returns Guid.Empty
        /// </summary>
        public static Guid callManagerId
        {
            get
            {
                // Reading callManagerIds loads the table on first use, so this getter can hit the
                // database.
                if (callManagerIds.Length > 0)
                {
                    return callManagerIds[0];
                }

                return Guid.Empty;
            }
        }

        // 1.08.03:  Timeout for SQL connection
        public static int sqlTimeoutInSec
        {
            // Shared by all four connection string properties; int.Parse throws on a non-numeric
            // stored value.
            get { return int.Parse(read("sqlTimeoutInSec", "180")); }
            set { write("sqlTimeoutInSec", value.ToString()); }
        }
        #endregion



        #region public methods

        /// <summary>
        /// Every registry read and write in this class gets its path from here, so the Wow6432Node
        /// choice applies to all settings at once. When Win32Utility.isWow6432 returns true the
        /// Wow6432Node path is used, otherwise the plain path.
        /// </summary>
        public static string getApplicationRegistryKeyString()
        {
            if (Win32Utility.isWow6432())
                return APPLICATION_REGISTRY_KEY_WOW6432;
            return APPLICATION_REGISTRY_KEY;
        }

        public static string[] localMACs
        {
            // Loaded once and cached. When the first lookup returns an empty array the getter
            // throws, naming a missing network as the likely cause.
            get
            {
                if (localMACs_ == null)
                {
                    localMACs_ = NetTools.getLocalMACs();
                    if (localMACs_.Length == 0)
                        throw new Exception("Unable to get local MAC. Are you sure you have network installed?");
                }
                return localMACs_;
            }
        }

        public static Guid[] callManagerIds 
        {
            // The id list is built from every row of CUCMSiteDetailsDb.get on first access and
            // then cached in callManagerIds_. A table with no rows caches an empty array, so later
            // calls return it without querying again.
            get
            {
                ArrayList callManagerIds = new ArrayList();
                if (callManagerIds_ == null)
                {
                    foreach(App_Galmetra.DataModel.CUCMSiteDetailsDs.CUCMSiteDetailsRow row in 
                        CUCMSiteDetailsDb.get()
                    )
                    {
                        callManagerIds.Add(row.cmid);
                    }
                    // ToArray with typeof(Guid) needs every added cmid to be a Guid; otherwise the
                    // cast to Guid[] fails.
                    callManagerIds_ = (Guid[])callManagerIds.ToArray(typeof(Guid));
                }
                return callManagerIds_;
            }
        }
        #endregion

        public static int numberOfPhones
        {
            // The count is computed once with a scalar query over the Device table and cached in
            // numberOfPhones_; later changes to the table are not seen until that field is reset
            // to -1.
            get
            {
                if (numberOfPhones_ == -1)
                {
                    numberOfPhones_ = DBTools.executeScalar(connectionString,
                            @"select count(*) from Device where name like 'sep00%'"
                    );
                }
                return numberOfPhones_;
            }
        }

        // 1.08.03
        private static Logger logger_ = null;
        public static Logger logger
        {
            // Created lazily so the severity comes from the registry. The null check relies on
            // siteLogSeverity calling read, and read only logs when logger_ is already set;
            // otherwise building the logger would re-enter this getter with no end.
            get 
            {
                if (logger_ == null)
                    logger_ = LogUtils.createLogger(APPLICATION_NAME, null, null, siteLogSeverity);
                return logger_;
            }
            // The assigned value is not used: any assignment rebuilds the logger with the severity
            // currently stored, which makes a changed siteLogSeverity take effect.
            set 
            {
                logger_ = LogUtils.createLogger(APPLICATION_NAME, null, null, siteLogSeverity);
            }
        }
        public static LogSeverity siteLogSeverity
        {
            // Matches the stored text exactly, including case; "debug" or any unknown text gives
            // Error. With no stored value, the default is LogSeverity.Error.ToString(), which is
            // "Error" and maps to Error.
            get
            {
                switch (read("siteLogSeverity", LogSeverity.Error.ToString()))
                {
                    case "Debug":
                        return LogSeverity.Debug;
                    case "Info":
                        return LogSeverity.Info;
                    case "Status":
                        return LogSeverity.Status;
                    case "Warning":
                        return LogSeverity.Warning;
                    case "Error":
                        return LogSeverity.Error;
                    case "Critical":
                        return LogSeverity.Critical;
                    case "Fatal":
                        return LogSeverity.Fatal;
                    default:
                        return LogSeverity.Error;
                }
            }
            // Stores the enum name, so the value round-trips through the switch above.
            set { write("siteLogSeverity", value.ToString()); }
        }

        #region Methods that read and write from the local registry

        /// <summary>
        /// Opens the application key with CreateSubKey, which creates it if missing, writes one
        /// string value and closes the key. It needs write access to HKEY_LOCAL_MACHINE, and errors
        /// reach the caller.
        /// </summary>
        private static void write(string parameter, string val)
        {
            RegistryKey regKey = Registry.LocalMachine.CreateSubKey(getApplicationRegistryKeyString());
            regKey.SetValue(parameter, val);
            regKey.Close();
        }

        /// <summary>
        /// Returns the stored value's ToString, or defaultValue when the value is missing. Values
        /// of any registry type become strings here, and each call opens and closes the key, so
        /// reading a property twice means two registry accesses.
        /// </summary>
        private static string read(string parameter, string defaultValue)
        {
            // Reading setting
            RegistryKey regKey = Registry.LocalMachine.CreateSubKey(getApplicationRegistryKeyString());
            // CreateSubKey, used on the line above, opens the key for writing, so even a read
            // needs rights to create or write the key under HKEY_LOCAL_MACHINE.
            object regVal = regKey.GetValue(parameter);
            regKey.Close();

            if (regVal != null)
                return regVal.ToString();

            // Checks the field, not the logger property. A missing value read while the logger is
            // being built (siteLogSeverity) must not create a logger, which would recurse; such
            // misses are not logged.
            if (logger_ != null)
                logger.LogWarning(  "Configuration.read(): Could not read registry string " +
                                    parameter +
                                    " Returning default value " +
                                    defaultValue
                );

            return defaultValue;
        }
        /// <summary>
        /// Encrypts with a fixed key string shared with DecryptPass; both must use the same string
        /// for stored values to come back.
        /// </summary>
        public static string EncryptPass(string pass)
        {
            return Encrypt(pass, "<ENCRYPTION-KEY>");
        }

        public static string DecryptPass(string pass)
        {
            return Decrypt(pass, "<ENCRYPTION-KEY>");
        }

        /// <summary>
        /// Produces Base64 text: the input as UTF-8 bytes, encrypted with DES in CryptoStream write
        /// mode into a MemoryStream. The key is the UTF-8 bytes of the first eight characters of
        /// strEncrKey, and the IV is the fixed array below, the same one Decrypt uses.
        /// </summary>
        private static string Encrypt(string strText, string strEncrKey)
        {
            byte[] byKey = { };
            byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

            try
            {
                // DES needs an 8-byte key. A key string shorter than eight characters makes
                // Substring throw, and non-ASCII characters give more than eight bytes, which the
                // encryptor rejects; either way the catch returns an empty string.
                byKey = System.Text.Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputByteArray = Encoding.UTF8.GetBytes(strText);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, IV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock pads and writes the last block; without it ms would be missing
                // its final bytes and Decrypt would fail.
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch (Exception e)
            {
                // Any failure, including a null strText, returns the empty string instead of
                // throwing, so callers cannot tell an encryption failure from an empty result.
                e.ToString();
                return "";
            }
        }

        /// <summary>
        /// Reverses Encrypt: Base64 decode, DES decrypt with the same key bytes and IV, then UTF-8
        /// decode. Text that is not valid Base64, or ciphertext made with another key, throws
        /// inside the try and returns the empty string.
        /// </summary>
        private static string Decrypt(string strText, string strEncrKey)
        {
            byte[] byKey = { };
            byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
            byte[] inputByteArray;

            try
            {
                byKey = System.Text.Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                inputByteArray = Convert.FromBase64String(strText);
                MemoryStream ms = new MemoryStream();
                // The decryptor also writes into the MemoryStream, so ms holds the plaintext bytes
                // once FlushFinalBlock has removed the padding.
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(byKey, IV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                System.Text.Encoding encoding = System.Text.Encoding.UTF8;
                return encoding.GetString(ms.ToArray());
            }
            catch (Exception e)
            {
                e.ToString();
                return "";
            }
        }

        /// <summary>
        /// Same key handling as write, but stores the output of EncryptPass. If encryption fails,
        /// that output is the empty string, and it is stored as is.
        /// </summary>
        private static void writeEncrypted(string parameter, string val)
        {
            String encVal = EncryptPass(val);

            RegistryKey regKey = Registry.LocalMachine.CreateSubKey(getApplicationRegistryKeyString());
            regKey.SetValue(parameter, encVal);
            regKey.Close();
        }

        /// <summary>
        /// The default is returned only when the value is missing; a stored value always goes
        /// through DecryptPass, which yields empty on any decryption error.
        /// </summary>
        private static string readEncrypted(string parameter, string defaultValue)
        {
            RegistryKey regKey = Registry.LocalMachine.CreateSubKey(getApplicationRegistryKeyString());
            object encVal = regKey.GetValue(parameter);
            regKey.Close();
            if (encVal != null)
                return DecryptPass(encVal.ToString());
            return defaultValue;
        }
        #endregion
    }
}
