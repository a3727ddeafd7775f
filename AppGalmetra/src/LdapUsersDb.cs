/*
 * Reads and writes the LdapUsers table through the shared DBTools helpers, taking the connection
 * string from Configuration on every call. A user arrives in one of two shapes, and each shape has
 * its own update and insert. The first is an EndUser together with a cluster number. The second is
 * a typed LdapUsersRow, which also carries web page, office, address and photo columns. The update
 * methods return the row count matched by user_guid, which is 0 when no such row exists yet. The
 * remaining methods read the distinct values of the filter column and delete rows by data source,
 * by orphaned data source, by a list of user GUIDs, or all at once.
 */
#pragma warning disable 1591

namespace App_Galmetra {
    
    
    public class LdapUsersDb {
        
        /// <summary>
        /// The filters go to the shared adapter builder along with the LdapUsers table name. The
        /// adapter fills a fresh typed data set, so the returned table carries the data set's
        /// column schema, and it is empty when nothing matches.
        /// </summary>
        public static App_Galmetra.DataModel.LdapUsersDs.LdapUsersDataTable get(params System.Data.SqlClient.SqlParameter[] filters) {
            App_Galmetra.DataModel.LdapUsersDs ds = new App_Galmetra.DataModel.LdapUsersDs();

            Shared.DB.DBTools.getAdapter( Configuration.connectionString, ds.LdapUsers.TableName, filters).Fill( ds, ds.LdapUsers.TableName);

            return ds.LdapUsers;
        }

        public static int updateUserData(AVVID.AXL.EndUser user, int clusterNumber) {
            return Shared.DB.DBTools.executeScalar(
                Configuration.connectionString,

                    @"update LdapUsers set updateTime=@updateTime, dn=@dn, cn=@cn, givenName=@givenName, sn=@sn,
                    telephonenumber=@telephonenumber, homephone=@homephone, ipPhone=@ipPhone, mobile=@mobile,
                    pager=@pager, facsimiletelephonenumber=@facsimiletelephonenumber, company=@company, department=@department,
                    city=@city, title=@title, mail=@mail, clusterNumber=@clusterNumber, firstNameCode=@firstNameCode, lastNameCode=@lastNameCode, filterCode=@filterCode, initials=@initials
                    
                    where user_guid=@user_guid; select cast(@@rowcount as int) updateCount  ",

                new System.Data.SqlClient.SqlParameter("@user_guid", user.user_guid)
                , new System.Data.SqlClient.SqlParameter("@updateTime", user.updateTime)
                , new System.Data.SqlClient.SqlParameter("@dn", user.dn)
                , new System.Data.SqlClient.SqlParameter("@cn", user.cn)
                , new System.Data.SqlClient.SqlParameter("@givenName", user.givenName)
                , new System.Data.SqlClient.SqlParameter("@sn", user.sn)
                , new System.Data.SqlClient.SqlParameter("@telephonenumber", user.telephoneNumber)
                , new System.Data.SqlClient.SqlParameter("@homephone", user.homePhone)
                , new System.Data.SqlClient.SqlParameter("@ipPhone", user.ipPhone)
                , new System.Data.SqlClient.SqlParameter("@mobile", user.mobile)
                , new System.Data.SqlClient.SqlParameter("@pager", user.pager)
                , new System.Data.SqlClient.SqlParameter("@facsimiletelephonenumber", user.facsimileTelephoneNumber)
                , new System.Data.SqlClient.SqlParameter("@company", user.company)
                , new System.Data.SqlClient.SqlParameter("@department", user.department)
                , new System.Data.SqlClient.SqlParameter("@city", user.city)
                , new System.Data.SqlClient.SqlParameter("@title", user.title)
                , new System.Data.SqlClient.SqlParameter("@mail", user.mail)
                , new System.Data.SqlClient.SqlParameter("@firstNameCode", user.firstNameCode)
                , new System.Data.SqlClient.SqlParameter("@lastNameCode", user.lastNameCode)
                , new System.Data.SqlClient.SqlParameter("@filterCode", user.filterCode)
                , new System.Data.SqlClient.SqlParameter("@initials", user.initials)
                , new System.Data.SqlClient.SqlParameter("@clusterNumber", clusterNumber.ToString())
            );
        }


