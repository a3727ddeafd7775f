/*
 * Serves a user's photo as a JPEG response body, looking up the row whose user_guid equals the dn
 * query value. It prefers jpegPhoto, falls back to thumbnailPhoto and leaves the body empty when
 * the row has neither.
 */
using System;
using System.Data.SqlClient;

namespace App_Galmetra {
    public class DisplayPhoto : System.Web.UI.Page {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e) {
            try {            
                Response.ClearContent();
                Response.ContentType = "image/jpeg";

                string dn = Request["dn"].ToString();

                var filters = new SqlParameter[] { 
                    new SqlParameter("@user_guid",dn)
                };
            
                var upsdt = LdapUsersDb.get(filters);
                if(!upsdt[0].IsjpegPhotoNull()) {
                    Response.BinaryWrite(upsdt[0].jpegPhoto);
                } else if(!upsdt[0].IsthumbnailPhotoNull()) {
                    Response.BinaryWrite(upsdt[0].thumbnailPhoto);
                }
            } catch (Exception err) {
                // A missing dn or a lookup with no matching row throws above and is passed here.
                Utils.handlePhoneError(err);
            }        
        }
    }
}
