namespace App_Galmetra
{
	using System.Data.SqlClient;
    using System.Configuration; // web.config/app.config
    using App_Galmetra.DataModel;
	/// <summary>
	/// DataAdapter for UsersVDs.
	/// </summary>
	public class UsersVDb
	{
        //======================================================================
        // Methods
        //======================================================================

        /// <summary>
        /// Fills a UsersVDs and returns its first row.
        /// </summary>
        public static UsersVDs.UsersVRow getById(string userId) {
            // this version returns information to populate a phone
            // must select all directly from view to support new calculated fields
            UsersVDs ds = new UsersVDs();
            // Selects every column from the view so the calculated fields used to populate a phone
            // are filled.
            string sql = "select * from UsersV where userId=@userId";
            SqlDataAdapter da = new SqlDataAdapter(sql, Configuration.connectionString);
            da.SelectCommand.Parameters.Add( "@userId", userId );
            da.Fill(ds, ds.UsersV.TableName);
            // Indexing row 0 throws when no user has this id; callers get no null result.
            return ds.UsersV[0];
        }

	}
}
