/*
 * Code-behind for the master page that holds the shared page shell; Page_Load does nothing, so the
 * class only exposes the designer-declared controls to content pages.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace App_Galmetra
{
public class App_GalmetraMaster : System.Web.UI.MasterPage
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
    #region Web Form Designer generated code
    /// <summary>
    /// ASP.NET binds these fields to the server controls with matching IDs in the master markup,
    /// and content pages reach them through a typed Master property such as the one PostInstall
    /// declares.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlHead head1;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.ScriptManager ScriptManager1;
	protected ComponentArt.Web.UI.Menu OfficeMenu;
	protected ComponentArt.Web.UI.NavigationCustomTemplate MenuGroupTemplate;
	protected ComponentArt.Web.UI.ToolBar QuickAccessToolBar;
	protected ComponentArt.Web.UI.TabStrip MasterTabs;
    protected ComponentArt.Web.UI.MultiPage ToolBar;
    protected ComponentArt.Web.UI.PageView ToolBarMain;
    protected System.Web.UI.UserControl Main;
    protected ComponentArt.Web.UI.PageView ToolBarHelp;
    protected System.Web.UI.UserControl Help;
    protected System.Web.UI.UserControl ImagePreloader1;
    protected System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder2;
    #endregion
}
}
