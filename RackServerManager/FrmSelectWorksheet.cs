/*
 * Wizard page where the user picks which workbook sheet holds the colo, rack and server data. On
 * activation it fills all three drop-down lists with the same sheet names from
 * UtilityManager.Global and restores the indexes saved on an earlier pass. On Next it stores the
 * three chosen sheet names and reads each sheet's column names through
 * ExcelManager.ExcelServiceManager. Only after all three reads succeed does it save the indexes,
 * so a later return to this page shows the same picks. Errors go to RackException.HandleExceptions
 * instead of propagating.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using AddIn.Windows.Forms;

namespace RackServerManager
{
    public class FrmSelectWorksheet : InteriorWizardPage
    {
        private ComboBox cmbSelectColo;
        private Label lblSelectColo;
        private Label titleLabel;
        private ComboBox cmbSelectRack;
        private ComboBox cmbSelectServer;
        private Label lblSelectRack;
        private Label lblSelectServer;
        private IContainer components; 

        public FrmSelectWorksheet()
        {
            // Label texts are empty in the designer code, so the resource strings below are the
            // only text the labels show.
            InitializeComponent();

            this.lblSelectColo.Text = UtilityManager.Global.GetResourceString("FormWorksheetSelect1_Label");
            this.lblSelectRack.Text = UtilityManager.Global.GetResourceString("FormWorksheetSelect2_Label");
            this.lblSelectServer.Text = UtilityManager.Global.GetResourceString("FormWorksheetSelect3_Label");

            this.titleLabel.Text = UtilityManager.Global.GetResourceString("FormWorksheetTitle_Text");
            this.HeaderPanel.Controls.Add(this.titleLabel);
            this.HeaderPanel.ResumeLayout(false);
        }

        protected override bool OnSetActive()
        {
            // If the base page refuses activation, the lists are left untouched.
            if (!base.OnSetActive())
                return false;

            Wizard.SetWizardButtons(WizardButtons.Back | WizardButtons.Next);
            try
            {
                // The lists are cleared first so the sheet names are not added again each time the
                // page is reactivated.
                this.cmbSelectColo.Items.Clear();
                this.cmbSelectRack.Items.Clear();
                this.cmbSelectServer.Items.Clear();
                foreach (string sheet in UtilityManager.Global.ExcelSheetsName)
                {
                    this.cmbSelectColo.Items.Add(sheet);
                    this.cmbSelectRack.Items.Add(sheet);
                    this.cmbSelectServer.Items.Add(sheet);
                }

                // ComboBox.SelectedIndex accepts -1 for no selection and throws
                // ArgumentOutOfRangeException for anything at or past the item count, for example
                // a saved index of 3 when only two sheets are listed; the general catch reports
                // that.
                this.cmbSelectColo.SelectedIndex = UtilityManager.Global.CmbColoIndex;
                this.cmbSelectRack.SelectedIndex = UtilityManager.Global.CmbRackIndex;
                this.cmbSelectServer.SelectedIndex = UtilityManager.Global.CmbServerIndex;
            }
            catch (UtilityManager.RackException ex)
            {
                // For a RackException the wrapped inner exception is reported, not the wrapper
                // itself.
                UtilityManager.RackException.HandleExceptions(UtilityManager.Global.GetResourceString("Exception_MsgBox_Caption"), UtilityManager.Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
            }
            catch (Exception ex)
            {
                UtilityManager.RackException.HandleExceptions(UtilityManager.Global.GetResourceString("Exception_MsgBox_Caption"), UtilityManager.Global.GetResourceString("Exception_UsrMsg"), ex);
            }
            // Activation still succeeds after an error, so the page shows with whatever the lists
            // hold.
            return true;
        }

        protected override string OnWizardBack()
        {
            return "FrmImport";
        }

        protected override string OnWizardNext()
        {
            try
            {
                // With no sheet selected, SelectedItem is null and ToString throws; the catch
                // reports it and returns null instead of a page name.
                UtilityManager.Global.SheetServerSelect = this.cmbSelectServer.SelectedItem.ToString();
                UtilityManager.Global.SheetRackSelect = this.cmbSelectRack.SelectedItem.ToString();
                UtilityManager.Global.SheetColoSelect = this.cmbSelectColo.SelectedItem.ToString();

                // The sheet name is bracketed as a table name, so a sheet named Rack gives SELECT
                // * FROM [Rack].
                string serverQuery = "SELECT * FROM [" + UtilityManager.Global.SheetServerSelect + "]";
                string rackQuery = "SELECT * FROM [" + UtilityManager.Global.SheetRackSelect + "]";
                string coloQuery = "SELECT * FROM [" + UtilityManager.Global.SheetColoSelect + "]";

                UtilityManager.Global.ExcelServerColumnNames = ExcelManager.ExcelServiceManager.GetColumnNamesFromExcel(serverQuery);
                UtilityManager.Global.ExcelRackColumnNames = ExcelManager.ExcelServiceManager.GetColumnNamesFromExcel(rackQuery);
                UtilityManager.Global.ExcelColoColumnNames = ExcelManager.ExcelServiceManager.GetColumnNamesFromExcel(coloQuery);

                // These run only after all three column reads succeed, so a failed read keeps the
                // old indexes even though the sheet names above were already overwritten.
                UtilityManager.Global.CmbColoIndex = this.cmbSelectColo.SelectedIndex;
                UtilityManager.Global.CmbRackIndex = this.cmbSelectRack.SelectedIndex;
                UtilityManager.Global.CmbServerIndex = this.cmbSelectServer.SelectedIndex;

                return "FrmSelectColumns";
            }
            catch (UtilityManager.RackException ex)
            {
                UtilityManager.RackException.HandleExceptions(UtilityManager.Global.GetResourceString("Exception_MsgBox_Caption"), UtilityManager.Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
                return null;
            }
            catch (Exception ex)
            {
                UtilityManager.RackException.HandleExceptions(UtilityManager.Global.GetResourceString("Exception_MsgBox_Caption"), UtilityManager.Global.GetResourceString("Exception_UsrMsg"), ex);
                return null;
            }
        }

        /// <summary>
        /// All three lists use DropDownList style, so only a listed sheet name can be chosen, never
        /// typed text; Load is wired here to set the header icon.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmbSelectColo = new System.Windows.Forms.ComboBox();
            this.lblSelectColo = new System.Windows.Forms.Label();
            this.titleLabel = new System.Windows.Forms.Label();
            this.cmbSelectRack = new System.Windows.Forms.ComboBox();
            this.cmbSelectServer = new System.Windows.Forms.ComboBox();
            this.lblSelectRack = new System.Windows.Forms.Label();
            this.lblSelectServer = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // cmbSelectColo
            // 
            this.cmbSelectColo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSelectColo.FormattingEnabled = true;
            this.cmbSelectColo.Location = new System.Drawing.Point(15, 103);
            this.cmbSelectColo.Name = "cmbSelectColo";
            this.cmbSelectColo.Size = new System.Drawing.Size(471, 21);
            this.cmbSelectColo.TabIndex = 0;
            // 
            // lblSelectColo
            // 
            this.lblSelectColo.AutoSize = true;
            this.lblSelectColo.Location = new System.Drawing.Point(15, 83);
            this.lblSelectColo.Name = "lblSelectColo";
            this.lblSelectColo.Size = new System.Drawing.Size(0, 13);
            this.lblSelectColo.TabIndex = 0;
            // 
            // titleLabel
            // 
            this.titleLabel.BackColor = System.Drawing.Color.White;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(13, 11);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(415, 13);
            this.titleLabel.TabIndex = 3;
            // 
            // cmbSelectRack
            // 
            this.cmbSelectRack.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSelectRack.FormattingEnabled = true;
            this.cmbSelectRack.Location = new System.Drawing.Point(15, 159);
            this.cmbSelectRack.Name = "cmbSelectRack";
            this.cmbSelectRack.Size = new System.Drawing.Size(471, 21);
            this.cmbSelectRack.TabIndex = 3;
            // 
            // cmbSelectServer
            // 
            this.cmbSelectServer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSelectServer.FormattingEnabled = true;
            this.cmbSelectServer.Location = new System.Drawing.Point(15, 215);
            this.cmbSelectServer.Name = "cmbSelectServer";
            this.cmbSelectServer.Size = new System.Drawing.Size(471, 21);
            this.cmbSelectServer.TabIndex = 5;
            // 
            // lblSelectRack
            // 
            this.lblSelectRack.AutoSize = true;
            this.lblSelectRack.Location = new System.Drawing.Point(15, 140);
            this.lblSelectRack.Name = "lblSelectRack";
            this.lblSelectRack.Size = new System.Drawing.Size(0, 13);
            this.lblSelectRack.TabIndex = 2;
            // 
            // lblSelectServer
            // 
            this.lblSelectServer.AutoSize = true;
            this.lblSelectServer.Location = new System.Drawing.Point(15, 195);
            this.lblSelectServer.Name = "lblSelectServer";
            this.lblSelectServer.Size = new System.Drawing.Size(0, 13);
            this.lblSelectServer.TabIndex = 4;
            // 
            // FrmSelectWorksheet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblSelectServer);
            this.Controls.Add(this.lblSelectRack);
            this.Controls.Add(this.cmbSelectServer);
            this.Controls.Add(this.cmbSelectRack);
            this.Controls.Add(this.lblSelectColo);
            this.Controls.Add(this.cmbSelectColo);
            this.Name = "FrmSelectWorksheet";
            this.Size = new System.Drawing.Size(502, 282);
            this.Load += new System.EventHandler(this.FrmSelectWorksheet_Load);
            this.Controls.SetChildIndex(this.cmbSelectColo, 0);
            this.Controls.SetChildIndex(this.lblSelectColo, 0);
            this.Controls.SetChildIndex(this.cmbSelectRack, 0);
            this.Controls.SetChildIndex(this.cmbSelectServer, 0);
            this.Controls.SetChildIndex(this.lblSelectRack, 0);
            this.Controls.SetChildIndex(this.lblSelectServer, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Loads the header icon from an embedded resource; a missing resource yields a null
        /// stream, and the resulting exception from Image.FromStream is reported by the general
        /// catch.
        /// </summary>
        private void FrmSelectWorksheet_Load(object sender, EventArgs e)
        {
            try
            {
                System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RackServerManager.Images.office.ico");
                this.pictureBoxIcon.Image = Image.FromStream(stream);
            }
            catch (UtilityManager.RackException ex)
            {
                UtilityManager.RackException.HandleExceptions(UtilityManager.Global.GetResourceString("Exception_MsgBox_Caption"), UtilityManager.Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
            }
            catch (Exception ex)
            {
                UtilityManager.RackException.HandleExceptions(UtilityManager.Global.GetResourceString("Exception_MsgBox_Caption"), UtilityManager.Global.GetResourceString("Exception_UsrMsg"), ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
    }
}
