/*
 * Declares a DataSet with one UsersV table. Each row holds text columns: a user id, first and last
 * name, a filter value, and office, mobile and other phone numbers, all read-only through typed
 * properties.
 */
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Typed DataSet of the UsersV view.
	/// </summary>
	public class UsersVDs : DataSet
	{
		public UsersVDs()
		{
			// The table already exists from the initializer and is added so that it belongs to
			// this DataSet.
			Tables.Add(UsersV);
		}

		public UsersVDataTable UsersV { get; } = new UsersVDataTable();

		public class UsersVDataTable : TypedTable<UsersVRow>
		{
			public UsersVDataTable() : base("UsersV", builder => new UsersVRow(builder),
				"userID", typeof(string),
				"firstName", typeof(string),
				"lastName", typeof(string),
				"filter", typeof(string),
				"officePhoneNumber", typeof(string),
				"mobilePhoneNumber", typeof(string),
				"otherPhoneNumber", typeof(string))
			{
			}
		}

		public class UsersVRow : TypedRow
		{
			internal UsersVRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string userID { get { return get<string>("userID"); } }
			public string firstName { get { return get<string>("firstName"); } }
			public string lastName { get { return get<string>("lastName"); } }
			public string filter { get { return get<string>("filter"); } }
			public string officePhoneNumber { get { return get<string>("officePhoneNumber"); } }
			public string mobilePhoneNumber { get { return get<string>("mobilePhoneNumber"); } }
			public string otherPhoneNumber { get { return get<string>("otherPhoneNumber"); } }
		}
	}
}