        /// <summary>
        /// This is the row-based update. It sets more columns than updateUserData, including web
        /// page, office, state and street address, and it builds its SQL text piece by piece so
        /// that the photo columns are only touched when the row has them.
        /// </summary>
        public static int updateUserDataLdap(App_Galmetra.DataModel.LdapUsersDs.LdapUsersRow user) {
            string updateSQL = @"update LdapUsers set updateTime=@updateTime, dn=@dn, cn=@cn, givenName=@givenName, sn=@sn, telephoneNumber=@telephoneNumber, homePhone=@homePhone,
                                ipPhone=@ipPhone, mobile=@mobile, pager=@pager, facsimileTelephoneNumber=@facsimileTelephoneNumber, company=@company, department=@department, city=@city,
                                title=@title, mail=@mail, wWWHomePage=@wWWHomePage, physicalDeliveryOfficeName=@physicalDeliveryOfficeName, clusterNumber=@clusterNumber, firstNameCode=@firstNameCode,
                                lastNameCode=@lastNameCode, filterCode=@filterCode, initials=@initials, st=@st, streetAddress=@streetAddress ";


            // A photo column joins the SET list only when the row's value is not null, so a
            // missing photo in the row leaves the stored photo as it is.
            if (!(user.IsjpegPhotoNull()))
                updateSQL += ", jpegPhoto=@jpegPhoto ";


            if (!(user.IsthumbnailPhotoNull()))
                updateSQL += ", thumbnailPhoto=@thumbnailPhoto ";

            // The WHERE clause and the rowcount select are appended last, after any photo
            // assignments. They must come after those assignments to keep the SET list valid. The
            // method returns 1 for a matched user and 0 otherwise.
            updateSQL += " where user_guid=@user_guid; select cast(@@rowcount as int) updateCount  ";
            
            // Both photo parameters are always supplied, falling back to a byte array when the
            // row's value is null. A parameter whose name does not appear in the SQL text is
            // simply not used by the statement.
            return Shared.DB.DBTools.executeScalar(
                Configuration.connectionString, updateSQL,
                     new System.Data.SqlClient.SqlParameter("@user_guid", user.user_guid)
                     , new System.Data.SqlClient.SqlParameter("@updateTime", user.updateTime)
                     , new System.Data.SqlClient.SqlParameter("@dn", user.dn)
                     , new System.Data.SqlClient.SqlParameter("@cn", user.cn)
                     , new System.Data.SqlClient.SqlParameter("@givenName", user.givenName)
                     , new System.Data.SqlClient.SqlParameter("@sn", user.sn)
                     , new System.Data.SqlClient.SqlParameter("@telephonenumber", user.telephoneNumber)
                     , new System.Data.SqlClient.SqlParameter("@homephone", user.homePhone)
                     , new System.Data.SqlClient.SqlParameter("@ipPhone", user.ipPhone)
                     , new System.Data.SqlClient.SqlParameter("@mobile", user.mobile)
                     , new System.Data.SqlClient.SqlParameter("@pager", user.pager)
                     , new System.Data.SqlClient.SqlParameter("@facsimiletelephonenumber", user.facsimileTelephoneNumber)
                     , new System.Data.SqlClient.SqlParameter("@company", user.company)
                     , new System.Data.SqlClient.SqlParameter("@department", user.department)
                     , new System.Data.SqlClient.SqlParameter("@city", user.city)
                     , new System.Data.SqlClient.SqlParameter("@title", user.title)
                     , new System.Data.SqlClient.SqlParameter("@mail", user.mail)
                     , new System.Data.SqlClient.SqlParameter("@wWWHomePage", user.wWWHomePage)
                     , new System.Data.SqlClient.SqlParameter("@physicalDeliveryOfficeName", user.physicalDeliveryOfficeName)
                     , new System.Data.SqlClient.SqlParameter("@firstNameCode", user.firstNameCode)
                     , new System.Data.SqlClient.SqlParameter("@lastNameCode", user.lastNameCode)
                     , new System.Data.SqlClient.SqlParameter("@filterCode", user.filterCode)
                     , new System.Data.SqlClient.SqlParameter("@initials", user.initials)
                     , new System.Data.SqlClient.SqlParameter("@st", user.st)
                     , new System.Data.SqlClient.SqlParameter("@streetAddress", user.streetAddress)
                     , new System.Data.SqlClient.SqlParameter("@jpegPhoto", user.IsjpegPhotoNull() ? System.Text.Encoding.UTF8.GetBytes("") : user.jpegPhoto)
                     , new System.Data.SqlClient.SqlParameter("@thumbnailPhoto", user.IsthumbnailPhotoNull() ? System.Text.Encoding.UTF8.GetBytes("") : user.thumbnailPhoto)
                     , new System.Data.SqlClient.SqlParameter("@clusterNumber", "0")
            );
        }

