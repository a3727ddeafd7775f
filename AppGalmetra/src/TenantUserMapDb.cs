/*
 * Builds and runs SQL for listing, searching and counting directory users, and for maintaining the
 * TenantUserMap table. The search and count methods share one pipeline: getTenantDetails reads the
 * tenant's dynamic filter, getSiteDetails resolves a device to a site code and cluster,
 * getLdapFilter turns an OU into a dn LIKE pattern, and the SQL text is then assembled from
 * optional clauses. Predictive searches compare numeric code columns against the typed digits
 * using a power-of-ten modulus. Column names placed in SQL text pass through quoteColumn; values
 * go in as parameters, except the tenant's dynamic filter, which is embedded as a quoted literal.
 */
namespace App_Galmetra {
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Data.SqlTypes;
    using System.Configuration; // web.config/app.config
    using Shared.DB;
    using App_Galmetra.DataModel;

    /// <summary>
    /// TenantUserMap data access helper.
    /// </summary>
    public class TenantUserMapDb {
        //======================================================================
        // Methods
        //======================================================================
        public static System.Data.DataTable getTenantUsers(SqlInt32 tenantID, string firstNamePattern, string lastNamePattern, string filterPattern, string phonePattern, string labelPattern, string dnPattern, bool typeCUCMDirect) {
            // Runs the getUsers procedure; SqlParameters bind by name, so their order here need
            // not match the exec list.
            return DBTools.getDataTable(Configuration.connectionString,
                  " exec getUsers @tenantID, @firstNamePattern, @lastNamePattern, @filterPattern, @phonePattern, @labelPattern, @dnPattern, @typeCUCMDirect ",
                Configuration.sqlTimeoutInSec,
                new SqlParameter("@tenantID", tenantID),
                new SqlParameter("@firstNamePattern", firstNamePattern),
                new SqlParameter("@lastNamePattern", lastNamePattern),
                new SqlParameter("@phonePattern", phonePattern),
                new SqlParameter("@labelPattern", labelPattern),
                new SqlParameter("@dnPattern", dnPattern),
                new SqlParameter("@typeCUCMDirect", typeCUCMDirect),
                new SqlParameter("@filterPattern", filterPattern));
        }

        public static System.Data.DataTable getTenantUsers(SqlInt32 tenantId) {
            // Returns every row of UsersTenantV, with isSelected 1 for rows whose tenantFk equals
            // the given tenant; sorting on isSelected desc puts that tenant's users first, then
            // orders by name and phone numbers.
            string sql = @"select UsersTenantV.*, case when UsersTenantV.tenantFk = @tenantFk then 1 else 0 end isSelected from UsersTenantV order by isSelected desc, lastName, firstName, officePhoneNumber, mobilePhoneNumber, otherPhoneNumber";
            return DBTools.getDataTable(Configuration.connectionString, sql, Configuration.sqlTimeoutInSec,
                new SqlParameter("@tenantFk", tenantId));
        }

        public static DataTable getTenantUsersDynamic(string filterColumn, string sqlLikeFilter) {
            // {0} is replaced by the bracket-quoted filter column, while the LIKE pattern itself
            // is a parameter, so the caller supplies any % wildcards. isSelected here marks users
            // with a non-empty PhoneNumber.
            string sql = @"select UsersV.*, CUCMSiteDetails.label, DataSources.dataSourceLabel, case when UsersV.PhoneNumber <> '' then 1 else 0 end isSelected from UsersV left join DataSources on DataSources.dataSource_guid = UsersV.dataSource_guid left join CUCMSiteDetails on CUCMSiteDetails.clusterNumber = UsersV.clusterNumber where UsersV.{0} like @filter";
            sql = string.Format(sql, quoteColumn(filterColumn));
            return DBTools.getDataTable(Configuration.connectionString, sql, Configuration.sqlTimeoutInSec,
                new SqlParameter("@filter", sqlLikeFilter));
        }

