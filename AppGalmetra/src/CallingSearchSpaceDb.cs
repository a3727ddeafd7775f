/*
 * Static data access for the CallingSearchSpace table, with each call running its own command
 * against Configuration.connectionString through DBTools. Reads fill a typed CallingSearchSpaceDs.
 * The delete methods first turn a comma separated pkid string into numbered SQL parameters with
 * buildPkidParameters, so the values never enter the SQL text. Insert and update take the row's
 * three values directly, and update reports how many rows it changed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Shared.DB;
using App_Galmetra.DataModel;

namespace App_Galmetra {
    public class CallingSearchSpaceDb {
        public static CallingSearchSpaceDs.CallingSearchSpaceDataTable get(params SqlParameter[] filters) {
            CallingSearchSpaceDs ds = new CallingSearchSpaceDs();
            // The same table name is given to the adapter and to Fill, so the rows land in
            // ds.CallingSearchSpace.
            DBTools.getAdapter(Configuration.connectionString,ds.CallingSearchSpace.TableName,filters).Fill(ds,ds.CallingSearchSpace.TableName);
            return ds.CallingSearchSpace;
        }

        public static void deleteAll() {
            DBTools.executeNonQuery(Configuration.connectionString,
            " delete from CallingSearchSpace ");
        }

        public static void delete(string pkidList) {
            SqlParameter[] parameters;
            string names = buildPkidParameters(pkidList, out parameters);
            DBTools.executeNonQuery(Configuration.connectionString,
            String.Format(" delete from CallingSearchSpace where pkid in ( {0} )", names), parameters);
        }

        public static void deleteOther(string pkidList) {
            SqlParameter[] parameters;
            string names = buildPkidParameters(pkidList, out parameters);
            // An empty list keeps no rows.
            DBTools.executeNonQuery(Configuration.connectionString,
            String.Format(names == "" ? " delete from CallingSearchSpace" : " delete from CallingSearchSpace where pkid not in ( {0} )", names), parameters);
        }

        // Turns a comma separated list of (optionally quoted) pkids into query parameters
        private static string buildPkidParameters(string pkidList, out SqlParameter[] parameters) {
            List<string> names = new List<string>();
            List<SqlParameter> list = new List<SqlParameter>();
            foreach(string part in (pkidList ?? "").Split(',')) {
                // Trimming before and after removing quotes turns " 'abc' " into abc; blank
                // entries, such as those from "a,,b" or a null list, are skipped.
                string value = part.Trim().Trim('\'').Trim();
                if(value == "") {
                    continue;
                }
                // Names come from the count of values kept so far, so "x, ,y" yields @pkid0 and
                // @pkid1 with no gap, and the method returns "@pkid0, @pkid1".
                string name = "@pkid" + list.Count;
                names.Add(name);
                list.Add(new SqlParameter(name,value));
            }
            parameters = list.ToArray();
            return String.Join(", ", names);
        }

        public static void insert(Guid pkid,string name,int clusterNumber) {
            // The insert names no columns, so the table's columns must be in the order pkid, name,
            // clusterNumber; the parameters are matched by name, so their order here does not
            // matter.
            DBTools.executeNonQuery(Configuration.connectionString,
            "insert into CallingSearchSpace values ( @pkid, @name, @clusterNumber )",
            new SqlParameter("@pkid",pkid),
            new SqlParameter("@clusterNumber",clusterNumber),
            new SqlParameter("@name",name));
        }

        public static int update(Guid pkid,string name,int clusterNumber) {
            // The batch returns the @@rowcount of the update, so 0 means no row had this pkid.
            return DBTools.executeScalar(Configuration.connectionString,
            "update CallingSearchSpace set name=@name, clusterNumber=@clusterNumber where pkid=@pkid; select cast(@@rowcount as int) updateCount ",
            new SqlParameter("@pkid",pkid),
            new SqlParameter("@clusterNumber",clusterNumber),
            new SqlParameter("@name",name));
        }
    }
}