        /// <summary>
        /// Inserts a typed row under its own dataSource_guid and clusterNumber. It chooses one of
        /// three statements depending on which photo the row has.
        /// </summary>
        public static void insertUserLdap(App_Galmetra.DataModel.LdapUsersDs.LdapUsersRow user) {
            string insertSQL =
                @"insert into LdapUsers
                    (user_guid, dataSource_guid, updateTime, dn, cn, givenName, sn, telephoneNumber, homePhone, ipPhone, mobile, pager, facsimileTelephoneNumber, company, department, city, title, mail, wWWHomePage, physicalDeliveryOfficeName, clusterNumber,
                    firstNameCode, lastNameCode, filterCode, initials, st, streetAddress)
                    values
                    ( @user_guid, @datasource_guid, @updateTime, @dn, @cn, @givenName, @sn, @telephoneNumber, @homePhone, @ipPhone, @mobile, @pager, @facsimileTelephoneNumber, @company, @department, @city, @title, @mail, @wWWHomePage, @physicalDeliveryOfficeName, @clusterNumber,
					@firstNameCode, @lastNameCode, @filterCode, @initials, @st, @streetAddress)";

            // The branches are exclusive. A row with a jpegPhoto takes the first one whatever its
            // thumbnail holds, so only jpegPhoto is written. A row with only a thumbnailPhoto
            // takes the second, and a row with neither photo keeps the base statement.
            if (!user.IsjpegPhotoNull())
                insertSQL =
                @"insert into LdapUsers
                    (user_guid, dataSource_guid, updateTime, dn, cn, givenName, sn, telephoneNumber, homePhone, ipPhone, mobile, pager, facsimileTelephoneNumber, company, department, city, title, mail, wWWHomePage, physicalDeliveryOfficeName, clusterNumber,
                    firstNameCode, lastNameCode, filterCode, initials, st, streetAddress, jpegPhoto)
                    values
                    ( @user_guid, @datasource_guid, @updateTime, @dn, @cn, @givenName, @sn, @telephoneNumber, @homePhone, @ipPhone, @mobile, @pager, @facsimileTelephoneNumber, @company, @department, @city, @title, @mail, @wWWHomePage, @physicalDeliveryOfficeName, @clusterNumber,
					@firstNameCode, @lastNameCode, @filterCode, @initials, @st, @streetAddress, @jpegPhoto)";
            else
                if (!user.IsthumbnailPhotoNull())
                    insertSQL =
                    @"insert into LdapUsers
                    (user_guid, dataSource_guid, updateTime, dn, cn, givenName, sn, telephonenumber, homephone, ipPhone, mobile, pager, facsimileTelephoneNumber, company, department, city, title, mail, wWWHomePage, physicalDeliveryOfficeName, clusterNumber,
                    firstNameCode, lastNameCode, filterCode, initials, st, streetAddress, thumbnailPhoto)
                    values
                    ( @user_guid, @datasource_guid, @updateTime, @dn, @cn, @givenName, @sn, @telephoneNumber, @homePhone, @ipPhone, @mobile, @pager, @facsimileTelephoneNumber, @company, @department, @city, @title, @mail, @wWWHomePage, @physicalDeliveryOfficeName, @clusterNumber,
					@firstNameCode, @lastNameCode, @filterCode, @initials, @st, @streetAddress, @thumbnailPhoto)";

            // All photo parameters are passed as in the update; only those named in the chosen
            // statement take effect. Unlike insertUserData, clusterNumber comes from the row
            // itself.
            Shared.DB.DBTools.executeNonQuery(
                Configuration.connectionString, insertSQL,
                         new System.Data.SqlClient.SqlParameter("@user_guid", user.user_guid)
                         , new System.Data.SqlClient.SqlParameter("@datasource_guid", user.dataSource_guid)
                         , new System.Data.SqlClient.SqlParameter("@updateTime", user.updateTime)
                         , new System.Data.SqlClient.SqlParameter("@dn", user.dn)
                         , new System.Data.SqlClient.SqlParameter("@cn", user.cn)
                         , new System.Data.SqlClient.SqlParameter("@givenName", user.givenName)
                         , new System.Data.SqlClient.SqlParameter("@sn", user.sn)
                         , new System.Data.SqlClient.SqlParameter("@telephonenumber", user.telephoneNumber)
                         , new System.Data.SqlClient.SqlParameter("@homephone", user.homePhone)
                         , new System.Data.SqlClient.SqlParameter("@ipPhone", user.ipPhone)
                         , new System.Data.SqlClient.SqlParameter("@mobile", user.mobile)
                         , new System.Data.SqlClient.SqlParameter("@pager", user.pager)
                         , new System.Data.SqlClient.SqlParameter("@facsimileTelephoneNumber", user.facsimileTelephoneNumber)
                         , new System.Data.SqlClient.SqlParameter("@company", user.company)
                         , new System.Data.SqlClient.SqlParameter("@department", user.department)
                         , new System.Data.SqlClient.SqlParameter("@city", user.city)
                         , new System.Data.SqlClient.SqlParameter("@title", user.title)
                         , new System.Data.SqlClient.SqlParameter("@mail", user.mail)
                         , new System.Data.SqlClient.SqlParameter("@wWWHomePage", user.wWWHomePage)
                         , new System.Data.SqlClient.SqlParameter("@physicalDeliveryOfficeName", user.physicalDeliveryOfficeName)
                         , new System.Data.SqlClient.SqlParameter("@firstNameCode", user.firstNameCode)
                         , new System.Data.SqlClient.SqlParameter("@lastNameCode", user.lastNameCode)
                         , new System.Data.SqlClient.SqlParameter("@filterCode", user.filterCode)
                         , new System.Data.SqlClient.SqlParameter("@initials", user.initials)
                         , new System.Data.SqlClient.SqlParameter("@st", user.st)
                         , new System.Data.SqlClient.SqlParameter("@streetAddress", user.streetAddress)
                         , new System.Data.SqlClient.SqlParameter("@jpegPhoto", user.IsjpegPhotoNull() ? System.Text.Encoding.UTF8.GetBytes("") : user.jpegPhoto)
                         , new System.Data.SqlClient.SqlParameter("@thumbnailPhoto", user.IsthumbnailPhotoNull() ? System.Text.Encoding.UTF8.GetBytes("") : user.thumbnailPhoto)
                         , new System.Data.SqlClient.SqlParameter("@clusterNumber", user.clusterNumber)
            );
        }

