using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AddIn.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using UtilityManager;
using Visio = Microsoft.Office.Interop.Visio;

namespace RackServer.Tests
{
    /// <summary>
    /// Does Visio's part for a test, on the test thread: the Visio stand-in's Application, the add-in loaded through
    /// Connect.OnConnection, and a drawing made from the add-in's template. While the test pumps messages, every
    /// message box (on any thread) is answered or closed and its text kept in Messages, and an open import wizard is
    /// driven page by page as a user would.
    /// </summary>
    public sealed class AddinHost : IDisposable
    {
        private readonly Timer timer = new Timer();
        private readonly List<Form> closed = new List<Form>();
        private Action<Form> wizardStep;
        private bool busy;

        public AddinHost()
        {
            App = new Visio.Application();
            Array custom = null;
            new VisioManager.Connect().OnConnection(App, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            Drawing = App.Documents.Add(Global.RackServerTemplate);
            Application.ThreadException += ThreadException;
            timer.Interval = 50;
            timer.Tick += Tick;
            timer.Start();
        }

        public Visio.Application App { get; private set; }

        public Visio.Document Drawing { get; private set; }

        /// <summary>The button pressed on message boxes (e.g. "No"); null closes them.</summary>
        public string Answer { get; set; }

        /// <summary>The texts of the message boxes closed so far.</summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>Runs the message loop until the condition holds; false after the timeout.</summary>
        public static bool Pump(Func<bool> until, int timeoutMs = 20000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!Holds(until))
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }

        // The worker may be changing the drawing while the test looks at it.
        private static bool Holds(Func<bool> condition)
        {
            try
            {
                return condition();
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>The command bar control with this caption, on the named bar (or any) or in its menus.</summary>
        public CommandBarControl Command(string caption, string bar = null)
        {
            return ((CommandBars)App.CommandBars).Cast<CommandBar>().Where(b => bar == null || b.Name == bar)
                .SelectMany(b => Controls(b.Controls)).First(c => c.Caption == caption);
        }

        private static IEnumerable<CommandBarControl> Controls(CommandBarControls controls)
        {
            foreach (CommandBarControl control in controls)
            {
                yield return control;
                if (control is CommandBarPopup)
                    foreach (CommandBarControl item in Controls(((CommandBarPopup)control).Controls))
                        yield return item;
            }
        }

        /// <summary>
        /// Clicks Import Data (in the menu, or on the named bar) and goes through the wizard: the workbook, then either the
        /// colo, rack and server sheets and the column combos ("cmbName=column"), or with no sheets the add-in's own
        /// layout (the data summary). Unless told not to wait, pumps until every rack row of the drawing made is drawn.
        /// </summary>
        public void Import(string workbook, string[] sheets, string[] columns, bool wait = true, string bar = null)
        {
            int messages = Messages.Count;
            wizardStep = delegate(Form wizard)
            {
                Control page = wizard.Controls.Cast<Control>().FirstOrDefault(c => c is WizardPage && c.Visible);
                if (page == null)
                    return;
                if (Messages.Count > messages)
                {
                    Click(wizard, "btnCancel");
                    return;
                }
                switch (page.Name)
                {
                    case "FrmImport":
                        Find(page, "txtFile").Text = workbook;
                        ((RadioButton)Find(page, sheets == null ? "rbManual" : "rbWizard")).Checked = true;
                        Click(wizard, "btnNext");
                        break;
                    case "FrmSelectWorksheet":
                        ((ComboBox)Find(page, "cmbSelectColo")).SelectedItem = sheets[0];
                        ((ComboBox)Find(page, "cmbSelectRack")).SelectedItem = sheets[1];
                        ((ComboBox)Find(page, "cmbSelectServer")).SelectedItem = sheets[2];
                        Click(wizard, "btnNext");
                        break;
                    case "FrmSelectColumns":
                        foreach (string column in columns)
                            ((ComboBox)Find(page, column.Split('=')[0])).SelectedItem = column.Split('=')[1];
                        Click(wizard, "btnFinish");
                        break;
                    default:
                        Click(wizard, "btnFinish");
                        break;
                }
            };
            int recordsets = App.Documents.Cast<Visio.Document>().Sum(d => d.DataRecordsets.Count);
            Command("Import Data", bar).Execute();
            wizardStep = null;
            if (wait)
            {
                // The worker gives no sign when it ends: wait for its recordsets and all their racks, then a little more.
                Pump(() => App.Documents.Cast<Visio.Document>().Sum(d => d.DataRecordsets.Count) == recordsets + 3
                    && RackShapes(App.ActiveDocument).Count() == RackRows(App.ActiveDocument));
                Stopwatch watch = Stopwatch.StartNew();
                Pump(() => watch.ElapsedMilliseconds > 300);
            }
        }

        /// <summary>The ColoRack shapes on every page of a drawing.</summary>
        public static IEnumerable<Visio.Shape> RackShapes(Visio.Document drawing)
        {
            return drawing.Pages.Cast<Visio.Page>().SelectMany(p => p.Shapes.Cast<Visio.Shape>())
                .Where(s => s.Master != null && s.Master.NameU == "ColoRack");
        }

        private static int RackRows(Visio.Document drawing)
        {
            Visio.DataRecordset racks = drawing.DataRecordsets.Cast<Visio.DataRecordset>().FirstOrDefault(r => r.Name == Global.RackDataRecordSetName);
            return racks == null ? -1 : racks.GetDataRowIDs(string.Empty).Length;
        }

        private static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true)[0];
        }

        private static void Click(Form form, string button)
        {
            ((Button)Find(form, button)).PerformClick();
        }

        private void Tick(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null && !closed.Contains(form))
                {
                    closed.Add(form);
                    Messages.Add((string)text.GetValue(form));
                    Button button = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text == Answer);
                    form.BeginInvoke(button == null ? new Action(form.Close) : new Action(button.PerformClick));
                }
                else if (form is WizardForm && wizardStep != null && !busy)
                {
                    busy = true;
                    try
                    {
                        wizardStep(form);
                    }
                    catch (Exception ex)
                    {
                        Messages.Add(ex.Message);
                    }
                    busy = false;
                }
            }
        }

        private void ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            Messages.Add(e.Exception.ToString());
        }

        public void Dispose()
        {
            Application.ThreadException -= ThreadException;
            foreach (Visio.Document doc in App.Documents)
                if (doc.Type == Visio.VisDocumentTypes.visTypeDrawing)
                    doc.Close();
            timer.Dispose();
        }
    }
}
