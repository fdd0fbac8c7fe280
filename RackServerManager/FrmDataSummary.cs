/*
 * Shows the three worksheets of an add-in-layout workbook in tabbed read-only grids, and writes
 * the three select queries to Global on Finish. Each activation re-reads the sheets through
 * ExcelServiceManager. A failed read shows the error and refuses activation, so WizardForm keeps
 * the previous page. The constructor adds the title to the inherited header and resumes that
 * header's layout, which must happen after InitializeComponent. Back always returns to FrmImport.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using AddIn.Windows.Forms;
using ExcelManager;
using UtilityManager;

namespace RackServerManager
{
    /// <summary>
    /// Wizard page for a workbook in the add-in's own layout (sheets Colo Details, Rack Details and Server Details whose
    /// headers are the field names): shows the three tables, exports them, and builds the three queries on Finish.
    /// </summary>
    public class FrmDataSummary : InteriorWizardPage
    {
        /// <summary>
        /// Each name ends in $ and is always wrapped in brackets in the queries below, because the
        /// names contain spaces.
        /// </summary>
        private const string ColoSheet = "Colo Details$";
        private const string RackSheet = "Rack Details$";
        private const string ServerSheet = "Server Details$";

        private Label titleLabel;
        private TabControl tbCtrlSummary;
        private TabPage tbPageColo;
        private TabPage tbPageRack;
        private TabPage tbPageServer;
        private DataGridView dataGridViewColo;
        private DataGridView dataGridViewRack;
        private DataGridView dataGridViewServer;
        private Button btnExport;

        public FrmDataSummary()
        {
            InitializeComponent();

            // Texts come from the resources at construction, so they are read once per page
            // instance.
            this.titleLabel.Text = Global.GetResourceString("FormDataSummaryTitle_Text");
            this.tbPageColo.Text = Global.GetResourceString("ColoTab1_Text");
            this.tbPageRack.Text = Global.GetResourceString("RackTab2_Text");
            this.tbPageServer.Text = Global.GetResourceString("ServerTab3_Text");
            this.btnExport.Text = Global.GetResourceString("FormDataSummaryExport_Button");
            // The title is added only after InitializeComponent has created it. Resuming the
            // header without this leaves it suspended.
            this.HeaderPanel.Controls.Add(this.titleLabel);
            this.HeaderPanel.ResumeLayout(false);
        }

        /// <summary>
        /// Fills the three grids from the workbook each time the page becomes active. Returns false, leaving the page
        /// inactive, when a sheet can't be read.
        /// </summary>
        protected override bool OnSetActive()
        {
            if (!base.OnSetActive())
                return false;

            // Set before the reads. If a read fails, the false return makes WizardForm restore the
            // earlier buttons. Next stays disabled because this page names no next page.
            Wizard.SetWizardButtons(WizardButtons.Back | WizardButtons.Finish);
            try
            {
                // All three grids are refilled on every activation, so changes made to the
                // workbook between visits appear.
                this.dataGridViewColo.DataSource = ExcelServiceManager.GetDataFromExcel("SELECT * FROM [" + ColoSheet + "]");
                this.dataGridViewRack.DataSource = ExcelServiceManager.GetDataFromExcel("SELECT * FROM [" + RackSheet + "]");
                this.dataGridViewServer.DataSource = ExcelServiceManager.GetDataFromExcel("SELECT * FROM [" + ServerSheet + "]");
            }
            catch (RackException ex)
            {
                // For a RackException, the handler gets the wrapped inner exception. Any other
                // exception is passed as it is.
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
                return false;
            }
            catch (Exception ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Must equal the Name given to FrmImport.
        /// </summary>
        protected override string OnWizardBack()
        {
            return "FrmImport";
        }

        /// <summary>
        /// Stores the colo, rack and server queries in Global as FrmSelectColumns does; the sheets' headers are the field
        /// names, so each column is selected under its own name.
        /// </summary>
        protected override bool OnWizardFinish()
        {
            // For example, this gives "SELECT [Colo Name] as [Colo Name], [Max Units] as [Max
            // Units] FROM [Colo Details$]".
            Global.ColoSelectQuery = "SELECT " + Columns(Global.ColoFieldColoName, Global.ColoFieldMaxUnits) + " FROM [" + ColoSheet + "]";
            Global.RackSelectQuery = "SELECT " + Columns(Global.RackFieldRackName, Global.RackFieldPowerRating, Global.RackFieldMaxUnits, Global.RackFieldColoName)
                                   + " FROM [" + RackSheet + "]";
            // Five columns come from the sheet. The other eight server fields come back as empty
            // strings under their field names, so the result carries all thirteen.
            Global.ServerSelectQuery = "SELECT " + Columns(Global.ServerFieldNetworkName, Global.ServerFieldPowerRating, Global.ServerFieldRackSpace, Global.ServerFieldRackName, Global.ServerFieldColoName)
                                     + ", '' as [" + Global.ServerFieldIPAdress + "], '' as [" + Global.ServerFieldOperatingSystem + "], '' as [" + Global.ServerFieldProcessor + "], '' as [" + Global.ServerFieldCpuUsage + "], "
                                     + " '' as [" + Global.ServerFieldTotalMem + "], '' as [" + Global.ServerFieldAvailMem + "], '' as [" + Global.ServerFieldIsVirtual + "], '' as [" + Global.ServerFieldNetworkUsage + "]"
                                     + " FROM [" + ServerSheet + "]";
            // Set only after all three queries are stored. Finish always returns true, so the
            // wizard closes with OK.
            Global.RecordSetCreated = true;
            return true;
        }

        private static string Columns(params string[] fields)
        {
            // Trace for {"A", "B"}: ConvertAll gives "A] as [A" and "B] as [B". Join makes "A] as
            // [A], [B] as [B", and the outer brackets complete it as "[A] as [A], [B] as [B]". An
            // empty array gives "[]".
            return "[" + string.Join("], [", Array.ConvertAll(fields, f => f + "] as [" + f)) + "]";
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                // Exports whatever the grids hold at that moment, which is what the last
                // activation read.
                ExcelServiceManager.ExportToExcel(this.dataGridViewColo, this.dataGridViewRack, this.dataGridViewServer);
            }
            catch (Exception ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
            }
        }

        /// <summary>
        /// Shared setup for the three grids: filled to the tab, read-only, no new-row line, and
        /// column widths fitted to every cell.
        /// </summary>
        private static DataGridView NewGrid(string name)
        {
            DataGridView grid = new DataGridView();
            grid.Name = name;
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            return grid;
        }

        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.tbCtrlSummary = new System.Windows.Forms.TabControl();
            this.tbPageColo = new System.Windows.Forms.TabPage();
            this.tbPageRack = new System.Windows.Forms.TabPage();
            this.tbPageServer = new System.Windows.Forms.TabPage();
            this.dataGridViewColo = NewGrid("dataGridViewColo");
            this.dataGridViewRack = NewGrid("dataGridViewRack");
            this.dataGridViewServer = NewGrid("dataGridViewServer");
            this.btnExport = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.BackColor = System.Drawing.Color.White;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(13, 11);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.AutoSize = true;
            // 
            // tbCtrlSummary
            // 
            this.tbPageColo.Controls.Add(this.dataGridViewColo);
            this.tbPageRack.Controls.Add(this.dataGridViewRack);
            this.tbPageServer.Controls.Add(this.dataGridViewServer);
            this.tbCtrlSummary.Controls.Add(this.tbPageColo);
            this.tbCtrlSummary.Controls.Add(this.tbPageRack);
            this.tbCtrlSummary.Controls.Add(this.tbPageServer);
            this.tbCtrlSummary.Location = new System.Drawing.Point(12, 70);
            this.tbCtrlSummary.Name = "tbCtrlSummary";
            this.tbCtrlSummary.Size = new System.Drawing.Size(478, 175);
            this.tbCtrlSummary.TabIndex = 0;
            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(370, 251);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(120, 23);
            this.btnExport.TabIndex = 1;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // FrmDataSummary
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.tbCtrlSummary);
            this.Name = "FrmDataSummary";
            this.Size = new System.Drawing.Size(502, 282);
            this.Load += new System.EventHandler(this.FrmDataSummary_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Load runs once, not on every activation, so the icon is read a single time.
        /// </summary>
        private void FrmDataSummary_Load(object sender, EventArgs e)
        {
            try
            {
                // A missing resource gives a null stream, Image.FromStream then throws, and the
                // catch leaves the icon empty.
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RackServerManager.Images.office.ico");
                this.pictureBoxIcon.Image = Image.FromStream(stream);
            }
            catch (Exception ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
            }
        }
    }
}
