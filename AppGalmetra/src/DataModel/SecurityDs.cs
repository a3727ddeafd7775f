/*
 * Declares a DataSet with one Security table of userName and password strings and an int tenantID,
 * read through typed properties on each row.
 */
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Typed DataSet of the Security table.
	/// </summary>
	public class SecurityDs : DataSet
	{
		public SecurityDs()
		{
			// Each instance adds the table made by its own initializer.
			Tables.Add(Security);
		}

		public SecurityDataTable Security { get; } = new SecurityDataTable();

		public class SecurityDataTable : TypedTable<SecurityRow>
		{
			public SecurityDataTable() : base("Security", builder => new SecurityRow(builder),
				"userName", typeof(string),
				"password", typeof(string),
				"tenantID", typeof(int))
			{
			}
		}

		public class SecurityRow : TypedRow
		{
			internal SecurityRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string userName { get { return get<string>("userName"); } }
			public string password { get { return get<string>("password"); } }
			public int tenantID { get { return get<int>("tenantID"); } }
		}
	}
}
