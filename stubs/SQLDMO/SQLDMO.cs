// Stand-in for the SQLDMO COM library (SQL Server management objects): connects and backs up through SqlClient.
using System;
using System.Data.SqlClient;

namespace SQLDMO
{
	public class SQLServerClass
	{
		public bool LoginSecure;
		public string Name;
		public DatabasesCollection Databases;
		internal SqlConnection connection;

		public void Connect(string serverName, string userName, string password)
		{
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
			builder.DataSource = serverName;
			builder.InitialCatalog = "master";
			if (LoginSecure)
			{
				builder.IntegratedSecurity = true;
			}
			else
			{
				builder.UserID = userName;
				builder.Password = password;
			}
			connection = new SqlConnection(builder.ConnectionString);
			connection.Open();
			Name = serverName;
			Databases = new DatabasesCollection(this);
		}

		public void DisConnect()
		{
			connection.Close();
		}
	}

	public class DatabasesCollection
	{
		private SQLServerClass server_;

		internal DatabasesCollection(SQLServerClass server)
		{
			server_ = server;
		}

		public object Item(string name, object owner)
		{
			SqlCommand command = new SqlCommand("select count(*) from master..sysdatabases where name = @name", server_.connection);
			command.Parameters.AddWithValue("@name", name);
			// A missing database throws a plain Exception here, where SQL-DMO raises a COM error
			// that reaches .NET as a COMException.
			if ((int)command.ExecuteScalar() == 0)
			{
				throw new Exception("Database '" + name + "' not found");
			}
			Database database = new Database();
			database.Name = name;
			return database;
		}
	}

	public class Database
	{
		public string Name;
	}

	public class BackupClass
	{
		public string Database;
		public string Files;

		public void SQLBackup(SQLServerClass server)
		{
			SqlCommand command = new SqlCommand("backup database [" + Database.Replace("]", "]]") + "] to disk = @file", server.connection);
			command.Parameters.AddWithValue("@file", Files);
			command.ExecuteNonQuery();
		}
	}
}
