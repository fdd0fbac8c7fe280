/*
 * Lets the user map worksheet columns onto the fixed server, rack and colo fields, then builds the
 * three SELECT statements the import reads. Each time the page becomes active, three loaders
 * refill every drop-down with a placeholder item followed by the column names held in Global for
 * the matching sheet. Each loader preselects a column whose name equals the target field name, or
 * otherwise the placeholder. On Finish, all eleven drop-downs must hold a real column; only then
 * are the queries written into Global and RecordSetCreated set. Errors are shown through
 * RackException.HandleExceptions, and the method reports failure by returning false.
 */
#region using

using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using AddIn;
using AddIn.Windows.Forms;
using System.Data.Odbc;
using System.IO;
using UtilityManager.BoundaryConditions;
using UtilityManager;

#endregion

namespace RackServerManager
{
	/// <summary>
	/// Wizard page built on InteriorWizardPage; it uses the inherited HeaderPanel, Wizard and
	/// pictureBoxIcon members.
	/// </summary>
	public class FrmSelectColumns : InteriorWizardPage
	{
		/// <summary>
		/// InitializeComponent must run first because it creates every control the following lines
		/// write to. The designer leaves all label texts empty, so the localized texts set here are
		/// the only ones the labels show.
		/// </summary>
		public FrmSelectColumns()
		{

			// This call is required by the Windows Form Designer.
			InitializeComponent();

            titleLabel.Text = Global.GetResourceString("FormSelectColumnsTitle_Text");

            tbPageServer.Text = Global.GetResourceString("ServerTab3_Text");
            tbPageRack.Text = Global.GetResourceString("RackTab2_Text");
            tbPageColo.Text = Global.GetResourceString("ColoTab1_Text");

            lblShapeField1.Text = Global.GetResourceString("FormSelectColumnsShapeTitle_Text");
            lblNetworkName.Text = Global.GetResourceString("FormSelectColumnsServerShapeField1_Text");
            lblPowerRating1.Text = Global.GetResourceString("FormSelectColumnsServerShapeField2_Text");
            lblSpaceUsed.Text = Global.GetResourceString("FormSelectColumnsServerShapeField3_Text");
            lblRackName1.Text = Global.GetResourceString("FormSelectColumnsServerShapeField4_Text");
            lblColoName1.Text = Global.GetResourceString("FormSelectColumnsServerShapeField5_Text");
            lblExcelColumns1.Text = Global.GetResourceString("FormSelectColumnsExcelTitle_Text");

            lblShapeField2.Text = Global.GetResourceString("FormSelectColumnsShapeTitle_Text");
            lblRackName2.Text = Global.GetResourceString("FormSelectColumnsRackShapeField1_Text");
            lblPowerRating2.Text = Global.GetResourceString("FormSelectColumnsRackShapeField2_Text");
            lblMaxUnits.Text = Global.GetResourceString("FormSelectColumnsRackShapeField3_Text");
            lblColoName2.Text = Global.GetResourceString("FormSelectColumnsRackShapeField4_Text");
            lblExcelColumns2.Text = Global.GetResourceString("FormSelectColumnsExcelTitle_Text");

            lblShapeField3.Text = Global.GetResourceString("FormSelectColumnsShapeTitle_Text");
            lblColoName3.Text = Global.GetResourceString("FormSelectColumnsColoShapeField1_Text");
            lblColoMaxUnits.Text = Global.GetResourceString("FormSelectColumnsColoShapeField2_Text");
            lblExcelColumns3.Text = Global.GetResourceString("FormSelectColumnsExcelTitle_Text");


            // ResumeLayout(false) resumes the header panel's layout logic without forcing an
            // immediate layout pass.
            base.HeaderPanel.Controls.Add(titleLabel);
            base.HeaderPanel.ResumeLayout(false);
		}

