using System;
using System.IO;

using App_Galmetra;
using Shared.DB;
using Shared.DataStructures;
using Shared.Setup;

namespace AppGalmetraConfiguration
{
	/// <summary>
	/// Makes the application database ready for the settings: creates it from the schema script
	/// when it is missing, and builds the view UsersV over the chosen user columns.
	/// </summary>
	public class Configure
	{
		private static Configure instance;
		private TemplateNew page;

		/// <summary>
		/// The page, if any, shows the steps in its status bar.
		/// </summary>
		public static Configure getInstance(TemplateNew page)
		{
			if (instance == null)
				instance = new Configure();
			instance.page = page;
			return instance;
		}

		/// <summary>
		/// Silent runs only log the steps.
		/// </summary>
		public void configureSQL(bool silent)
		{
			if (!DbConfig.databaseExists(Configuration.masterConnectionString, Configuration.sqlDatabase))
			{
				report("Creating the database " + Configuration.sqlDatabase + ".", silent);
				DBTools.executeNonQuery(Configuration.masterConnectionString, "create database " + quote(Configuration.sqlDatabase));
				DbConfig.runScriptFile(Configuration.connectionString, Path.Combine(Configuration.path, "..", "App_Data", "Schema.sql"), new NamedParameter[0]);
			}
			report("Creating the view of the users.", silent);
			DBTools.executeNonQuery(Configuration.connectionString, "alter view UsersV as " + usersSelect());
		}

		private void report(string step, bool silent)
		{
			Configuration.logger.LogStatus(step);
			if (!silent && page != null)
				page.status = step;
		}

		/// <summary>
		/// The users with the columns that the site reads: from LdapUsers (Active Directory and
		/// Call Manager users) or, for a SQL Server source, from its table or view.
		/// </summary>
		private static string usersSelect()
		{
			bool sql = Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_SQL;
			string office = column(Configuration.officePhoneColumn, sql);
			string select = "select " + (sql ? "convert(nvarchar(100), " + quote(Configuration.idColumn) + ")" : "convert(nvarchar(36), LdapUsers.user_guid)") + " userId, " +
				column(Configuration.firstNameColumn, sql) + " firstName, " +
				column(Configuration.lastNameColumn, sql) + " lastName, " +
				column(Configuration.filterColumn, sql) + " filter, " +
				office + " phoneNumber, " +
				office + " officePhoneNumber, " +
				column(Configuration.mobilePhoneColumn, sql) + " mobilePhoneNumber, " +
				column(Configuration.otherPhoneColumn, sql) + " otherPhoneNumber, ";
			if (sql)
				return select + "N'' dn, null dataSource_guid, 0 clusterNumber, 0 firstNameCode, 0 lastNameCode, 0 filterCode, N'' dataSourceLabel from " + quote(Configuration.sqlSourceDB) + ".dbo." + quote(Configuration.sqlTableViewName);
			return select + "LdapUsers.dn, LdapUsers.dataSource_guid, LdapUsers.clusterNumber, LdapUsers.firstNameCode, LdapUsers.lastNameCode, LdapUsers.filterCode, " +
				"coalesce(DataSources.dataSourceLabel, N'') dataSourceLabel from LdapUsers left join DataSources on DataSources.dataSource_guid = LdapUsers.dataSource_guid";
		}

		/// <summary>
		/// No column ("null" for a phone, no filter) gives an empty text; LdapUsers keeps the AD
		/// attribute l in the column city.
		/// </summary>
		private static string column(string name, bool sql)
		{
			if (name == "null" || name.Trim() == "" || name == Configuration.NO_OTHER_FILTER)
				return "N''";
			if (sql)
				return quote(name);
			return "LdapUsers." + quote(name == "l" ? "city" : name);
		}

		private static string quote(string name)
		{
			return "[" + name.Replace("]", "]]") + "]";
		}
	}
}
