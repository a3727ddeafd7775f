/*
 * Declares a DataSet with one Tenant table. Each row has an int id, a name, an isDynamic flag, and
 * filterField and filter strings, all read-only through typed properties.
 */
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Typed DataSet of the Tenant table.
	/// </summary>
	public class TenantDs : DataSet
	{
		public TenantDs()
		{
			// The initializer has already made the table, and adding it ties it to this DataSet.
			Tables.Add(Tenant);
		}

		public TenantDataTable Tenant { get; } = new TenantDataTable();

		public class TenantDataTable : TypedTable<TenantRow>
		{
			public TenantDataTable() : base("Tenant", builder => new TenantRow(builder),
				"id", typeof(int),
				"name", typeof(string),
				"isDynamic", typeof(bool),
				"filterField", typeof(string),
				"filter", typeof(string))
			{
			}
		}

		public class TenantRow : TypedRow
		{
			internal TenantRow(DataRowBuilder builder) : base(builder)
			{
			}

			public int id { get { return get<int>("id"); } }
			public string name { get { return get<string>("name"); } }
			public bool isDynamic { get { return get<bool>("isDynamic"); } }
			public string filterField { get { return get<string>("filterField"); } }
			public string filter { get { return get<string>("filter"); } }
		}
	}
}
