using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace RackServer.Tests
{
    /// <summary>
    /// Closes the message boxes a call shows. Mono's message box is a managed form (found in
    /// Application.OpenForms) whose text is kept in its field msgbox_text.
    /// </summary>
    public static class DialogHelper
    {
        /// <summary>Runs the action on this thread and returns the text of each message box it showed, each closed.</summary>
        public static List<string> Run(Action action)
        {
            List<string> texts = new List<string>();
            List<Form> closed = new List<Form>();
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    foreach (Form form in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
                    {
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text != null && !form.InvokeRequired && !closed.Contains(form))
                        {
                            closed.Add(form);
                            texts.Add((string)text.GetValue(form));
                            form.Close();
                        }
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }
    }
}
