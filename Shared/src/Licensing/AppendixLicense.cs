/*
 * Supplies the evaluation license template for its application through a property that builds a
 * new License on each read. Beyond the common ID, date, customer and 30-day expiration fields, it
 * carries empty MAC address and identification fields, LDAP and cluster counts of 1, maintenance
 * dates spanning the same 30 days, and major version 1. ApplicationLicenses finds it by the
 * applicationName constant.
 */
using System;

namespace Shared.Licensing
{
	/// <summary>
	/// Summary description for AppendixLicense.
	/// </summary>
	public class AppendixLicense
	{
		#region Static methods
		
		public const string applicationName = "App-Galmetra";

		/// <summary>
		/// The applicationName passed first is what ApplicationLicenses.getNewLicense compares
		/// against, so changing the constant changes which name finds this template.
		/// </summary>
		public static License license
		{
			get
			{
				return new License
					(
                        applicationName,
                        new XMLParameter[]
						   {
							   new XMLParameter("License ID", ApplicationLicenses.PARAMETER_NAME_LICENSE_ID, Guid.NewGuid().ToString()),
							   new XMLParameter("Date", ApplicationLicenses.PARAMETER_NAME_DATE, DateTime.Now.ToString()),
							   new XMLParameter("Customer name", ApplicationLicenses.PARAMETER_NAME_CUSTOMER_NAME, ""),
							   new XMLParameter("Type", ApplicationLicenses.PARAMETER_NAME_TYPE, ApplicationLicenses.PARAMETER_VALUE_TYPE_EVALUATION),
							   new XMLParameter("Expiration date", ApplicationLicenses.PARAMETER_NAME_EXPIRATION_DATE, DateTime.Now.AddDays(30).ToShortDateString()),
							   new XMLParameter("MAC Address", ApplicationLicenses.PARAMETER_MAC_ADDRESS, ""),
							   new XMLParameter("Call Manager ID", ApplicationLicenses.PARAMETER_CALL_MANAGER_ID, ""),
							   new XMLParameter("LDAP count", ApplicationLicenses.PARAMETER_NAME_LDAP_COUNT, "1"),
							   new XMLParameter("Cluster count", ApplicationLicenses.PARAMETER_NAME_CLUSTER_COUNT, "1"),
							   new XMLParameter("Maintenance contract", ApplicationLicenses.PARAMETER_MAINTENANCE_CONTRACT, ""),
							   new XMLParameter("Maintenance start date", ApplicationLicenses.PARAMETER_MAINTENANCE_START_DATE, DateTime.Now.ToShortDateString()),
							   new XMLParameter("Maintenance end date", ApplicationLicenses.PARAMETER_MAINTENANCE_END_DATE, DateTime.Now.AddDays(30).ToShortDateString()),
							   new XMLParameter("Major Application Version", ApplicationLicenses.PARAMETER_MAJOR_APPLICATION_VERSION, "1")
						   }
					);
			}
		}
		
		#endregion
	}
}
