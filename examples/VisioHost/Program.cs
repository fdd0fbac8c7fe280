// The example host: does Visio's part for the add-in. It creates the Visio stand-in's Application, loads the add-in
// through Connect.OnConnection, runs a Windows Forms message loop and runs the commands read from standard input on
// that (Visio's) thread. The add-in's dialogs appear on the display.
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Visio = Microsoft.Office.Interop.Visio;

internal static class Program
{
    private static Visio.Application visio;

    [STAThread]
    private static int Main()
    {
        visio = new Visio.Application();
        Array custom = null;
        // OnConnection runs before any command is read, so the add-in's events are hooked before
        // the first drawing is created or opened.
        new VisioManager.Connect().OnConnection(visio, ext_ConnectMode.ext_cm_Startup, null, ref custom);
        Form pump = new Form();
        // Reading Handle creates the window on this thread, so the reader's Invoke calls have a
        // target; they wait in the queue until Application.Run pumps messages.
        IntPtr handle = pump.Handle;
        Thread reader = new Thread(delegate()
        {
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string command = line.Trim();
                // Invoke blocks the reader until the command has finished on the main thread, so
                // commands run one at a time in input order.
                pump.Invoke(new Action(delegate { Run(command); }));
            }
            // Reached at end of input or on "quit"; posting ExitThread ends Application.Run, so
            // Main returns 0.
            pump.BeginInvoke(new Action(System.Windows.Forms.Application.ExitThread));
        });
        // Being a background thread, the reader, still blocked in ReadLine, does not keep the
        // process alive once the message loop ends.
        reader.IsBackground = true;
        reader.Start();
        System.Windows.Forms.Application.Run();
        return 0;
    }

    private static void Run(string line)
    {
        // The line splits at the first space only: "select Rack1 Rack2" gives the command "select"
        // and the argument "Rack1 Rack2".
        string[] words = line.Split(new[] { ' ' }, 2);
        string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
        try
        {
            switch (words[0])
            {
                // A blank line runs nothing, but output is still flushed.
                case "":
                    break;
                case "new":
                    // Creating a drawing from the template raises DocumentCreated; Application
                    // wraps it only if its document sheet has User.IsServerVirtualization.
                    visio.Documents.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RackServer.vtx"));
                    break;
                case "open":
                    // Opening raises DocumentOpened, so the add-in reads back the settings kept in
                    // the drawing's document sheet before wrapping it.
                    visio.Documents.OpenEx(Path.GetFullPath(arg), 0);
                    break;
                case "click":
                    Click(visio.CommandBars, arg);
                    break;
                case "page":
                    visio.ActiveWindow.Page = visio.ActiveDocument.Pages[arg];
                    break;
                case "select":
                    visio.ActiveWindow.DeselectAll();
                    // Each space-separated name is added to the selection, so the selection holds
                    // all the named shapes.
                    foreach (string name in arg.Split(' '))
                    {
                        visio.ActiveWindow.Select(visio.ActivePage.Shapes[name], (short)Visio.VisSelectArgs.visSelect);
                    }
                    break;
                case "action":
                    Action(arg);
                    break;
                // The shape is deleted through the selection, so Visio raises
                // QueryCancelSelectionDelete, which Document hooks.
                case "delete":
                    visio.ActiveWindow.DeselectAll();
                    visio.ActiveWindow.Select(visio.ActivePage.Shapes[arg], (short)Visio.VisSelectArgs.visSelect);
                    visio.ActiveWindow.Selection.Delete();
                    break;
                case "delete-page":
                    visio.ActiveDocument.Pages[arg].Delete(0);
                    break;
                case "delete-recordset":
                    foreach (Visio.DataRecordset recordset in visio.ActiveDocument.DataRecordsets)
                    {
                        if (recordset.Name == arg)
                        {
                            recordset.Delete();
                            // This break leaves only the foreach, so just the first recordset with
                            // that name is deleted.
                            break;
                        }
                    }
                    break;
                case "save":
                    // SaveAs raises BeforeDocumentSaveOrSaveAs, where Document writes its settings
                    // into the document sheet.
                    visio.ActiveDocument.SaveAs(Path.GetFullPath(arg));
                    break;
                case "close":
                    visio.ActiveDocument.Close();
                    break;
                case "dump":
                    Dump();
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception ex)
        {
            // A failing command prints its message and the loop goes on with the next line.
            Console.WriteLine("error: " + ex.Message);
        }
        // Flushing lets a program driving standard input read this command's output before it
        // sends the next one.
        Console.Out.Flush();
    }

    /// <summary>Executes the command bar control with this caption, on any bar or menu.</summary>
    private static void Click(IEnumerable controls, string caption)
    {
        if (!TryClick(controls, caption))
        {
            Console.WriteLine("no such control: " + caption);
        }
    }

    private static bool TryClick(IEnumerable items, string caption)
    {
        foreach (object item in items)
        {
            // Bars and popups hold nested controls; a popup is both a control and a container, so
            // the search descends into it.
            CommandBarControls controls = item is CommandBar ? ((CommandBar)item).Controls : item is CommandBarPopup ? ((CommandBarPopup)item).Controls : null;
            CommandBarControl control = item as CommandBarControl;
            // Ampersands are dropped from captions, so "&Analyze" matches "Analyze". Popups are
            // never executed, only searched, and the first match in depth-first order wins.
            if (control != null && control.Caption.Replace("&", string.Empty) == caption && !(control is CommandBarPopup))
            {
                control.Execute();
                return true;
            }
            if (controls != null && TryClick(controls, caption))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Runs a shape's action as Visio does: its marker context plus the document, page and shape.</summary>
    private static void Action(string arg)
    {
        string[] parts = arg.Split(new[] { ' ' }, 2);
        Visio.Shape shape = visio.ActivePage.Shapes[parts[0]];
        short section = (short)Visio.VisSectionIndices.visSectionAction;
        for (short row = 0; row < shape.get_RowCount(section); row++)
        {
            string menu = shape.get_CellsSRC(section, row, (short)Visio.VisCellIndices.visActionMenu).get_ResultStr(string.Empty);
            // The menu text of each Actions row is compared with ampersands removed, just as in
            // Click.
            if (menu.Replace("&", string.Empty) != parts[1])
            {
                continue;
            }
            string action = shape.get_CellsSRC(section, row, (short)Visio.VisCellIndices.visActionAction).FormulaU;
            // Takes the quoted argument of QUEUEMARKEREVENT from the action's formula; with no
            // match, Groups[1] is empty and only the /doc, /page and /shape parts are queued.
            string context = Regex.Match(action, "QUEUEMARKEREVENT\\(\"(.*)\"\\)", RegexOptions.IgnoreCase).Groups[1].Value;
            // Application's MarkerEvent handler passes this string to every wrapped Document,
            // which reads the document index, page index and shape name from it.
            visio.QueueMarkerEvent(context + " /doc=" + shape.Document.Index + " /page=" + shape.ContainingPage.Index + " /shape=" + shape.Name);
            return;
        }
        Console.WriteLine("no such action: " + parts[1]);
    }

    /// <summary>Prints every drawing's pages, shapes, cells, glue and recordset rows.</summary>
    private static void Dump()
    {
        foreach (Visio.Document doc in visio.Documents)
        {
            if (doc.Type != Visio.VisDocumentTypes.visTypeDrawing)
            {
                continue;
            }
            Console.WriteLine("document " + doc.Name + (doc == visio.ActiveDocument ? " (active)" : string.Empty));
            DumpCells("  ", doc.DocumentSheet);
            foreach (Visio.Page page in doc.Pages)
            {
                Console.WriteLine("  page " + page.NameU);
                DumpCells("    ", page.PageSheet);
                foreach (Visio.Shape shape in page.Shapes)
                {
                    Console.WriteLine("    shape " + shape.Name + (shape.Master != null ? " [" + shape.Master.NameU + "]" : string.Empty)
                        + (string.IsNullOrEmpty(shape.Text) ? string.Empty : " \"" + shape.Text + "\""));
                    DumpCells("      ", shape);
                }
                foreach (Visio.Connect connect in page.Connects)
                {
                    Console.WriteLine("    glue " + connect.FromSheet.Name + "." + connect.FromCell.Name + " -> " + connect.ToSheet.Name + "." + connect.ToCell.Name);
                }
            }
            foreach (Visio.DataRecordset recordset in doc.DataRecordsets)
            {
                // Row 0 of a data recordset holds its column names, so this line prints the
                // header.
                Console.WriteLine("  recordset " + recordset.Name + ": " + string.Join(" | ", (object[])recordset.GetRowData(0)));
                // An empty criteria string returns the IDs of all rows.
                foreach (int id in recordset.GetDataRowIDs(string.Empty))
                {
                    Console.WriteLine("    " + id + ": " + string.Join(" | ", (object[])recordset.GetRowData(id)));
                }
            }
        }
    }

    private static void DumpCells(string indent, Visio.Shape shape)
    {
        foreach (Visio.VisSectionIndices section in new[] { Visio.VisSectionIndices.visSectionUser, Visio.VisSectionIndices.visSectionProp })
        {
            for (short row = 0; row < shape.get_RowCount((short)section); row++)
            {
                // Column 0 is the value cell in both the User and the Shape Data sections, so each
                // row prints as its name and its value as text.
                Visio.Cell cell = shape.get_CellsSRC((short)section, row, 0);
                Console.WriteLine(indent + cell.Name + " = " + cell.get_ResultStr(string.Empty));
            }
        }
    }
}
