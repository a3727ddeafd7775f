/*
 * Static helpers for SQL Server over ADO.NET. Each query method takes a connection string, opens
 * its own SqlConnection, runs one command and closes the connection in a finally block, so calls
 * share no connection or transaction; caller parameters are attached through copySqlParameters.
 * The connection-string builders produce the strings these methods consume. Further helpers fill
 * DataSets by primary key or by LIKE filters, expand {token} templates against a row or a table,
 * lay a table out as fixed-width text, and back up a database either through the SQL-DMO COM
 * objects or with a BACKUP DATABASE statement.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;

using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;

using System.Text;
using System.Threading;
using System.Windows.Forms;

using SQLDMO;

using Shared.Text;

namespace Shared.DB
{
    public class DBTools
    {
        public static void executeNonQuery( string sqlConnectString, string sql, params SqlParameter[] parameters)
        {
            SqlConnection sqlConn = new SqlConnection( sqlConnectString);

            // Open is called before the try, so a failed open throws straight to the caller with
            // nothing to close.
            sqlConn.Open();

            try
            {
                SqlCommand sqlCmd = new SqlCommand( sql, sqlConn);
                // A timeout of 0 lets the statement run without limit; the other query methods
                // keep the command's default of 30 seconds.
                sqlCmd.CommandTimeout = 0;
                if ( parameters != null)
                {
                    DBTools.copySqlParameters( parameters, sqlCmd.Parameters);
                }

                sqlCmd.ExecuteNonQuery();
            }
            finally
            {
                sqlConn.Close();
            }
        }

        /// <summary>
        /// Returns the first column of the first row as an int, choosing the conversion by the
        /// runtime type's full name once the connection is already closed.
        /// </summary>
        public static int executeScalar( string sqlConnectString, string sql, params SqlParameter[] parameters)
        {
            Object result = null;

            SqlConnection sqlConn = new SqlConnection( sqlConnectString);

            sqlConn.Open();

            try
            {
                SqlCommand sqlCmd = new SqlCommand( sql, sqlConn);
                if ( parameters != null)
                {
                    DBTools.copySqlParameters( parameters, sqlCmd.Parameters);
                }

                result = sqlCmd.ExecuteScalar();
            }
            catch( Exception ex)
            {
                throw ex;
            }
            finally
            {
                sqlConn.Close();
            }

            if ( result.GetType().ToString() == "System.Int32")
            {
                return (int)result;
            }

            if ( result.GetType().ToString() == "System.Decimal")
            {
                // Decimal.ToInt32 truncates toward zero, so a SUM of 12.9 becomes 12, and it
                // throws OverflowException outside the int range.
                return Decimal.ToInt32( (decimal)result);
            }

            // Any other type lands here, including Int64 from COUNT_BIG and DBNull when the column
            // value is NULL.
            throw new Exception( "Function executeScalar returned unhandled type: " + result.GetType());
        }

        /// <summary>
        /// Same open, run and close path as executeScalar, but only a String result passes; an int
        /// column or a NULL value, which arrives as DBNull, throws the unhandled-type exception.
        /// </summary>
        public static string executeScalarAsString( string sqlConnectString, string sql, params SqlParameter[] parameters)
        {
            Object result = null;

            SqlConnection sqlConn = new SqlConnection( sqlConnectString);

            sqlConn.Open();

            try
            {
                SqlCommand sqlCmd = new SqlCommand( sql, sqlConn);
                if ( parameters != null)
                {
                    DBTools.copySqlParameters( parameters, sqlCmd.Parameters);
                }

                result = sqlCmd.ExecuteScalar();
            }
            finally
            {
                sqlConn.Close();
            }

            if ( result.GetType().ToString() == "System.String")
            {
                return (string)result;
            }

            throw new Exception( "Function executeScalar returned unhandled type: " + result.GetType());
        }

        /// <summary>
        /// Returns a uniqueidentifier column as a Guid; any other runtime type, DBNull included,
        /// throws.
        /// </summary>
        public static Guid executeScalarAsGuid( string sqlConnectString, string sql, params SqlParameter[] parameters)
        {
            Object result = null;

            SqlConnection sqlConn = new SqlConnection( sqlConnectString);

            sqlConn.Open();

            try
            {
                SqlCommand sqlCmd = new SqlCommand( sql, sqlConn);
                if ( parameters != null)
                {
                    DBTools.copySqlParameters( parameters, sqlCmd.Parameters);
                }

                result = sqlCmd.ExecuteScalar();
            }
            finally
            {
                sqlConn.Close();
            }

            if ( result.GetType().ToString() == "System.Guid")
            {
                return (Guid)result;
            }

            throw new Exception( "Function executeScalar returned unhandled type: " + result.GetType());
        }

        /// <summary>
        /// Fills a new DataTable on a connection opened beforehand; Fill leaves an already open
        /// connection open, so the finally block is what closes it. A query with no rows still
        /// yields the columns and zero rows.
        /// </summary>
        public static DataTable getDataTable( string sqlConnectString, string sql, params SqlParameter[] parameters)
        {
            SqlConnection sqlConn = new SqlConnection( sqlConnectString);

            sqlConn.Open();

            DataTable dt = null;

            try
            {
                SqlDataAdapter sda = new SqlDataAdapter(    sql, sqlConn);
                if ( parameters != null)
                {
                    DBTools.copySqlParameters( parameters, sda.SelectCommand.Parameters);
                }

                dt = new DataTable();
                sda.Fill( dt);
            }
            finally
            {
                sqlConn.Close();
            }

            return dt;
        }

        /// <summary>
        /// Same as the overload above, but the select command gets cmdTimeout seconds before Fill
        /// runs; 0 removes the limit.
        /// </summary>
        public static DataTable getDataTable( string sqlConnectString, string sql, int cmdTimeout, params SqlParameter[] parameters)
        {
            SqlConnection sqlConn = new SqlConnection( sqlConnectString);

            sqlConn.Open();

            DataTable dt = null;

            try
            {
                SqlDataAdapter sda = new SqlDataAdapter(    sql, sqlConn);
                if ( parameters != null)
                {
                    DBTools.copySqlParameters( parameters, sda.SelectCommand.Parameters);
                }

                dt = new DataTable();
                sda.SelectCommand.CommandTimeout = cmdTimeout;
                sda.Fill( dt);
            }
            finally
            {
                sqlConn.Close();
            }

            return dt;
        }

        /// <summary>
        /// Adds each item by cast, so every item must be a SqlParameter, else InvalidCastException,
        /// and must not already belong to another command's collection, which makes Add throw.
        /// </summary>
        public static void copySqlParameters( System.Collections.ICollection source, SqlParameterCollection target)
        {
            foreach( Object p in source)
            {
                target.Add( ( SqlParameter)p);
            }
        }

        /// <summary>
        /// Windows-authentication string with the values pasted in as given: ("db01", "Sales")
        /// gives "Server= db01;Database=Sales;Integrated Security=SSPI;".
        /// </summary>
        public static string getSSPIConnectionString( string server, string database)
        {
            return String.Format( "Server= {0};Database={1};Integrated Security=SSPI;", server, database);
        }

        /// <summary>
        /// Adds the seconds allowed for opening the connection: 15 appends "Connection Timeout=15".
        /// </summary>
        public static string getSSPIConnectionString( string server, string database, int timeoutInSeconds)
        {
            return String.Format( "Server= {0};Database={1};Integrated Security=SSPI;Connection Timeout={2}", server, database, timeoutInSeconds);
        }

        public static string getSSPIConnectionString( string server, string database, int timeoutInSeconds, int commandTimeoutSeconds)
        {
            return String.Format( "Server= {0};Database={1};Integrated Security=SSPI;Connection Timeout={2};Command Timeout={3}", server, database, timeoutInSeconds, commandTimeoutSeconds);
        }

        /// <summary>
        /// The argument order is server, user, password, database, which differs from the key order
        /// Server, Database, User ID, PWD in the result.
        /// </summary>
        public static string getConnectionString( string server, string user, string password, string database)
        {
            return String.Format( "Server= {0};Database={1};User ID={2};PWD={3};", server, database, user, password);
        }

        public static string getConnectionString( string server, string user, string password, string database, int timeoutInSeconds)
        {
            return String.Format( "Server= {0};Database={1};User ID={2};PWD={3};Connection Timeout={4}", server, database, user, password, timeoutInSeconds.ToString());
        }

        public static string getConnectionString( string server, string user, string password, string database, int timeoutInSeconds, int commandTimeoutSeconds)
        {
            return String.Format( "Server= {0};Database={1};User ID={2};PWD={3};Connection Timeout={4};Command Timeout={5}", server, database, user, password, timeoutInSeconds.ToString(), commandTimeoutSeconds.ToString());
        }

        /// <summary>
        /// Fills the first table of ds with the row whose primary key equals pk_id, or with every
        /// row when pk_id is SqlInt32.Null, because the condition also accepts a null parameter.
        /// ds.Tables[0] must already carry a primary key, and only its first key column is used.
        /// </summary>
        public static DataTable getTableByPk( string sqlConnectString, DataSet ds, System.Data.SqlTypes.SqlInt32 pk_id)
        {
            string tableName   = ds.Tables[0].TableName;
            string primaryKey  = ds.Tables[0].PrimaryKey[0].ColumnName;
            // For table Orders keyed on OrderId this reads: select * from Orders where (OrderId =
            // @OrderId or @OrderId is null).
            string sql         = String.Format    (  "select * from {0} where ({1} = @{1} or @{1} is null)", tableName, primaryKey);

            SqlDataAdapter sda = new SqlDataAdapter( sql, sqlConnectString);

            sda.SelectCommand.Parameters.Add( new SqlParameter("@" + primaryKey, pk_id));

            // The adapter opens and closes its own connection from the string; rows go into the
            // existing table by name, and since that table has a primary key, a row whose key is
            // already present is refreshed rather than added twice.
            sda.Fill( ds, ds.Tables[0].TableName);

            return ds.Tables[0];
        }

        public static SqlDataAdapter getAdapter(  string sqlConnection, string tableName, params SqlParameter[] filters)
        {
            return getAdapter( sqlConnection, tableName, null, filters);
        }

        /// <summary>
        /// Builds, but does not run, an adapter selecting every column of tableName. Each filter
        /// becomes a LIKE condition on the column named by its parameter name minus the first
        /// character, and additionalCondition is appended verbatim when non-empty. The connection
        /// is created unopened, and Fill opens it when it runs.
        /// </summary>
        public static SqlDataAdapter getAdapter(  string sqlConnection, string tableName, string additionalCondition, params SqlParameter[] filters)
        {
            SqlDataAdapter da       = new SqlDataAdapter();
            da.SelectCommand        = new SqlCommand();
            // The always-true 1=1 lets every later condition start with " and ", whatever the
            // filter count, zero included.
            da.SelectCommand.CommandText = " select * from [" + tableName + "] where 1=1 ";

            if ( filters != null)
            {
                for ( int i = 0 ; i < filters.Length ; ++ i)
                {
                    // A parameter named "@City" with the value "Lon%" adds " and City like @City";
                    // the parameter object itself moves into this command's collection.
                    da.SelectCommand.CommandText   += " and " + filters[i].ParameterName.Substring(1) + " like " + filters[i].ParameterName;
                    da.SelectCommand.Parameters.Add( filters[i]);
                }
            }

            if ( additionalCondition != null && additionalCondition != "" )
            {
                da.SelectCommand.CommandText   += " and " + additionalCondition;
            }

            da.SelectCommand.Connection = new SqlConnection( sqlConnection);

            return da;
        }

        /// <summary>
        /// Each column is offered twice, under its ordinal as text and under its lowercased name,
        /// both with the value's ToString, so a NULL becomes an empty string. The format is
        /// lowercased before binding, so the literal text of the result comes out lowercased too.
        /// </summary>
        public static string formatRowExpresion( DataRow row, string format)
        {
            ArrayList namedParameters = new ArrayList();
            foreach ( DataColumn column in row.Table.Columns)
            {
                namedParameters.Add( new Shared.DataStructures.NamedParameter( column.Ordinal.ToString(), row[ column.ColumnName].ToString()));
                namedParameters.Add( new Shared.DataStructures.NamedParameter( column.ColumnName.ToLower(), row[ column.ColumnName].ToString()));
            }

            return  Template.bind( format.ToLower(), (Shared.DataStructures.NamedParameter[])namedParameters.ToArray( typeof(Shared.DataStructures.NamedParameter)));
        }

        /// <summary>
        /// Replaces each {n} token with the name of column n, e.g. "{0} by {2}" over the columns
        /// Id, Name, City gives "Id by City". A token that is not a number from 0 to 255, or that
        /// points past the last column, ends in the generic parse exception.
        /// </summary>
        public static string formatColumnExpresion( DataTable table, string format)
        {
            string returned = format;

            string token = Template.getNextToken( returned, "{", "}");
            while ( token != null)
            {
                try
                {
                    byte columnOrdinal = Byte.Parse( token.Substring( 1, token.Length - 2));
                    returned = returned.Replace( token, table.Columns[ columnOrdinal].ColumnName);
                }
                catch
                {
                    throw new Exception( "Error parsing column expression");
                }

                token = Template.getNextToken( returned, "{", "}");
            }

            return returned;
        }

        /// <summary>
        /// Windows-authentication shortcut that passes null for both credentials.
        /// </summary>
        public
        static
        void
                backupDatabaseWithSSPI( string serverName, string databaseName, string file)
        {
            backupDatabase( serverName, databaseName, file, null, null);
        }

        /// <summary>
        /// Backs up one database to a file through the SQL-DMO server and backup objects. Passing
        /// null for both userName and password selects Windows authentication; if either is set, a
        /// SQL login is used. Once connected, the connection is dropped in finally even when the
        /// database lookup or the backup fails.
        /// </summary>
        public
        static
        void
                backupDatabase( string serverName, string databaseName, string file, string userName, string password)
        {
            SQLServerClass sqlServer = new SQLServerClass();
            BackupClass backup = new BackupClass();

            if( userName == null && password == null)
            {
                sqlServer.LoginSecure = true;
            }
            else
            {
                sqlServer.LoginSecure = false;
            }
            sqlServer.Connect( serverName, userName, password);

            try
            {
                Console.WriteLine( "server {0}", sqlServer.Name);

                Database database = (Database)sqlServer.Databases.Item( databaseName, null);
                Console.WriteLine( "database {0}", database.Name);

                backup.Database = database.Name;
                backup.Files = file;

                backup.SQLBackup( sqlServer);
            }
            finally
            {
                sqlServer.DisConnect();
            }
            sqlServer = null;
        }

        /// <summary>
        /// Backs up a database with a BACKUP DATABASE statement over an integrated-security
        /// connection. The folder creation and the existing-file check run on this machine, while
        /// the server writes the file, so the path has to mean the same place to both.
        /// </summary>
        public
        static
        void
                backupDatabaseSSPI( string serverAndInstance, string databaseName, string backupFileName)
        {
            // The folder is everything before the last backslash, so backupFileName must contain
            // one; "D:\Bak\Sales.bak" creates D:\Bak, and an existing folder is left as it is.
            DirectoryInfo dinfo     = Directory.CreateDirectory( backupFileName.Substring( 0, backupFileName.LastIndexOf( "\\")));
            // Folder permissions exist on Windows only.
            if ( Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                DirectorySecurity dSec  = dinfo.GetAccessControl();
                dSec.AddAccessRule(     new FileSystemAccessRule(
                                                "Everyone",
                                                FileSystemRights.Modify,
                                                AccessControlType.Allow)
                                       );

                dinfo.SetAccessControl( dSec);
            }

            // BACKUP to an existing file appends a new backup set by default, so deleting the file
            // first leaves it holding this backup only.
            if ( File.Exists( backupFileName))
            {
                File.Delete( backupFileName);
            }

            string sql  = "BACKUP DATABASE @databaseName TO DISK = @backupFileName";

            using ( SqlConnection sqlConn = new SqlConnection( String.Format( "Data Source={0};Initial Catalog={1};Integrated Security=True", serverAndInstance, databaseName)))
            {
                // With this flag off, errors of user severity (such as a target file that cannot be
                // written) arrive as exceptions, not as info messages.
                sqlConn.FireInfoMessageEventOnUserErrors = false;
                
                sqlConn.Open();

                SqlCommand sqlCmd   = new SqlCommand( sql, sqlConn);
                // The database name goes in as a parameter, which BACKUP DATABASE accepts in place
                // of a literal name.
                sqlCmd.Parameters.AddWithValue( "@databaseName", databaseName);
                sqlCmd.Parameters.AddWithValue( "@backupFileName", backupFileName);
                sqlCmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Lays the chosen columns out as left-aligned fixed-width text: a header of column names,
        /// a blank line, then one CRLF-terminated line per row. Widths pad but never cut, so a
        /// longer value pushes the following columns to the right.
        /// </summary>
        public
        static
        String
                serializeTable(     DataTable table, string[] columns, int[] columnsLength)
        {
            if ( columns.Length != columnsLength.Length)
            {
                throw new Exception( "The size of the columns vector must be the same as the size of the columnsLength vector");
            }

            StringBuilder returned = new StringBuilder();

            //Serialize the header:
            for ( int columnIndex = 0 ; columnIndex < columns.Length ; ++ columnIndex)
            {
                // A width of 6 builds the format "{0,-6}", turning "Name" into "Name  ".
                returned.Append( String.Format( "{0,-" + columnsLength[columnIndex].ToString() + "}", columns[columnIndex]));
            }
            returned.Append( "\r\n\r\n");

            //Serialize the lines:
            for( int rowIndex = 0 ; rowIndex < table.Rows.Count ; ++ rowIndex)
            {
                for ( int columnIndex = 0 ; columnIndex < columns.Length ; ++ columnIndex)
                {
                    // Values are read by column name, so each entry of columns must exist in
                    // table; a NULL value prints as blanks.
                    returned.Append( String.Format( "{0,-" + columnsLength[columnIndex].ToString() + "}", table.Rows[rowIndex][ columns[columnIndex]]));
                }

                returned.Append( "\r\n");
            }

            return returned.ToString();
        }
    }
}
