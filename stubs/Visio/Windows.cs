// Stand-in for Visio's Windows, Window and Selection objects (Microsoft.Office.Interop.Visio): drawing
// windows (a page and a selection each, no screen), their built-in External Data window, and anchored
// add-on windows, which are real forms so an add-in can put its own form inside one: the window's
// WindowHandle32 is the handle of that form (Control.FromHandle gives the Form).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Visio
{
    public class Windows : IEnumerable
    {
        internal readonly List<Window> list = new List<Window>();
        private static int nextID = 1;
        private readonly Application app;
        private readonly Window parent;

        internal Windows(Application app, Window parent)
        {
            this.app = app;
            this.parent = parent;
        }

        public Window get_ItemFromID(int nID)
        {
            Window win = list.Find(w => w.ID == nID);
            if (win == null)
            {
                throw new COMException("Invalid window identifier.");
            }
            return win;
        }

        /// <summary>
        /// Adds an anchored add-on window (a form, visible when nFlags has visWSVisible).
        /// </summary>
        public Window Add(ref object bstrCaption, ref object nFlags, ref object nType, ref object nLeft, ref object nTop, ref object nWidth, ref object nHeight, ref object bstrMergeID, ref object bstrMergeClass, ref object nMergePosition)
        {
            Window win = new Window(app, (short)VisWinTypes.visAnchorBarAddon, nextID++, parent.Document, parent);
            int flags = nFlags == null ? 0 : Convert.ToInt32(nFlags);
            int width = nWidth is IConvertible && Convert.ToInt32(nWidth) > 0 ? Convert.ToInt32(nWidth) : 300;
            int height = nHeight is IConvertible && Convert.ToInt32(nHeight) > 0 ? Convert.ToInt32(nHeight) : 200;
            win.CreateForm(bstrCaption as string ?? string.Empty, width, height, (flags & (int)VisWindowStates.visWSVisible) != 0);
            list.Add(win);
            return win;
        }

        internal Window AddDrawingWindow(Document doc)
        {
            Window win = new Window(app, (short)VisWinTypes.visDrawing, nextID++, doc, null);
            win.Caption = doc.Name;
            win.Page = doc.Pages.Count > 0 ? doc.Pages[1] : null;
            Window externalData = new Window(app, (short)VisWinTypes.visAnchorBarBuiltIn, (int)VisWinIDs.visWinIDExternalData, doc, win);
            externalData.Caption = "External Data";
            win.Windows.list.Add(externalData);
            list.Add(win);
            win.Activate();
            return win;
        }

        internal void Remove(Window win)
        {
            list.Remove(win);
            if (app.ActiveWindow == win)
            {
                app.ActiveWindow = list.Count > 0 ? list[list.Count - 1] : null;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }
    }

    public class Window
    {
        internal readonly List<Shape> selected = new List<Shape>();
        private readonly Window parent;
        private Form form;
        private object page;
        private bool visible;
        private string caption = string.Empty;

        internal Window(Application app, short type, int id, Document doc, Window parent)
        {
            Application = app;
            Type = type;
            ID = id;
            Document = doc;
            this.parent = parent;
            Windows = new Windows(app, this);
            visible = type == (short)VisWinTypes.visDrawing;
        }

        /// <summary>
        /// Raised when an add-on window is closed, by Close() or by the user.
        /// </summary>
        public event EWindow_BeforeWindowClosedEventHandler BeforeWindowClosed;

        public Application Application { get; private set; }
        public short Type { get; private set; }
        public int ID { get; private set; }
        public Document Document { get; private set; }

        /// <summary>
        /// The child windows: External Data (visWinIDExternalData) and the add-on windows added.
        /// </summary>
        public Windows Windows { get; private set; }

        /// <summary>
        /// The page shown; setting it shows that page and clears the selection.
        /// </summary>
        public object Page
        {
            get { return page; }
            set
            {
                page = value;
                selected.Clear();
            }
        }

        public Selection Selection
        {
            get { return new Selection(this, selected.ToArray()); }
        }

        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                if (form != null)
                {
                    Application.OnOwner(() => form.Text = value);
                }
            }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (form != null)
                {
                    Application.OnOwner(() => form.Visible = value);
                }
            }
        }

        /// <summary>
        /// The handle of an add-on window's form (0 for other windows).
        /// </summary>
        public int WindowHandle32 { get; private set; }

        /// <summary>
        /// Selects (visSelect) a shape of the page shown.
        /// </summary>
        public void Select(object SheetObject, short SelectAction)
        {
            Shape shape = (Shape)SheetObject;
            selected.Remove(shape);
            selected.Add(shape);
        }

        public void SelectAll()
        {
            selected.Clear();
            if (page is Page)
            {
                selected.AddRange(((Page)page).Shapes.list);
            }
        }

        public void DeselectAll()
        {
            selected.Clear();
        }

        public void Activate()
        {
            Application.ActiveWindow = this;
        }

        /// <summary>
        /// Closing an add-on window raises BeforeWindowClosed; the window goes.
        /// </summary>
        public void Close()
        {
            Application.Raise(BeforeWindowClosed, this);
            Visible = false;
            parent.Windows.list.Remove(this);
        }

        internal void CreateForm(string text, int width, int height, bool show)
        {
            caption = text;
            Application.OnOwner(delegate
            {
                form = new Form();
                form.Text = text;
                form.ShowInTaskbar = false;
                form.ClientSize = new System.Drawing.Size(width, height);
                form.FormClosing += delegate(object sender, FormClosingEventArgs e)
                {
                    if (e.CloseReason == CloseReason.UserClosing)
                    {
                        e.Cancel = true;
                        Close();
                    }
                };
                WindowHandle32 = form.Handle.ToInt32();
            });
            Visible = show;
        }
    }

    public class Selection : IEnumerable
    {
        private readonly Shape[] shapes;

        internal Selection(Window win, Shape[] shapes)
        {
            Window = win;
            this.shapes = shapes;
        }

        public Window Window { get; private set; }

        public Document Document
        {
            get { return Window.Document; }
        }

        public int Count
        {
            get { return shapes.Length; }
        }

        /// <summary>
        /// Deletes the selected shapes unless a QueryCancelSelectionDelete handler answers true.
        /// </summary>
        public void Delete()
        {
            if (shapes.Length == 0 || Document.OnQueryCancelSelectionDelete(this))
            {
                return;
            }
            foreach (Shape shape in shapes)
            {
                shape.Delete();
            }
        }

        public IEnumerator GetEnumerator()
        {
            return shapes.GetEnumerator();
        }
    }
}
