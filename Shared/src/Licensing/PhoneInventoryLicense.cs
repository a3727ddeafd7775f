/*
 * Each read builds a fresh evaluation License under applicationName: a new GUID as the license ID,
 * the current time, an empty customer name, an expiry 30 days ahead, a phone count of 100000 and
 * an empty maintenance contract. Maintenance runs from today to 30 days ahead, with major version
 * 1. Dates use the current culture's format.
 */
namespace Shared.Licensing
{
	/// <summary>
	/// Summary description for License.
	/// </summary>
	public class PhoneInventoryLicense
	{
		public const string applicationName = "SA-Phone Inventory";
		public static License license
		{
			get
			{
				return new License(
					applicationName,
					new XMLParameter[]
					{
						new XMLParameter("License ID","licenseID", System.Guid.NewGuid().ToString()),
						new XMLParameter("Date","date", System.DateTime.Now.ToString()),
						new XMLParameter("Customer name","customerName",""),
						new XMLParameter("Type","Type","Evaluation"),
						new XMLParameter("Expiration date","expirationDate",System.DateTime.Now.AddDays(30).ToShortDateString()),
						new XMLParameter("Phones count","phoneCount","100000"),
						new XMLParameter("Maintenance contract","maintenanceContract",""),
						new XMLParameter("Maintenance start date","maintenanceStartDate",System.DateTime.Now.ToShortDateString()),
						new XMLParameter("Maintenance end date","maintenanceEndDate",System.DateTime.Now.AddDays(30).ToShortDateString()),
						new XMLParameter("Major Application Version","majorApplicationVersion","1")
					});
			}
		}
	}
}
