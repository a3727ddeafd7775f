/*
 * Manages a directory's field definitions in the DirectoryField table. Each field has a type and
 * two optional roles: one in the directory list and one among the search fields. Before update
 * gives a non-zero role to a field, it clears that role from the directory's other fields, so the
 * role ends up on this field alone; it then recalculates custom codes on every row of that
 * directory. insertDefault adds a text field with no roles.
 */
using System.Data.SqlClient;
using Shared.DB;
using App_Galmetra.DataModel;

namespace App_Galmetra {
    public class DirectoryFieldDb {
        /// <summary>
        /// These are the values stored in the fieldType column; insertDefault writes 0, which
        /// equals FIELD_TYPE_TEXT.
        /// </summary>
        public const int FIELD_TYPE_TEXT = 0;
        public const int FIELD_TYPE_NUMBER = 1;

        /// <summary>
        /// These are the values for directoryListRole: 0 means the field has no list role, and each
        /// other value names the slot the field fills.
        /// </summary>
        public const int DIRECTORY_LIST_ROLE_NONE = 0;
        public const int DIRECTORY_LIST_ROLE_ENTRY_NAME = 1;
        public const int DIRECTORY_LIST_ROLE_PHONE_NUMBER1 = 2;
        public const int DIRECTORY_LIST_ROLE_PHONE_NUMBER2 = 3;
        public const int DIRECTORY_LIST_ROLE_PHONE_NUMBER3 = 4;
        public const int DIRECTORY_LIST_ROLE_PHONE_NUMBER4 = 5;
        public const int DIRECTORY_LIST_ROLE_PHONE_NUMBER5 = 6;
        public const int DIRECTORY_LIST_ROLE_EMAIL = 7;

        /// <summary>
        /// These are the values for searchFieldRole, where 0 means the field is not a search field.
        /// </summary>
        public const int SEARCH_FIELD_ROLE_NONE = 0;
        public const int SEARCH_FIELD_ROLE_SEARCH_FIELD_1 = 1;
        public const int SEARCH_FIELD_ROLE_SEARCH_FIELD_2 = 2;
        public const int SEARCH_FIELD_ROLE_SEARCH_FIELD_3 = 3;

        /// <summary>
        /// Both additionalCondition and filters are handed to DBTools.getAdapter; the other
        /// overload passes an empty condition.
        /// </summary>
        public static DirectoryFieldDs.DirectoryFieldDataTable getDirectoryFields( string additionalCondition, params SqlParameter[] filters ) {
            DirectoryFieldDs ds = new DirectoryFieldDs();
            DBTools.getAdapter( Configuration.connectionString, ds.DirectoryField.TableName, additionalCondition, filters ).Fill( ds, ds.DirectoryField.TableName );
            return ds.DirectoryField;
        }

        public static DirectoryFieldDs.DirectoryFieldDataTable getDirectoryFields( params SqlParameter[] filters ) {
            return getDirectoryFields( "", filters );
        }

        public static void update( int fieldID, int directoryID, string fieldName, int fieldType, int directoryListRole, int searchFieldRole ) {

            // Clearing first keeps a role unique. For example, giving list role 2 to field 5 sets
            // directoryListRole to 0 on whichever field of this directory held 2, and the update
            // below then gives it to field 5. Role 0 is skipped because many fields hold it at
            // once.
            if( directoryListRole != DIRECTORY_LIST_ROLE_NONE ) {
                DBTools.executeNonQuery( Configuration.connectionString,
                    " update DirectoryField set directoryListRole = 0 where directoryListRole = @directoryListRole and directoryID=@directoryID ",
                    new SqlParameter( "@directoryListRole", directoryListRole ),
                    new SqlParameter( "@directoryID", directoryID ) );
            }

            if( searchFieldRole != SEARCH_FIELD_ROLE_NONE ) {
                DBTools.executeNonQuery( Configuration.connectionString,
                    " update DirectoryField set searchFieldRole = 0 where searchFieldRole = @searchFieldRole and directoryID=@directoryID ",
                    new SqlParameter( "@searchFieldRole", searchFieldRole ),
                    new SqlParameter( "@directoryID", directoryID ) );
            }

            // This runs after the clearing updates, so if this field already held the role, it is
            // cleared and then set again.
            DBTools.executeNonQuery( Configuration.connectionString,
                    " update DirectoryField set " +
                    "  directoryID = @directoryID, " +
                    "  fieldName = @fieldName, " +
                    "  fieldType = @ft, " +
                    "  directoryListRole = @directoryListRole, " +
                    "  searchFieldRole = @searchFieldRole " +
                    " where id = @field_id ",
                    new SqlParameter( "@directoryID", directoryID ),
                    new SqlParameter( "@fieldName", fieldName ),
                    new SqlParameter( "@ft", fieldType ),
                    new SqlParameter( "@directoryListRole", directoryListRole ),
                    new SqlParameter( "@searchFieldRole", searchFieldRole ),
                    new SqlParameter( "@field_id", fieldID ) );

            // Every row of the directory is passed through Utils.calculateCustomCodes and written
            // back; DirectoryRowDb.update throws on a row whose update does not report exactly 1.
            foreach( DirectoryRowDs.DirectoryRowRow row in DirectoryRowDb.getDirectoryRows( new SqlParameter( "@directoryID", directoryID ) ) ) {

                DirectoryRowDb.update( Utils.calculateCustomCodes( row, directoryID) );
            }

        }

        public static void insertDefault( int directoryID, int fieldNumber ) {

            // The new field is named after its number, so fieldNumber 3 gives 'Field 3', with type
            // 0 and no list or search role.
            DBTools.executeNonQuery( Configuration.connectionString,
                @" insert into DirectoryField ( directoryID, fieldName, fieldNumber, fieldType, directoryListRole, searchFieldRole ) " +
                @" values ( @directoryID, @fieldName, @fieldNumber, 0, 0, 0 ) ",
                new SqlParameter( "@directoryID", directoryID ),
                new SqlParameter( "@fieldName", "Field " + fieldNumber ),
                new SqlParameter( "@fieldNumber", fieldNumber ) );
        }
    }
}
