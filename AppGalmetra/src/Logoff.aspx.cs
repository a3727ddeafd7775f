namespace App_Galmetra {
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class Logoff : System.Web.UI.Page {

		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		protected void Page_Load(object sender, System.EventArgs e) {
			// Clears the session user and the forms authentication cookie.
			Login.currentUser = null;
			System.Web.Security.FormsAuthentication.SignOut();
			// Goes to Tenants.aspx, whose check sends the browser on to Login when no session user
			// is set.
			Response.Redirect( "Tenants.aspx" );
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
	}
}
