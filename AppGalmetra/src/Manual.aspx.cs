namespace App_Galmetra {
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    

	/// <summary>
	/// Help page; all of its content lives in the markup, so the load handler is empty.
	/// </summary>
	public class Manual : System.Web.UI.Page {

        protected System.Web.UI.UpdatePanel UpdatePanelBroadcaster;

		protected System.Web.UI.HtmlControls.HtmlGenericControl kbIframe;
        

		protected void Page_Load(object sender, System.EventArgs e) {
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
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
		#endregion

    /// <summary>
    /// Typed access to the master page; the cast throws if the page uses a different master.
    /// </summary>
    public App_GalmetraMaster Master { get { return (App_GalmetraMaster)base.Master; } }
	}
}
