/*
 * Holds device records in the Device table, keyed by a pkid GUID that the caller supplies. get
 * reads the table into a typed DeviceDs. updateDeviceData reports through @@rowcount whether a row
 * with that pkid was changed, and insertDeviceData writes the same seven values as a new row.
 * delete and deleteOther take a list of pkids that SqlIdList.sanitize checks before it enters the
 * SQL.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using Shared.DB;
using App_Galmetra.DataModel;

namespace App_Galmetra {
    public class DeviceDb {

        public static DeviceDs.DeviceDataTable get( params SqlParameter[] filters ) {

            DeviceDs ds = new DeviceDs();
            DBTools.getAdapter( Configuration.connectionString, ds.Device.TableName, filters ).Fill( ds, ds.Device.TableName );

            return ds.Device;
        }


        public static int updateDeviceData( Guid pkid, string name, string description, string model, Guid devicePoolFk, Guid callingSearchSpaceFk, int clusterNumber ) {

            // The statement ends with select cast(@@rowcount as int), so executeScalar returns the
            // number of Device rows with this pkid that were updated, or 0 when there are none.
            string sql = "update Device set " +
                "name=@name" +
                ", description=@description" +
                ", model=@model" +
                ", devicePoolFk=@devicePoolFk" +
                ", callingSearchSpaceFk=@callingSearchSpaceFk" +
                ", clusterNumber=@clusterNumber" +
                " where pkid=@pkid; select cast(@@rowcount as int) updateCount  ";

            return DBTools.executeScalar( Configuration.connectionString, sql,
                new SqlParameter( "@pkid", pkid ),
                new SqlParameter( "@name", name ),
                new SqlParameter( "@description", description ),
                new SqlParameter( "@model", model ),
                new SqlParameter( "@devicePoolFk", devicePoolFk ),
                new SqlParameter( "@clusterNumber", clusterNumber ),
                new SqlParameter( "@callingSearchSpaceFk", callingSearchSpaceFk ) );
        }

        public static void insertDeviceData( Guid pkid, string name, string description, string model, Guid devicePoolFk, Guid callingSearchSpaceFk, int clusterNumber ) {

            // The pkid key comes from the caller and is written exactly as given.
            string sql = "insert into Device (pkid, name, description, model, devicePoolFk, callingSearchSpaceFk, clusterNumber ) " +
                "values ( @pkid, @name, @description, @model, @devicePoolFk, @callingSearchSpaceFk, @clusterNumber )";

            DBTools.executeNonQuery( Configuration.connectionString, sql,
                new SqlParameter( "@pkid", pkid ),
                new SqlParameter( "@name", name ),
                new SqlParameter( "@description", description ),
                new SqlParameter( "@model", model ),
                new SqlParameter( "@devicePoolFk", devicePoolFk ),
                new SqlParameter( "@clusterNumber", clusterNumber ),
                new SqlParameter( "@callingSearchSpaceFk", callingSearchSpaceFk ) );
        }


        /// <summary>
        /// Removes every Device row whose pkid is not in the list; sanitize quotes each GUID, so
        /// two GUIDs become two quoted values joined by ', '.
        /// </summary>
        public static void deleteOther( string pkidList ) {

            string sql = String.Format(
                @" delete from Device where pkid not in ( {0} )",
                SqlIdList.sanitize( pkidList ) );

            DBTools.executeNonQuery( Configuration.connectionString, sql );
        }

        /// <summary>
        /// Removes only the listed pkids, after the same list checks as deleteOther.
        /// </summary>
        public static void delete( string pkidList ) {

            string sql = String.Format(
                @" delete from Device where pkid in ( {0} )",
                SqlIdList.sanitize( pkidList ) );

            DBTools.executeNonQuery( Configuration.connectionString, sql );
        }


    }
}
