using System;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using Shared.DataStructures;

namespace Shared.Setup
{
	/// <summary>
	/// Database checks and scripts for the setup programs.
	/// </summary>
	public class DbConfig
	{
		public static bool checkSqlServerConnection(string connectionString)
		{
			try
			{
				using (SqlConnection connection = new SqlConnection(connectionString))
				{
					connection.Open();
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static bool databaseExists(string masterConnectionString, string databaseName)
		{
			using (SqlConnection connection = new SqlConnection(masterConnectionString))
			{
				SqlCommand command = new SqlCommand("select count(*) from master..sysdatabases where name = @name", connection);
				command.Parameters.AddWithValue("@name", databaseName);
				connection.Open();
				return (int)command.ExecuteScalar() > 0;
			}
		}

		/// <summary>
		/// Binds the "{name}" tokens of the script, then runs it batch by batch, the batches being
		/// separated by lines that hold only GO.
		/// </summary>
		public static void runScriptFile(string connectionString, string fileName, NamedParameter[] namedParameters)
		{
			string script = Shared.Text.Template.bind(File.ReadAllText(fileName), namedParameters);
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
				{
					if (batch.Trim() != "")
					{
						new SqlCommand(batch, connection).ExecuteNonQuery();
					}
				}
			}
		}
	}
}
