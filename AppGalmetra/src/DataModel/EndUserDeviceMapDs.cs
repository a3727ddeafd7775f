/*
 * Typed DataSet with one table of three Guid columns: pkid, fkEndUser and fkDevice. The
 * constructor adds the table created by the property initializer to Tables. That table makes
 * EndUserDeviceMapRow objects through TypedTable, and the row getters read their columns through
 * TypedRow.get.
 */
using System;
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Typed DataSet of the EndUserDeviceMap table.
	/// </summary>
	public class EndUserDeviceMapDs : DataSet
	{
		public EndUserDeviceMapDs()
		{
			Tables.Add(EndUserDeviceMap);
		}

		public EndUserDeviceMapDataTable EndUserDeviceMap { get; } = new EndUserDeviceMapDataTable();

		public class EndUserDeviceMapDataTable : TypedTable<EndUserDeviceMapRow>
		{
			public EndUserDeviceMapDataTable() : base("EndUserDeviceMap", builder => new EndUserDeviceMapRow(builder),
				"pkid", typeof(Guid),
				"fkEndUser", typeof(Guid),
				"fkDevice", typeof(Guid))
			{
			}
		}

		public class EndUserDeviceMapRow : TypedRow
		{
			internal EndUserDeviceMapRow(DataRowBuilder builder) : base(builder)
			{
			}

			/// <summary>
			/// Each getter throws StrongTypingException when its column holds DBNull.
			/// </summary>
			public Guid pkid { get { return get<Guid>("pkid"); } }
			public Guid fkEndUser { get { return get<Guid>("fkEndUser"); } }
			public Guid fkDevice { get { return get<Guid>("fkDevice"); } }
		}
	}
}
