/*
 * A wizard page for choosing where user data comes from: a SQL Server database, Active Directory
 * or a call manager. On construction it copies the stored type from the static Configuration into
 * three radio buttons. On Next, validateFields asks for confirmation and clears the stored users
 * when an established setup changes type. The click handler then resets the destination database
 * where needed, writes the choice back through saveFields, and shows the page for that choice at
 * this window's position. State is shared only through Configuration and the forms held by
 * Program.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using App_Galmetra;

namespace AppGalmetraConfiguration
{
    /// <summary>
    /// A TemplateNew page that fills in initFields, saveFields and validateFields and supplies its
    /// own Next handler.
    /// </summary>
    public class DataSourceTypeForm : TemplateNew
    {
        /// <summary>
        /// Each of these three buttons stands for one of Configuration's DATASOURCE_TYPE_SQL, _AD
        /// and _DC constants.
        /// </summary>
        private RadioButton dataSourceTypeSQLServer;
        private RadioButton dataSourceTypeActiveDirectory;
        private RadioButton dataSourceTypeDC;
        private GroupBox groupBox1;
        private PictureBox pictureBox1;
        private Label label2;
        private Label label1;

        public DataSourceTypeForm()
        {
            InitializeComponent();
            this.Text = string.Format("{0} Configuration", Configuration.APPLICATION_NAME);

            title.Text = "Data Source Type";
            btnBack.Enabled = false;
            // Next is handled here and not in the designer code; the handler runs validation,
            // saving and navigation in that order.
            btnNext.Click += new EventHandler(next_Click);
            initFields();

            // The SQL option is hidden after initFields, so a stored SQL type still shows as
            // checked but cannot be reselected once left.
            dataSourceTypeSQLServer.Visible = false;
        }

        /// <summary>
        /// When the stored type matches none of the three constants, nothing is set, so the
        /// designer default of SQL checked stays.
        /// </summary>
        public override void initFields()
        {
            if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_AD)
                dataSourceTypeActiveDirectory.Checked = true;
            else if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_SQL)
                dataSourceTypeSQLServer.Checked = true;
            else if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_DC)
                dataSourceTypeDC.Checked = true;
        }

        /// <summary>
        /// With no button checked, Configuration.dataSourceType is left as it was.
        /// </summary>
        protected override void saveFields()
        {
            //Store the settings
            if (dataSourceTypeSQLServer.Checked)
                Configuration.dataSourceType = Configuration.DATASOURCE_TYPE_SQL;
            else if (dataSourceTypeActiveDirectory.Checked)
                Configuration.dataSourceType = Configuration.DATASOURCE_TYPE_AD;
            else if (dataSourceTypeDC.Checked)
                Configuration.dataSourceType = Configuration.DATASOURCE_TYPE_DC;
        }

        protected override bool validateFields()
        {
            // Defaults to AD when no radio button is checked, so with nothing selected a stored
            // non-AD type still counts as a change.
            string selectedDsType = Configuration.DATASOURCE_TYPE_AD;
            // The checks run in the same order as in saveFields, so if two buttons were checked
            // both methods would pick the same type.
            if (dataSourceTypeSQLServer.Checked) selectedDsType = Configuration.DATASOURCE_TYPE_SQL;
            else if (dataSourceTypeActiveDirectory.Checked) selectedDsType = Configuration.DATASOURCE_TYPE_AD;
            else if (dataSourceTypeDC.Checked) selectedDsType = Configuration.DATASOURCE_TYPE_DC;

            // An empty sqlServer skips the prompt and the deletions, so a first-time run can pick
            // any type without clearing anything.
            if (Configuration.sqlServer != "" && selectedDsType != Configuration.dataSourceType)
            {
                // Only OK goes on to the deletions; closing the box any other way counts as
                // cancel.
                if (ShowMessageBox("The datasource type is about to be changed, are you sure?  Changing the datasource type will result in deletion of all existing users (and AD data sources if moving away from AD mode).", "App-Galmetra Configuration", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    // Deletion runs here, before saveFields, so the old type is still in
                    // Configuration and decides whether data sources go too. Cancel returns false
                    // and leaves both stores untouched.
                    LdapUsersDb.deleteAll();
                    // Data sources are cleared only when leaving AD mode, because the check reads
                    // the type stored before this change.
                    if (Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_AD) DataSourcesDb.deleteAll();
                }
                else
                    return false;
            }

            // True also covers an unchanged type and an empty sqlServer, so Next proceeds without
            // a prompt.
            return true;
        }

        /// <summary>
        /// Only the AD-to-SQL and SQL-to-AD or DC moves clear sqlSourceDB. For example, stored AD
        /// with SQL checked clears it, while stored DC with SQL checked, or a move between AD and
        /// DC, leaves it as it is.
        /// </summary>
        private void next_Click(object sender, EventArgs e)
        {
            // validateFields can delete stored users, so it must stay ahead of saveFields and the
            // navigation below.
            if (validateFields())
            {
                //Reset data destinations when changing ds type
                if ((dataSourceTypeSQLServer.Checked && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_AD)
                || ((dataSourceTypeActiveDirectory.Checked || dataSourceTypeDC.Checked) && Configuration.dataSourceType == Configuration.DATASOURCE_TYPE_SQL))
                {
                    //Force the user to select a new database
                    Configuration.sqlSourceDB = "";

                    //reinit...
                    Program.adSelectDataDestinationForm.initFields();
                }
                // Saved after the reset check above, which compares the new selection with the old
                // stored type.
                saveFields();

                // The else-if chain means that with no button checked no form is shown, but this
                // page is still hidden.
                if (dataSourceTypeSQLServer.Checked)
                {
                    Program.sqlSelectDataSourceForm.Show();
                    // Placing the next form at this form's location keeps the wizard in one spot
                    // as pages swap.
                    Program.sqlSelectDataSourceForm.Location = Location;
                }
                else if (dataSourceTypeActiveDirectory.Checked)
                {
                    Program.adSelectDataDestinationForm.Show();
                    Program.adSelectDataDestinationForm.Location = Location;
                }
                else if (dataSourceTypeDC.Checked)
                {
                    // The call manager choice goes to the same destination form as AD, not a form
                    // of its own.
                    Program.adSelectDataDestinationForm.Show();
                    Program.adSelectDataDestinationForm.Location = Location;
                }
                // Hide keeps this instance and its control state alive, so it can be shown again
                // later.
                this.Hide();
            }
        }

        /// <summary>
        /// Builds the controls and places the three radio buttons inside groupBox1. Calling
        /// SetChildIndex with 0 last for the buttons puts the navigation buttons at the front of
        /// the z-order.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataSourceTypeSQLServer = new System.Windows.Forms.RadioButton();
            this.dataSourceTypeActiveDirectory = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.dataSourceTypeDC = new RadioButton();
            this.groupBox1 = new GroupBox();
            this.label2 = new Label();
            this.pictureBox1 = new PictureBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnNext
            // 
            this.btnNext.TabIndex = 3;
            // 
            // btnCancel
            // 
            this.btnCancel.TabIndex = 4;
            // 
            // btnBack
            // 
            this.btnBack.TabIndex = 5;
            // 
            // dataSourceTypeSQLServer
            // 
            this.dataSourceTypeSQLServer.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.dataSourceTypeSQLServer.Checked = true;
            this.dataSourceTypeSQLServer.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataSourceTypeSQLServer.Location = new System.Drawing.Point(314, 108);
            this.dataSourceTypeSQLServer.Name = "dataSourceTypeSQLServer";
            this.dataSourceTypeSQLServer.Size = new System.Drawing.Size(215, 24);
            this.dataSourceTypeSQLServer.TabIndex = 3;
            this.dataSourceTypeSQLServer.TabStop = true;
            this.dataSourceTypeSQLServer.Text = "SQL Server Database";
            this.dataSourceTypeSQLServer.UseVisualStyleBackColor = false;
            this.dataSourceTypeSQLServer.CheckedChanged += new System.EventHandler(this.dataSourceTypeSQLServer_CheckedChanged);
            // 
            // dataSourceTypeActiveDirectory
            // 
            this.dataSourceTypeActiveDirectory.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.dataSourceTypeActiveDirectory.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataSourceTypeActiveDirectory.Location = new System.Drawing.Point(314, 42);
            this.dataSourceTypeActiveDirectory.Name = "dataSourceTypeActiveDirectory";
            this.dataSourceTypeActiveDirectory.Size = new System.Drawing.Size(209, 26);
            this.dataSourceTypeActiveDirectory.TabIndex = 1;
            this.dataSourceTypeActiveDirectory.TabStop = true;
            this.dataSourceTypeActiveDirectory.Text = "Active Directory";
            this.dataSourceTypeActiveDirectory.UseVisualStyleBackColor = false;
            this.dataSourceTypeActiveDirectory.CheckedChanged += new System.EventHandler(this.dataSourceTypeActiveDirectory_CheckedChanged);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(77, 42);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(219, 36);
            this.label1.TabIndex = 5;
            this.label1.Text = "Select the source of the users data for App-Galmetra to import.";
            // 
            // dataSourceTypeDC
            // 
            this.dataSourceTypeDC.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.dataSourceTypeDC.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataSourceTypeDC.Location = new System.Drawing.Point(314, 75);
            this.dataSourceTypeDC.Name = "dataSourceTypeDC";
            this.dataSourceTypeDC.Size = new System.Drawing.Size(215, 26);
            this.dataSourceTypeDC.TabIndex = 2;
            this.dataSourceTypeDC.TabStop = true;
            this.dataSourceTypeDC.Text = "Call Manager (CUCM 5 or greater)";
            this.dataSourceTypeDC.UseVisualStyleBackColor = false;
            this.dataSourceTypeDC.CheckedChanged += new EventHandler(dataSourceTypeDC_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.groupBox1.Controls.Add(this.dataSourceTypeDC);
            this.groupBox1.Controls.Add(label1);
            this.groupBox1.Controls.Add(label2);
            this.groupBox1.Controls.Add(this.dataSourceTypeSQLServer);
            this.groupBox1.Controls.Add(this.dataSourceTypeActiveDirectory);
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(17, 83);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(611, 179);
            this.groupBox1.TabIndex = 110;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Data Source Selection";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.DarkGray;
            this.label2.Location = new System.Drawing.Point(77, 84);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(203, 56);
            this.label2.TabIndex = 7;
            this.label2.Text = "The Call Manager data source should be used when cross cluster prefixing is requir" +
                "ed.";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = global::AppGalmetraConfiguration.Properties.Resources.realvista_database_import_database_32;
            this.pictureBox1.Location = new System.Drawing.Point(29, 42);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            // 
            // DataSourceTypeForm
            // 
            this.ClientSize = new System.Drawing.Size(644, 432);
            this.Controls.Add(this.groupBox1);
            this.Name = "DataSourceTypeForm";
            this.Controls.SetChildIndex(this.statusBar, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.btnNext, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnBack, 0);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// These three handlers keep at most one option checked, since the buttons' Checked values
        /// are set directly in code.
        /// </summary>
        private void dataSourceTypeSQLServer_CheckedChanged(object sender, EventArgs e)
        {
            // Clearing the other two buttons fires their own handlers, but each acts only when its
            // button is checked, so they do nothing and the calls do not loop.
            if (dataSourceTypeSQLServer.Checked)
            {
                dataSourceTypeActiveDirectory.Checked = false;
                dataSourceTypeDC.Checked = false;
            }
        }

        private void dataSourceTypeActiveDirectory_CheckedChanged(object sender, EventArgs e)
        {
            if (dataSourceTypeActiveDirectory.Checked)
            {
                dataSourceTypeSQLServer.Checked = false;
                dataSourceTypeDC.Checked = false;
            }
        }

        private void dataSourceTypeDC_CheckedChanged(object sender, EventArgs e)
        {
            if (dataSourceTypeDC.Checked)
            {
                dataSourceTypeSQLServer.Checked = false;
                dataSourceTypeActiveDirectory.Checked = false;
            }
        }
    }
}
