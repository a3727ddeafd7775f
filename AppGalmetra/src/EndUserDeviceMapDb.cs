/*
 * Stores which end user goes with which device in the EndUserDeviceMap table. Each mapping is
 * keyed by its own pkid and holds the two GUIDs fkEndUser and fkDevice. get loads the typed
 * EndUserDeviceMapDs, and the update reports @@rowcount, so 0 means no mapping had that pkid.
 * delete and deleteOther remove the listed pkids, or every pkid not listed, after
 * SqlIdList.sanitize has checked the list.
 */
using System;
using System.Data.SqlClient;
using Shared.DB;
using App_Galmetra.DataModel;

namespace App_Galmetra {
    public class EndUserDeviceMapDb {

        public static EndUserDeviceMapDs.EndUserDeviceMapDataTable get( params SqlParameter[] filters ) {

            EndUserDeviceMapDs ds = new EndUserDeviceMapDs();
            DBTools.getAdapter( Configuration.connectionString, ds.EndUserDeviceMap.TableName, filters ).Fill( ds, ds.EndUserDeviceMap.TableName );

            return ds.EndUserDeviceMap;
        }

        public static int updateEndUserDeviceMap( Guid pkid, Guid fkEndUser, Guid fkDevice ) {

            // Only the two links change, and pkid stays as the key.
            string sql = @"update EndUserDeviceMap set  [fkEndUser]=@fkEndUser, [fkDevice]=@fkDevice where [pkid]=@pkid; select cast(@@rowcount as int) updateCount  ";

            return DBTools.executeScalar( Configuration.connectionString, sql,
                new SqlParameter( "@pkid", pkid ),
                new SqlParameter( "@fkEndUser", fkEndUser ),
                new SqlParameter( "@fkDevice", fkDevice ) );
        }

        public static void insertEndUserDeviceMap( Guid pkid, Guid fkEndUser, Guid fkDevice ) {

            // All three values, including the pkid key, come from the caller.
            string sql = @"insert into EndUserDeviceMap ([pkid], [fkEndUser], [fkDevice] ) values ( @pkid, @fkEndUser, @fkDevice )";

            DBTools.executeNonQuery( Configuration.connectionString, sql,
                new SqlParameter( "@pkid", pkid ),
                new SqlParameter( "@fkEndUser", fkEndUser ),
                new SqlParameter( "@fkDevice", fkDevice ) );
        }

        /// <summary>
        /// Removes only the listed mappings; a list item that is not a GUID or integer makes
        /// sanitize throw first.
        /// </summary>
        public static void delete( string idList ) {

            string sql = String.Format(
                @" delete from EndUserDeviceMap where pkid in ( {0} )",
                SqlIdList.sanitize( idList ) );

            DBTools.executeNonQuery( Configuration.connectionString, sql );
        }

        /// <summary>
        /// Removes every mapping whose pkid is missing from the list, leaving only the listed ones.
        /// </summary>
        public static void deleteOther( string idList ) {

            string sql = String.Format(
                @" delete from EndUserDeviceMap where pkid not in ( {0} )",
                SqlIdList.sanitize( idList ) );

            DBTools.executeNonQuery( Configuration.connectionString, sql );
        }
    }

}
