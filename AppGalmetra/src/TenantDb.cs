/*
 * Creates, updates and deletes rows in the Tenant table through DBTools, and defines two tenant ID
 * values. Deleting a tenant first clears its directories, its site and user maps and its Security
 * logins in one SQL batch. The delete and the update check the rowcount of their final statement
 * and throw unless exactly one tenant row was affected.
 */
using System;
using System.Data.SqlTypes;
using App_Galmetra.DataModel;

namespace App_Galmetra {
    public class TenantDb {

        /// <summary>
        /// -1 is also the value updateTenantUser in SecurityDb substitutes for a null tenantID, so
        /// it never equals a real tenant's ID in that check.
        /// </summary>
        public static SqlInt32 UNKNOWN_TENANT = -1;
        public static SqlInt32 NO_TENANT = SqlInt32.Null;

        public static TenantDs.TenantDataTable getTenants( params System.Data.SqlClient.SqlParameter[] filters) {
            TenantDs ds = new TenantDs();
            Shared.DB.DBTools.getAdapter( Configuration.connectionString, ds.Tenant.TableName, filters).Fill( ds, ds.Tenant.TableName);
            return ds.Tenant;
        }

        /// <summary>
        /// The batch deletes child rows before their parents. DirectoryField, DirectoryRow and
        /// DirectorySiteMap find their rows through a subquery on Directory, so they must run while
        /// the tenant's Directory rows still exist. The rowcount comes from the final Tenant delete
        /// only.
        /// </summary>
        public static void delete(int tenantID) {
            if ( Shared.DB.DBTools.executeScalar( Configuration.connectionString,
 @" delete from DirectoryField where directoryID in ( select [id] from Directory where tenantFk = @tenantID );
delete from DirectoryRow where directoryID in ( select [id] from Directory where tenantFk = @tenantID );
delete from DirectorySiteMap where directoryFk in ( select [id] from Directory where tenantFk = @tenantID );
delete from Directory where tenantFk = @tenantID;
delete from TenantSiteMap where tenantFk = @tenantID;
delete from TenantUserMap where tenantFk = @tenantID;
delete from Security where tenantID = @tenantID;

delete from Tenant where id=@tenantID; select cast(@@rowcount as int) deleteCount ",
                new System.Data.SqlClient.SqlParameter( "@tenantID", tenantID)
                )!=1) {
                // This is reached when no tenant has the given ID. The earlier statements in the
                // batch have already run by then, and they matched rows only if orphans with that
                // tenantFk existed.
                throw new Exception( "Unable to delete Tenant " + tenantID); 
            }
        }

        public static void update(
              int tenantID
            , string newName
            , bool isDynamic
            , string filterField
            , string filter
        ) {
            // The batch overwrites the name, the dynamic flag, the filter field and the filter
            // together. It throws when the ID matches no tenant.
            if ( Shared.DB.DBTools.executeScalar( Configuration.connectionString,
                " update Tenant set name=@name, isDynamic=@isDynamic, filterField=@filterField, filter=@filter where id=@tenantID; select cast(@@rowcount as int) updateCount ",
                new System.Data.SqlClient.SqlParameter( "@name", newName),
                new System.Data.SqlClient.SqlParameter( "@isDynamic", isDynamic),
                new System.Data.SqlClient.SqlParameter( "@filterField", filterField),
                new System.Data.SqlClient.SqlParameter( "@filter", filter),
                new System.Data.SqlClient.SqlParameter( "@tenantID", tenantID)
                )!=1) {
                throw new Exception( "Unable to rename tenant " + tenantID); 
            }
        }

        public static int add( string name, bool isDynamic, string filterField, string filter 
       ) {
            // Returns the identity of the new tenant, read with scope_identity().
            return Shared.DB.DBTools.executeScalar( Configuration.connectionString,
 @" insert into Tenant ( name, isDynamic, filterField, filter ) values ( @name, @isDynamic, @filterField, @filter ); select scope_identity() id ",
                    new System.Data.SqlClient.SqlParameter( "@name", name),
                    new System.Data.SqlClient.SqlParameter( "@isDynamic", isDynamic),
                    new System.Data.SqlClient.SqlParameter( "@filterField", filterField),
                    new System.Data.SqlClient.SqlParameter( "@filter", filter)
               );
        }

    }
}
