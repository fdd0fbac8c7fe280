// Stand-in for Visio's Documents and Document objects (Microsoft.Office.Interop.Visio): drawings made
// from templates, drawings and stencils opened from VDX files, saved back to VDX.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Visio
{
    public class Documents : IEnumerable
    {
        internal readonly List<Document> list = new List<Document>();
        private int drawingCount;

        internal Documents(Application app)
        {
            Application = app;
        }

        public Application Application { get; private set; }

        /// <summary>
        /// A document by 1-based index or FullName; a missing one throws COMException.
        /// </summary>
        public Document this[object NameOrIndex]
        {
            get
            {
                foreach (Document doc in list)
                {
                    if (NameOrIndex is string
                        ? string.Equals(doc.FullName, (string)NameOrIndex, StringComparison.OrdinalIgnoreCase)
                        : doc.Index == Convert.ToInt32(NameOrIndex))
                    {
                        return doc;
                    }
                }
                throw new COMException("Invalid document identifier.");
            }
        }

        public Document Add(string FileName)
        {
            return AddEx(FileName, VisMeasurementSystem.visMSDefault, 0, 0);
        }

        /// <summary>
        /// Makes a new drawing from a template (an empty name gives a blank drawing), opens the stencils the
        /// template names, shows the drawing in a new active window and raises DocumentCreated.
        /// </summary>
        public Document AddEx(string FileName, VisMeasurementSystem MeasurementSystem, int Flags, int LangID)
        {
            // MeasurementSystem, Flags and LangID go unused in this stub, whereas Visio's AddEx
            // uses them to set the new document's measurement system, creation options and
            // language.
            Document doc = new Document(Application, VisDocumentTypes.visTypeDrawing);
            if (!string.IsNullOrEmpty(FileName))
            {
                VdxFile.Read(doc, FindFile(FileName));
                doc.Template = System.IO.Path.GetFileName(FileName);
            }
            drawingCount++;
            doc.Name = "Drawing" + drawingCount;
            doc.FullName = doc.Name;
            if (doc.Pages.Count == 0)
            {
                doc.Pages.Add();
            }
            OpenStencils(doc);
            list.Add(doc);
            Application.Windows.AddDrawingWindow(doc);
            Application.OnDocumentCreated(doc);
            return doc;
        }

        /// <summary>
        /// Opens a drawing, template (.vtx) or stencil (.vsx); a drawing or template gets an active window
        /// and its stencils. Raises DocumentOpened. An open file is returned as it is.
        /// </summary>
        public Document OpenEx(string FileName, short Flags)
        {
            // Flags is ignored in this stub, whereas Visio's OpenEx reads it for options such as
            // opening a file read-only, as a copy, docked or hidden.
            string path = FindFile(FileName);
            foreach (Document open in list)
            {
                if (string.Equals(open.FullName, path, StringComparison.OrdinalIgnoreCase))
                {
                    return open;
                }
            }
            string ext = Path.GetExtension(path).ToLowerInvariant();
            VisDocumentTypes type = ext == ".vsx" || ext == ".vss" ? VisDocumentTypes.visTypeStencil
                : ext == ".vtx" || ext == ".vst" ? VisDocumentTypes.visTypeTemplate : VisDocumentTypes.visTypeDrawing;
            Document doc = new Document(Application, type);
            VdxFile.Read(doc, path);
            doc.Name = Path.GetFileName(path);
            doc.FullName = path;
            doc.Saved = true;
            list.Add(doc);
            if (type != VisDocumentTypes.visTypeStencil)
            {
                OpenStencils(doc);
                Application.Windows.AddDrawingWindow(doc);
            }
            Application.OnDocumentOpened(doc);
            return doc;
        }

        private void OpenStencils(Document doc)
        {
            foreach (string stencil in doc.stencils)
            {
                if (File.Exists(stencil))
                {
                    OpenEx(stencil, 0);
                }
            }
        }

        private static string FindFile(string fileName)
        {
            string path = Path.GetFullPath(fileName);
            if (!File.Exists(path))
            {
                throw new COMException("File not found: " + fileName);
            }
            return path;
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }
    }

    public class Document
    {
        internal readonly List<string> stencils = new List<string>();
        internal int nextPageID;

        internal Document(Application app, VisDocumentTypes type)
        {
            Application = app;
            Type = type;
            Pages = new Pages(this);
            Masters = new Masters(this);
            DataRecordsets = new DataRecordsets(this);
            DocumentSheet = new Shape(this, null);
            Name = string.Empty;
            FullName = string.Empty;
            Template = string.Empty;
        }

        public event EDocument_BeforeDocumentCloseEventHandler BeforeDocumentClose;
        public event EDocument_QueryCancelSelectionDeleteEventHandler QueryCancelSelectionDelete;
        public event EDocument_QueryCancelDocumentCloseEventHandler QueryCancelDocumentClose;
        public event EDocument_QueryCancelPageDeleteEventHandler QueryCancelPageDelete;
        public event EDocument_BeforeDocumentSaveOrSaveAsEventHandler BeforeDocumentSaveOrSaveAs;
        public event EDocument_BeforeDataRecordsetDeleteEventHandler BeforeDataRecordsetDelete;

        public Application Application { get; private set; }
        public string Name { get; internal set; }
        public string FullName { get; internal set; }
        public VisDocumentTypes Type { get; private set; }
        public bool Saved { get; set; }
        public Pages Pages { get; private set; }
        public Masters Masters { get; private set; }
        public DataRecordsets DataRecordsets { get; private set; }
        public Shape DocumentSheet { get; private set; }

        /// <summary>
        /// The file name of the template the drawing was made from (empty when none).
        /// </summary>
        public string Template { get; internal set; }

        public short Index
        {
            get { return (short)(Application.Documents.list.IndexOf(this) + 1); }
        }

        /// <summary>
        /// Raises BeforeDocumentSaveOrSaveAs, writes the VDX file, then the application's NoEventsPending.
        /// </summary>
        public void SaveAs(string FileName)
        {
            Application.Raise(BeforeDocumentSaveOrSaveAs, this);
            string path = System.IO.Path.GetFullPath(FileName);
            VdxFile.Write(this, path);
            FullName = path;
            Name = System.IO.Path.GetFileName(path);
            Saved = true;
            Application.OnNoEventsPending();
        }

        /// <summary>
        /// Closes the document and its windows unless a QueryCancelDocumentClose handler answers true.
        /// </summary>
        public void Close()
        {
            if (Application.Raise(QueryCancelDocumentClose, this))
            {
                return;
            }
            Application.Raise(BeforeDocumentClose, this);
            foreach (Window win in Application.Windows)
            {
                if (win.Document == this)
                {
                    foreach (Window child in win.Windows)
                    {
                        if (child.Type == (short)VisWinTypes.visAnchorBarAddon)
                        {
                            child.Close();
                        }
                    }
                    Application.Windows.Remove(win);
                }
            }
            Application.Documents.list.Remove(this);
        }

        internal bool OnQueryCancelSelectionDelete(Selection selection)
        {
            return Application.Raise(QueryCancelSelectionDelete, selection);
        }

        internal bool OnQueryCancelPageDelete(Page page)
        {
            return Application.Raise(QueryCancelPageDelete, page);
        }

        internal void OnBeforeDataRecordsetDelete(DataRecordset recordset)
        {
            Application.Raise(BeforeDataRecordsetDelete, recordset);
        }
    }
}
