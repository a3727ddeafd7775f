/*
 * Handles sign-in for the application and exposes static helpers that other pages use for the
 * session user and host checks. A postback runs submitClick, which checks the password through
 * SecurityDb, stores the user row in the ASP.NET session and issues the forms-authentication
 * redirect. loginIfNoCurrentUser and redirectIfWrongServer read HttpContext.Current, so they only
 * work while a request is being handled.
 */
namespace App_Galmetra {
    using System;
    using System.Configuration;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.ComponentModel;
    using ComponentArt.Web.UI;
    using App_Galmetra.DataModel;


    public class Login : System.Web.UI.Page {
        protected System.Web.UI.UpdatePanel UpdatePanelBroadcaster;
        protected System.Web.UI.WebControls.TextBox userName;
        protected System.Web.UI.WebControls.TextBox password;
        protected System.Web.UI.WebControls.Label loginError;
        protected System.Web.UI.WebControls.Button submit;

        /// <summary>
        /// Currently logged in user. If not logged in value is null.
        /// </summary>
        public static SecurityDs.SecurityRow currentUser {
            // The session entry is cast back to a SecurityRow; a missing entry yields null, which
            // is how loginIfNoCurrentUser and Logoff tell that no user is signed in.
            get { return (SecurityDs.SecurityRow)HttpContext.Current.Session["currentUser"]; }
            set { HttpContext.Current.Session["currentUser"] = value; }
        }

        public static string ADMINISTRATOR_NAME = "administrator";
        //======================================================================
        // Event handlers
        //======================================================================

        protected void Page_Load(object sender, System.EventArgs e) {
            // Runs outside the try so a host mismatch redirects before any login handling or error
            // display.
            redirectIfWrongServer();
            try {
                loginError.Text = "";
                // Any postback is treated as a login attempt; submitClick is called with null
                // sender and args because it reads only the text boxes.
                if (IsPostBack)
                    submitClick(null, null);
            } catch (Exception ex) {
                loginError.Text = ex.Message;
                Configuration.logger.LogError(ex);
            }
        }

        protected void submitClick(object sender, EventArgs e) {
            try {
                if (SecurityDb.verifyPassword(userName.Text, password.Text)) {
                    // The session user is stored before the redirect so the page named by
                    // ReturnUrl finds it on its next request.
                    currentUser = SecurityDb.getUser(userName.Text);
                    FormsAuthentication.RedirectFromLoginPage(userName.Text, false);
                } else {
                    loginError.Text = "Invalid password.";
                }
            } catch (Exception ex) {
                loginError.Text = ex.Message;
                Configuration.logger.LogError(ex);
            }
        }

        //======================================================================
        // Methods
        //======================================================================
        /// <summary>
        /// Redirects browser if currentUser is null.
        /// </summary>
        public static void loginIfNoCurrentUser() {
            if (currentUser == null) {
                // The full current URL is URL-encoded into ReturnUrl, so its own query string
                // survives as one value, and forms authentication can send the user back there
                // after sign-in.
                string redirectUrl = Shared.Web.Configuration.getBaseUrl() + "Login.aspx";
                redirectUrl += "?ReturnUrl=" + HttpUtility.UrlEncode(HttpContext.Current.Request.Url.ToString());
                HttpContext.Current.Response.Redirect(redirectUrl);
            }
        }

        /// <summary>
        /// Redirects URls for App_galmetra on the former servers
        /// </summary>
        public static void redirectIfWrongServer() {
            // Only the host is compared; the redirect keeps path and query but always uses http
            // and the base URL's host, so any port or scheme in the base URL is not carried over.
            if (HttpContext.Current.Request.Url.Host != new Uri(Shared.Web.Configuration.getBaseUrl()).Host) {
                HttpContext.Current.Response.Redirect("http://" + new Uri(Shared.Web.Configuration.getBaseUrl()).Host + HttpContext.Current.Request.Url.PathAndQuery);
            }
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
        }
        #endregion

        public App_GalmetraMaster Master { get { return (App_GalmetraMaster)base.Master; } }
    }
}
