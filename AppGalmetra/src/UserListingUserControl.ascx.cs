using System;
using System.Web;
using ComponentArt.Web.UI;
using System.Data;

namespace App_Galmetra
{
    public class UserListing : System.Web.UI.UserControl
    {
        protected Grid Grid1;
        
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                loadData();
            }
        }

        private void loadData()
        {
            // Only users with no tenantID see the list, which then includes users from every
            // tenant.
            if (Login.currentUser != null && Login.currentUser.IsNull("tenantID"))
            {
                string sql = "select * from Security left join Tenant on Tenant.id=Security.tenantID ";
                DataTable dt = Shared.DB.DBTools.getDataTable(Configuration.connectionString, sql, null);
                for (int i = 0; i < dt.Rows.Count; i++) 
                {
                    // Users without a tenant get a fixed label in the name column that comes from
                    // the Tenant join.
                    if (dt.Rows[i].IsNull("tenantID"))
                    {
                        dt.Rows[i]["name"] = "App-Galmetra Admin";
                    }
                }
                Grid1.DataSource = dt;
                Grid1.DataBind();
            }
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

        }
    }
}
