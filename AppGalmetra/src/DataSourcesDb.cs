/*
 * Stores data source settings in the DataSources table, keyed by dataSource_guid, and keeps each
 * source's user count and last query time current. Each method runs one statement through DBTools
 * against Configuration.connectionString. get fills the typed DataSourcesDs, the update methods
 * return the @@rowcount that their SQL selects, and the delete methods splice an id list that
 * SqlIdList.sanitize has rewritten into the statement.
 */
using System;
using System.Data.SqlClient;
using Shared.DB;
using App_Galmetra.DataModel;

namespace App_Galmetra {
    public class DataSourcesDb {

        public static DataSourcesDs.DataSourcesDataTable get( params SqlParameter[] filters ) {

            DataSourcesDs ds = new DataSourcesDs();
            // Constraints are not switched off here, so Fill can throw if the loaded rows break
            // the typed dataset's constraints.
            DBTools.getAdapter( Configuration.connectionString, ds.DataSources.TableName, filters ).Fill( ds, ds.DataSources.TableName );

            return ds.DataSources;
        }

        public static int updateDataSources( Guid dataSource_guid, string adDomainName, string userName, string password, string adServerIp, string searchBase, string label ) {

            // Parameter names differ from column names: @adDomainName goes to dataSourceName,
            // @label to dataSourceLabel and @searchBase to adFilter.
            string sql = @"update DataSources set [dataSourceName]=@adDomainName, [dataSourceLabel]=@label, [userName]=@userName, [password]=@password, [serverIpAddress]=@serverIpAddress, [adFilter]=@searchBase where [dataSource_guid]=@dataSource_guid; select cast(@@rowcount as int) updateCount  ";

            return DBTools.executeScalar( Configuration.connectionString, sql,
                new SqlParameter( "@dataSource_guid", dataSource_guid ),
                new SqlParameter( "@adDomainName", adDomainName ),
                new SqlParameter( "@userName", userName ),
                new SqlParameter( "@label", label ),
                new SqlParameter( "@searchBase", searchBase ),
                new SqlParameter( "@password", password ),
                new SqlParameter( "@serverIpAddress", adServerIp ) );
        }

        public static void insertDataSources( string adDomainName, string userName, string password, string adServerIp, string searchBase, string label ) {

            // Only some columns come from the caller. dataSourceType is fixed to 'WinAD',
            // lastQueryTime to the server's getdate(), serverIpPort to the literal '' and
            // userCount to 0.
            string sql = @"insert into DataSources ( dataSourceName, dataSourceLabel, dataSourceType, lastQueryTime, serverIpAddress, serverIpPort, userName, [password], adFilter, userCount ) values( @adDomainName, @label, 'WinAD', getdate(), @serverIpAddress, '', @userName, @password, @searchBase, 0 )	";

            DBTools.executeNonQuery( Configuration.connectionString, sql,
                new SqlParameter( "@adDomainName", adDomainName ),
                new SqlParameter( "@serverIpAddress", adServerIp ),
                new SqlParameter( "@searchBase", searchBase ),
                new SqlParameter( "@label", label ),
                new SqlParameter( "@userName", userName ),
                new SqlParameter( "@password", password ) );
        }

        public static int updateUserCount( Guid dataSource_guid, int userCount ) {

            string sql = "update DataSources set [userCount]=@userCount where [dataSource_guid]=@dataSource_guid; select cast(@@rowcount as int) updateCount  ";

            return DBTools.executeScalar( Configuration.connectionString, sql,
                new SqlParameter( "@dataSource_guid", dataSource_guid ),
                new SqlParameter( "@userCount", userCount ) );
        }

        public static int updateLastQueryTime( Guid dataSource_guid ) {

            // The timestamp is DateTime.Now on the calling machine, whereas insertDataSources sets
            // the first value with getdate() on the database server.
            string sql = "update DataSources set [lastQueryTime]=@lastQueryTime where [dataSource_guid]=@dataSource_guid; select cast(@@rowcount as int) updateCount  ";

            return DBTools.executeScalar( Configuration.connectionString, sql,
                new SqlParameter( "@dataSource_guid", dataSource_guid ),
                new SqlParameter( "@lastQueryTime", DateTime.Now ) );

        }

        /// <summary>
        /// Keeps only the listed dataSource_guid values; sanitize wraps each GUID in single quotes
        /// so it appears in the SQL as a string literal.
        /// </summary>
        public static void deleteOther( string idList ) {

            string sql = String.Format(
                @" delete from DataSources where dataSource_guid not in ( {0} )",
                SqlIdList.sanitize( idList ) );

            DBTools.executeNonQuery( Configuration.connectionString, sql );
        }

        public static void deleteAll() {

            // Truncate empties the whole table in one statement with no condition, unlike the
            // list-based delete methods.
            string sql = @" truncate table DataSources";

            DBTools.executeNonQuery( Configuration.connectionString, sql );
        }

        public static void delete( string idList ) {

            string sql = String.Format(
                @" delete from DataSources where dataSource_guid in ( {0} )",
                SqlIdList.sanitize( idList ) );

            DBTools.executeNonQuery( Configuration.connectionString, sql );
        }

    }
}