        /// <summary>
        /// Selects a simplified set of tenant user data for mobileExtend.
        /// </summary>
        public static System.Data.DataTable getSimpleTenantUsers(string deviceName, SqlInt32 tenantID, string firstNamePattern, string lastNamePattern, string filterPattern, string ou,
            int local, int country, string site) {
            bool isDynamic = false;
            string dynamicFilterColumn = "";
            string dynamicFilter = "";
            // These lookups must run before the SQL is built: their ref outputs decide which
            // clauses are added and fill the parameter values.
            getTenantDetails(tenantID, ref isDynamic, ref dynamicFilterColumn, ref dynamicFilter);
            int clusterNumber = 0;
            string siteCode = "";
            string fkEndUser = "";
            getSiteDetails(deviceName, local, country, ref siteCode, ref fkEndUser, ref clusterNumber);
            // An explicit site overrides the site code found from the device.
            if (site != "")
                siteCode = site;
            string ldapFilter = getLdapFilter(ou);
            string sql =
                @"select 
				distinct UsersTenantV.userId, UsersTenantV.firstName, UsersTenantV.lastName, UsersTenantV.filter, UsersTenantV.clusterNumber, UsersTenantV.dataSource_guid 
			from 
				UsersTenantV 
			where 
				firstName like @firstNamePattern
				and lastName like @lastNamePattern
				and filter like @filterPattern";
            // Non-dynamic tenants restrict by tenantFk, and a null @tenantID disables that
            // restriction; dynamic tenants instead match their configured column against the
            // literal pattern built by getTenantDetails.
            if (!isDynamic) {
                sql += @"
				and (UsersTenantV.tenantFk = @tenantID or @tenantID is null) ";
            } else {
                sql += string.Format(@"
				and {0} like {1}", quoteColumn(dynamicFilterColumn), dynamicFilter);
            }
            // local or an explicit site restricts to one site code; country restricts to the
            // device's cluster.
            if (local == 1 || site != "")
                sql += "  and filter = @siteCode ";
            if (country == 1)
                sql += "  and clusterNumber = @clusterNumber ";
            // The dn clause is only added for Active Directory sources with a non-empty ou; other
            // data source types ignore ou.
            if (ou != "" && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_AD)
                sql += " and dn like @ldapFilter ";

            sql += "order by lastName, firstName ";
            return DBTools.getDataTable(Configuration.connectionString, sql,
                new SqlParameter("@tenantID", tenantID),
                new SqlParameter("@ldapFilter", ldapFilter),
                new SqlParameter("@siteCode", siteCode),
                new SqlParameter("@clusterNumber", clusterNumber),
                new SqlParameter("@dynamicFilterColumn", dynamicFilterColumn),
                new SqlParameter("@dynamicFilter", dynamicFilter),
                new SqlParameter("@firstNamePattern", firstNamePattern),
                new SqlParameter("@lastNamePattern", lastNamePattern),
                new SqlParameter("@filterPattern", filterPattern)
                );
        }

        /// <summary>
        /// Selects simplified set of tenant user data that matches search criteria for
        /// predictive text entry.
        /// </summary>
        public static System.Data.DataTable findTenantUsersPredictive(SqlInt32 tenantID, string filterPattern, int local, int country, string deviceName, string ou, string site) {
            bool isDynamic = false;
            string dynamicFilterColumn = "";
            string dynamicFilter = "";
            getTenantDetails(tenantID, ref isDynamic, ref dynamicFilterColumn, ref dynamicFilter);
            int clusterNumber = 0;
            string siteCode = "";
            string fkEndUser = "";
            getSiteDetails(deviceName, local, country, ref siteCode, ref fkEndUser, ref clusterNumber);
            if (site != "")
                siteCode = site;
            string ldapFilter = getLdapFilter(ou);
            // The divisor is 10 to the power of the pattern length, so code % divisor keeps the
            // code's last N digits: pattern "527" gives divisor 1000, and a code ending in 527
            // matches. Leading zeros count toward the length, so "05" gives divisor 100 and value
            // 5.
            string divisorString = "1";
            for (int i = 0; i < filterPattern.Length; i++) {
                divisorString += "0";
            }
            // An empty pattern leaves the divisor at 1 and becomes 0, and since any code % 1 = 0,
            // every user passing the other clauses matches.
            if (filterPattern == "") {
                filterPattern = "0";
            }
            // A user matches when the typed digits are the trailing digits of the first name, last
            // name or filter code.
            string sql =
                @"select 
				distinct UsersTenantV.userId, UsersTenantV.firstName, UsersTenantV.lastName, UsersTenantV.filter, UsersTenantV.clusterNumber, UsersTenantV.firstNameCode, UsersTenantV.lastNameCode, UsersTenantV.filterCode, UsersTenantV.dataSource_guid 
			from 
				UsersTenantV 
			where 
				(firstNameCode % @divisor = @filterPattern
				or lastNameCode % @divisor = @filterPattern
				or filterCode % @divisor = @filterPattern)";
            if (!isDynamic) {
                sql += @"
				and (UsersTenantV.tenantFk = @tenantID or @tenantID is null) ";
            } else {
                sql += string.Format(
                @"
				and {0} like {1}", quoteColumn(dynamicFilterColumn), dynamicFilter);
            }
            if (local == 1 || site != "")
                sql += "  and filter = @siteCode ";
            if (country == 1)
                sql += "  and clusterNumber = @clusterNumber ";
            if (ou != "" && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_AD)
                sql += " and dn like @ldapFilter ";

            sql += "order by lastName, firstName ";
            // long.Parse allows divisors beyond the int range; int.Parse on the pattern throws if
            // it is not a digit string that fits an int, for example more than ten digits.
            return DBTools.getDataTable(Configuration.connectionString, sql,
                new SqlParameter("@divisor", long.Parse(divisorString)),
                new SqlParameter("@ldapFilter", ldapFilter),
                new SqlParameter("@siteCode", siteCode),
                new SqlParameter("@clusterNumber", clusterNumber),
                new SqlParameter("@dynamicFilterColumn", dynamicFilterColumn),
                new SqlParameter("@dynamicFilter", dynamicFilter),
                new SqlParameter("@tenantID", tenantID),
                new SqlParameter("@filterPattern", int.Parse(filterPattern))
                );
        }

        /// <summary>
        /// Like above, but just selects top 1.
        /// </summary>
        public static DataTable findTenantUserPredictive(SqlInt32 tenantID, string filterPattern, int local, int country, string deviceName, string ou, string site) {
            bool isDynamic = false;
            string dynamicFilterColumn = "";
            string dynamicFilter = "";
            getTenantDetails(tenantID, ref isDynamic, ref dynamicFilterColumn, ref dynamicFilter);
            int clusterNumber = 0;
            string siteCode = "";
            string fkEndUser = "";
            getSiteDetails(deviceName, local, country, ref siteCode, ref fkEndUser, ref clusterNumber);
            if (site != "") {
                siteCode = site;
            }
            string ldapFilter = getLdapFilter(ou);
            // Callers must pass a non-empty digit string: there is no empty-pattern substitution
            // in this method, and int.Parse throws on an empty string.
            string divisorString = "1";
            for (int i = 0; i < filterPattern.Length; i++) {
                divisorString += "0";
            }
            // Same lookups and clauses as findTenantUsersPredictive, but top 1 without distinct
            // returns only the first match by last and first name.
            string sql =
                @"select  top 1
				UsersTenantV.userId, UsersTenantV.firstName, UsersTenantV.lastName, UsersTenantV.filter, UsersTenantV.clusterNumber, UsersTenantV.firstNameCode, UsersTenantV.lastNameCode, UsersTenantV.filterCode, UsersTenantV.dataSource_guid 
			from 
				UsersTenantV 
			where 
				(firstNameCode % @divisor = @filterPattern
				or lastNameCode % @divisor = @filterPattern
				or filterCode % @divisor = @filterPattern)";
            if (!isDynamic) {
                sql += @"
				and (UsersTenantV.tenantFk = @tenantID or @tenantID is null) ";
            } else {
                sql += string.Format(
                @"
				and {0} like {1}", quoteColumn(dynamicFilterColumn), dynamicFilter);
            }
            if (local == 1 || site != "")
                sql += "  and filter = @siteCode ";
            if (country == 1)
                sql += "  and clusterNumber = @clusterNumber ";
            if (ou != "" && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_AD)
                sql += " and dn like @ldapFilter ";

            sql += "order by lastName, firstName ";
            return DBTools.getDataTable(Configuration.connectionString, sql,
                new SqlParameter("@divisor", long.Parse(divisorString)),
                new SqlParameter("@ldapFilter", ldapFilter),
                new SqlParameter("@siteCode", siteCode),
                new SqlParameter("@clusterNumber", clusterNumber),
                new SqlParameter("@dynamicFilterColumn", dynamicFilterColumn),
                new SqlParameter("@dynamicFilter", dynamicFilter),
                new SqlParameter("@tenantID", tenantID),
                new SqlParameter("@filterPattern", int.Parse(filterPattern))
                );
        }

        /// <summary>
        /// Selects number of results for search criteria.
        /// </summary>
        public static int getTenantUsersCount(SqlInt32 tenantID, string filterPattern, int local, int country, string deviceName, string ou, string site) {
            bool isDynamic = false;
            string dynamicFilterColumn = "";
            string dynamicFilter = "";
            getTenantDetails(tenantID, ref isDynamic, ref dynamicFilterColumn, ref dynamicFilter);
            int clusterNumber = 0;
            string siteCode = "";
            string fkEndUser = "";
            getSiteDetails(deviceName, local, country, ref siteCode, ref fkEndUser, ref clusterNumber);
            if (site != "") {
                // Strict T9 search is maximum 9 character
                if (site.Length > 9)
                    site = site.Substring(0, 9);
                siteCode = site;
            }

            string ldapFilter = getLdapFilter(ou);
            string divisorString = "1";
            for (int i = 0; i < filterPattern.Length; i++) {
                divisorString += "0";
            }
            // A pattern of "0" resets the divisor to 1, so code % 1 = 0 holds for all rows and the
            // count covers everyone passing the other clauses; "0" would otherwise give divisor 10
            // and match only codes ending in 0.
            if (filterPattern == "0") {
                divisorString = "1";
                filterPattern = "0";
            }
            // A null tenant counts from LdapUsers, the server directory, rather than from the
            // tenant view.
            string FromUsers = tenantID.IsNull ? "LdapUsers" : "UsersTenantV";
            string sql =
                "select " +
				@"COUNT(*) " +
				@"from " + FromUsers + @" where 
				(firstNameCode % @divisor = @filterPattern
				or lastNameCode % @divisor = @filterPattern
				or filterCode % @divisor = @filterPattern)";
            // Tenant clauses reference UsersTenantV by name, so they are only added when that view
            // is the FROM source.
            if (!tenantID.IsNull) {
                if (!isDynamic) {
                    sql += @"
				and (UsersTenantV.tenantFk = @tenantID or @tenantID is null) ";
                } else {
                    sql += string.Format(
                    @"
				and {0} like {1}", quoteColumn(dynamicFilterColumn), dynamicFilter);
                }
                if (local == 1 || site != "")
                    sql += "  and filter = @siteCode ";
            } else { // Server directory
                // The server-directory branch compares filterCode rather than filter, so siteCode
                // is passed through Utils.encodeT9 before being bound.
                if (local == 1 || site != "")
                    sql += "  and filterCode = @siteCode ";
                siteCode = Utils.encodeT9(siteCode);  // Server directory is not encoded
            }
            if (country == 1)
                sql += "  and clusterNumber = @clusterNumber ";
            if (ou != "" && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_AD)
                sql += " and dn like @ldapFilter ";

            // The scalar result is the COUNT(*) value; no order by is needed since only a count is
            // read.
            return DBTools.executeScalar(Configuration.connectionString, sql,
                new SqlParameter("@divisor", long.Parse(divisorString)),
                new SqlParameter("@siteCode", siteCode),
                new SqlParameter("@ldapFilter", ldapFilter),
                new SqlParameter("@clusterNumber", clusterNumber),
                new SqlParameter("@dynamicFilterColumn", dynamicFilterColumn),
                new SqlParameter("@dynamicFilter", dynamicFilter),
                new SqlParameter("@tenantID", tenantID),
                new SqlParameter("@filterPattern", int.Parse(filterPattern))
                );
        }

        /// <summary>
        /// Selects number of results for tenant.
        /// </summary>
        public static int getTenantUsersCount(SqlInt32 tenantID, string ou, int local, int country, string deviceName, string site) {
            bool isDynamic = false;
            string dynamicFilterColumn = "";
            string dynamicFilter = "";
            getTenantDetails(tenantID, ref isDynamic, ref dynamicFilterColumn, ref dynamicFilter);
            int clusterNumber = 0;
            string siteCode = "";
            string fkEndUser = "";
            // A blank deviceName skips the device lookup, leaving the site code empty and the
            // cluster 0 unless site is given.
            if (deviceName != "") {
                getSiteDetails(deviceName, local, country, ref siteCode, ref fkEndUser, ref clusterNumber);
            }
            if (site != "") {
                // Strict T9 search is maximum 9 character
                if (site.Length > 9)
                    site = site.Substring(0, 9);
                siteCode = site;
            }
            string ldapFilter = getLdapFilter(ou);
            string FromUsers = tenantID.IsNull ? "LdapUsers" : "UsersTenantV";
            // whereLine gives the WHERE a first condition so every later clause can start with
            // and; 1=1 matches all rows, while the tenant view counts only users with a phone
            // number.
            string whereLine = tenantID.IsNull ? "1=1" : " phoneNumber <> ''";

            string sql =
                "select " +
				@"COUNT(*) " +
				@"from " + FromUsers + @" where " + whereLine;

            // Here the dn clause comes before the tenant clauses; the order of and-ed clauses does
            // not change the count.
            if (ou != "" && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_AD) {
                sql += @"	and (dn like @ldapFilter) ";
            }
            if (!tenantID.IsNull) {
                if (!isDynamic) {
                    sql += @"
				and (UsersTenantV.tenantFk = @tenantID or @tenantID is null) ";
                } else {
                    sql += string.Format(
                    @"
				and {0} like {1}", quoteColumn(dynamicFilterColumn), dynamicFilter);
                }
                if (local == 1 || site != "")
                    sql += "  and filter = @siteCode ";
            } else { // Server directory
                if (local == 1 || site != "")
                    sql += "  and filterCode = @siteCode ";
                siteCode = Utils.encodeT9(siteCode);  // Server directory is not encoded
            }
            if (country == 1)
                sql += "  and clusterNumber = @clusterNumber ";
            Configuration.logger.LogDebug(sql);
            return DBTools.executeScalar(Configuration.connectionString, sql,
                new SqlParameter("@tenantID", tenantID),
                new SqlParameter("@siteCode", siteCode),
                new SqlParameter("@dynamicFilterColumn", dynamicFilterColumn),
                new SqlParameter("@dynamicFilter", dynamicFilter),
                new SqlParameter("@clusterNumber", clusterNumber),
                new SqlParameter("@ldapFilter", ldapFilter));
        }

        /// <summary>
        /// Selects simplified set of custom (local address book) user data that matches search criteria for
        /// predictive text entry.
        /// </summary>
        public static DataTable findCustomUsersPredictive(SqlInt32 directoryID, string filterPattern, string deviceName) {
            string divisorString = "1";
            for (int i = 0; i < filterPattern.Length; i++) {
                divisorString += "0";
            }
            // With an empty pattern the divisor stays 1 and the pattern becomes 0, so every row of
            // the directory matches.
            if (filterPattern == "") {
                filterPattern = "0";
            }

            // Same trailing-digit match as the tenant searches, applied to the three search code
            // columns of DirectoryRow and limited to one directory.
            string sql =
                @"select 
				distinct DirectoryRow.* 
			from 
				DirectoryRow 
			where 
				(firstSearchCode % @divisor = @filterPattern
				or secondSearchCode % @divisor = @filterPattern
				or thirdSearchCode % @divisor = @filterPattern)
				and (DirectoryRow.directoryID = @directoryID) "
                ;
            sql += "order by field1, field2 ";
            return DBTools.getDataTable(Configuration.connectionString, sql,
                new SqlParameter("@divisor", long.Parse(divisorString)),
                new SqlParameter("@directoryID", directoryID),
                new SqlParameter("@filterPattern", int.Parse(filterPattern))
                );
        }

        /// <summary>
        /// As above, but for a single user.
        /// </summary>
        public static DataTable findCustomUserPredictive(SqlInt32 directoryID, string filterPattern, string deviceName) {
            string divisorString = "1";
            for (int i = 0; i < filterPattern.Length; i++) {
                divisorString += "0";
            }
            // top 1 with order by field1, field2 returns the first matching row in that order; an
            // empty filterPattern is not replaced here, so callers must pass digits.
            string sql =
                @"select  top 1
				DirectoryRow.* 
			from 
				DirectoryRow 
			where 
				(firstSearchCode % @divisor = @filterPattern
				or secondSearchCode % @divisor = @filterPattern
				or thirdSearchCode % @divisor = @filterPattern)
				and (DirectoryRow.directoryID = @directoryID) ";

            sql += "order by field1, field2 ";
            return DBTools.getDataTable(Configuration.connectionString, sql,
                new SqlParameter("@divisor", long.Parse(divisorString)),
                new SqlParameter("@directoryID", directoryID),
                new SqlParameter("@filterPattern", int.Parse(filterPattern))
                );
        }

        /// <summary>
        /// Selects number of results for search criteria.
        /// </summary>
        public static int getCustomUsersCount(SqlInt32 directoryID, string filterPattern, string deviceName) {
            string divisorString = "1";
            for (int i = 0; i < filterPattern.Length; i++) {
                divisorString += "0";
            }
            // As in getTenantUsersCount, "0" collapses to divisor 1 so the count covers the whole
            // directory.
            if (filterPattern == "0") {
                divisorString = "1";
                filterPattern = "0";
            }

            string sql =
                "select " +
				@"COUNT(*) " +
				@"from DirectoryRow " + 
				@" where 
				(firstSearchCode % @divisor = @filterPattern
				or secondSearchCode % @divisor = @filterPattern
				or thirdSearchCode % @divisor = @filterPattern)
				and (DirectoryRow.directoryID = @directoryID) ";
            return DBTools.executeScalar(Configuration.connectionString, sql,
                new SqlParameter("@divisor", long.Parse(divisorString)),
                new SqlParameter("@directoryID", directoryID),
                new SqlParameter("@filterPattern", int.Parse(filterPattern))
                );
        }

        /// <summary>
        /// Selects number of results for search criteria.
        /// </summary>
        public static int getCustomUsersCount(SqlInt32 directoryID) {
            // Counts every row of the directory with no search condition.
            string sql =
                "select " +
                @"COUNT(*) " +
                @"from DirectoryRow " +
                @" where 
				(DirectoryRow.directoryID = @directoryID) ";
            return DBTools.executeScalar(Configuration.connectionString, sql,
                new SqlParameter("@directoryID", directoryID)
                );
        }

        public static string getLdapFilter(string ou) {
            // The returned value is a LIKE pattern for the @ldapFilter parameter; with an empty ou
            // it matches any dn.
            string ldapFilter = "%";
            // Example: ou "Sales" gives "%OU=Sales%" when siteCodeIsOU is set; the flags are
            // checked in OU, DC, CN order, and with none set the pattern stays "%".
            if (ou == "")
                return ldapFilter;
            // Using trailing % wildcard to attempt to ensure single OU/DC/CN match
            if (Configuration.siteCodeIsOU) {
                ldapFilter = string.Format("%OU={0}%", ou);
            } else if (Configuration.siteCodeIsDC) {
                ldapFilter = string.Format("%DC={0}%", ou);
            } else if (Configuration.siteCodeIsCN) {
                ldapFilter = string.Format("%CN={0}%", ou);
            }
            return ldapFilter;
        }

        public static void getSiteDetails(string deviceName, int local, int country, ref string siteCode, ref string fkEndUser, ref int clusterNumber) {
            // Only local or country searches need device data; otherwise the ref values keep
            // whatever the caller set them to.
            if (local == 1 || country == 1) {
                DeviceDs.DeviceDataTable devices = DeviceDb.get(new SqlParameter("@name", deviceName));
                if (devices.Rows.Count > 0) {
                    // Only the first device row with that name is used, giving the cluster for
                    // country searches.
                    clusterNumber = devices[0].clusterNumber;
                    App_Galmetra.DataModel.EndUserDeviceMapDs.EndUserDeviceMapDataTable table = EndUserDeviceMapDb.get(new SqlParameter("@fkDevice", devices[0].pkid));
                    if (table.Rows.Count > 0) {
                        fkEndUser = table[0].fkEndUser.ToString();
                    }
                    // fkEndUser stays empty when no end user is mapped to the device, and siteCode
                    // then keeps its prior value; otherwise the user's filter column becomes the
                    // site code. UsersVDb.getById returns row [0], so a mapped id with no UsersV
                    // row raises an exception.
                    if (fkEndUser != "") {
                        UsersVDs.UsersVRow uv = UsersVDb.getById(fkEndUser);
                        siteCode = uv.filter;
                    }
                    Configuration.logger.LogDebug(
                        string.Format("Local/Country search params: clusterNumber={0}, siteCode={1}",
                        clusterNumber.ToString(), siteCode));
                } else {
                    // A missing device is only logged; the refs remain unchanged, so the search
                    // continues with the empty site code and cluster 0 that callers set.
                    Configuration.logger.LogError(
                        string.Format("Can't lookup device {0}, unable to provide local or country searches", deviceName));
                }
            }
        }

        public static void getTenantDetails(SqlInt32 tenantID, ref bool isDynamic, ref string dynamicFilterColumn, ref string dynamicFilter) {
            // For a null tenant the refs keep their defaults, which callers set to non-dynamic
            // with empty strings; otherwise the first tenant row is read, so the id must exist.
            if (!tenantID.IsNull) {
                TenantDs.TenantDataTable tDataTable = TenantDb.getTenants(new SqlParameter("@id", tenantID));
                isDynamic = tDataTable[0].isDynamic;
                dynamicFilterColumn = tDataTable[0].filterField;
                // The filter becomes a quoted SQL string literal with surrounding % wildcards and
                // doubled single quotes, e.g. O'Neil becomes '%O''Neil%', ready to be formatted
                // directly after like.
                dynamicFilter = string.Format("'%{0}%'", tDataTable[0].filter.Replace("'", "''"));
            }
            Configuration.logger.LogDebug(
                string.Format("TenantID:{0}, isDynamic:{1}, filterCol:{2}, filter:{3}",
                tenantID.ToString(), isDynamic.ToString(), dynamicFilterColumn, dynamicFilter));
        }

        /// <summary>
        /// Adds one tenant-to-user mapping row; this method does not check whether the pair already
        /// exists.
        /// </summary>
        public static void insert(int tenantID, string userID) {
            DBTools.executeNonQuery(Configuration.connectionString,
                @" insert into TenantUserMap(
					tenantFk, userID
				) values(
					@tenantID, @userID
				)
				",
                new SqlParameter("@tenantID", tenantID),
                new SqlParameter("@userID", userID));
        }

        public static void deleteOrphanMaps() {
            // Sites without tenants keep mappings even when the user is absent from UsersV.
            if (Configuration.siteType == SITE_TYPE.NO_TENANT) {
                return;
            }
            // Removes mappings whose userID no longer appears in UsersV.
            DBTools.executeNonQuery(Configuration.connectionString,
                @" delete from TenantUserMap where userID not in ( select userID from UsersV ) ");
        }

        public static void delete(int tenantID, string userID) {
            // Deletes only the mapping for this exact tenant and user pair; a pair that does not
            // exist affects no rows.
            DBTools.executeNonQuery(Configuration.connectionString,
                @" delete from TenantUserMap where tenantFk = @tenantID and userID = @userID",
                new SqlParameter("@tenantID", tenantID),
                new SqlParameter("@userID", userID));
        }

        /// <summary>
        /// Quotes a column name for use in SQL text.
        /// </summary>
        private static string quoteColumn(string column) {
            // Wraps the name in square brackets and doubles any ], so a name like a]b becomes
            // [a]]b] and stays one identifier; null becomes [].
            return "[" + (column ?? "").Replace("]", "]]") + "]";
        }
    }
}
