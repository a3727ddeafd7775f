/*
 * Declares a DataSet with one Directory table of an int id and a string name. Its rows are
 * read-only through their typed properties.
 */
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Typed DataSet of the Directory table.
	/// </summary>
	public class DirectoryDs : DataSet
	{
		public DirectoryDs()
		{
			Tables.Add(Directory);
		}

		public DirectoryDataTable Directory { get; } = new DirectoryDataTable();

		public class DirectoryDataTable : TypedTable<DirectoryRow>
		{
			public DirectoryDataTable() : base("Directory", builder => new DirectoryRow(builder),
				"id", typeof(int),
				"name", typeof(string))
			{
			}
		}

		public class DirectoryRow : TypedRow
		{
			internal DirectoryRow(DataRowBuilder builder) : base(builder)
			{
			}

			public int id { get { return get<int>("id"); } }
			public string name { get { return get<string>("name"); } }
		}
	}
}
