/*
 * Supplies the evaluation license template for its application: the common ID, date, empty
 * customer name and evaluation type, plus maintenance fields with an empty contract, a start of
 * today and an end equal to the 30-day expiration.
 */
using System;

namespace Shared.Licensing
{
	/// <summary>
	/// Summary description for CallAccountingLicense.
	/// </summary>
	public class CallAccountingLicense
	{
		#region Static methods
		
		public const string applicationName = "CallAccounting";

		/// <summary>
		/// Each read makes a new License, so all dates are relative to the read; read on 1 March,
		/// maintenance starts 1 March, and both the expiration and the maintenance end are 31
		/// March.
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
							    new XMLParameter("Maintenance contract", ApplicationLicenses.PARAMETER_MAINTENANCE_CONTRACT, ""),
							    new XMLParameter("Maintenance start date", ApplicationLicenses.PARAMETER_MAINTENANCE_START_DATE, DateTime.Now.ToShortDateString()),
							    new XMLParameter("Maintenance end date", ApplicationLicenses.PARAMETER_MAINTENANCE_END_DATE, DateTime.Now.AddDays(30).ToShortDateString())
						    }
					);
			}
		}
		
		#endregion
	}
}
