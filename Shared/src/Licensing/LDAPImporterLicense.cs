/*
 * Each read builds a fresh License under applicationName with a new GUID, the current time, an
 * empty customer name and a source server count of 1. The public parameter name lets callers look
 * that count up.
 */
namespace Shared.Licensing
{
	/// <summary>
	/// Summary description for License.
	/// </summary>
	public class LdapImporterLicense
	{
		public const string applicationName = "LdapImporter";

		public const string PARAMETER_NAME_SOURCE_SERVER_COUNT = "sourceServersCount";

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
						new XMLParameter("Source Servers Count",PARAMETER_NAME_SOURCE_SERVER_COUNT,"1")
					});
			}
		}
	}
}
