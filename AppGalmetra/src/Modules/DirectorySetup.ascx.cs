/*
 * User control with an empty load handler; this code-behind adds no server-side behaviour of its
 * own.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.DirectoryServices;
using AVVID.XML;
using ComponentArt.Web.UI;
using App_Galmetra.DataModel;

namespace App_Galmetra.Modules
    {
    public class DirectorySetup : System.Web.UI.UserControl
        {
        protected void Page_Load(Object sender, EventArgs e)
            {
            }
        }
    }
