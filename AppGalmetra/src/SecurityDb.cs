/*
 * Manages login accounts in the Security table, where each account has a user name, a password and
 * an optional tenant ID. Lookups go through getUsers, and getUser narrows that to one name and
 * throws when none is found, so verifyPassword throws as well for an unknown name. verifyPassword
 * hashes the supplied password and compares the result with the stored value. The write methods
 * delete by tenant, insert, replace a tenant's login, and update an account by name.
 */
using App_Galmetra.DataModel;
#pragma warning disable 1591

namespace App_Galmetra {
    
    
    public class SecurityDb {
        /// <summary>
        /// Fills a typed Security table through the shared adapter builder with the given filters,
        /// and returns an empty table when nothing matches.
        /// </summary>
        public static SecurityDs.SecurityDataTable getUsers(params System.Data.SqlClient.SqlParameter[] filters) {
            SecurityDs ds = new SecurityDs();
            Shared.DB.DBTools.getAdapter( Configuration.connectionString, ds.Security.TableName, filters).Fill( ds, ds.Security.TableName);
            return ds.Security;
        }
        
        public static bool verifyPassword(string userName, string password) {
            // FormsAuthentication returns the SHA1 digest as an uppercase hex string. The
            // comparison below is case-sensitive, so the stored password must be in exactly that
            // form to match.
            string hashedPassword = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile( password, "SHA1");
            
            if ( getUser(userName).password != hashedPassword) {
                return false;
            }
            
            return true;
        }
        
        
        /// <summary>
        /// When several rows share the name, the first one filled is returned.
        /// </summary>
        public static SecurityDs.SecurityRow getUser(string userName) {
            SecurityDs.SecurityDataTable results = getUsers( 
                new System.Data.SqlClient.SqlParameter("@userName", userName));
            if ( results.Count == 0) {
                throw new System.Exception("Unknown user.");
            }
            return results[0];
        }


        public static void deleteUser( System.Data.SqlTypes.SqlInt32 tenantID ) {
            Shared.DB.DBTools.executeNonQuery( Configuration.connectionString,
                " delete from Security where tenantID=@tenantID ",
                new System.Data.SqlClient.SqlParameter( "@tenantID", tenantID)
           );
        }

        /// <summary>
        /// Replaces the tenant's login. Reusing the tenant's own current name does not count as
        /// taken. The method throws, before the old account is deleted, if another tenant or the
        /// administrator already uses the name.
        /// </summary>
        public static int updateTenantUser(
              string userName
            , string password
            , System.Data.SqlTypes.SqlInt32 tenantID
       ) {
            System.Data.DataTable users = SecurityDb.getUsers( new System.Data.SqlClient.SqlParameter( "@userName", userName)); 
            // The filter keeps rows that belong to someone other than this tenant, with a null
            // tenant read as -1. Example: for tenant 5, a row with tenantID 5 is ignored, while a
            // row with tenantID 7 or a null tenantID counts and causes the throw. tenantID must
            // not be Null here, because reading .Value on a null SqlInt32 throws.
            if ( users.Select("isnull(tenantID, -1) <> " + tenantID.Value).Length != 0) {
                throw new System.Exception("User name is already used.");
            }

            // Every account of the tenant is removed before the new one is inserted, so a tenant
            // ends up with a single login.
            Shared.DB.DBTools.executeNonQuery( Configuration.connectionString,
                " delete from Security where tenantID=@tenantID ",
                new System.Data.SqlClient.SqlParameter( "@tenantID", tenantID)
           );

            // The result is the new row's identity, taken from scope_identity(). The password is
            // stored exactly as it was passed in.
            return Shared.DB.DBTools.executeScalar( Configuration.connectionString,
               " insert into Security( userName, password, tenantID) values( @userName, @password, @tenantID ) ; select scope_identity() id",
                new System.Data.SqlClient.SqlParameter( "@userName", userName),
                new System.Data.SqlClient.SqlParameter( "@password", password),
                new System.Data.SqlClient.SqlParameter( "@tenantID", tenantID)
            );
        }


        public static void insertUser(
              string userName
            , string password
            , System.Data.SqlTypes.SqlInt32 tenantID
        ) {
            // The new identity returned by the batch is discarded.
            Shared.DB.DBTools.executeScalar( Configuration.connectionString,
               " insert into Security( userName, password, tenantID) values( @userName, @password, @tenantID ) ; select scope_identity() id",
                new System.Data.SqlClient.SqlParameter( "@userName", userName),
                new System.Data.SqlClient.SqlParameter( "@password", password),
                new System.Data.SqlClient.SqlParameter( "@tenantID", tenantID)
            );
        }


        public static int updateUserByName(
              string userName
            , string password
            , System.Data.SqlTypes.SqlInt32 tenantID
        ) {
            // The account is matched by name and both its password and tenant are overwritten. The
            // result is 1 when the name exists and 0 when it does not, in which case nothing is
            // created.
            return Shared.DB.DBTools.executeScalar( Configuration.connectionString,
                " update Security set password = @password, tenantID = @tenantID where userName = @userName; select cast(@@rowcount as int) updateCount ",
                new System.Data.SqlClient.SqlParameter("@userName", userName),
                new System.Data.SqlClient.SqlParameter("@password", password),
                new System.Data.SqlClient.SqlParameter("@tenantID", tenantID)
            );
        }

    }
    
}
#pragma warning restore 1591
