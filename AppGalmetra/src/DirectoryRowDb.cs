/*
 * Reads and writes directory entries in the DirectoryRow table. update and insert take a typed row
 * and let DbScripts build the SQL and its parameters from the row's table and values. delete
 * removes one row by id and throws unless exactly one row was removed.
 */
using System;
using System.Data.SqlClient;
using Shared.DB;
using App_Galmetra.DataModel;

namespace App_Galmetra {
    public class DirectoryRowDb {

        public static DirectoryRowDs.DirectoryRowDataTable getDirectoryRows( string additionalCondition, params SqlParameter[] filters ) {
            DirectoryRowDs ds = new DirectoryRowDs();
            DBTools.getAdapter( Configuration.connectionString, ds.DirectoryRow.TableName, additionalCondition, filters ).Fill( ds, ds.DirectoryRow.TableName );
            return ds.DirectoryRow;
        }

        /// <summary>
        /// This overload passes an empty additional condition.
        /// </summary>
        public static DirectoryRowDs.DirectoryRowDataTable getDirectoryRows( params SqlParameter[] filters ) {
            return getDirectoryRows( "", filters );
        }

        public static void delete( int rowID ) {

            int deleteCount = DBTools.executeScalar( Configuration.connectionString,
                @" delete from DirectoryRow where id=@id; select cast(@@rowcount as int) deleteCount ",
                new SqlParameter( "@id", rowID ) );

            if( deleteCount != 1 ) {
                throw new Exception( "Unable to delete directory row." );
            }
        }


        public static void update( DirectoryRowDs.DirectoryRowRow row ) {

            // The script from DbScripts.getUpdateSql must yield one int through executeScalar, and
            // any value other than 1 throws.
            if( DBTools.executeScalar( Configuration.connectionString, DbScripts.getUpdateSql( row.Table ),
                DbScripts.getSqlParameters( row ) ) != 1 ) {
                throw new Exception( "Unable to update directory row." );
            }
        }

        public static int insert( DirectoryRowDs.DirectoryRowRow row ) {

            // The result is whatever int the insert script's scalar returns, passed back without a
            // check.
            return DBTools.executeScalar( Configuration.connectionString, DbScripts.getInsertSql( row.Table ),
                DbScripts.getSqlParameters( row ) );

        }
    }
}
