/*
 * Returns the XML object that makes an IP phone show a user's contact card image, with soft keys
 * to update, switch between the details and photo layouts, and exit. The phone fetches the image
 * itself from DisplayContactCard, using the same dn, name, details and number parameters this page
 * received.
 */
namespace App_Galmetra
{
    using System;
    using AVVID.XML;
    using System.Web;
    using System.Data.SqlClient;

    /// <summary>
    /// Returns the Cisco IP Phone XML object that shows a user's contact card image
    /// </summary>
    public class GetContactCard : System.Web.UI.Page
    {
        #region page variables
        private string dn = "";
        private string name = "";
        /// <summary>
        /// Same parameters and defaults as DisplayContactCard, so both pages read one query string
        /// format.
        /// </summary>
        private bool showDetailsCardBeforePhotoOnly = true;
        private string firstPhoneNumber = "";
        private string secondPhoneNumber = "";
        private string thirdPhoneNumber = "";
        #endregion
        /// <summary>
        /// Builds this page's own URL. The Photo and Details soft keys use it, so pressing one
        /// reloads this page with the layout flag flipped.
        /// </summary>
        public static string getContactCardURL(string host, string dn, string phoneName, bool showDetailsCardBeforePhotoOnly, string firstPhoneNumber, string secondPhoneNumber, string thirdPhoneNumber)
        {
            return string.Format("http://{0}/{1}/GetContactCard.aspx?dn={2}&amp;name={3}&amp;details={4}&amp;n1={5}&amp;n2={6}&amp;n3={7}",
                host, Configuration.virtualDirectory, HttpUtility.UrlEncode(dn), HttpUtility.UrlEncode(phoneName), showDetailsCardBeforePhotoOnly, HttpUtility.UrlEncode(firstPhoneNumber), HttpUtility.UrlEncode(secondPhoneNumber), HttpUtility.UrlEncode(thirdPhoneNumber));
        }

        /// <summary>
        /// Writes the image file object with its soft keys for a Cisco IP Phone
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                Response.ClearContent();
                Response.ContentType = "text/xml";
                if (Request["dn"] != null)
                {
                    dn = Request["dn"];
                }
                if (Request["name"] != null)
                {
                    name = Request["name"];
                }

                if (Request["details"] != null)
                {
                    showDetailsCardBeforePhotoOnly = bool.Parse(Request["details"]);
                }

                if (Request["n1"] != null)
                {
                    firstPhoneNumber = Request["n1"];
                }

                if (Request["n2"] != null)
                {
                    secondPhoneNumber = Request["n2"];
                }

                if (Request["n3"] != null)
                {
                    thirdPhoneNumber = Request["n3"];
                }

                // Only the user's cn is needed here; a dn with no matching row makes the indexer
                // throw into the error handler.
                App_Galmetra.DataModel.LdapUsersDs.LdapUsersDataTable ludt =
                        LdapUsersDb.get(new SqlParameter[] { 
                                new SqlParameter ("@user_guid", dn) 
                        });

                // The image URL uses the request's host and port, so the phone reaches
                // DisplayContactCard at the same address it used for this page.
                IPPhoneImageFile ipImageFile = IPPhoneImageFile.CreateImageFile(IPPhoneClientType.Cisco, ludt[0].cn, "Press Exit for user nums.", 0, 0,
                                DisplayContactCard.getContactCardURL(Request.Url.Authority, dn, name, showDetailsCardBeforePhotoOnly, firstPhoneNumber, secondPhoneNumber, thirdPhoneNumber));
                ipImageFile.AddSoftKey("Update", "SoftKey:Update");
                // The toggle key always offers the other layout: the details card offers Photo
                // (details=false), and the photo card offers Details (details=true).
                if (showDetailsCardBeforePhotoOnly)
                {
                    ipImageFile.AddSoftKey("Photo", getContactCardURL(Request.Url.Authority, dn, name, false, firstPhoneNumber, secondPhoneNumber, thirdPhoneNumber));
                }
                else
                {
                    ipImageFile.AddSoftKey("Details", getContactCardURL(Request.Url.Authority, dn, name, true, firstPhoneNumber, secondPhoneNumber, thirdPhoneNumber));
                }
                ipImageFile.AddSoftKey("Exit", "SoftKey:Exit");
                Response.Write(ipImageFile.toXML());

            }
            catch (Exception ex)
            {
                Utils.handlePhoneError(ex);
            }

            // Expires of -1 marks the response as already expired, and Response.End stops any
            // further page output after the XML.
            Response.Expires = -1;
            Response.End();
        }
    }
}
