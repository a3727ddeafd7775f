/*
 * Lets a user choose the minimum log severity for the site and applies it at once. On the first
 * request Page_Load fills the drop-down and selects the value held in
 * Configuration.siteLogSeverity. When the selection changes, webSiteMinErrorLevelChanged maps the
 * chosen text back to a LogSeverity, stores it, and builds a new Configuration.logger with that
 * level. The item texts are what carry the level between the list and getSeverity.
 */
using System;
using System.Web;
using Shared.Logging;

namespace App_Galmetra
{
    public class TracingLevel : System.Web.UI.UserControl
    {        
        protected System.Web.UI.WebControls.DropDownList webSiteMinErrorLevel;

        string tracingRegistryKey_;

        private void Page_Load(object sender, EventArgs e)
        {
            // tracingRegistryKey_ is a plain field, so it is empty again on every request; a value
            // passed to init before Load is kept, and otherwise it comes from configuration.
            if (tracingRegistryKey_ == null)
            {
                tracingRegistryKey_ = Configuration.getApplicationRegistryKeyString();
            }

            // The posted selection is loaded before Page_Load. Refilling the list on a postback
            // would put it back to the stored level, and the change handler would then read the
            // old value.
            if (!IsPostBack)
                loadDebugModes();

            DataBind();            
        }

        public void init(string tracingRegistryKey)
        {            
            tracingRegistryKey_ = tracingRegistryKey;
        }

        protected void loadDebugModes()
        {
            fillListWeb(webSiteMinErrorLevel);
            // Items added as plain strings have Value equal to Text, so this only works when the
            // level's ToString matches one of the names added in fillListWeb.
            webSiteMinErrorLevel.SelectedValue = Configuration.siteLogSeverity.ToString();
        }

        /// <summary>
        /// The texts must match the case labels in getSeverity; a text that doesn't match is saved
        /// as Error.
        /// </summary>
        protected void fillListWeb(System.Web.UI.WebControls.DropDownList list)
        {
            list.Items.Clear();
            list.Items.Add("Debug");
            list.Items.Add("Info");
            list.Items.Add("Status");
            list.Items.Add("Warning");
            list.Items.Add("Error");
            list.Items.Add("Critical");
            list.Items.Add("Fatal");
        }

        protected void webSiteMinErrorLevelChanged(object sender, EventArgs e)
        {
            Configuration.siteLogSeverity = getSeverity(webSiteMinErrorLevel.SelectedValue);            
            // Later users of Configuration.logger get the new instance, so the new level applies
            // to every user of the site, not just the one who changed it.
            Configuration.logger = LogUtils.createLogger("App-Galmetra", null, null, Configuration.siteLogSeverity);           
        }

        private LogSeverity getSeverity(string severity)
        {
            switch (severity)
            {
                case "Debug":
                    return LogSeverity.Debug;
                case "Info":
                    return LogSeverity.Info;
                case "Status":
                    return LogSeverity.Status;
                case "Warning":
                    return LogSeverity.Warning;
                case "Error":
                    return LogSeverity.Error;
                case "Critical":
                    return LogSeverity.Critical;
                case "Fatal":
                    return LogSeverity.Fatal;
                // Any unknown text, such as an empty selection, counts as Error.
                default:
                    return LogSeverity.Error;
            }
        }

        protected override void OnInit(EventArgs e)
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
            this.Load += new System.EventHandler(this.Page_Load);

        }
    }
}
