/*
 * Hosts the import wizard: the constructor adds the import, worksheet, column and data summary
 * pages in that order, and the form opens centered with a resource-supplied title.
 */
using System.Windows.Forms;

namespace RackServerManager
{
    public class BaseWizardForm : AddIn.Windows.Forms.WizardForm
    {
        #region Constructors
        public BaseWizardForm()
        {
            InitializeComponent();
            this.Controls.AddRange(new Control[] {
            new FrmImport(),
            new FrmSelectWorksheet(),
            new FrmSelectColumns(),
            new FrmDataSummary()});
        }
        #endregion

        #region Methods
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(499, 362);
            this.Name = "WizardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = UtilityManager.Global.GetResourceString("RackServerFormTitle");
            this.ResumeLayout(false);
        }
        #endregion
    }
}
