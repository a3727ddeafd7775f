/*
 * Builds a scratch database once for the test class, from the site's schema script, through an
 * xUnit class fixture. It then checks the schema helpers and the adapter helper against that
 * database. Both tests share the one database, so rows inserted by one test are still there for
 * the other.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Shared.DataStructures;
using Shared.DB;
using Shared.Setup;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A database of its own, made from the site's schema script through DbConfig.runScriptFile.
	/// </summary>
	public class SchemaDatabase
	{
		/// <summary>
		/// The master database connection, used to drop and create the scratch database and to ask
		/// whether a database exists.
		/// </summary>
		public readonly string master = DBTools.getSSPIConnectionString(Site.SqlServer, "master", 30);
		public readonly string connection = DBTools.getSSPIConnectionString(Site.SqlServer, "DbTests", 30);

		public SchemaDatabase()
		{
			// Any database left from an earlier run is dropped, so the schema comes from the
			// script alone.
			DBTools.executeNonQuery(master, "if exists (select * from master..sysdatabases where name = 'DbTests') drop database [DbTests]");
			DBTools.executeNonQuery(master, "create database [DbTests]");
			// The script is run with no named parameters.
			DbConfig.runScriptFile(connection, Path.Combine(Site.Root, "AppGalmetra/App_Data/Schema.sql"), new NamedParameter[0]);
		}
	}

	public class DatabaseTests : IClassFixture<SchemaDatabase>
	{
		SchemaDatabase db;

		public DatabaseTests(SchemaDatabase db)
		{
			this.db = db;
		}

		[Fact]
		public void RunScriptFileCreatesTheSchemaAndDatabaseExistsFindsIt()
		{
			// Two tables and a procedure from the script must all exist, so the count is exactly
			// 3.
			Assert.Equal(3, DBTools.executeScalar(db.connection, "select count(*) from sysobjects where name in ('LdapUsers', 'UsersV', 'getTenantSites')"));
			Assert.True(DbConfig.databaseExists(db.master, "DbTests"));
			Assert.False(DbConfig.databaseExists(db.master, "NoSuchDatabase"));
		}

		[Fact]
		public void AdapterWithFiltersFillsTypedColumns()
		{
			Guid user = Guid.NewGuid();
			DateTime time = new DateTime(2026, 3, 4, 5, 6, 7);
			byte[] photo = new byte[] { 0xFF, 0xD8, 0, 1, 2 };
			// The row gets a new guid, so the filter below can match only this row.
			DBTools.executeNonQuery(db.connection, "insert into LdapUsers (user_guid, dataSource_guid, updateTime, sn, jpegPhoto) values (@user_guid, @source, @time, 'Smith', @photo)",
				new SqlParameter("@user_guid", user), new SqlParameter("@source", Guid.Empty), new SqlParameter("@time", time), new SqlParameter("@photo", photo));
			DBTools.executeNonQuery(db.connection, "insert into Tenant (name, isDynamic, filterField, filter) values ('dynamic', @isDynamic, 'sn', 'S%')", new SqlParameter("@isDynamic", true));

			DataTable users = new DataTable();
			// The parameter filters on the column of the same name, and exactly one row comes
			// back.
			DBTools.getAdapter(db.connection, "LdapUsers", new SqlParameter("@user_guid", user)).Fill(users);
			Assert.Equal(1, users.Rows.Count);
			// The guid, the DateTime and the byte array must come back as the same .NET types and
			// values they were inserted with.
			Assert.Equal(user, users.Rows[0]["user_guid"]);
			Assert.Equal(time, users.Rows[0]["updateTime"]);
			Assert.Equal(photo, users.Rows[0]["jpegPhoto"]);
			DataTable tenants = new DataTable();
			// Combines a where text with a parameter. The row inserted above, with isDynamic true
			// and a name starting with "dyn", must be among the results.
			DBTools.getAdapter(db.connection, "Tenant", "isDynamic = 1", new SqlParameter("@name", "dyn%")).Fill(tenants);
			Assert.Equal(true, tenants.Rows[0]["isDynamic"]);
		}
	}
}