		/// <summary>
		/// Runs on every activation, so the lists are rebuilt each time the page is shown. Any
		/// earlier picks are replaced by the automatic name match or the placeholder.
		/// </summary>
		override protected bool OnSetActive()
		{
			// If the base page declines activation, nothing is loaded and the wizard buttons are
			// left as they were.
			if (!base.OnSetActive())
				return false;

			// show Back and Finish buttons
            base.Wizard.SetWizardButtons(WizardButtons.Back | WizardButtons.Finish);
            
			// The loaders run in order, so a failure in one means the later lists are not filled.
			// Every loader wraps its errors in a RackException.
			try
			{   
                LoadServerColumnNames();
                LoadRackColumnNames();
                LoadColoColumnNames();
			}
			catch(RackException exr)
			{
                // The loaders put the underlying error in InnerException, so passing
                // InnerException shows the real cause rather than the wrapper.
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), exr.InnerException);
                return false;

			}
            catch (Exception exr)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), exr);
                return false;
            }

			return true;
		}

		/// <summary>
		/// Back always leads to the page identified as FrmSelectWorksheet, however this page was
		/// reached.
		/// </summary>
		override protected string OnWizardBack()
		{
			return "FrmSelectWorksheet";
		}
		/// <summary>
		/// Turns the eleven selections into three queries stored in Global. It returns true only
		/// when all are real columns and no exception occurs.
		/// </summary>
		override protected bool OnWizardFinish()
		{
		    try
			{
                  // A field counts as chosen when its selected text differs from the placeholder
                  // text. If any single combo still shows the placeholder, the else branch runs
                  // and nothing in Global changes. If a combo has no selection at all,
                  // SelectedItem is null and ToString throws; the general catch then reports it.
                  if (string.Compare(cmbNetworkName.SelectedItem.ToString(), Global.GetResourceString("FormSelectDefaultCombo_Text")) != 0
                      && string.Compare(cmbPowerRating1.SelectedItem.ToString(), Global.GetResourceString("FormSelectDefaultCombo_Text")) != 0
                      && string.Compare(cmbSpaceUsed.SelectedItem.ToString(), Global.GetResourceString("FormSelectDefaultCombo_Text")) != 0
                      && string.Compare(cmbRackName1.SelectedItem.ToString(), Global.GetResourceString("FormSelectDefaultCombo_Text")) != 0
                      && string.Compare(cmbColoName1.SelectedItem.ToString(), Global.GetResourceString("FormSelectDefaultCombo_Text")) != 0
                      && string.Compare(cmbRackName2.SelectedItem.ToString(), Global.GetResourceString("FormSelectDefaultCombo_Text")) != 0
                      && string.Compare(cmbPowerRating2.SelectedItem.ToString(), Global.GetResourceString("FormSelectDefaultCombo_Text")) != 0
                      && string.Compare(cmbMaxUnits.SelectedItem.ToString(), Global.GetResourceString("FormSelectDefaultCombo_Text")) != 0
                      && string.Compare(cmbColoName2.SelectedItem.ToString(), Global.GetResourceString("FormSelectDefaultCombo_Text")) != 0
                      && string.Compare(cmbColoName3.SelectedItem.ToString(), Global.GetResourceString("FormSelectDefaultCombo_Text")) != 0
                      && string.Compare(cmbColoMaxUnits.SelectedItem.ToString(), Global.GetResourceString("FormSelectDefaultCombo_Text")) != 0)
                  {

                      // Each query selects the chosen worksheet columns and renames them to the
                      // fixed Global field names, so the import reads the same names whatever the
                      // sheet headers are. For example, picking a column "Site" for the colo name
                      // gives "[Site] as [" + ColoFieldColoName + "]". A "]" in a column name is
                      // doubled so the name stays one bracketed identifier.
                      Global.ColoSelectQuery = "SELECT [" + cmbColoName3.SelectedItem.ToString().Replace("]", "]]") + "] as [" + Global.ColoFieldColoName + "], [" + cmbColoMaxUnits.SelectedItem.ToString().Replace("]", "]]") + "] as [" + Global.ColoFieldMaxUnits + "] "
                                                     + "FROM [" + Global.SheetColoSelect + "]";
                      // The rack query renames four rack-sheet columns to the Global rack field
                      // names and reads from the sheet named in Global.SheetRackSelect.
                      Global.RackSelectQuery = "SELECT [" + cmbRackName2.SelectedItem.ToString().Replace("]", "]]") + "] as [" + Global.RackFieldRackName + "], [" + cmbPowerRating2.SelectedItem.ToString().Replace("]", "]]") + "] as [" + Global.RackFieldPowerRating + "], "
                                                   + "[" + cmbMaxUnits.SelectedItem.ToString().Replace("]", "]]") + "] as [" + Global.RackFieldMaxUnits + "], [" + cmbColoName2.SelectedItem.ToString().Replace("]", "]]") + "] as [" + Global.RackFieldColoName + "] "
                                                   + " FROM [" + Global.SheetRackSelect + "]";
                      // The server query takes five columns from the server sheet, including the
                      // rack and colo name columns. It adds eight empty-string literals so the
                      // result carries the full server field list. For example, the IP address
                      // field is the constant '' on every row, whatever the sheet holds.
                      Global.ServerSelectQuery = "SELECT [" + cmbNetworkName.SelectedItem.ToString().Replace("]", "]]") + "] as [" + Global.ServerFieldNetworkName + "], [" + cmbPowerRating1.SelectedItem.ToString().Replace("]", "]]") + "] as [" + Global.ServerFieldPowerRating + "], "
                                                 + "[" + cmbSpaceUsed.SelectedItem.ToString().Replace("]", "]]") + "] as [" + Global.ServerFieldRackSpace + "], [" + cmbRackName1.SelectedItem.ToString().Replace("]", "]]") + "] as [" + Global.ServerFieldRackName + "], "
                                                 + "[" + cmbColoName1.SelectedItem.ToString().Replace("]", "]]") + "] as [" + Global.ServerFieldColoName + "], "
                                                 + "'' as [" + Global.ServerFieldIPAdress + "], '' as [" + Global.ServerFieldOperatingSystem + "], '' as [" + Global.ServerFieldProcessor + "], '' as [" + Global.ServerFieldCpuUsage + "], "
                                                 + " '' as [" + Global.ServerFieldTotalMem + "], '' as [" + Global.ServerFieldAvailMem + "], '' as [" + Global.ServerFieldIsVirtual + "], '' as [" + Global.ServerFieldNetworkUsage + "]"
                                                 + " FROM [" + Global.SheetServerSelect + "]";
                      // Set only after all three query strings are assigned, so a true flag means
                      // all three match the current picks.
                      Global.RecordSetCreated = true;
                  }
                  else
                  {
                      // The warning leaves the user on this page with the previous Global queries
                      // and flag untouched.
                      MessageBox.Show(Global.GetResourceString("ColumnSelection_Text"), Global.GetResourceString("VirtualRack_MsgBox_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                      return false;
                  }
			}
			catch(RackException exr)
			{
                // As in OnSetActive, a RackException is unwrapped so the handler receives the
                // underlying error.
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), exr.InnerException);
                return false;

			}
            catch (Exception exr)
            {
                // Catches any other failure, including a null SelectedItem, and reports it
                // unwrapped.
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), exr);
                return false;
            }

			return true;
		}

		/// <summary>
		/// Designer layout with three tabs (server, rack, colo), each holding a group box with
		/// labels at the left and combos at x=138. Every combo uses DropDownList, so only listed
		/// items can be picked, meaning the placeholder or a worksheet column name. The method also
		/// hooks the Load handler and brackets the inherited pictureBoxIcon with BeginInit/EndInit.
		/// </summary>
		private void InitializeComponent()
		{
			this.tbCtrlSheetColumns = new System.Windows.Forms.TabControl();
			this.tbPageServer = new System.Windows.Forms.TabPage();
			this.gbServerPage = new System.Windows.Forms.GroupBox();
			this.cmbColoName1 = new System.Windows.Forms.ComboBox();
			this.cmbRackName1 = new System.Windows.Forms.ComboBox();
			this.cmbSpaceUsed = new System.Windows.Forms.ComboBox();
			this.cmbPowerRating1 = new System.Windows.Forms.ComboBox();
			this.cmbNetworkName = new System.Windows.Forms.ComboBox();
			this.lblExcelColumns1 = new System.Windows.Forms.Label();
			this.lblColoName1 = new System.Windows.Forms.Label();
			this.lblRackName1 = new System.Windows.Forms.Label();
			this.lblSpaceUsed = new System.Windows.Forms.Label();
			this.lblPowerRating1 = new System.Windows.Forms.Label();
			this.lblNetworkName = new System.Windows.Forms.Label();
			this.lblShapeField1 = new System.Windows.Forms.Label();
			this.tbPageRack = new System.Windows.Forms.TabPage();
			this.gbRackPage = new System.Windows.Forms.GroupBox();
			this.cmbColoName2 = new System.Windows.Forms.ComboBox();
			this.cmbMaxUnits = new System.Windows.Forms.ComboBox();
			this.cmbPowerRating2 = new System.Windows.Forms.ComboBox();
			this.cmbRackName2 = new System.Windows.Forms.ComboBox();
			this.lblExcelColumns2 = new System.Windows.Forms.Label();
			this.lblColoName2 = new System.Windows.Forms.Label();
			this.lblMaxUnits = new System.Windows.Forms.Label();
			this.lblPowerRating2 = new System.Windows.Forms.Label();
			this.lblRackName2 = new System.Windows.Forms.Label();
			this.lblShapeField2 = new System.Windows.Forms.Label();
			this.tbPageColo = new System.Windows.Forms.TabPage();
			this.gbColoPage = new System.Windows.Forms.GroupBox();
			this.cmbColoMaxUnits = new System.Windows.Forms.ComboBox();
			this.cmbColoName3 = new System.Windows.Forms.ComboBox();
			this.lblExcelColumns3 = new System.Windows.Forms.Label();
			this.lblColoMaxUnits = new System.Windows.Forms.Label();
			this.lblColoName3 = new System.Windows.Forms.Label();
			this.lblShapeField3 = new System.Windows.Forms.Label();
			this.titleLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.tbCtrlSheetColumns.SuspendLayout();
            this.tbPageServer.SuspendLayout();
            this.gbServerPage.SuspendLayout();
            this.tbPageRack.SuspendLayout();
            this.gbRackPage.SuspendLayout();
            this.tbPageColo.SuspendLayout();
            this.gbColoPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbCtrlSheetColumns
            // 
            this.tbCtrlSheetColumns.Controls.Add(this.tbPageServer);
            this.tbCtrlSheetColumns.Controls.Add(this.tbPageRack);
            this.tbCtrlSheetColumns.Controls.Add(this.tbPageColo);
            this.tbCtrlSheetColumns.Location = new System.Drawing.Point(15, 71);
            this.tbCtrlSheetColumns.Name = "tbCtrlSheetColumns";
            this.tbCtrlSheetColumns.SelectedIndex = 0;
            this.tbCtrlSheetColumns.Size = new System.Drawing.Size(466, 228);
            this.tbCtrlSheetColumns.TabIndex = 1;
            // 
            // tbPageServer
            // 
            this.tbPageServer.Controls.Add(this.gbServerPage);
            this.tbPageServer.Location = new System.Drawing.Point(4, 22);
            this.tbPageServer.Name = "tbPageServer";
            this.tbPageServer.Padding = new System.Windows.Forms.Padding(3);
            this.tbPageServer.Size = new System.Drawing.Size(458, 202);
            this.tbPageServer.TabIndex = 0;
            this.tbPageServer.UseVisualStyleBackColor = true;
            // 
            // gbServerPage
            // 
            this.gbServerPage.Controls.Add(this.cmbColoName1);
            this.gbServerPage.Controls.Add(this.cmbRackName1);
            this.gbServerPage.Controls.Add(this.cmbSpaceUsed);
            this.gbServerPage.Controls.Add(this.cmbPowerRating1);
            this.gbServerPage.Controls.Add(this.cmbNetworkName);
            this.gbServerPage.Controls.Add(this.lblExcelColumns1);
            this.gbServerPage.Controls.Add(this.lblColoName1);
            this.gbServerPage.Controls.Add(this.lblRackName1);
            this.gbServerPage.Controls.Add(this.lblSpaceUsed);
            this.gbServerPage.Controls.Add(this.lblPowerRating1);
            this.gbServerPage.Controls.Add(this.lblNetworkName);
            this.gbServerPage.Controls.Add(this.lblShapeField1);
            this.gbServerPage.Location = new System.Drawing.Point(6, 7);
            this.gbServerPage.Name = "gbServerPage";
            this.gbServerPage.Size = new System.Drawing.Size(446, 189);
            this.gbServerPage.TabIndex = 12;
            this.gbServerPage.TabStop = false;
            // 
            // cmbColoName1
            // 
            this.cmbColoName1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbColoName1.FormattingEnabled = true;
            this.cmbColoName1.Location = new System.Drawing.Point(138, 162);
            this.cmbColoName1.Name = "cmbColoName1";
            this.cmbColoName1.Size = new System.Drawing.Size(279, 21);
            this.cmbColoName1.TabIndex = 22;
            // 
            // cmbRackName1
            // 
            this.cmbRackName1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRackName1.FormattingEnabled = true;
            this.cmbRackName1.Location = new System.Drawing.Point(138, 132);
            this.cmbRackName1.Name = "cmbRackName1";
            this.cmbRackName1.Size = new System.Drawing.Size(279, 21);
            this.cmbRackName1.TabIndex = 20;
            // 
            // cmbSpaceUsed
            // 
            this.cmbSpaceUsed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSpaceUsed.FormattingEnabled = true;
            this.cmbSpaceUsed.Location = new System.Drawing.Point(138, 104);
            this.cmbSpaceUsed.Name = "cmbSpaceUsed";
            this.cmbSpaceUsed.Size = new System.Drawing.Size(279, 21);
            this.cmbSpaceUsed.TabIndex = 18;
            // 
            // cmbPowerRating1
            // 
            this.cmbPowerRating1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPowerRating1.FormattingEnabled = true;
            this.cmbPowerRating1.Location = new System.Drawing.Point(138, 75);
            this.cmbPowerRating1.Name = "cmbPowerRating1";
            this.cmbPowerRating1.Size = new System.Drawing.Size(279, 21);
            this.cmbPowerRating1.TabIndex = 16;
            // 
            // cmbNetworkName
            // 
            this.cmbNetworkName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbNetworkName.FormattingEnabled = true;
            this.cmbNetworkName.Location = new System.Drawing.Point(138, 48);
            this.cmbNetworkName.Name = "cmbNetworkName";
            this.cmbNetworkName.Size = new System.Drawing.Size(279, 21);
            this.cmbNetworkName.TabIndex = 14;
            // 
            // lblExcelColumns1
            // 
            this.lblExcelColumns1.AutoSize = true;
            this.lblExcelColumns1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExcelColumns1.Location = new System.Drawing.Point(215, 16);
            this.lblExcelColumns1.Name = "lblExcelColumns1";
            this.lblExcelColumns1.Size = new System.Drawing.Size(0, 13);
            this.lblExcelColumns1.TabIndex = 23;
            // 
            // lblColoName1
            // 
            this.lblColoName1.AutoSize = true;
            this.lblColoName1.Location = new System.Drawing.Point(41, 162);
            this.lblColoName1.Name = "lblColoName1";
            this.lblColoName1.Size = new System.Drawing.Size(0, 13);
            this.lblColoName1.TabIndex = 21;
            // 
            // lblRackName1
            // 
            this.lblRackName1.AutoSize = true;
            this.lblRackName1.Location = new System.Drawing.Point(41, 132);
            this.lblRackName1.Name = "lblRackName1";
            this.lblRackName1.Size = new System.Drawing.Size(0, 13);
            this.lblRackName1.TabIndex = 19;
            // 
            // lblSpaceUsed
            // 
            this.lblSpaceUsed.AutoSize = true;
            this.lblSpaceUsed.Location = new System.Drawing.Point(41, 104);
            this.lblSpaceUsed.Name = "lblSpaceUsed";
            this.lblSpaceUsed.Size = new System.Drawing.Size(0, 13);
            this.lblSpaceUsed.TabIndex = 17;
            // 
            // lblPowerRating1
            // 
            this.lblPowerRating1.AutoSize = true;
            this.lblPowerRating1.Location = new System.Drawing.Point(41, 75);
            this.lblPowerRating1.Name = "lblPowerRating1";
            this.lblPowerRating1.Size = new System.Drawing.Size(0, 13);
            this.lblPowerRating1.TabIndex = 15;
            // 
            // lblNetworkName
            // 
            this.lblNetworkName.AutoSize = true;
            this.lblNetworkName.Location = new System.Drawing.Point(41, 48);
            this.lblNetworkName.Name = "lblNetworkName";
            this.lblNetworkName.Size = new System.Drawing.Size(0, 13);
            this.lblNetworkName.TabIndex = 13;
            // 
            // lblShapeField1
            // 
            this.lblShapeField1.AutoSize = true;
            this.lblShapeField1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblShapeField1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblShapeField1.Location = new System.Drawing.Point(41, 16);
            this.lblShapeField1.Name = "lblShapeField1";
            this.lblShapeField1.Size = new System.Drawing.Size(0, 13);
            this.lblShapeField1.TabIndex = 12;
            // 
            // tbPageRack
            // 
            this.tbPageRack.Controls.Add(this.gbRackPage);
            this.tbPageRack.Location = new System.Drawing.Point(4, 22);
            this.tbPageRack.Name = "tbPageRack";
            this.tbPageRack.Padding = new System.Windows.Forms.Padding(3);
            this.tbPageRack.Size = new System.Drawing.Size(458, 202);
            this.tbPageRack.TabIndex = 1;
            this.tbPageRack.UseVisualStyleBackColor = true;
            // 
            // gbRackPage
            // 
            this.gbRackPage.Controls.Add(this.cmbColoName2);
            this.gbRackPage.Controls.Add(this.cmbMaxUnits);
            this.gbRackPage.Controls.Add(this.cmbPowerRating2);
            this.gbRackPage.Controls.Add(this.cmbRackName2);
            this.gbRackPage.Controls.Add(this.lblExcelColumns2);
            this.gbRackPage.Controls.Add(this.lblColoName2);
            this.gbRackPage.Controls.Add(this.lblMaxUnits);
            this.gbRackPage.Controls.Add(this.lblPowerRating2);
            this.gbRackPage.Controls.Add(this.lblRackName2);
            this.gbRackPage.Controls.Add(this.lblShapeField2);
            this.gbRackPage.Location = new System.Drawing.Point(6, 6);
            this.gbRackPage.Name = "gbRackPage";
            this.gbRackPage.Size = new System.Drawing.Size(446, 189);
            this.gbRackPage.TabIndex = 10;
            this.gbRackPage.TabStop = false;
            // 
            // cmbColoName2
            // 
            this.cmbColoName2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbColoName2.FormattingEnabled = true;
            this.cmbColoName2.Location = new System.Drawing.Point(138, 155);
            this.cmbColoName2.Name = "cmbColoName2";
            this.cmbColoName2.Size = new System.Drawing.Size(279, 21);
            this.cmbColoName2.TabIndex = 18;
            // 
            // cmbMaxUnits
            // 
            this.cmbMaxUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMaxUnits.FormattingEnabled = true;
            this.cmbMaxUnits.Location = new System.Drawing.Point(138, 120);
            this.cmbMaxUnits.Name = "cmbMaxUnits";
            this.cmbMaxUnits.Size = new System.Drawing.Size(279, 21);
            this.cmbMaxUnits.TabIndex = 16;
            // 
            // cmbPowerRating2
            // 
            this.cmbPowerRating2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPowerRating2.FormattingEnabled = true;
            this.cmbPowerRating2.Location = new System.Drawing.Point(138, 84);
            this.cmbPowerRating2.Name = "cmbPowerRating2";
            this.cmbPowerRating2.Size = new System.Drawing.Size(279, 21);
            this.cmbPowerRating2.TabIndex = 14;
            // 
            // cmbRackName2
            // 
            this.cmbRackName2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRackName2.FormattingEnabled = true;
            this.cmbRackName2.Location = new System.Drawing.Point(138, 47);
            this.cmbRackName2.Name = "cmbRackName2";
            this.cmbRackName2.Size = new System.Drawing.Size(279, 21);
            this.cmbRackName2.TabIndex = 12;
            // 
            // lblExcelColumns2
            // 
            this.lblExcelColumns2.AutoSize = true;
            this.lblExcelColumns2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExcelColumns2.Location = new System.Drawing.Point(215, 16);
            this.lblExcelColumns2.Name = "lblExcelColumns2";
            this.lblExcelColumns2.Size = new System.Drawing.Size(0, 13);
            this.lblExcelColumns2.TabIndex = 19;
            // 
            // lblColoName2
            // 
            this.lblColoName2.AutoSize = true;
            this.lblColoName2.Location = new System.Drawing.Point(40, 155);
            this.lblColoName2.Name = "lblColoName2";
            this.lblColoName2.Size = new System.Drawing.Size(0, 13);
            this.lblColoName2.TabIndex = 17;
            // 
            // lblMaxUnits
            // 
            this.lblMaxUnits.AutoSize = true;
            this.lblMaxUnits.Location = new System.Drawing.Point(40, 119);
            this.lblMaxUnits.Name = "lblMaxUnits";
            this.lblMaxUnits.Size = new System.Drawing.Size(0, 13);
            this.lblMaxUnits.TabIndex = 15;
            // 
            // lblPowerRating2
            // 
            this.lblPowerRating2.AutoSize = true;
            this.lblPowerRating2.Location = new System.Drawing.Point(40, 84);
            this.lblPowerRating2.Name = "lblPowerRating2";
            this.lblPowerRating2.Size = new System.Drawing.Size(0, 13);
            this.lblPowerRating2.TabIndex = 13;
            // 
            // lblRackName2
            // 
            this.lblRackName2.AutoSize = true;
            this.lblRackName2.Location = new System.Drawing.Point(40, 47);
            this.lblRackName2.Name = "lblRackName2";
            this.lblRackName2.Size = new System.Drawing.Size(0, 13);
            this.lblRackName2.TabIndex = 11;
            // 
            // lblShapeField2
            // 
            this.lblShapeField2.AutoSize = true;
            this.lblShapeField2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblShapeField2.Location = new System.Drawing.Point(40, 16);
            this.lblShapeField2.Name = "lblShapeField2";
            this.lblShapeField2.Size = new System.Drawing.Size(0, 13);
            this.lblShapeField2.TabIndex = 10;
            // 
            // tbPageColo
            // 
            this.tbPageColo.Controls.Add(this.gbColoPage);
            this.tbPageColo.Location = new System.Drawing.Point(4, 22);
            this.tbPageColo.Name = "tbPageColo";
            this.tbPageColo.Padding = new System.Windows.Forms.Padding(3);
            this.tbPageColo.Size = new System.Drawing.Size(458, 202);
            this.tbPageColo.TabIndex = 2;
            this.tbPageColo.UseVisualStyleBackColor = true;
            // 
            // gbColoPage
            // 
            this.gbColoPage.Controls.Add(this.cmbColoMaxUnits);
            this.gbColoPage.Controls.Add(this.cmbColoName3);
            this.gbColoPage.Controls.Add(this.lblExcelColumns3);
            this.gbColoPage.Controls.Add(this.lblColoMaxUnits);
            this.gbColoPage.Controls.Add(this.lblColoName3);
            this.gbColoPage.Controls.Add(this.lblShapeField3);
            this.gbColoPage.Location = new System.Drawing.Point(6, 7);
            this.gbColoPage.Name = "gbColoPage";
            this.gbColoPage.Size = new System.Drawing.Size(446, 189);
            this.gbColoPage.TabIndex = 6;
            this.gbColoPage.TabStop = false;
            // 
            // cmbColoMaxUnits
            // 
            this.cmbColoMaxUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbColoMaxUnits.FormattingEnabled = true;
            this.cmbColoMaxUnits.Location = new System.Drawing.Point(138, 114);
            this.cmbColoMaxUnits.Name = "cmbColoMaxUnits";
            this.cmbColoMaxUnits.Size = new System.Drawing.Size(279, 21);
            this.cmbColoMaxUnits.TabIndex = 10;
            // 
            // cmbColoName3
            // 
            this.cmbColoName3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbColoName3.FormattingEnabled = true;
            this.cmbColoName3.Location = new System.Drawing.Point(138, 65);
            this.cmbColoName3.Name = "cmbColoName3";
            this.cmbColoName3.Size = new System.Drawing.Size(279, 21);
            this.cmbColoName3.TabIndex = 8;
            // 
            // lblExcelColumns3
            // 
            this.lblExcelColumns3.AutoSize = true;
            this.lblExcelColumns3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExcelColumns3.Location = new System.Drawing.Point(213, 27);
            this.lblExcelColumns3.Name = "lblExcelColumns3";
            this.lblExcelColumns3.Size = new System.Drawing.Size(0, 13);
            this.lblExcelColumns3.TabIndex = 11;
            // 
            // lblColoMaxUnits
            // 
            this.lblColoMaxUnits.AutoSize = true;
            this.lblColoMaxUnits.Location = new System.Drawing.Point(24, 114);
            this.lblColoMaxUnits.Name = "lblColoMaxUnits";
            this.lblColoMaxUnits.Size = new System.Drawing.Size(0, 13);
            this.lblColoMaxUnits.TabIndex = 9;
            // 
            // lblColoName3
            // 
            this.lblColoName3.AutoSize = true;
            this.lblColoName3.Location = new System.Drawing.Point(24, 65);
            this.lblColoName3.Name = "lblColoName3";
            this.lblColoName3.Size = new System.Drawing.Size(0, 13);
            this.lblColoName3.TabIndex = 7;
            // 
            // lblShapeField3
            // 
            this.lblShapeField3.AutoSize = true;
            this.lblShapeField3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblShapeField3.Location = new System.Drawing.Point(24, 27);
            this.lblShapeField3.Name = "lblShapeField3";
            this.lblShapeField3.Size = new System.Drawing.Size(0, 13);
            this.lblShapeField3.TabIndex = 6;
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(12, 9);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(0, 13);
            this.titleLabel.TabIndex = 0;
            // 
            // FrmSelectColumns
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tbCtrlSheetColumns);
            this.Name = "FrmSelectColumns";
            this.Load += new System.EventHandler(this.frmSelectColumns_Load);
            this.Controls.SetChildIndex(this.tbCtrlSheetColumns, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.tbCtrlSheetColumns.ResumeLayout(false);
            this.tbPageServer.ResumeLayout(false);
            this.gbServerPage.ResumeLayout(false);
            this.gbServerPage.PerformLayout();
            this.tbPageRack.ResumeLayout(false);
            this.gbRackPage.ResumeLayout(false);
            this.gbRackPage.PerformLayout();
            this.tbPageColo.ResumeLayout(false);
            this.gbColoPage.ResumeLayout(false);
            this.gbColoPage.PerformLayout();
            this.ResumeLayout(false);

		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed cleanup runs only for an explicit dispose; base.Dispose is called in both
			// cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer variables

        /// <summary>
        /// Tab control holding one page each for the server, rack and colo mappings.
        /// </summary>
        private TabControl tbCtrlSheetColumns;
        private TabPage tbPageServer;
        private TabPage tbPageRack;
        private TabPage tbPageColo;
        private Label titleLabel;
        /// <summary>
        /// Colo tab controls; the suffix 3 marks the colo copies of fields that also appear on
        /// other tabs.
        /// </summary>
        private GroupBox gbColoPage;
        private ComboBox cmbColoMaxUnits;
        private ComboBox cmbColoName3;
        private Label lblExcelColumns3;
        private Label lblColoMaxUnits;
        private Label lblColoName3;
        private Label lblShapeField3;
        private GroupBox gbServerPage;
        private GroupBox gbRackPage;
        /// <summary>
        /// Rack tab controls; the suffix 2 marks the rack copies.
        /// </summary>
        private ComboBox cmbColoName2;
        private ComboBox cmbMaxUnits;
        private ComboBox cmbPowerRating2;
        private ComboBox cmbRackName2;
        private Label lblExcelColumns2;
        private Label lblColoName2;
        private Label lblMaxUnits;
        private Label lblPowerRating2;
        private Label lblRackName2;
        private Label lblShapeField2;
        /// <summary>
        /// Server tab controls; the suffix 1 marks the server copies.
        /// </summary>
        private ComboBox cmbColoName1;
        private ComboBox cmbRackName1;
        private ComboBox cmbSpaceUsed;
        private ComboBox cmbPowerRating1;
        private ComboBox cmbNetworkName;
        private Label lblExcelColumns1;
        private Label lblColoName1;
        private Label lblRackName1;
        private Label lblSpaceUsed;
        private Label lblPowerRating1;
        private Label lblNetworkName;
        private Label lblShapeField1;
       
        /// <summary>
        /// Designer container released in Dispose when non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
		#endregion

        #region Local Methods

        /// <summary>
        /// Loads the embedded office icon into the inherited picture box. A failure is reported but
        /// not rethrown, so the page still opens without the icon. If the resource name is not
        /// found, the stream is null, the image load throws, and the general catch reports it.
        /// </summary>
        private void frmSelectColumns_Load(object sender, System.EventArgs e)
        {
            try
            {
                Stream imageFile = Assembly.GetExecutingAssembly().GetManifestResourceStream("RackServerManager.Images.office.ico");
                pictureBoxIcon.Image = Image.FromStream(imageFile);


            }
            catch (RackException e1)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"),
                                                Global.GetResourceString("Exception_UsrMsg"), e1.InnerException);

            }
            catch (Exception e1)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"),
                                                Global.GetResourceString("Exception_UsrMsg"), e1);
            }

        }
        /// <summary>
        /// Fills the five server combos from Global.ExcelServerColumnNames. The placeholder goes in
        /// at index 0 and every column name follows in each combo, so one column can be picked for
        /// several fields. An empty column list leaves only the placeholder, which Finish rejects.
        /// </summary>
        internal void LoadServerColumnNames()
        {
            try
            {
                // Clearing first keeps repeated activations from stacking duplicate entries.
                cmbNetworkName.Items.Clear();
                cmbPowerRating1.Items.Clear();
                cmbSpaceUsed.Items.Clear();
                cmbRackName1.Items.Clear();
                cmbColoName1.Items.Clear();

                cmbNetworkName.Items.Add(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                cmbPowerRating1.Items.Add(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                cmbSpaceUsed.Items.Add(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                cmbRackName1.Items.Add(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                cmbColoName1.Items.Add(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                // A null column list makes the foreach throw; that error is wrapped below like any
                // other.
                foreach (string columnName in Global.ExcelServerColumnNames)
                {
                    cmbNetworkName.Items.Add(columnName);
                    cmbPowerRating1.Items.Add(columnName);
                    cmbSpaceUsed.Items.Add(columnName);
                    cmbRackName1.Items.Add(columnName);
                    cmbColoName1.Items.Add(columnName);  
               }
                // Contains compares by string equality, so the match is exact and case-sensitive.
                // For example, a header differing from ServerFieldNetworkName only in letter case
                // is not preselected, and the placeholder is chosen.
                if (cmbNetworkName.Items.Contains(Global.ServerFieldNetworkName) == false)
                {
                    // The placeholder was added first, so this IndexOf yields 0.
                    cmbNetworkName.SelectedIndex = cmbNetworkName.Items.IndexOf(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                }
                else
                {
                    // If a column name appears twice in the list, IndexOf selects its first
                    // occurrence.
                    cmbNetworkName.SelectedIndex = cmbNetworkName.Items.IndexOf(Global.ServerFieldNetworkName);
                }
                if (cmbPowerRating1.Items.Contains(Global.ServerFieldPowerRating) == false)
                {
                    cmbPowerRating1.SelectedIndex = cmbPowerRating1.Items.IndexOf(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                }
                else
                {
                    cmbPowerRating1.SelectedIndex = cmbPowerRating1.Items.IndexOf(Global.ServerFieldPowerRating);
                }

                if (cmbSpaceUsed.Items.Contains(Global.ServerFieldRackSpace) == false)
                {
                    cmbSpaceUsed.SelectedIndex = cmbSpaceUsed.Items.IndexOf(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                }
                else
                {
                    cmbSpaceUsed.SelectedIndex = cmbSpaceUsed.Items.IndexOf(Global.ServerFieldRackSpace);
                }

                if (cmbRackName1.Items.Contains(Global.ServerFieldRackName) == false)
                {
                    cmbRackName1.SelectedIndex = cmbRackName1.Items.IndexOf(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                }
                else
                {
                    cmbRackName1.SelectedIndex = cmbRackName1.Items.IndexOf(Global.ServerFieldRackName);
                }
                if (cmbColoName1.Items.Contains(Global.ServerFieldColoName) == false)
                {
                    cmbColoName1.SelectedIndex = cmbColoName1.Items.IndexOf(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                }
                else
                {
                    cmbColoName1.SelectedIndex = cmbColoName1.Items.IndexOf(Global.ServerFieldColoName);
                }
            }
            catch (RackException e)
            {
                // An inner RackException is rewrapped with its own inner error, so the chain stays
                // one level deep. OnSetActive then unwraps that level for display.
                throw new RackException("Load Server Column Names", e.InnerException);
            }
            catch (Exception e)
            {
                // Any other exception becomes the inner error of a new RackException named after
                // this step.
                throw new RackException("Load Server Column Names", e);
            }
        }
        /// <summary>
        /// Same pattern as the server loader for the four rack combos, using
        /// Global.ExcelRackColumnNames and the rack field names.
        /// </summary>
        internal void LoadRackColumnNames()
        {
            try
            {
                cmbRackName2.Items.Clear();
                cmbPowerRating2.Items.Clear();
                cmbMaxUnits.Items.Clear();
                cmbColoName2.Items.Clear();

                cmbRackName2.Items.Add(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                cmbPowerRating2.Items.Add(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                cmbMaxUnits.Items.Add(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                cmbColoName2.Items.Add(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                foreach (string columnName in Global.ExcelRackColumnNames)
                {
                    cmbRackName2.Items.Add(columnName);
                    cmbPowerRating2.Items.Add(columnName);
                    cmbMaxUnits.Items.Add(columnName);
                    cmbColoName2.Items.Add(columnName);
                }
                // Preselects the column named exactly like RackFieldRackName; otherwise index 0,
                // the placeholder.
                if (cmbRackName2.Items.Contains(Global.RackFieldRackName) == false)
                {
                    cmbRackName2.SelectedIndex = cmbRackName2.Items.IndexOf(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                }
                else
                {
                    cmbRackName2.SelectedIndex = cmbRackName2.Items.IndexOf(Global.RackFieldRackName);
                }
                if (cmbPowerRating2.Items.Contains(Global.RackFieldPowerRating) == false)
                {
                    cmbPowerRating2.SelectedIndex = cmbPowerRating2.Items.IndexOf(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                }
                else
                {
                    cmbPowerRating2.SelectedIndex = cmbPowerRating2.Items.IndexOf(Global.RackFieldPowerRating);
                }
                if (cmbMaxUnits.Items.Contains(Global.RackFieldMaxUnits) == false)
                {
                    cmbMaxUnits.SelectedIndex = cmbMaxUnits.Items.IndexOf(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                }
                else
                {
                    cmbMaxUnits.SelectedIndex = cmbMaxUnits.Items.IndexOf(Global.RackFieldMaxUnits);
                }
                if (cmbColoName2.Items.Contains(Global.RackFieldColoName) == false)
                {
                    cmbColoName2.SelectedIndex = cmbColoName2.Items.IndexOf(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                }
                else
                {
                    cmbColoName2.SelectedIndex = cmbColoName2.Items.IndexOf(Global.RackFieldColoName);
                }
            }
            catch (RackException e)
            {
                // Keeps the exception chain one level deep, as in the server loader.
                throw new RackException("Load Rack Column Names", e.InnerException);
            }
            catch (Exception e)
            {
                throw new RackException("Load Rack Column Names", e);
            }

        }
        /// <summary>
        /// Same pattern for the two colo combos, using Global.ExcelColoColumnNames and the colo
        /// field names.
        /// </summary>
        internal void LoadColoColumnNames()
        {
            try
            {
                cmbColoName3.Items.Clear();
                cmbColoMaxUnits.Items.Clear();

                cmbColoName3.Items.Add(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                cmbColoMaxUnits.Items.Add(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                foreach (string columnName in Global.ExcelColoColumnNames)
                {
                    cmbColoName3.Items.Add(columnName);
                    cmbColoMaxUnits.Items.Add(columnName);
                }
                // An exact name match with ColoFieldColoName is preselected; any other case falls
                // back to the placeholder at index 0.
                if (cmbColoName3.Items.Contains(Global.ColoFieldColoName) == false)
                {
                    cmbColoName3.SelectedIndex = cmbColoName3.Items.IndexOf(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                }
                else
                {
                    cmbColoName3.SelectedIndex = cmbColoName3.Items.IndexOf(Global.ColoFieldColoName);
                }
                if (cmbColoMaxUnits.Items.Contains(Global.ColoFieldMaxUnits) == false)
                {
                    cmbColoMaxUnits.SelectedIndex = cmbColoMaxUnits.Items.IndexOf(Global.GetResourceString("FormSelectDefaultCombo_Text"));
                }
                else
                {
                    cmbColoMaxUnits.SelectedIndex = cmbColoMaxUnits.Items.IndexOf(Global.ColoFieldMaxUnits);
                }
            }
            catch (RackException e)
            {
                // Wraps failures the same way as the other loaders, so OnSetActive handles all
                // three alike.
                throw new RackException("Load Colo Column Names", e.InnerException);
            }
            catch (Exception e)
            {
                throw new RackException("Load Colo Column Names", e);
            }

        }

        #endregion
    }
}
