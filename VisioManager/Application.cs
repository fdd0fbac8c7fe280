namespace VisioManager
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows.Forms;
    using RackServerManager;
    using UtilityManager;
    using Visio = Microsoft.Office.Interop.Visio;

    /// <summary>
    /// The add-in's application: wraps every drawing meant for the add-in in a Document and hands Visio's marker
    /// events to the wrappers.
    /// </summary>
    internal static class Application
    {
        private static readonly List<Document> documents = new List<Document>();

        /// <summary>
        /// Hooks document creation and opening, and wraps the add-in's drawings that are already open.
        /// </summary>
        internal static void Start()
        {
            Visio.Application visioApp = Global.VisioApp;
            visioApp.DocumentCreated += new Visio.EApplication_DocumentCreatedEventHandler(VisioApp_DocumentCreated);
            visioApp.DocumentOpened += new Visio.EApplication_DocumentOpenedEventHandler(VisioApp_DocumentOpened);
            visioApp.MarkerEvent += new Visio.EApplication_MarkerEventEventHandler(VisioApp_MarkerEvent);
            foreach (Visio.Document visioDocument in visioApp.Documents)
            {
                VisioApp_DocumentOpened(visioDocument);
            }
        }

        /// <summary>
        /// Returns the wrapper of a Visio document, or null while it has none.
        /// </summary>
        internal static Document GetDocumentObject(Visio.Document visioDocument)
        {
            lock (documents)
            {
                return documents.Find(d => d.VisioDocument == visioDocument);
            }
        }

        /// <summary>
        /// Drops the wrapper of a closed drawing; the toolbar goes to the drawing made last of those left.
        /// </summary>
        internal static void RemoveDocument(Document document)
        {
            lock (documents)
            {
                documents.Remove(document);
                if (documents.Count > 0)
                    documents[documents.Count - 1].docMenu.CreateToolbar(documents[documents.Count - 1]);
            }
        }

        /// <summary>
        /// Shows the configuration dialog.
        /// </summary>
        internal static void ConfigureAddin()
        {
            using (FrmConfig frmConfig = new FrmConfig())
            {
                frmConfig.ShowDialog();
            }
        }

        private static bool IsAddinDrawing(Visio.Document visioDocument)
        {
            return visioDocument.Type == Visio.VisDocumentTypes.visTypeDrawing
                && Convert.ToBoolean(visioDocument.DocumentSheet.get_CellExistsU("User.IsServerVirtualization", (short)Visio.VisExistsFlags.visExistsAnywhere), CultureInfo.InvariantCulture);
        }

        private static void Wrap(Visio.Document visioDocument)
        {
            if (GetDocumentObject(visioDocument) != null)
            {
                return;
            }
            Document document = new Document(visioDocument);
            lock (documents)
            {
                documents.Add(document);
            }
        }

        private static void VisioApp_DocumentCreated(Visio.Document visioDocument)
        {
            AddDocument(visioDocument, false);
        }

        private static void VisioApp_DocumentOpened(Visio.Document visioDocument)
        {
            AddDocument(visioDocument, true);
        }

        /// <summary>
        /// Wraps a drawing made from the add-in's template or opened with User.IsServerVirtualization, and one the
        /// add-in creates itself for a diagram (while InternalDocOpen is set). An opened drawing's settings are read.
        /// </summary>
        private static void AddDocument(Visio.Document visioDocument, bool opened)
        {
            try
            {
                if ((!opened && Global.InternalDocOpen) || IsAddinDrawing(visioDocument))
                {
                    if (opened)
                    {
                        ReadDocumentSettings(visioDocument);
                    }
                    Wrap(visioDocument);
                }
            }
            catch (RackException ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
            }
            catch (Exception ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
            }
        }

        /// <summary>
        /// Reads back the settings that Document stores in the document sheet before a save.
        /// </summary>
        private static void ReadDocumentSettings(Visio.Document visioDocument)
        {
            Visio.Shape sheet = visioDocument.DocumentSheet;
            string value = Document.GetShapeProperty(sheet, "User." + Global.CpuUsageThresholdProp);
            if (value.Length > 0)
                Global.CpuUsageThreshold = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            value = Document.GetShapeProperty(sheet, "User." + Global.MaxServerConsolidateProp);
            if (value.Length > 0)
                Global.MaxServerConsolidate = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            value = Document.GetShapeProperty(sheet, "User." + Global.ScomServerNameProp);
            if (value.Length > 0)
                Global.ServerName = value;
            value = Document.GetShapeProperty(sheet, "User." + Global.UserNameProp);
            if (value.Length > 0)
                Global.UserName = value;
            value = Document.GetShapeProperty(sheet, "User." + Global.WindowsAuthenticationProp);
            if (value.Length > 0)
                Global.WindowsAuthentication = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            value = Document.GetShapeProperty(sheet, "User." + Global.UserCredentialsProp);
            if (value.Length > 0)
                Global.UserCredentials = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            value = Document.GetShapeProperty(sheet, "User." + Global.DataOptionProp);
            if (value.Length > 0)
                Global.DTOption = (Global.DataOption)Enum.Parse(typeof(Global.DataOption), value);
        }

        private static void VisioApp_MarkerEvent(Visio.Application visioApplication, int sequenceNum, string contextString)
        {
            Document[] current;
            lock (documents)
            {
                current = documents.ToArray();
            }
            foreach (Document document in current)
            {
                document.vsoApplication_MarkerEvent(visioApplication, sequenceNum, contextString);
            }
        }
    }
}
