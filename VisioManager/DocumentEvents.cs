namespace VisioManager
{
    using System;
    using System.Globalization;
    using Microsoft.Office.Interop.Visio;
    using UtilityManager;

    /// <summary>
    /// The rest of Document: hooking Visio's events, Virtualize, and finding the colo rack of a detail rack.
    /// </summary>
    internal partial class Document
    {
        /// <summary>
        /// Hooks the document and application events the add-in guards and answers.
        /// </summary>
        private void SetupVisioEvents()
        {
            visioDocument.BeforeDocumentClose += new EDocument_BeforeDocumentCloseEventHandler(visioDocument_BeforeDocumentClose);
            visioDocument.QueryCancelSelectionDelete += new EDocument_QueryCancelSelectionDeleteEventHandler(visioDocument_QueryCancelSelectionDelete);
            visioDocument.QueryCancelDocumentClose += new EDocument_QueryCancelDocumentCloseEventHandler(visioDocument_QueryCancelDocumentClose);
            visioDocument.QueryCancelPageDelete += new EDocument_QueryCancelPageDeleteEventHandler(visioDocument_QueryCancelPageDelete);
            visioDocument.BeforeDocumentSaveOrSaveAs += new EDocument_BeforeDocumentSaveOrSaveAsEventHandler(visioDocument_BeforeDocumentSaveOrSaveAs);
            visioDocument.BeforeDataRecordsetDelete += new EDocument_BeforeDataRecordsetDeleteEventHandler(visioDocument_BeforeDataRecordsetDelete);
            Global.VisioApp.BeforeModal += new EApplication_BeforeModalEventHandler(Application_BeforeModal);
            Global.VisioApp.AfterModal += new EApplication_AfterModalEventHandler(Application_AfterModal);
            Global.VisioApp.NoEventsPending += new EApplication_NoEventsPendingEventHandler(Application_NoEventsPending);
        }

        /// <summary>
        /// Unhooks the events of a closed drawing and drops its wrapper.
        /// </summary>
        private void DeleteVisioEvents()
        {
            visioDocument.BeforeDocumentClose -= new EDocument_BeforeDocumentCloseEventHandler(visioDocument_BeforeDocumentClose);
            visioDocument.QueryCancelSelectionDelete -= new EDocument_QueryCancelSelectionDeleteEventHandler(visioDocument_QueryCancelSelectionDelete);
            visioDocument.QueryCancelDocumentClose -= new EDocument_QueryCancelDocumentCloseEventHandler(visioDocument_QueryCancelDocumentClose);
            visioDocument.QueryCancelPageDelete -= new EDocument_QueryCancelPageDeleteEventHandler(visioDocument_QueryCancelPageDelete);
            visioDocument.BeforeDocumentSaveOrSaveAs -= new EDocument_BeforeDocumentSaveOrSaveAsEventHandler(visioDocument_BeforeDocumentSaveOrSaveAs);
            visioDocument.BeforeDataRecordsetDelete -= new EDocument_BeforeDataRecordsetDeleteEventHandler(visioDocument_BeforeDataRecordsetDelete);
            Global.VisioApp.BeforeModal -= new EApplication_BeforeModalEventHandler(Application_BeforeModal);
            Global.VisioApp.AfterModal -= new EApplication_AfterModalEventHandler(Application_AfterModal);
            Global.VisioApp.NoEventsPending -= new EApplication_NoEventsPendingEventHandler(Application_NoEventsPending);
            Application.RemoveDocument(this);
        }

        /// <summary>
        /// Virtualizes the selected racks of a colo page, or the rack drawn on a rack page.
        /// </summary>
        internal void VirtualizeRack()
        {
            rackVirtualizer.VirtualizeRack();
        }

        /// <summary>
        /// Returns the colo rack linked to the same rack row as a rack drawn on a rack page, or null.
        /// </summary>
        internal static Shape GetColoRackFromDetailRack(Shape detailRack, Microsoft.Office.Interop.Visio.Document visioDocument, DataRecordset rackDR)
        {
            int rowID = detailRack.GetLinkedDataRow(rackDR.ID);
            foreach (Page page in visioDocument.Pages)
            {
                if (string.Compare(GetShapeProperty(page.PageSheet, "User.PageType"), "Colo", StringComparison.Ordinal) != 0)
                {
                    continue;
                }
                Array shapeIDs;
                page.GetShapesLinkedToDataRow(rackDR.ID, rowID, out shapeIDs);
                foreach (int shapeID in shapeIDs)
                {
                    Shape shape = page.Shapes.get_ItemFromID(shapeID);
                    if (shape.Master != null && string.Compare(shape.Master.NameU, "ColoRack", StringComparison.Ordinal) == 0)
                    {
                        return shape;
                    }
                }
            }
            return null;
        }
    }
}
