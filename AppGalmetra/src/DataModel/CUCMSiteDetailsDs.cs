/*
 * Declares a DataSet that holds one CUCMSiteDetails table, and each row exposes every column
 * through a read-only typed property. The name and type pairs handed to TypedTable fix what each
 * get call reads: cmid is a Guid, clusterNumber and cucmVersion are ints, and the rest are
 * strings.
 */
using System;
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Typed DataSet of the CUCMSiteDetails table.
	/// </summary>
	public class CUCMSiteDetailsDs : DataSet
	{
		public CUCMSiteDetailsDs()
		{
			// The property initializer has already run, so the table exists by now. Each DataSet
			// gets its own new table instance.
			Tables.Add(CUCMSiteDetails);
		}

		public CUCMSiteDetailsDataTable CUCMSiteDetails { get; } = new CUCMSiteDetailsDataTable();

		public class CUCMSiteDetailsDataTable : TypedTable<CUCMSiteDetailsRow>
		{
			public CUCMSiteDetailsDataTable() : base("CUCMSiteDetails", builder => new CUCMSiteDetailsRow(builder),
				"address", typeof(string),
				"userName", typeof(string),
				"password", typeof(string),
				"siteCode", typeof(string),
				"location", typeof(string),
				"siteAddress", typeof(string),
				"prefix", typeof(string),
				"clusterNumber", typeof(int),
				"cucmVersion", typeof(int),
				"cmid", typeof(Guid))
			{
			}
		}

		public class CUCMSiteDetailsRow : TypedRow
		{
			/// <summary>
			/// The constructor is internal, so code outside this assembly gets rows only from the
			/// table, through the lambda passed to TypedTable.
			/// </summary>
			internal CUCMSiteDetailsRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string address { get { return get<string>("address"); } }
			public string userName { get { return get<string>("userName"); } }
			public string password { get { return get<string>("password"); } }
			public string siteCode { get { return get<string>("siteCode"); } }
			public string location { get { return get<string>("location"); } }
			public string siteAddress { get { return get<string>("siteAddress"); } }
			public string prefix { get { return get<string>("prefix"); } }
			public int clusterNumber { get { return get<int>("clusterNumber"); } }
			public int cucmVersion { get { return get<int>("cucmVersion"); } }
			public Guid cmid { get { return get<Guid>("cmid"); } }
		}
	}
}
