/*
 * Shows the rows of one directory in a grid and writes grid inserts, updates and deletes back to
 * the database. Setting directoryID stores it in ViewState and rebuilds the grid, whose column
 * headings come from the directory's field definitions. The grid's insert, update and delete
 * commands all go through UpdateDb, which builds a typed row for inserts and updates and a SQL
 * statement for deletes. Paging, sorting and filtering events only store the new setting on the
 * grid. NeedDataSource reloads from the database through buildGrid, while NeedRebind only rebinds.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ComponentArt.Web.UI;
using App_Galmetra.DataModel;
  
namespace App_Galmetra
{ 
    public class DirectoryEditorData : System.Web.UI.UserControl {
        protected System.Web.UI.WebControls.Panel directoryPanel;
        public ComponentArt.Web.UI.Grid Grid2;
        protected ComponentArt.Web.UI.ClientTemplate EditTemplate;
        protected ComponentArt.Web.UI.ClientTemplate EditCommandTemplate;
        protected ComponentArt.Web.UI.ClientTemplate InsertCommandTemplate;
        protected ComponentArt.Web.UI.Dialog Dialog2;
        protected System.Web.UI.WebControls.Image Image1;
        protected System.Web.UI.HtmlControls.HtmlAnchor addTextButton;
        protected System.Web.UI.HtmlControls.HtmlImage addText;
        protected System.Web.UI.WebControls.Label errorMessage;

        /// <summary>
        /// Kept in ViewState, as the other directory editors keep it, so each page keeps its own
        /// directory. Returns -1 when nothing is stored yet.
        /// </summary>
        public int directoryID {
            get {
                return Shared.Converter.intValue(ViewState["directoryID"], -1);
            } set {
                try {
                    ViewState["directoryID"] = value;
                    buildGrid();
                } catch (Exception e) {
                    Configuration.logger.LogError(e);
                    errorMessage.Text = "Error: " + e.Message;
                }
            }
        }

        protected void Page_Load(object sender, EventArgs e) {
            errorMessage.Text = "";
        }

        public override bool Visible { get { return base.Visible; } set { base.Visible = value; directoryPanel.Visible = value; } }

        private void buildGrid() {
            DirectoryRowDs.DirectoryRowDataTable directoryRows = DirectoryRowDb.getDirectoryRows("", new SqlParameter("@directoryID", directoryID));
            DataView directory = directoryRows.DefaultView;
            DirectoryFieldDs.DirectoryFieldDataTable fields = DirectoryFieldDb.getDirectoryFields(new SqlParameter("@directoryID", directoryID));
            // Field names become headings starting at grid column index 2, so the first two
            // columns keep their own headings. The grid therefore needs at least two more columns
            // than the directory has fields; for three fields, columns 2, 3 and 4 are renamed.
            for (int i = 0; i < fields.Rows.Count; i++) {
                Grid2.Levels[0].Columns[i + 2].HeadingText = fields[i].fieldName;
            }
            Grid2.DataSource = directory;
            Grid2.DataBind();
        }

        /// <summary>
        /// Applies one grid command to the database. Inserts and updates are written right away
        /// through DirectoryRowDb. A delete only sets script and parameters, which run after the
        /// switch, so an empty script means nothing is left to execute. Any other command string
        /// does nothing, and the grid is not rebound here.
        /// </summary>
        private void UpdateDb(GridItem item, string command) {
            string script = "";
            SqlParameter[] parameters = null;
            try {
                switch (command) {
                    case "INSERT":
                        // A fresh row from a new dataset only carries the values. It takes the
                        // control's directoryID, the seven field texts from the grid item and
                        // zeroed search codes. The row then goes through
                        // Utils.calculateCustomCodes, and the row that call returns is the one
                        // inserted.
                        DirectoryRowDs.DirectoryRowRow insertTemplate = new DirectoryRowDs().DirectoryRow.NewDirectoryRowRow();
                        insertTemplate.directoryID = directoryID;
                        insertTemplate.field1 = item["field1"].ToString();
                        insertTemplate.field2 = item["field2"].ToString();
                        insertTemplate.field3 = item["field3"].ToString();
                        insertTemplate.field4 = item["field4"].ToString();
                        insertTemplate.field5 = item["field5"].ToString();
                        insertTemplate.field6 = item["field6"].ToString();
                        insertTemplate.field7 = item["field7"].ToString();
                        insertTemplate.firstSearchCode = 0;
                        insertTemplate.secondSearchCode = 0;
                        insertTemplate.thirdSearchCode = 0;
                        DirectoryRowDb.insert(Utils.calculateCustomCodes(insertTemplate, directoryID));
                        break;
                    case "UPDATE":
                        DirectoryRowDs.DirectoryRowRow updateTemplate = new DirectoryRowDs().DirectoryRow.NewDirectoryRowRow();                        
                        // For updates the id and directoryID come from the grid item. int.Parse
                        // throws on a non-numeric value, which the outer catch logs and shows. The
                        // control's own directoryID is still the one passed to
                        // Utils.calculateCustomCodes.
                        updateTemplate.id = int.Parse(item["id"].ToString());
                        updateTemplate.directoryID = int.Parse(item["directoryID"].ToString());
                        updateTemplate.field1 = item["field1"].ToString();
                        updateTemplate.field2 = item["field2"].ToString();
                        updateTemplate.field3 = item["field3"].ToString();
                        updateTemplate.field4 = item["field4"].ToString();
                        updateTemplate.field5 = item["field5"].ToString();
                        updateTemplate.field6 = item["field6"].ToString();
                        updateTemplate.field7 = item["field7"].ToString();
                        updateTemplate.firstSearchCode = 0;
                        updateTemplate.secondSearchCode = 0;
                        updateTemplate.thirdSearchCode = 0;
                        DirectoryRowDb.update(Utils.calculateCustomCodes(updateTemplate, directoryID));
                        break;
                    case "DELETE":
                        script = "DELETE FROM DirectoryRow WHERE id=@id ";
                        // The id is passed as a string parameter, taken from the grid item's text.
                        parameters = new SqlParameter[] { new SqlParameter("@id", item["id"].ToString()) };
                        break;
                }
                try {
                    if (script != "") {
                    Shared.DB.DBTools.executeNonQuery(Configuration.connectionString, script, parameters);
                    }
                } catch (SqlException sqlEx) {
                    Configuration.logger.LogError(sqlEx.ToString());
                    Configuration.logger.LogError(script);
                    errorMessage.Text = "Error: " + sqlEx.Message;
                    return;
                }
            } catch (Exception e) {
                Configuration.logger.LogError(e.ToString());
                errorMessage.Text = "Error: " + e.Message;
                return;
            }
            return;
        }

        private void Grid2_InsertCommand(object sender, GridItemEventArgs e) {
            UpdateDb(e.Item, "INSERT");
        }

        private void Grid2_UpdateCommand(object sender, GridItemEventArgs e) {
            UpdateDb(e.Item, "UPDATE");
        }

        private void Grid2_DeleteCommand(object sender, GridItemEventArgs e) {
            UpdateDb(e.Item, "DELETE");
        }

        // grid rebind/pagination/sort and filter functions
        public void OnNeedRebind(object sender, EventArgs oArgs) {
            // Rebinds to whatever data source the grid currently holds, without querying the
            // database again.
            Grid2.DataBind();
        }

        public void OnNeedDataSource(object sender, EventArgs oArgs) {
            // Reloads rows and headings from the database for the current directoryID.
            buildGrid();
        }

        public void OnPageChanged(object sender, GridPageIndexChangedEventArgs oArgs) {
            // Only the new page index is stored here; this handler reloads no data.
            Grid2.CurrentPageIndex = oArgs.NewIndex;
        }

        public void OnSort(object sender, GridSortCommandEventArgs oArgs) {
            Grid2.Sort = oArgs.SortExpression;
        }

        public void OnFilter(object sender, GridFilterCommandEventArgs oArgs) {
            // Sort and filter expressions are kept on the grid exactly as the grid event gives
            // them.
            Grid2.Filter = oArgs.FilterExpression;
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
            this.Grid2.NeedRebind += new Grid.NeedRebindEventHandler(this.OnNeedRebind);
            this.Grid2.NeedDataSource += new Grid.NeedDataSourceEventHandler(this.OnNeedDataSource);
            this.Grid2.PageIndexChanged += new Grid.PageIndexChangedEventHandler(this.OnPageChanged);
            this.Grid2.SortCommand += new Grid.SortCommandEventHandler(this.OnSort);
            this.Grid2.UpdateCommand += new Grid.GridItemEventHandler(this.Grid2_UpdateCommand);
            this.Grid2.DeleteCommand += new Grid.GridItemEventHandler(this.Grid2_DeleteCommand);
            this.Grid2.InsertCommand += new Grid.GridItemEventHandler(this.Grid2_InsertCommand);
            this.Grid2.FilterCommand += new Grid.FilterCommandEventHandler(this.OnFilter);
        }
        #endregion
    }
}
