/*
 * First page of the wizard: takes a workbook path, typed or browsed, and a choice between the two
 * import layouts. Next checks that the file exists, then stores the workbook's sheet names and the
 * chosen InputDataOption in Global. It returns the name of the page for that layout. Any failure
 * shows a message and returns null, so WizardForm stays on this page. The header title is added
 * after InitializeComponent and the header layout resumed, as the base requires.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using AddIn.Windows.Forms;
using UtilityManager;

namespace RackServerManager
{
    /// <summary>
    /// First wizard page: the user picks the workbook and how it is laid out, either worksheets and columns to map or
    /// the add-in's own layout. Next reads the workbook's sheet names.
    /// </summary>
    public class FrmImport : InteriorWizardPage
    {
        private Label titleLabel;
        private Label lblFile;
        private TextBox txtFile;
        private Button btnBrowse;
        private RadioButton rbWizard;
        private RadioButton rbManual;

        public FrmImport()
        {
            InitializeComponent();

            // All visible texts come from the resources, so the designer sets none.
            this.titleLabel.Text = Global.GetResourceString("FormImportTitle_Text");
            this.lblFile.Text = Global.GetResourceString("FormImportFile_Label");
            this.btnBrowse.Text = Global.GetResourceString("FormImportBrowse_Button");
            this.rbWizard.Text = Global.GetResourceString("FormImportWizard_Radio");
            this.rbManual.Text = Global.GetResourceString("FormImportManual_Radio");
            this.HeaderPanel.Controls.Add(this.titleLabel);
            this.HeaderPanel.ResumeLayout(false);
        }

        protected override bool OnSetActive()
        {
            if (!base.OnSetActive())
                return false;

            // Only Next is enabled, because this page offers no way back.
            Wizard.SetWizardButtons(WizardButtons.Next);
            return true;
        }

        /// <summary>
        /// Returns the next page's name, or null to stay when no workbook is chosen or its sheets can't be read.
        /// </summary>
        protected override string OnWizardNext()
        {
            try
            {
                // An empty or mistyped path fails here, and only a warning is shown.
                if (!File.Exists(this.txtFile.Text))
                {
                    MessageBox.Show(Global.GetResourceString("FormImportNoFile_Text"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    return null;
                }
                // GetExcelSheetNames shows the provider's error itself and returns null.
                Global.ExcelSheetsName = ExcelManager.ExcelServiceManager.GetExcelSheetNames(this.txtFile.Text);
                // A null means the sheets could not be read. The page stays, and
                // Global.ExcelSheetsName is left null.
                if (Global.ExcelSheetsName == null)
                {
                    return null;
                }
                // rbWizard starts checked, so the mapping path is the default.
                if (this.rbWizard.Checked)
                {
                    // Set before the page name is returned, so IPOption changes even if the target
                    // page then refuses activation.
                    Global.IPOption = Global.InputDataOption.EXCELWIZARD;
                    // The returned string must equal the target page's Name, or WizardForm cannot
                    // find it.
                    return "FrmSelectWorksheet";
                }
                Global.IPOption = Global.InputDataOption.EXCELMANUAL;
                return "FrmDataSummary";
            }
            catch (RackException ex)
            {
                // The inner exception of a RackException goes to the handler; other exceptions go
                // as they are.
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
                return null;
            }
            catch (Exception ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
                return null;
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // Cancelling the dialog leaves the current path unchanged.
                dialog.Filter = Global.GetResourceString("Excel_FileDialog_Filter");
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    this.txtFile.Text = dialog.FileName;
                }
            }
        }

        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.lblFile = new System.Windows.Forms.Label();
            this.txtFile = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.rbWizard = new System.Windows.Forms.RadioButton();
            this.rbManual = new System.Windows.Forms.RadioButton();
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
            // lblFile
            // 
            this.lblFile.AutoSize = true;
            this.lblFile.Location = new System.Drawing.Point(15, 83);
            this.lblFile.Name = "lblFile";
            // 
            // txtFile
            // 
            this.txtFile.Location = new System.Drawing.Point(15, 103);
            this.txtFile.Name = "txtFile";
            this.txtFile.Size = new System.Drawing.Size(385, 20);
            this.txtFile.TabIndex = 0;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(411, 101);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.TabIndex = 1;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // rbWizard
            // 
            this.rbWizard.AutoSize = true;
            this.rbWizard.Checked = true;
            this.rbWizard.Location = new System.Drawing.Point(15, 150);
            this.rbWizard.Name = "rbWizard";
            this.rbWizard.TabIndex = 2;
            // 
            // rbManual
            // 
            this.rbManual.AutoSize = true;
            this.rbManual.Location = new System.Drawing.Point(15, 180);
            this.rbManual.Name = "rbManual";
            this.rbManual.TabIndex = 3;
            // 
            // FrmImport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rbManual);
            this.Controls.Add(this.rbWizard);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.lblFile);
            this.Name = "FrmImport";
            this.Size = new System.Drawing.Size(502, 282);
            this.Load += new System.EventHandler(this.FrmImport_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void FrmImport_Load(object sender, EventArgs e)
        {
            try
            {
                // The icon is read when the page loads; a missing resource makes Image.FromStream
                // throw into the catch.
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
