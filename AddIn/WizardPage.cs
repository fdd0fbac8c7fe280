using System.Windows.Forms;

namespace AddIn.Windows.Forms
{
    /// <summary>
    /// A page of a WizardForm. The form finds pages by their Name.
    /// </summary>
    public class WizardPage : UserControl
    {
        /// <summary>
        /// The wizard this page belongs to.
        /// </summary>
        public WizardForm Wizard
        {
            get { return (WizardForm)this.Parent; }
        }

        /// <summary>
        /// Called before the page is shown; false leaves the page inactive.
        /// </summary>
        protected virtual bool OnSetActive()
        {
            return true;
        }

        /// <summary>
        /// Returns the name of the page to show next, or null to stay.
        /// </summary>
        protected virtual string OnWizardNext()
        {
            return null;
        }

        /// <summary>
        /// Returns the name of the page to show before this one, or null to stay.
        /// </summary>
        protected virtual string OnWizardBack()
        {
            return null;
        }

        /// <summary>
        /// Returns true when the wizard may close.
        /// </summary>
        protected virtual bool OnWizardFinish()
        {
            return true;
        }

        internal bool SetActive()
        {
            return OnSetActive();
        }

        internal string WizardNext()
        {
            return OnWizardNext();
        }

        internal string WizardBack()
        {
            return OnWizardBack();
        }

        internal bool WizardFinish()
        {
            return OnWizardFinish();
        }
    }
}
