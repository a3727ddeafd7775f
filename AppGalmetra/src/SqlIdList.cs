/*
 * Checks and rewrites a comma-separated list of ids so it can be placed inside an SQL in ( ... )
 * clause, accepting only GUIDs and whole numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace App_Galmetra {

    internal static class SqlIdList {

        public static string sanitize( string idList ) {

            // Null or empty input is returned unchanged, without any checks.
            if( String.IsNullOrEmpty( idList ) ) {
                return idList;
            }

            List<string> items = new List<string>();

            foreach( string item in idList.Split( ',' ) ) {

                // Spaces and single quotes are stripped from both ends, so a quoted item such as
                // '42' is read as 42.
                string value = item.Trim().Trim( '\'' ).Trim();
                Guid guid;
                long number;

                // GUIDs are tried first and written back in quotes in the hyphenated form that
                // Guid.ToString gives. Whole numbers are written bare in invariant form, so 007
                // becomes 7.
                if( Guid.TryParse( value, out guid ) ) {
                    items.Add( "'" + guid.ToString() + "'" );
                } else if( long.TryParse( value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number ) ) {
                    items.Add( number.ToString( CultureInfo.InvariantCulture ) );
                } else {
                    // One bad item rejects the whole list, so no partial list reaches the SQL.
                    throw new ArgumentException( "Invalid id in list." );
                }
            }

            // Items are joined with ', ', so 1,2 becomes 1, 2.
            return String.Join( ", ", items );
        }
    }
}
