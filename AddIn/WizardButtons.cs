using System;

namespace AddIn.Windows.Forms
{
    /// <summary>
    /// Buttons of the wizard a page enables.
    /// </summary>
    [Flags]
    public enum WizardButtons
    {
        None = 0,
        Back = 1,
        Next = 2,
        Finish = 4
    }
}
