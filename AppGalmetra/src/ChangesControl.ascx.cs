namespace App_Galmetra {
    using System;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.WebControls;


    public class ChangesControl : System.Web.UI.UserControl {
        protected ComponentArt.Web.UI.Grid Grid1;
        protected ComponentArt.Web.UI.ClientTemplate keyTemplate;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Binds only on first load and relies on the grid's view state on postbacks.
            if(!IsPostBack)
            {
                DataSet ds = new DataSet();
                // The XML is read again on every non-postback request.
                ds.ReadXml(MapPath("~/ribbon/XML/OfficeMenu/Changes.xml"));
                Grid1.DataSource = ds;
                Grid1.DataBind();
            }
        }

        protected override void OnInit(EventArgs e) {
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
        private void InitializeComponent() {

        }
    }

}
