// Stand-in for Visio's type library (Microsoft.Office.Interop.Visio): the Vis* constants the add-in uses,
// with Visio's numeric values, and the event delegates named as the interop names them.
namespace Microsoft.Office.Interop.Visio
{
    /// <summary>
    /// Only the handful of Visio's section indices listed here exist in this stub; Visio's
    /// enumeration has many more, such as the geometry, line, fill and paragraph sections.
    /// </summary>
    public enum VisSectionIndices
    {
        visSectionObject = 1,
        visSectionCharacter = 3,
        visSectionConnectionPts = 7,
        visSectionAction = 240,
        visSectionUser = 242,
        visSectionProp = 243
    }

    public enum VisRowIndices
    {
        visRowXFormOut = 1,
        visRowXForm1D = 4
    }

    public enum VisCellIndices
    {
        visXFormPinX = 0,
        visXFormPinY = 1,
        visXFormWidth = 2,
        visXFormHeight = 3,
        vis1DBeginX = 0,
        vis1DBeginY = 1,
        vis1DEndX = 2,
        vis1DEndY = 3,
        visX = 0,
        visActionMenu = 0,
        visActionAction = 3,
        visCharacterStyle = 2,
        visCharacterSize = 7
    }

    public enum VisCellVals
    {
        visBold = 1
    }

    public enum VisUnitCodes
    {
        visNoCast = 252
    }

    public enum VisDocumentTypes
    {
        visTypeDrawing = 1,
        visTypeStencil = 2,
        visTypeTemplate = 3
    }

    public enum VisWinTypes
    {
        visDrawing = 1,
        visAnchorBarBuiltIn = 6,
        visAnchorBarAddon = 10
    }

    public enum VisWinIDs
    {
        visWinIDExternalData = 2044
    }

    public enum VisMeasurementSystem
    {
        visMSDefault = 0,
        visMSUS = 2
    }

    public enum VisExistsFlags
    {
        visExistsAnywhere = 0
    }

    public enum VisWindowStates
    {
        visWSFloating = 0x10,
        visWSAnchorRight = 0x80,
        visWSVisible = 0x8000000
    }

    public enum VisSelectArgs
    {
        visSelect = 2
    }

    public delegate void EApplication_DocumentCreatedEventHandler(Document doc);
    public delegate void EApplication_DocumentOpenedEventHandler(Document doc);
    public delegate void EApplication_BeforeModalEventHandler(Application app);
    public delegate void EApplication_AfterModalEventHandler(Application app);
    public delegate void EApplication_NoEventsPendingEventHandler(Application app);
    public delegate void EApplication_MarkerEventEventHandler(Application app, int SequenceNum, string ContextString);
    public delegate void EDocument_BeforeDocumentCloseEventHandler(Document doc);
    public delegate bool EDocument_QueryCancelSelectionDeleteEventHandler(Selection Selection);
    public delegate bool EDocument_QueryCancelDocumentCloseEventHandler(Document doc);
    public delegate bool EDocument_QueryCancelPageDeleteEventHandler(Page Page);
    public delegate void EDocument_BeforeDocumentSaveOrSaveAsEventHandler(Document doc);
    public delegate void EDocument_BeforeDataRecordsetDeleteEventHandler(DataRecordset DataRecordset);
    public delegate void EWindow_BeforeWindowClosedEventHandler(Window Window);
}
