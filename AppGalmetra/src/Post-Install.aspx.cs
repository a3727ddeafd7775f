using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace App_Galmetra
{
/// <summary>
/// Setup page whose links open phone-system admin pages on port 8443 and the directory pages on the
/// local IP.
/// </summary>
public class PostInstall : System.Web.UI.Page
{
    protected string url_auth = "https://" + Configuration.callManagerAddress + ":8443/ccmadmin/serviceParamEdit.do?service=11";
    protected string url_serv = "https://" + Configuration.callManagerAddress + ":8443/ccmadmin/phoneServiceEdit.do";
    /// <summary>
    /// Static fields are built once, from configuration read on first use of the type; later
    /// configuration changes do not update them.
    /// </summary>
    protected static string url_browser = "http://" + Configuration.localIP + "/App-Galmetra/DirectoryBrowser.aspx";
    protected static string url_browserOnly = "http://" + Configuration.localIP + "/App-Galmetra/DirectoryOnlyBrowser.aspx";
    protected void Page_Load(object sender, EventArgs e)
    {
    }
    //property for accessing Master Page members from regular pages
    public App_GalmetraMaster Master
    {
        // Hides Page.Master to give the typed master page; this is valid only while the page uses
        // App_GalmetraMaster.
        get { return (App_GalmetraMaster)base.Master; }
    }
#region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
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
    #endregion

    public static string get_url_browser()
    {
        return url_browser;
    }
    public static string get_url_browserOnly()
    {
        return url_browserOnly;
    }
}
}
