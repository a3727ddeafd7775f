/*
 * Declares a DataSet with one DevicePool table of a Guid pkid and a string name, read through
 * typed properties on each row.
 */
using System;
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Typed DataSet of the DevicePool table.
	/// </summary>
	public class DevicePoolDs : DataSet
	{
		public DevicePoolDs()
		{
			// Adds the instance's own table, created by the initializer below.
			Tables.Add(DevicePool);
		}

		public DevicePoolDataTable DevicePool { get; } = new DevicePoolDataTable();

		public class DevicePoolDataTable : TypedTable<DevicePoolRow>
		{
			public DevicePoolDataTable() : base("DevicePool", builder => new DevicePoolRow(builder),
				"pkid", typeof(Guid),
				"name", typeof(string))
			{
			}
		}

		public class DevicePoolRow : TypedRow
		{
			internal DevicePoolRow(DataRowBuilder builder) : base(builder)
			{
			}

			public Guid pkid { get { return get<Guid>("pkid"); } }
			public string name { get { return get<string>("name"); } }
		}
	}
}
