/*
 * Declares a DataSet with one TenantSiteMap table. Each row pairs an int tenantFk, the type of
 * Tenant's id, with a Guid siteFk.
 */
using System;
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Typed DataSet of the TenantSiteMap table.
	/// </summary>
	public class TenantSiteMapDs : DataSet
	{
		public TenantSiteMapDs()
		{
			// Adds this instance's own table, made by the initializer.
			Tables.Add(TenantSiteMap);
		}

		public TenantSiteMapDataTable TenantSiteMap { get; } = new TenantSiteMapDataTable();

		public class TenantSiteMapDataTable : TypedTable<TenantSiteMapRow>
		{
			public TenantSiteMapDataTable() : base("TenantSiteMap", builder => new TenantSiteMapRow(builder),
				"tenantFk", typeof(int),
				"siteFk", typeof(Guid))
			{
			}
		}

		public class TenantSiteMapRow : TypedRow
		{
			internal TenantSiteMapRow(DataRowBuilder builder) : base(builder)
			{
			}

			public int tenantFk { get { return get<int>("tenantFk"); } }
			public Guid siteFk { get { return get<Guid>("siteFk"); } }
		}
	}
}
