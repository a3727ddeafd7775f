/*
 * Builds parameterized SQL text for updating or inserting rows of a DataTable, and the matching
 * SqlParameter array for one DataRow. Each column name serves as both the SQL column and the
 * parameter name ("@" plus the name), so the output of getSqlParameters fits either statement for
 * the same table. Read-only columns are left out of both statements. Each statement ends with a
 * select that returns one value: the rows affected for an update, or the new identity for an
 * insert.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace Shared.DB
{
	/// <summary>
	/// Summary description for DbScripts.
	/// </summary>
	public class DbScripts
	{
		public static string getUpdateSql(DataTable table)
		{
			if (table.PrimaryKey.Length != 1) 
			{
				throw new Exception("Does not support tables with complex primary keys (yet)");
			}

			return getUpdateSql(table, getWhereByPrimaryKey(table));
		}

		private static string getWhereByPrimaryKey(DataTable table)
		{
			// Starting with an always-true "1=1" lets every key column be appended with a leading
			// " and"; for key Id the result is "1=1 and (Id = @Id)".
			string result = "1=1";
			foreach (DataColumn col in table.PrimaryKey)
			{
				result +=" and (" +col.ColumnName+ " = @" + col.ColumnName+ ")";
			}
			return result;

		}

		public static string getUpdateSql(DataTable table, string whereClause)
		{
			StringBuilder sb = new StringBuilder("update [" + table.TableName + "] set ");
			bool afterFirst = false;
			foreach (DataColumn col in table.Columns)
			{
				if (!col.ReadOnly)
				{
					if (afterFirst)
					{
						sb.Append(", ");
					}
					sb.Append(col.ColumnName + " = @" + col.ColumnName);
					afterFirst = true;
				}
			}
			

			sb.Append(" where "+whereClause+" ; select cast(@@rowcount as int) updateCount");
			return sb.ToString();
		}

		public static string getInsertSql(DataTable table)
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder vb = new StringBuilder();
			bool afterFirst = false;
			foreach (DataColumn col in table.Columns)
			{
				if (!col.ReadOnly)
				{
					if (afterFirst)
					{
						sb.Append(", ");
						vb.Append(", ");
					}
					sb.Append("["+col.ColumnName+"]");
					vb.Append("@" + col.ColumnName);
					afterFirst = true;
				}
			}
			return String.Format( "insert into [{0}] ( {1} ) values ( {2} ); select scope_identity() id", table.TableName, sb.ToString(), vb.ToString());
		}



		public static SqlParameter[] getSqlParameters(DataRow row)
		{
			DataColumnCollection cols = row.Table.Columns;

			// One parameter per column, read-only columns included, so the key parameter that the
			// where clause needs exists even when that column is left out of the set list.
			SqlParameter[] result = new SqlParameter[cols.Count];
			for (int i=0; i<cols.Count; i++)
			{
				if (cols[i].DataType == typeof(System.Byte[]))
				{
					if (!row.IsNull(cols[i]))
					{
						result[i] = new SqlParameter("@"+cols[i].ColumnName, row[cols[i].ColumnName]);
					}
					else
					{
						// A null binary value is sent as a zero-length byte array rather than
						// DBNull; other columns pass their value, DBNull included, unchanged.
						result[i] = new SqlParameter("@"+cols[i].ColumnName, Encoding.UTF8.GetBytes(string.Empty));
					}
				}
				else
				{
					result[i] = new SqlParameter("@"+cols[i].ColumnName, row[cols[i].ColumnName]);
				}

			}
			return result;
		}


	}
}
