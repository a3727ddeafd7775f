/*
 * Reads and edits the links between tenants and sites in TenantSiteMap. It also finds the mapping
 * that applies to a phone, joining the phone's Device row on either its device pool or its calling
 * search space, depending on Configuration.siteType. Removing a site from a tenant also removes
 * that site from the tenant's directories.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using App_Galmetra.DataModel;

namespace App_Galmetra {

    public class TenantSiteMapDb {

        /// <summary>
        /// The rows come from the stored procedure getTenantSites, called with the tenant key.
        /// </summary>
        public static DataTable getTenantSites( int tenantFk) {
            return Shared.DB.DBTools.getDataTable(
                  Configuration.connectionString
                , " exec getTenantSites @tenantFk "
                , new SqlParameter( "@tenantFk", tenantFk)
            );
        }

        public static void insert( int tenantFk, Guid siteFk) {
            Shared.DB.DBTools.executeNonQuery(
                  Configuration.connectionString
                , " insert into TenantSiteMap( tenantFk, siteFk ) values( @tenantFk, @siteFk ) "
                , new SqlParameter( "@tenantFk", tenantFk)
                , new SqlParameter( "@siteFk", siteFk)
            );
        }

        public static void delete( int tenantFk, Guid siteFk) {
            // The batch has two statements. The first unmaps the site from every directory owned
            // by the tenant, and the second removes the tenant's own link. Rows in
            // DirectorySiteMap for other tenants' directories are left alone.
            Shared.DB.DBTools.executeNonQuery(
                  Configuration.connectionString
                , @"delete from DirectorySiteMap 
where directoryFk in ( select [id] from directory where tenantFk = @tenantFk ) 
and siteFk = @siteFk
delete from TenantSiteMap 
where tenantFk = @tenantFk 
and siteFk = @siteFk"
                , new SqlParameter( "@tenantFk", tenantFk)
                , new SqlParameter( "@siteFk", siteFk)
            );
        }


        /// <summary>
        /// Returns the tenant site mapping of the named phone's site, which is
        /// its device pool or calling search space depending on the configured site type
        /// </summary>
        /// <param name="phoneName"></param>
        /// <returns></returns>
        public static TenantSiteMapDs.TenantSiteMapRow getPhoneSiteData(string phoneName) {
            // When tenancy is switched off there is no site mapping, and null is returned without
            // querying the database.
            if (Configuration.siteType == SITE_TYPE.NO_TENANT)
                return null;

            string fkToReturn = "";

            // Any site type other than DEVICE_POOLS, including ones added later, joins on the
            // calling search space column.
            if (Configuration.siteType == SITE_TYPE.DEVICE_POOLS) {
                fkToReturn = "DevicePoolFk";
            } else
                fkToReturn = "CallingSearchSpaceFk";

            try {
                string sql = string.Format(
                @" select TenantSiteMap.*  from TenantSiteMap 
 inner join Device on TenantSiteMap.siteFk = {0} 
 where name = @phoneName", fkToReturn);

                TenantSiteMapDs ds = new TenantSiteMapDs();
                // SqlDataAdapter.Fill opens the closed connection itself and closes it again after
                // filling.
                SqlDataAdapter da = new SqlDataAdapter(new SqlCommand(sql, new SqlConnection(Configuration.connectionString)) { Parameters = { { "@phoneName", phoneName } } });
                da.Fill(ds, ds.TenantSiteMap.TableName);

                // If several mappings match the phone, only the first one filled is returned.
                if (ds.TenantSiteMap.Count == 0)
                    return null;
                else
                    return ds.TenantSiteMap[0];
            } catch (Exception ex) {
                // Any failure is logged and turned into null, so callers see the same result as
                // for a phone with no mapping.
                Configuration.logger.LogError(ex);  return null;
            }
        }

    }

}
