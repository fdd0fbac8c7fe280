using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace UtilityManager
{
    /// <summary>
    /// Exception of the add-in; it usually wraps the real cause as its inner exception.
    /// </summary>
    public class RackException : Exception
    {
        public RackException(string message)
            : base(message)
        {
        }

        public RackException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Shows the user message, followed by the exception's message when there is one.
        /// </summary>
        public static void HandleExceptions(string caption, string userMessage, Exception ex)
        {
            string text = ex == null ? userMessage : userMessage + Environment.NewLine + ex.Message;
            MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Only traces the exception.
        /// </summary>
        public static void HandleExceptions(Exception ex)
        {
            Trace.WriteLine(ex.ToString());
        }
    }
}
