using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using App_Galmetra;
using Shared.DB;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The import of phones, device pools, calling search spaces and users from the CallManager
	/// stand-in (cluster 1, started and registered by start-site), run as the site runs it.
	/// </summary>
	public class CallManagerImportTests : IDisposable
	{
		// The stand-in answers from this file, as start-site copied it.
		static readonly string data = Path.Combine(Site.Root, ".run/callmanager/data.sql");
		readonly string dataSourceType = Configuration.dataSourceType;
		readonly int refreshCMDataHours = Configuration.refreshCMDataHours, refreshUsersHours = Configuration.refreshUsersHours;

		public CallManagerImportTests()
		{
			// Users come from CallManager; the site starts no import of its own meanwhile.
			Configuration.dataSourceType = Configuration.DATASOURCE_TYPE_DC;
			Configuration.refreshCMDataHours = 1000;
			Configuration.refreshUsersHours = 1000;
			Utils.refreshCMData(true, false);
			Utils.refreshUsers(true, false);
		}

		public void Dispose()
		{
			Configuration.dataSourceType = dataSourceType;
			Configuration.refreshCMDataHours = refreshCMDataHours;
			Configuration.refreshUsersHours = refreshUsersHours;
		}

		// CallManager's users (the LDAP import fills the table too, with its own data source).
		const string users = "select sn from LdapUsers where dataSource_guid = @none order by sn";
		static SqlParameter none { get { return new SqlParameter("@none", Guid.Empty); } }

		static string[] column(string sql, params SqlParameter[] parameters)
		{
			return DBTools.getDataTable(Configuration.connectionString, sql, parameters).Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray();
		}

		[Fact]
		public void RefreshFillsTheTablesFromCallManager()
		{
			// Phones of every model and the device profile (the extra "16" page), with their pool and search space.
			Assert.Equal(new[] { "SEP001122334455", "SEP00AABBCCDD01", "SEP00AABBCCDD02", "SEP00AABBCCDD0E", "SEP00AABBCCDD0F", "SEPA0B1C2D3E4F5", "UDP_jsmith" }, column("select name from Device order by name"));
			Assert.Equal(new[] { "30016" }, column("select model from Device where name = @name", new SqlParameter("@name", "SEPA0B1C2D3E4F5")));
			Assert.Equal(new[] { "DP_London" }, column("select p.name from Device d join DevicePool p on p.pkid = d.devicePoolFk where d.name = @name", new SqlParameter("@name", "SEP001122334455")));
			Assert.Equal(new[] { "CSS_Internal" }, column("select c.name from Device d join CallingSearchSpace c on c.pkid = d.callingSearchSpaceFk where d.name = @name", new SqlParameter("@name", "SEP001122334455")));
			Assert.Equal(3, column("select name from DevicePool").Length);
			Assert.Equal(3, column("select name from CallingSearchSpace").Length);
			// Users with a number, the one with only a mobile too; Lucy Brown has none and is left out.
			Assert.Equal(new[] { "Dupont", "Jones", "Smith", "Weber" }, column(users, none));
			Assert.Equal(new[] { "SEP001122334455", "UDP_jsmith" }, column("select d.name from EndUserDeviceMap m join Device d on d.pkid = m.fkDevice join LdapUsers u on u.user_guid = m.fkEndUser where u.sn = @sn order by d.name", new SqlParameter("@sn", "Smith")));
		}

		[Fact]
		public void NextRefreshDeletesWhatCallManagerNoLongerHas()
		{
			string original = File.ReadAllText(data);
			try
			{
				// Pierre Dupont and his phone go (with their device maps); Anna Weber loses her only number.
				File.WriteAllLines(data, original.Split('\n').Where(l => !l.Contains("0000000000c3") && !l.Contains("a0000000-0000-4000-8000-000000000003")).Select(l => l.Replace("'+33 6 12 34 56 78'", "''")));
				Utils.refreshCMData(true, false);
				Utils.refreshUsers(true, false);
				Assert.Equal(new[] { "Jones", "Smith" }, column(users, none));
				Assert.Empty(column("select name from Device where name = @name", new SqlParameter("@name", "SEP00AABBCCDD02")));
				Assert.Empty(column("select pkid from EndUserDeviceMap where fkDevice = @pkid", new SqlParameter("@pkid", new Guid("a0000000-0000-4000-8000-000000000003"))));
			}
			finally
			{
				File.WriteAllText(data, original);
			}
		}
	}
}
