/*
 * Declares a DataSet with one CallingSearchSpace table of two columns, a Guid pkid and a string
 * name, read through typed properties on each row.
 */
using System;
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Typed DataSet of the CallingSearchSpace table.
	/// </summary>
	public class CallingSearchSpaceDs : DataSet
	{
		public CallingSearchSpaceDs()
		{
			// The initializer makes a new table for every DataSet, so each instance adds and owns
			// its own.
			Tables.Add(CallingSearchSpace);
		}

		public CallingSearchSpaceDataTable CallingSearchSpace { get; } = new CallingSearchSpaceDataTable();

		public class CallingSearchSpaceDataTable : TypedTable<CallingSearchSpaceRow>
		{
			public CallingSearchSpaceDataTable() : base("CallingSearchSpace", builder => new CallingSearchSpaceRow(builder),
				"pkid", typeof(Guid),
				"name", typeof(string))
			{
			}
		}

		public class CallingSearchSpaceRow : TypedRow
		{
			internal CallingSearchSpaceRow(DataRowBuilder builder) : base(builder)
			{
			}

			public Guid pkid { get { return get<Guid>("pkid"); } }
			public string name { get { return get<string>("name"); } }
		}
	}
}
