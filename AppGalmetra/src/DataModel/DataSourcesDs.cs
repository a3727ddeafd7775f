/*
 * Declares a DataSet with one DataSources table. Each row holds a Guid key, a name and label, a
 * server address string with an int port, a user name and password, and an adFilter string, all
 * read through read-only typed properties.
 */
using System;
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Typed DataSet of the DataSources table.
	/// </summary>
	public class DataSourcesDs : DataSet
	{
		public DataSourcesDs()
		{
			// Once added, the table can be reached both through the DataSources property and
			// through the DataSet's Tables collection.
			Tables.Add(DataSources);
		}

		public DataSourcesDataTable DataSources { get; } = new DataSourcesDataTable();

		public class DataSourcesDataTable : TypedTable<DataSourcesRow>
		{
			public DataSourcesDataTable() : base("DataSources", builder => new DataSourcesRow(builder),
				"dataSource_guid", typeof(Guid),
				"dataSourceName", typeof(string),
				"dataSourceLabel", typeof(string),
				"serverIpAddress", typeof(string),
				"serverIpPort", typeof(int),
				"userName", typeof(string),
				"password", typeof(string),
				"adFilter", typeof(string))
			{
			}
		}

		public class DataSourcesRow : TypedRow
		{
			internal DataSourcesRow(DataRowBuilder builder) : base(builder)
			{
			}

			public Guid dataSource_guid { get { return get<Guid>("dataSource_guid"); } }
			public string dataSourceName { get { return get<string>("dataSourceName"); } }
			public string dataSourceLabel { get { return get<string>("dataSourceLabel"); } }
			public string serverIpAddress { get { return get<string>("serverIpAddress"); } }
			/// <summary>
			/// The port column is declared as int, unlike the address, so it is read back as a
			/// number.
			/// </summary>
			public int serverIpPort { get { return get<int>("serverIpPort"); } }
			public string userName { get { return get<string>("userName"); } }
			public string password { get { return get<string>("password"); } }
			public string adFilter { get { return get<string>("adFilter"); } }
		}
	}
}
