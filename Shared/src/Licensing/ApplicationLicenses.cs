/*
 * Central registry of the per-application license templates and the parameter keys they share. The
 * private allLicenses property builds every template anew on each access. getNewLicense walks it
 * to match an application name, and licenseDefined and getParameterDefault build on that lookup,
 * while getLicenseFromPath loads a saved license from a directory. The constants are the XML
 * parameter names and Type values that the templates write and License reads back, so renaming one
 * stops files written under the old name from matching.
 */
using System;
using System.Collections;
using System.IO;
using Shared;
using Shared.IO;

namespace Shared.Licensing
{
	/// <summary>
	/// Summary description for ApplicationLicenses.
	/// </summary>
	public class ApplicationLicenses
	{
		#region Constants

		public const string PARAMETER_NAME_LICENSE_ID = "licenseID";
		public const string PARAMETER_NAME_DATE = "date";
		public const string PARAMETER_NAME_CUSTOMER_NAME = "customerName";
		public const string PARAMETER_NAME_TYPE = "Type";
		public const string PARAMETER_VALUE_TYPE_PRODUCTION = "Production";
		public const string PARAMETER_VALUE_TYPE_PROD_REG_ACT = "Production Requiring Activation";
		public const string PARAMETER_VALUE_TYPE_EVALUATION = "Evaluation";
		public const string PARAMETER_NAME_EXPIRATION_DATE = "expirationDate";
		public const string PARAMETER_NAME_PHONES_COUNT = "phoneCount";
		public const string PARAMETER_NAME_LDAP_COUNT = "ldapCount";
		public const string PARAMETER_NAME_CLUSTER_COUNT = "clusterCount";
		public const string PARAMETER_MAC_ADDRESS = "macAddress";
		public const string PARAMETER_CALL_MANAGER_ID = "callManagerID";
		public const string PARAMETER_MAINTENANCE_CONTRACT = "maintenanceContract";
		public const string PARAMETER_MAINTENANCE_START_DATE = "maintenanceStartDate";
		public const string PARAMETER_MAINTENANCE_END_DATE = "maintenanceEndDate";
		public const string PARAMETER_MAJOR_APPLICATION_VERSION = "majorApplicationVersion";
		/// <summary>
		/// Looked for first by getLicenseFromPath, before the per-application file.
		/// </summary>
		public const string LICENSE_FILE_NAME = "MeldaLor.license";

		#endregion

		#region Static methods
		
		/// <summary>
		/// Names come out in the order allLicenses lists them.
		/// </summary>
		public static string[] getApplicationNames()
		{
			ArrayList applicationNames = new ArrayList();
			foreach (License xmlLicense in allLicenses)
			{
				applicationNames.Add(xmlLicense.applicationName);
			}
			return (string[])applicationNames.ToArray(typeof(string));
		}

		/// <summary>
		/// Every access calls all ten template getters, so each access yields new IDs and current
		/// dates.
		/// </summary>
		private static License[] allLicenses
		{
			get
			{
				return new License[] {
										 AnnounceLicense.license,
										 ErsLicense.license,
										 AppendixLicense.license,
										 LdapImporterLicense.license,
										 AppSenseLicense.license,
				                         DndLicense.license,
				                         BroadcastManagerLicense.license,
				                         CallAccountingLicense.license,
				                         SAInformLicense.license,
										 PhoneInventoryLicense.license
									 };
			}
		}

		public static License getNewLicense(string applicationName)
		{
			// Exact, case-sensitive match on the name; a name with no template ends in
			// UnknownLicenseException.
			for (int i=0; i<allLicenses.Length; i++)
			{
				License license = allLicenses[i];
				if (license.applicationName == applicationName)
				{
					return license;
				}
			}
			throw new UnknownLicenseException("License for "+applicationName+" is not defined.");
		}

		/// <summary>
		/// Any exception from the lookup counts as not defined.
		/// </summary>
		public static bool licenseDefined(string applicationName)
		{
			try
			{
				getNewLicense(applicationName);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the shared-name file if it exists, else &lt;applicationName&gt;.license, else
		/// null; the loaded license's own application name is not compared here, License.check does
		/// that.
		/// </summary>
		public static License getLicenseFromPath(string path, string applicationName)
		{
			string licenceFilePath = Path.Combine(path, LICENSE_FILE_NAME);
			if (File.Exists(licenceFilePath))
			{
				return License.readXmlAsLicense(FileUtils.readFile(licenceFilePath));
			}
			else
			{
				licenceFilePath = Path.Combine(path, applicationName+".license");
				if (File.Exists(licenceFilePath))
				{
					return License.readXmlAsLicense(FileUtils.readFile(licenceFilePath));
				}
			}
			return null;
		}

		/// <summary>
		/// Defaults come from a freshly built template, so date-based defaults reflect the moment
		/// of this call.
		/// </summary>
		public static string getParameterDefault(string applicationName, string parameterName)
		{
			return getNewLicense(applicationName).xmlParameters[parameterName].value;
		}

		#endregion
	}
}
