/*
 * Reads and writes rows of the CUCMSiteDetails table through DBTools, with every call going to
 * Configuration.connectionString. Reads come back as the typed CUCMSiteDetailsDs table. Inserts,
 * updates and deletes run parameterised SQL, and the update methods return the row count that
 * their SQL selects from @@rowcount. updateClusterUserCount chains the count methods: it stores a
 * cluster-wide total from UsersV, then reloads the cluster's rows through get and calls
 * updateSiteUserCount for each site code. The delete methods take a comma-separated id list, which
 * SqlIdList.sanitize rewrites before it is spliced into the statement.
 */
using System;
using System.Data.SqlClient;
using Shared.DB;
using App_Galmetra.DataModel;

namespace App_Galmetra {
    public class CUCMSiteDetailsDb {

        /// <summary>
        /// Fills a new CUCMSiteDetailsDs and returns its CUCMSiteDetails table; the filters are
        /// handed unchanged to DBTools.getAdapter.
        /// </summary>
        public static CUCMSiteDetailsDs.CUCMSiteDetailsDataTable get( params SqlParameter[] filters ) {

            CUCMSiteDetailsDs ds = new CUCMSiteDetailsDs();
            // Constraint checking is switched off before Fill, so rows that break the typed
            // dataset's constraints still load instead of making Fill throw.
            ds.EnforceConstraints = false;
            DBTools.getAdapter( Configuration.connectionString, ds.CUCMSiteDetails.TableName, filters ).Fill( ds, ds.CUCMSiteDetails.TableName );

            return ds.CUCMSiteDetails;
        }

        public static int getNumClusters() {

            // Distinct gives one row per cluster number, so the row count is the number of
            // clusters; for rows with clusterNumber 1, 1 and 2 the result is 2.
            string sql = "select distinct clusterNumber from CUCMSiteDetails ";

            return DBTools.getDataTable( Configuration.connectionString, sql, null ).Rows.Count;

        }

        public static int updateCUCMSiteDetails( int id, string address, string userName, string password, string siteCode, string location, string siteAddress, string prefix, int clusterNumber, int cucmVersion, Guid cmid, string label ) {

            // The trailing select returns @@rowcount from the update, so the caller gets the
            // number of rows whose id matched, or 0 when none did.
            string sql = @"update CUCMSiteDetails set [address]=@address, [userName]=@userName, [password]=@password, [siteCode]=@siteCode, [location]=@location, [siteAddress]=@siteAddress, [prefix]=@prefix, [clusterNumber]=@clusterNumber, [cucmVersion]=@cucmVersion, [cmid]=@cmid, [label]=@label where [id]=@id; select cast(@@rowcount as int) updateCount  ";

            // SqlClient matches parameters by name, so their order here need not follow the order
            // of the columns in the SQL.
            return DBTools.executeScalar( Configuration.connectionString, sql,
                new SqlParameter( "@id", id ),
                new SqlParameter( "@address", address ),
                new SqlParameter( "@userName", userName ),
                new SqlParameter( "@password", password ),
                new SqlParameter( "@siteCode", siteCode ),
                new SqlParameter( "@location", location ),
                new SqlParameter( "@cucmVersion", cucmVersion ),
                new SqlParameter( "@cmid", cmid ),
                new SqlParameter( "@label", label ),
                new SqlParameter( "@siteAddress", siteAddress ),
                new SqlParameter( "@clusterNumber", clusterNumber ),
                new SqlParameter( "@prefix", prefix ) );
        }

