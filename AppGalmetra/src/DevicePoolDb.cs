/*
 * Reads and writes the DevicePool table, which holds a name and cluster number for each pkid.
 * Besides get, insert and update, it offers three ways to delete: all rows, the listed pkids, or
 * every pkid not listed. Both list forms pass through SqlIdList.sanitize first.
 */
using System;
using System.Data.SqlClient;
using Shared.DB;
using App_Galmetra.DataModel;

namespace App_Galmetra {
    public class DevicePoolDb {

        public static DevicePoolDs.DevicePoolDataTable get( params SqlParameter[] filters ) {

            DevicePoolDs ds = new DevicePoolDs();
            DBTools.getAdapter( Configuration.connectionString, ds.DevicePool.TableName, filters ).Fill( ds, ds.DevicePool.TableName );

            return ds.DevicePool;
        }

        public static void deleteAll() {

            // A delete without a where clause clears every pool row.
            string sql = @" delete from DevicePool ";

            DBTools.executeNonQuery( Configuration.connectionString, sql );

        }

        public static void delete( string pkidList ) {

            string sql = String.Format(
                @" delete from DevicePool where pkid in ( {0} )",
                SqlIdList.sanitize( pkidList ) );

            DBTools.executeNonQuery( Configuration.connectionString, sql );

        }

        public static void deleteOther( string pkidList ) {

            string sql = String.Format(
                @" delete from DevicePool where pkid not in ( {0} )",
                SqlIdList.sanitize( pkidList ) );

            DBTools.executeNonQuery( Configuration.connectionString, sql );
        }

        public static void insert( Guid pkid, string name, int clusterNumber ) {

            // No column list is given, so the values must line up with the table's column order:
            // pkid, then name, then clusterNumber.
            string sql = @"insert into DevicePool values ( @pkid, @name, @clusterNumber )";

            DBTools.executeNonQuery( Configuration.connectionString, sql,
                new SqlParameter( "@pkid", pkid ),
                new SqlParameter( "@clusterNumber", clusterNumber ),
                new SqlParameter( "@name", name ) );

        }

        public static int update( Guid pkid, string name, int clusterNumber ) {

            // The trailing select returns @@rowcount, so the result is 0 when no pool has this
            // pkid.
            string sql = @"update  DevicePool " +
                " set name=@name, clusterNumber=@clusterNumber " +
            " where pkid=@pkid; select cast(@@rowcount as int) updateCount";

            return DBTools.executeScalar( Configuration.connectionString, sql,
                new SqlParameter( "@pkid", pkid ),
                new SqlParameter( "@clusterNumber", clusterNumber ),
                new SqlParameter( "@name", name ) );

        }

    }
}
