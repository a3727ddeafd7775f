/*
 * Declares a DataSet with one Device table. Each row has a Guid pkid, name, description, model and
 * clusterNumber, plus devicePoolFk and callingSearchSpaceFk, whose Guid type matches the pkid
 * columns of the DevicePool and CallingSearchSpace tables.
 */
using System;
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Typed DataSet of the Device table.
	/// </summary>
	public class DeviceDs : DataSet
	{
		public DeviceDs()
		{
			// The table comes from the property initializer, which runs before this body, so it is
			// never null here.
			Tables.Add(Device);
		}

		public DeviceDataTable Device { get; } = new DeviceDataTable();

		public class DeviceDataTable : TypedTable<DeviceRow>
		{
			public DeviceDataTable() : base("Device", builder => new DeviceRow(builder),
				"pkid", typeof(Guid),
				"name", typeof(string),
				"description", typeof(string),
				"model", typeof(string),
				"devicePoolFk", typeof(Guid),
				"callingSearchSpaceFk", typeof(Guid),
				"clusterNumber", typeof(int))
			{
			}
		}

		public class DeviceRow : TypedRow
		{
			internal DeviceRow(DataRowBuilder builder) : base(builder)
			{
			}

			public Guid pkid { get { return get<Guid>("pkid"); } }
			public string name { get { return get<string>("name"); } }
			public string description { get { return get<string>("description"); } }
			public string model { get { return get<string>("model"); } }
			public Guid devicePoolFk { get { return get<Guid>("devicePoolFk"); } }
			public Guid callingSearchSpaceFk { get { return get<Guid>("callingSearchSpaceFk"); } }
			public int clusterNumber { get { return get<int>("clusterNumber"); } }
		}
	}
}