        public static void insertCUCMSiteDetails( string address, string userName, string password, string siteCode, string location, string siteAddress, string prefix, int clusterNumber, int cucmVersion, Guid cmid, string label ) {

            // New rows start with clusterUserCount and siteUserCount at 0, and
            // updateClusterUserCount and updateSiteUserCount fill them in later.
            string sql = @"insert into CUCMSiteDetails ([address], [userName], [password], [siteCode], [location], [siteAddress], [prefix], [clusterNumber], [cucmVersion], [cmid], [label], [clusterUserCount], [siteUserCount] ) values ( @address, @userName, @password, @siteCode, @location, @siteAddress, @prefix, @clusterNumber, @cucmVersion, @cmid, @label, 0, 0 )";

            DBTools.executeNonQuery( Configuration.connectionString, sql,
                new SqlParameter( "@address", address ),
                new SqlParameter( "@userName", userName ),
                new SqlParameter( "@password", password ),
                new SqlParameter( "@siteCode", siteCode ),
                new SqlParameter( "@location", location ),
                new SqlParameter( "@cmid", cmid ),
                 new SqlParameter( "@label", label ),
                new SqlParameter( "@cucmVersion", cucmVersion ),
                new SqlParameter( "@siteAddress", siteAddress ),
                new SqlParameter( "@clusterNumber", clusterNumber ),
                new SqlParameter( "@prefix", prefix
                 ) );
        }

        /// <summary>
        /// First writes the cluster total from UsersV into every CUCMSiteDetails row of that
        /// cluster, then recounts each site of the cluster by matching UsersV.filter against its
        /// site code. The return value is the row count of the cluster update only, not of the site
        /// updates.
        /// </summary>
        public static int updateClusterUserCount( int clusterNumber ) {

            // Update cluster User count
            string clusterUserCountSql = "select COUNT(*) from UsersV where clusterNumber = @clusterNumber ";

            int clusterUserCount = DBTools.executeScalar( Configuration.connectionString, clusterUserCountSql, new SqlParameter( "@clusterNumber", clusterNumber ) );

            string cnsql = "update CUCMSiteDetails set [clusterUserCount]=@clusterUserCount where [clusterNumber]=@clusterNumber; select cast(@@rowcount as int) updateCount  ";

            int res = DBTools.executeScalar( Configuration.connectionString, cnsql,
                new SqlParameter( "@clusterNumber", clusterNumber ),
                new SqlParameter( "@clusterUserCount", clusterUserCount ) );

            // Reloads the cluster's rows through get with a @clusterNumber filter, and the loop
            // below runs once for each row returned.
            CUCMSiteDetailsDs.CUCMSiteDetailsDataTable cucms = CUCMSiteDetailsDb.get( new SqlParameter( "@clusterNumber", clusterNumber ) );

            string utsql = "select COUNT(*) from UsersV where ([filter]=@filter) ";

            foreach( CUCMSiteDetailsDs.CUCMSiteDetailsRow r in cucms ) {

                // A site is counted as the users whose filter equals its siteCode; for example, a
                // site code with 12 matching UsersV rows gets siteUserCount 12.
                int siteUserCount = DBTools.executeScalar( Configuration.connectionString, utsql, new SqlParameter( "@filter", r.siteCode ) );
                // updateSiteUserCount matches on siteCode alone, not on cluster number.
                CUCMSiteDetailsDb.updateSiteUserCount( r.siteCode, siteUserCount );
            }

            return res;
        }

        public static int updateSiteUserCount( string siteCode, int siteUserCount ) {

            // Matches by siteCode, so every row with that code is updated, and the returned
            // @@rowcount can be more than 1.
            string sql = "update CUCMSiteDetails set [siteUserCount]=@siteUserCount where [siteCode]=@siteCode; select cast(@@rowcount as int) updateCount  ";

            return DBTools.executeScalar( Configuration.connectionString, sql,
                new SqlParameter( "@siteCode", siteCode ),
                new SqlParameter( "@siteUserCount", siteUserCount ) );
        }

        /// <summary>
        /// Keeps only the listed ids. The list goes through SqlIdList.sanitize first, and an item
        /// that is neither a GUID nor an integer makes sanitize throw before any SQL runs.
        /// </summary>
        public static void deleteOther( string idList ) {

            string sql = String.Format(
                @" delete from CUCMSiteDetails where id not in ( {0} )",
                SqlIdList.sanitize( idList ) );

            DBTools.executeNonQuery( Configuration.connectionString, sql );
        }

        /// <summary>
        /// Uses the same list handling as deleteOther, but removes only the listed ids.
        /// </summary>
        public static void delete( string idList ) {

            string sql = String.Format(
                @" delete from CUCMSiteDetails where id in ( {0} )",
                SqlIdList.sanitize( idList ) );

            DBTools.executeNonQuery( Configuration.connectionString, sql );
        }


    }
}
