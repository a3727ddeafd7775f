/*
 * Creates, renames and deletes phone directories held in the Directory table, together with their
 * dependent rows. add inserts the directory and then seven default fields through
 * DirectoryFieldDb. delete removes fields, rows and site links before removing the directory
 * itself. delete and rename read back a row count and throw when it is not exactly 1.
 */
using System;
using Shared.DB;
using System.Data.SqlClient;
using Shared;
using App_Galmetra.DataModel;

namespace App_Galmetra {
    public class DirectoryDb {

        public static DirectoryDs.DirectoryDataTable getDirectories( params SqlParameter[] filters ) {

            DirectoryDs ds = new DirectoryDs();
            DBTools.getAdapter( Configuration.connectionString, ds.Directory.TableName, filters ).Fill( ds, ds.Directory.TableName );

            return ds.Directory;
        }

        public static void delete( int directoryID ) {

            // Child tables are cleared before Directory so that no DirectoryField, DirectoryRow or
            // DirectorySiteMap rows keep the removed id. @@rowcount reflects only the final
            // delete, so deleteCount is the number of Directory rows removed.
            int deleteCount = DBTools.executeScalar( Configuration.connectionString,
                @" delete from DirectoryField where directoryID = @directoryID; " +
                @" delete from DirectoryRow where directoryID = @directoryID; " +
                @" delete from DirectorySiteMap where directoryFk = @directoryID; " +
                @" delete from Directory where id=@directoryID; select cast(@@rowcount as int) deleteCount ",
                new SqlParameter( "@directoryID", directoryID ) );

            // Any count other than 1 raises an exception that names the directory id.
            if( deleteCount != 1 ) {
                throw new Exception( "Unable to delete Directory " + directoryID );
            }
        }

        public static void rename( int directoryID, string newName ) {

            int updateCount = DBTools.executeScalar( Configuration.connectionString,
                @" update Directory set name=@name where id=@directoryID; select cast(@@rowcount as int) updateCount ",
                new SqlParameter( "@name", newName ),
                new SqlParameter( "@directoryID", directoryID ) );

            if( updateCount != 1 ) {
                throw new Exception( "Unable to rename Directory " + directoryID );
            }
        }

        public static int add( string name, int tenantFk ) {

            // scope_identity() returns the identity value produced by this insert in the same
            // scope, and that value becomes the new directory's id.
            int directoryID = DBTools.executeScalar( Configuration.connectionString,
                @" insert into Directory ( name, tenantFk ) values ( @name, @tenantFk ); select scope_identity() id ",
                new SqlParameter( "@name", name ),
                new SqlParameter( "@tenantFk", tenantFk ) );

            // Creates fields numbered 1 to 7, which insertDefault names 'Field 1' to 'Field 7'.
            for( int i = 1; i <= 7; i++ ) {
                DirectoryFieldDb.insertDefault( directoryID, i );
            }
            return directoryID;
        }

    }
}
