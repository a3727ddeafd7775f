/*
 * Declares a DataSet with one DirectoryRow table that can be filled in memory. A row belongs to a
 * directory through directoryID, carries seven text fields and three int search codes, and is
 * keyed by an id that the table assigns itself.
 */
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Typed DataSet of the DirectoryRow table.
	/// </summary>
	public class DirectoryRowDs : DataSet
	{
		public DirectoryRowDs()
		{
			Tables.Add(DirectoryRow);
		}

		public DirectoryRowDataTable DirectoryRow { get; } = new DirectoryRowDataTable();

		public class DirectoryRowDataTable : TypedTable<DirectoryRowRow>
		{
			public DirectoryRowDataTable() : base("DirectoryRow", builder => new DirectoryRowRow(builder),
				"id", typeof(int),
				"directoryID", typeof(int),
				"field1", typeof(string),
				"field2", typeof(string),
				"field3", typeof(string),
				"field4", typeof(string),
				"field5", typeof(string),
				"field6", typeof(string),
				"field7", typeof(string),
				"firstSearchCode", typeof(int),
				"secondSearchCode", typeof(int),
				"thirdSearchCode", typeof(int))
			{
				// id is made a negative auto-number key: rows created in this table take -1, then
				// -2, then -3, so none can equal a positive id.
				DataColumn id = Columns["id"];
				id.AutoIncrement = true;
				id.AutoIncrementSeed = -1;
				id.AutoIncrementStep = -1;
				// Because id is also the primary key, it cannot be null or repeat, and Rows.Find
				// can look a row up by it.
				id.ReadOnly = true;
				PrimaryKey = new DataColumn[] { id };
			}

			public DirectoryRowRow NewDirectoryRowRow()
			{
				// NewRow only creates the row, and the caller still has to add it to Rows. The
				// cast holds as long as the table builds its rows through the DirectoryRowRow
				// lambda given to TypedTable.
				return (DirectoryRowRow)NewRow();
			}
		}

		public class DirectoryRowRow : TypedRow
		{
			internal DirectoryRowRow(DataRowBuilder builder) : base(builder)
			{
			}

			/// <summary>
			/// Unlike most typed rows here, every property of this row can also be set, by writing
			/// through the row indexer.
			/// </summary>
			public int id { get { return get<int>("id"); } set { this["id"] = value; } }
			public int directoryID { get { return get<int>("directoryID"); } set { this["directoryID"] = value; } }
			public string field1 { get { return get<string>("field1"); } set { this["field1"] = value; } }
			public string field2 { get { return get<string>("field2"); } set { this["field2"] = value; } }
			public string field3 { get { return get<string>("field3"); } set { this["field3"] = value; } }
			public string field4 { get { return get<string>("field4"); } set { this["field4"] = value; } }
			public string field5 { get { return get<string>("field5"); } set { this["field5"] = value; } }
			public string field6 { get { return get<string>("field6"); } set { this["field6"] = value; } }
			public string field7 { get { return get<string>("field7"); } set { this["field7"] = value; } }
			public int firstSearchCode { get { return get<int>("firstSearchCode"); } set { this["firstSearchCode"] = value; } }
			public int secondSearchCode { get { return get<int>("secondSearchCode"); } set { this["secondSearchCode"] = value; } }
			public int thirdSearchCode { get { return get<int>("thirdSearchCode"); } set { this["thirdSearchCode"] = value; } }
		}
	}
}
