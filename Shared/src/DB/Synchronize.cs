/*
 * Makes one table match another within the same database. The public entry reads both tables'
 * schemas, keeps the column names they share and takes the key from the target's first primary-key
 * column. The private overloads wrap those names in two TableSchema objects and run three
 * statements in order: delete target rows whose key is gone from the reference, delete target rows
 * whose shared-column checksum differs from their reference row, then insert the reference rows
 * missing from the target. Each statement runs on its own connection through
 * DBTools.executeNonQuery with no enclosing transaction, so a failure part-way leaves the earlier
 * steps applied.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Security.Cryptography;
using Shared;
using Shared.Text;

namespace Shared.DB
{
    /// <summary>
    /// Summary description for Synchronize.
    /// </summary>
    public class Synchronize
    {
        public Synchronize()
        {
        }

        public static void synchronizeTables( string sqlConnectionString, string referenceTable, string targetTable)
        {
            DataSet dataSet  = new DataSet();

            // FillSchema reads only the column layout and the key, no rows; the fresh adapters
            // carry no table mappings, so the tables land under the names TargetTable and
            // ReferenceTable.
            new SqlDataAdapter( "select * from " + targetTable, sqlConnectionString).FillSchema( dataSet, SchemaType.Mapped, "TargetTable");
            new SqlDataAdapter( "select * from " + referenceTable, sqlConnectionString).FillSchema( dataSet, SchemaType.Mapped, "ReferenceTable");

            ArrayList commonColumns = new ArrayList();

            // A column that exists in only one of the tables is left out of both the checksum and
            // the insert.
            foreach ( DataColumn  targetColumn in dataSet.Tables["TargetTable"].Columns)
            {
                if ( dataSet.Tables["ReferenceTable"].Columns.IndexOf( targetColumn.ColumnName) >= 0)
                {
                    commonColumns.Add( targetColumn.ColumnName);
                }
            }

            // The target must have a primary key, and the same key column name is used for both
            // tables, so the reference needs a column of that name.
            synchronizeTables( sqlConnectionString, referenceTable, targetTable, dataSet.Tables["TargetTable"].PrimaryKey[0].ColumnName, (string[])commonColumns.ToArray( typeof( string)));
        }

        /// <summary>
        /// Both schemas get the same key and column list, so the checksum and the insert pair the
        /// columns by position in that shared list.
        /// </summary>
        private static void synchronizeTables( string sqlConnectionString, string referenceTable, string targetTable, string primaryKey, string[] columnsNames)
        {
            TableSchema tableSchemaRef  = new TableSchema();
            tableSchemaRef.tableName    = referenceTable;
            tableSchemaRef.primaryKeyColumn = primaryKey;
            tableSchemaRef.columns      = columnsNames;

            TableSchema tableSchemaTarget  = new TableSchema();
            tableSchemaTarget.tableName    = targetTable;
            tableSchemaTarget.primaryKeyColumn = primaryKey;
            tableSchemaTarget.columns      = columnsNames;

            synchronizeTables( sqlConnectionString, tableSchemaRef, tableSchemaTarget);
        }

        private static void synchronizeTables( string sqlConnectionString, TableSchema referenceTable, TableSchema targetTable)
        {
            // Step one: target rows whose key has no match in the reference, e.g. a key 7 present
            // only in the target, are removed.
            string deleteOldSql     = Template.bind(   "delete from {targetTableName} where {targetTablePrimaryKey} not in (select {referenceTablePrimaryKey} from {referenceTableName})",
                                                new Shared.DataStructures.NamedParameter( "targetTableName", targetTable.tableName),
                                                new Shared.DataStructures.NamedParameter( "referenceTableName", referenceTable.tableName),
                                                new Shared.DataStructures.NamedParameter( "targetTablePrimaryKey", targetTable.primaryKeyColumn),
                                                new Shared.DataStructures.NamedParameter( "referenceTablePrimaryKey", referenceTable.primaryKeyColumn) );

            // This trace line is written before its statement runs, while the next two come after
            // theirs, so a failure in step two or three leaves no trace of the failing SQL.
            Trace.WriteLine( "deleteOldSql = " + deleteOldSql);

            DBTools.executeNonQuery( sqlConnectionString, deleteOldSql);

            // Step two: a target row keyed 5 whose shared columns checksum differently from
            // reference row 5 is removed, so that step three can insert it again with the
            // reference values; rows with equal checksums are kept.
            string deleteChangedSql = Template.bind(
                                                "delete from {targetTableName} "            +
                                                "where {targetTablePrimaryKey} in ( "       +
                                                "\tselect Target.{targetTablePrimaryKey} from "    +
                                                "\t\t{targetTableName} Target left join "        +
                                                "\t\t{referenceTableName} Reference on "         +
                                                "\t\t\tTarget.{targetTablePrimaryKey} = Reference.{referenceTablePrimaryKey} " +
                                                "\twhere checksum( {targetColumnsList} ) <> checksum( {referenceColumnsList} ) )",
                                                new Shared.DataStructures.NamedParameter( "targetTableName", targetTable.tableName),
                                                new Shared.DataStructures.NamedParameter( "referenceTableName", referenceTable.tableName),
                                                new Shared.DataStructures.NamedParameter( "targetTablePrimaryKey", targetTable.primaryKeyColumn),
                                                new Shared.DataStructures.NamedParameter( "referenceTablePrimaryKey", referenceTable.primaryKeyColumn),
                                                new Shared.DataStructures.NamedParameter( "targetColumnsList", targetTable.getColumnsList( "Target")),
                                                new Shared.DataStructures.NamedParameter( "referenceColumnsList", referenceTable.getColumnsList( "Reference")) );

            DBTools.executeNonQuery( sqlConnectionString, deleteChangedSql);
            Trace.WriteLine( "deleteChangedSql = " + deleteChangedSql);

            // Step three: reference rows whose key is absent from the target, both new ones and
            // those removed in step two, are copied over with the shared columns in list order.
            string insertNewSql     = Template.bind(    "insert into {targetTableName} ( {targetColumnsList} ) " + 
                                                "select {referenceColumnsList} from {referenceTableName} " +
                                                "where {referenceTablePrimaryKey} not in " +
                                                "(select {targetTablePrimaryKey} from {targetTableName})",
                                                new Shared.DataStructures.NamedParameter( "targetTableName", targetTable.tableName),
                                                new Shared.DataStructures.NamedParameter( "referenceTableName", referenceTable.tableName),
                                                new Shared.DataStructures.NamedParameter( "targetTablePrimaryKey", targetTable.primaryKeyColumn),
                                                new Shared.DataStructures.NamedParameter( "referenceTablePrimaryKey", referenceTable.primaryKeyColumn),
                                                new Shared.DataStructures.NamedParameter( "targetColumnsList", targetTable.getColumnsList( null)),
                                                new Shared.DataStructures.NamedParameter( "referenceColumnsList", referenceTable.getColumnsList( null)) );

            DBTools.executeNonQuery( sqlConnectionString, insertNewSql);
            Trace.WriteLine( "insertNewSql = " + insertNewSql);
        }

        /// <summary>
        /// Describes one table for the SQL templates: its name, its key column and the columns to
        /// compare and copy.
        /// </summary>
        private class TableSchema
        {
            public string tableName;
            public string primaryKeyColumn;
            public string[] columns;

            /// <summary>
            /// Joins the columns with ", " and prefixes each with the alias when one is given: the
            /// columns Id and Name give "Target.Id, Target.Name" with the alias Target and "Id,
            /// Name" with null. An empty list throws, so two tables sharing no column fail while
            /// step two builds its SQL, after step one has already run.
            /// </summary>
            public string getColumnsList( string tableAlias)
            {
                if ( columns.Length == 0)
                {
                    throw new Exception( "Empty column list");
                }

                string columnsList  = "";

                for ( int i = 0 ; i < columns.Length ; ++ i )
                {
                    if ( tableAlias != null )
                    {
                        columnsList += tableAlias + ".";
                    }

                    columnsList += columns[i];

                    if ( i != columns.Length - 1)
                    {
                        columnsList += ", ";
                    }
                }

                return columnsList;
            }
        }
    }
}
