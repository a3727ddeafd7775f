/*
 * Links directories to sites through the DirectorySiteMap table, one row per directory and site
 * pair. It lists the directories for one site, or all directories, as id and name columns in an
 * untyped DataTable. It also lists a directory's sites through the getDirectorySites stored
 * procedure and adds or removes single links.
 */
using System;
using Shared.DB;
using System.Data;
using System.Data.SqlClient;

namespace App_Galmetra {

    public class DirectorySiteMapDb {

        /// <summary>
        /// The join keeps only map rows whose directory exists and returns that directory's id and
        /// name.
        /// </summary>
        public static DataTable getDirectoriesBySite( System.Data.SqlTypes.SqlGuid siteFk ) {
            return DBTools.getDataTable( Configuration.connectionString,
                @"select Directory.[id], Directory.[name] from DirectorySiteMap join Directory on Directory.[id] = DirectorySiteMap.directoryFk where siteFk = @siteFk ",
                new SqlParameter( "@siteFk", siteFk ) );
        }

        public static DataTable getAllDirectories() {
            return DBTools.getDataTable( Configuration.connectionString,
                @"select Directory.[id], Directory.[name] from Directory " );
        }

        public static DataTable getDirectorySites( int directoryID ) {

            // The stored procedure's result set is returned as it is, so its columns are decided
            // by getDirectorySites.
            return DBTools.getDataTable( Configuration.connectionString,
                @" exec getDirectorySites @directoryID ",
                new SqlParameter( "@directoryID", directoryID ) );
        }

        public static void insert( int directoryID, Guid siteFk ) {

            // Nothing here checks for an existing pair, so a repeated pair is refused or stored
            // according to the table's own keys.
            DBTools.executeNonQuery( Configuration.connectionString,
                @" insert into DirectorySiteMap( directoryFk, siteFk ) values( @directoryID, @siteFk ) ",
                new SqlParameter( "@directoryID", directoryID ),
                new SqlParameter( "@siteFk", siteFk ) );
        }

        public static void delete( int directoryID, Guid siteFk ) {

            // Removes only the link between this directory and this site, so the directory's other
            // sites keep their links.
            DBTools.executeNonQuery( Configuration.connectionString,
                @" delete from DirectorySiteMap where directoryFk = @directoryID and siteFk = @siteFk",
                new SqlParameter( "@directoryID", directoryID ),
                new SqlParameter( "@siteFk", siteFk ) );
        }

    }
}
