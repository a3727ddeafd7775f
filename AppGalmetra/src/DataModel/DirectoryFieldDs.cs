/*
 * Declares a DataSet with one DirectoryField table. Each row gives a field's name and int number
 * along with two int role values, directoryListRole and searchFieldRole, all read-only through
 * typed properties.
 */
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Typed DataSet of the DirectoryField table.
	/// </summary>
	public class DirectoryFieldDs : DataSet
	{
		public DirectoryFieldDs()
		{
			// The initializer has already created the table, and it is added here so that it
			// belongs to this DataSet.
			Tables.Add(DirectoryField);
		}

		public DirectoryFieldDataTable DirectoryField { get; } = new DirectoryFieldDataTable();

		public class DirectoryFieldDataTable : TypedTable<DirectoryFieldRow>
		{
			public DirectoryFieldDataTable() : base("DirectoryField", builder => new DirectoryFieldRow(builder),
				"fieldName", typeof(string),
				"fieldNumber", typeof(int),
				"directoryListRole", typeof(int),
				"searchFieldRole", typeof(int))
			{
			}
		}

		public class DirectoryFieldRow : TypedRow
		{
			internal DirectoryFieldRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string fieldName { get { return get<string>("fieldName"); } }
			public int fieldNumber { get { return get<int>("fieldNumber"); } }
			public int directoryListRole { get { return get<int>("directoryListRole"); } }
			public int searchFieldRole { get { return get<int>("searchFieldRole"); } }
		}
	}
}