        /// <summary>
        /// Inserts an EndUser with the EndUser column set, so the web page, office, address and
        /// photo columns are not written. The data source comes from user.datasource_guid, and the
        /// cluster number is stored as its string form.
        /// </summary>
        public static void insertUserData(AVVID.AXL.EndUser user, int clusterNumber) {
            Shared.DB.DBTools.executeNonQuery(
                Configuration.connectionString,
                @"insert into LdapUsers
                    (user_guid, dataSource_guid, updateTime, dn, cn, givenName, sn, telephonenumber, homephone, ipPhone, mobile, pager, facsimiletelephonenumber, company, department, city, title, mail, clusterNumber,
                    firstNameCode, lastNameCode, filterCode, initials)
                    values
                    ( @user_guid, @datasource_guid, @updateTime, @dn, @cn, @givenName, @sn, @telephonenumber, @homephone, @ipPhone, @mobile, @pager, @facsimiletelephonenumber, @company, @department, @city, @title, @mail, @clusterNumber,
					@firstNameCode, @lastNameCode, @filterCode, @initials)",
                new System.Data.SqlClient.SqlParameter("@user_guid", user.user_guid)
                , new System.Data.SqlClient.SqlParameter("@datasource_guid", user.datasource_guid)
                , new System.Data.SqlClient.SqlParameter("@updateTime", user.updateTime)
                , new System.Data.SqlClient.SqlParameter("@dn", user.dn)
                , new System.Data.SqlClient.SqlParameter("@cn", user.cn)
                , new System.Data.SqlClient.SqlParameter("@givenName", user.givenName)
                , new System.Data.SqlClient.SqlParameter("@sn", user.sn)
                , new System.Data.SqlClient.SqlParameter("@telephonenumber", user.telephoneNumber)
                , new System.Data.SqlClient.SqlParameter("@homephone", user.homePhone)
                , new System.Data.SqlClient.SqlParameter("@ipPhone", user.ipPhone)
                , new System.Data.SqlClient.SqlParameter("@mobile", user.mobile)
                , new System.Data.SqlClient.SqlParameter("@pager", user.pager)
                , new System.Data.SqlClient.SqlParameter("@facsimiletelephonenumber", user.facsimileTelephoneNumber)
                , new System.Data.SqlClient.SqlParameter("@company", user.company)
                , new System.Data.SqlClient.SqlParameter("@department", user.department)
                , new System.Data.SqlClient.SqlParameter("@city", user.city)
                , new System.Data.SqlClient.SqlParameter("@title", user.title)
                , new System.Data.SqlClient.SqlParameter("@mail", user.mail)
                , new System.Data.SqlClient.SqlParameter("@firstNameCode", user.firstNameCode)
                , new System.Data.SqlClient.SqlParameter("@lastNameCode", user.lastNameCode)
                , new System.Data.SqlClient.SqlParameter("@filterCode", user.filterCode)
                , new System.Data.SqlClient.SqlParameter("@initials", user.initials)
                , new System.Data.SqlClient.SqlParameter("@clusterNumber", clusterNumber.ToString())
            );
        }


