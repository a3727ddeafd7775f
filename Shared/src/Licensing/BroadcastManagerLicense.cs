/*
 * Supplies the evaluation license template for its application, with parameters of its own: a
 * ports count of 1 and a devices type taken from two constant values, defaulting to IP telephony.
 * Like the other templates, it is rebuilt on each read, with a fresh ID, the current date and a
 * 30-day expiration. It also carries a maximum release date 30 days ahead, keyed by a literal name
 * instead of an ApplicationLicenses constant.
 */
namespace Shared.Licensing
{
	/// <summary>
	/// Summary description for BroadcastManagerLicense.
	/// </summary>
	public class BroadcastManagerLicense
	{
		#region Static methods
		
		public const string applicationName = "Broadcast Manager";
		public const string PARAMETER_NAME_PORTS_COUNT = "portsCount";
		/// <summary>
		/// The template sets this to one of the two values declared below.
		/// </summary>
		public const string PARAMETER_NAME_DEVICES_TYPE = "devicesType";
		public const string PARAMETER_VALUE_DEVICES_TYPE_IP_TELEPHONY = "IP Telephony";
		public const string PARAMETER_VALUE_DEVICES_TYPE_MODEMS = "Modems";
		
		public static License license
		{
			get
			{
				return new License
					(
                        applicationName,
                        new XMLParameter[]
						   {
							   new XMLParameter("License ID", ApplicationLicenses.PARAMETER_NAME_LICENSE_ID, System.Guid.NewGuid().ToString()),
							   new XMLParameter("Date", ApplicationLicenses.PARAMETER_NAME_DATE, System.DateTime.Now.ToString()),
							   new XMLParameter("Customer name", ApplicationLicenses.PARAMETER_NAME_CUSTOMER_NAME, ""),
							   new XMLParameter("Type", ApplicationLicenses.PARAMETER_NAME_TYPE, ApplicationLicenses.PARAMETER_VALUE_TYPE_EVALUATION),
							   new XMLParameter("Expiration date", ApplicationLicenses.PARAMETER_NAME_EXPIRATION_DATE, System.DateTime.Now.AddDays(30).ToShortDateString()),
							   new XMLParameter("Ports count", PARAMETER_NAME_PORTS_COUNT, "1"),
							   new XMLParameter("Devices Type", PARAMETER_NAME_DEVICES_TYPE, PARAMETER_VALUE_DEVICES_TYPE_IP_TELEPHONY),
							   new XMLParameter("Major Application Version", ApplicationLicenses.PARAMETER_MAJOR_APPLICATION_VERSION, "1"),
							   new XMLParameter("Max Application Release Date", "maxApplicationReleaseDate", System.DateTime.Now.AddDays(30).ToShortDateString())
						   }
					);
			}
		}
		#endregion
	}
}
