/*
 * Declares a DataSet with one LdapUsers table that holds imported directory users. Each row has
 * Guid keys for the user and data source, an update time, many text attributes, int codes, two
 * photo byte arrays and twelve extra attr columns. Only some properties can be set: the keys, dn,
 * ipPhone, the int codes and the photos. The other attributes are read-only here.
 */
using System;
using System.Data;

namespace App_Galmetra.DataModel
{
	/// <summary>
	/// Typed DataSet of the LdapUsers table.
	/// </summary>
	public class LdapUsersDs : DataSet
	{
		public LdapUsersDs()
		{
			Tables.Add(LdapUsers);
		}

		public LdapUsersDataTable LdapUsers { get; } = new LdapUsersDataTable();

		public class LdapUsersDataTable : TypedTable<LdapUsersRow>
		{
			/// <summary>
			/// Most string columns carry a number after their type in this list, for example dn
			/// 1000 and cn 255, while the Guid, DateTime, int and byte[] columns carry none.
			/// </summary>
			public LdapUsersDataTable() : base("LdapUsers", builder => new LdapUsersRow(builder),
				"user_guid", typeof(Guid),
				"dataSource_guid", typeof(Guid),
				"updateTime", typeof(DateTime),
				"dn", typeof(string), 1000,
				"cn", typeof(string), 255,
				"givenName", typeof(string), 100,
				"sn", typeof(string), 100,
				"telephoneNumber", typeof(string), 64,
				"homePhone", typeof(string), 64,
				"ipPhone", typeof(string), 64,
				"mobile", typeof(string), 64,
				"pager", typeof(string), 64,
				"facsimileTelephoneNumber", typeof(string), 64,
				"company", typeof(string), 100,
				"department", typeof(string), 100,
				"city", typeof(string), 128,
				"title", typeof(string), 128,
				"mail", typeof(string), 255,
				"wWWHomePage", typeof(string), 255,
				"physicalDeliveryOfficeName", typeof(string), 128,
				"clusterNumber", typeof(int),
				"firstNameCode", typeof(int),
				"lastNameCode", typeof(int),
				"filterCode", typeof(int),
				"initials", typeof(string), 10,
				"st", typeof(string), 128,
				"streetAddress", typeof(string), 255,
				"jpegPhoto", typeof(byte[]),
				"thumbnailPhoto", typeof(byte[]))
			{
				// This adds attr1 through attr12 as string columns with MaxLength 255, after all
				// the columns above. They have no typed properties and are read through the row
				// indexer by name.
				for (int i = 1; i <= 12; i++)
				{
					Columns.Add("attr" + i, typeof(string)).MaxLength = 255;
				}
			}

			public LdapUsersRow NewLdapUsersRow()
			{
				// The new row is detached until the caller adds it to Rows. The cast depends on
				// the table creating LdapUsersRow objects through the lambda passed to TypedTable.
				return (LdapUsersRow)NewRow();
			}
		}

		public class LdapUsersRow : TypedRow
		{
			internal LdapUsersRow(DataRowBuilder builder) : base(builder)
			{
			}

			public Guid user_guid { get { return get<Guid>("user_guid"); } set { this["user_guid"] = value; } }
			public Guid dataSource_guid { get { return get<Guid>("dataSource_guid"); } set { this["dataSource_guid"] = value; } }
			public DateTime updateTime { get { return get<DateTime>("updateTime"); } set { this["updateTime"] = value; } }
			public string dn { get { return get<string>("dn"); } set { this["dn"] = value; } }
			public string cn { get { return get<string>("cn"); } }
			public string givenName { get { return get<string>("givenName"); } }
			public string sn { get { return get<string>("sn"); } }
			public string telephoneNumber { get { return get<string>("telephoneNumber"); } }
			public string homePhone { get { return get<string>("homePhone"); } }
			public string ipPhone { get { return get<string>("ipPhone"); } set { this["ipPhone"] = value; } }
			public string mobile { get { return get<string>("mobile"); } }
			public string pager { get { return get<string>("pager"); } }
			public string facsimileTelephoneNumber { get { return get<string>("facsimileTelephoneNumber"); } }
			public string company { get { return get<string>("company"); } }
			public string department { get { return get<string>("department"); } }
			public string city { get { return get<string>("city"); } }
			public string title { get { return get<string>("title"); } }
			public string mail { get { return get<string>("mail"); } }
			public string wWWHomePage { get { return get<string>("wWWHomePage"); } }
			public string physicalDeliveryOfficeName { get { return get<string>("physicalDeliveryOfficeName"); } }
			public int clusterNumber { get { return get<int>("clusterNumber"); } set { this["clusterNumber"] = value; } }
			public int firstNameCode { get { return get<int>("firstNameCode"); } set { this["firstNameCode"] = value; } }
			public int lastNameCode { get { return get<int>("lastNameCode"); } set { this["lastNameCode"] = value; } }
			public int filterCode { get { return get<int>("filterCode"); } set { this["filterCode"] = value; } }
			public string initials { get { return get<string>("initials"); } }
			public string st { get { return get<string>("st"); } }
			public string streetAddress { get { return get<string>("streetAddress"); } }
			public byte[] jpegPhoto { get { return get<byte[]>("jpegPhoto"); } set { this["jpegPhoto"] = value; } }
			public byte[] thumbnailPhoto { get { return get<byte[]>("thumbnailPhoto"); } set { this["thumbnailPhoto"] = value; } }

			public bool IsjpegPhotoNull()
			{
				// IsNull is true when the column holds DBNull, so this shows whether a row has a
				// jpegPhoto value before the property is read. thumbnailPhoto has the same check
				// below.
				return IsNull("jpegPhoto");
			}

			public bool IsthumbnailPhotoNull()
			{
				return IsNull("thumbnailPhoto");
			}
		}
	}
}