        /// <summary>
        /// Returns one column holding each distinct value of the configured filter column. The
        /// method passes null as the parameter list because the SQL has no parameters.
        /// </summary>
        public static System.Data.DataTable getFilters() {
            // The configured value "l", compared case-insensitively, is mapped to the city column;
            // any other value is used verbatim as the column name. For example, "L" gives "select
            // distinct city", while "department" gives "select distinct department".
            string filterColumn = Configuration.filterColumn.ToLower() == "l" ? "city" : Configuration.filterColumn;
            string sql = string.Format(
                @"select distinct {0} from LdapUsers ",
                filterColumn
            );

            return Shared.DB.DBTools.getDataTable(Configuration.connectionString, sql, null);
        }

        /// <summary>
        /// Removes every user loaded from the given data source, and does nothing if none exist.
        /// </summary>
        public static void deleteDataSourcesUsers(System.Guid dataSource_guid) {
            Shared.DB.DBTools.executeNonQuery(
                Configuration.connectionString,
                " delete from LdapUsers where dataSource_guid=@dataSource_guid",
                new System.Data.SqlClient.SqlParameter("@dataSource_guid", dataSource_guid)
            );
        }


        /// <summary>
        /// Deletes users whose data source no longer has a row in DataSources. By standard SQL NOT
        /// IN semantics, a NULL dataSource_guid in DataSources makes the condition match nothing,
        /// so no rows are deleted.
        /// </summary>
        public static void deleteOrphanedDataSources() {
            Shared.DB.DBTools.executeNonQuery(
                Configuration.connectionString,
                " delete from LdapUsers where dataSource_guid not in ( select dataSource_guid from DataSources )"
            );
        }


        /// <summary>
        /// pkidList is placed verbatim inside the IN list, so it must already be a comma-separated
        /// list of SQL literals. An empty string yields "in (  )", which SQL Server rejects as a
        /// syntax error.
        /// </summary>
        public static void delete(string pkidList) {
            Shared.DB.DBTools.executeNonQuery(
                Configuration.connectionString,
                string.Format(" delete from LdapUsers where user_guid in ( {0} )",pkidList)
            );
        }

        /// <summary>
        /// This is the complement of delete: it keeps only the listed user_guid values and removes
        /// every other user. The same formatting rule applies to pkidList, and a NULL among the
        /// listed values makes NOT IN match nothing.
        /// </summary>
        public static void deleteOther(string pkidList) {
            Shared.DB.DBTools.executeNonQuery(
                Configuration.connectionString,
                string.Format(" delete from LdapUsers where user_guid not in ( {0} )", pkidList)
            );
        }


        /// <summary>
        /// TRUNCATE removes all rows in one operation. SQL Server refuses it when the table is
        /// referenced by a foreign key.
        /// </summary>
        public static void deleteAll() {
            Shared.DB.DBTools.executeNonQuery(
                Configuration.connectionString,
                " truncate table LdapUsers "
            );
        }
    }

}
#pragma warning restore 1591
