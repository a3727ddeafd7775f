/*
 * User control whose load handler is empty, so this code-behind adds no server-side logic.
 */
using System;
using System.Web.UI;
using System.Data.SqlClient;
using AVVID.XML;
using App_Galmetra.DataModel;
using ComponentArt.Web.UI;
using System.Drawing.Imaging;

namespace App_Galmetra.Modules
    {
    public class PhoneServiceSetup : System.Web.UI.UserControl
        {
        protected void Page_Load(Object sender, EventArgs e)
            {
            }

        }
    }
