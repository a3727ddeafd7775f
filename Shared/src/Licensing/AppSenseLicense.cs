/*
 * Supplies a minimal evaluation license template for its application: ID, date, empty customer
 * name, evaluation type, an expiration 30 days from the read, and a phone count of 100.
 */
using System;

namespace Shared.Licensing
{
	/// <summary>
	/// Summary description for AppSenseLicense.
	/// </summary>
	public class AppSenseLicense
	{
		#region Static methods
		
		public const string applicationName = "App-Sense";

		/// <summary>
		/// Rebuilt on each read, so the expiration moves with the clock: read on 1 March, it gives
		/// 31 March.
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
							   new XMLParameter("Phones count", ApplicationLicenses.PARAMETER_NAME_PHONES_COUNT, "100")
						   }
					);
			}
		}
		#endregion
	}
}
