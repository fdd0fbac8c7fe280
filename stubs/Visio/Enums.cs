// Stand-in for Visio's type library (Microsoft.Office.Interop.Visio): the Vis* constants the add-in uses,
// with Visio's numeric values, and the event delegates named as the interop names them.
namespace Microsoft.Office.Interop.Visio
{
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
        visRowFirst = 0,
        visRowXFormOut = 1,
        visRowXForm1D = 4
    }

    public enum VisCellIndices
    {
        visXFormPinX = 0,
        visXFormPinY = 1,
        visXFormWidth = 2,
        visXFormHeight = 3,
        visXFormLocPinX = 4,
        visXFormLocPinY = 5,
        visXFormAngle = 6,
        vis1DBeginX = 0,
        vis1DBeginY = 1,
        vis1DEndX = 2,
        vis1DEndY = 3,
        visX = 0,
        visY = 1,
        visActionMenu = 0,
        visActionAction = 3,
        visCharacterStyle = 2,
        visCharacterSize = 7
    }

    public enum VisCellVals
    {
        visBold = 1,
        visItalic = 2,
        visUnderLine = 4
    }

    public enum VisUnitCodes
    {
        visNumber = 32,
        visInches = 65,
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
        visStencil = 2,
        visAnchorBarBuiltIn = 6,
        visDockedStencilBuiltIn = 7,
        visAnchorBarAddon = 10
    }

    public enum VisWinIDs
    {
        visWinIDCustProp = 1658,
        visWinIDExternalData = 2044
    }

    public enum VisMeasurementSystem
    {
        visMSDefault = 0,
        visMSMetric = 1,
        visMSUS = 2
    }

    public enum VisExistsFlags
    {
        visExistsAnywhere = 0,
        visExistsLocally = 1
    }

    public enum VisOpenSaveArgs
    {
        visOpenCopy = 1,
        visOpenRO = 2,
        visOpenDocked = 4,
        visOpenDontList = 8,
        visOpenMinimized = 16,
        visOpenRW = 32,
        visOpenHidden = 64,
        visOpenMacrosDisabled = 128,
        visOpenNoWorkspace = 256
    }

    public enum VisWindowStates
    {
        visWSNone = 0,
        visWSDockedLeft = 0x1,
        visWSDockedTop = 0x2,
        visWSDockedRight = 0x4,
        visWSDockedBottom = 0x8,
        visWSFloating = 0x10,
        visWSAnchorLeft = 0x20,
        visWSAnchorTop = 0x40,
        visWSAnchorRight = 0x80,
        visWSAnchorBottom = 0x100,
        visWSAnchorAutoHide = 0x200,
        visWSAnchorMerged = 0x400,
        visWSVisible = 0x8000000
    }

    public enum VisSelectArgs
    {
        visDeselect = 1,
        visSelect = 2,
        visSubSelect = 3,
        visSelectAll = 4,
        visDeselectAll = 256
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
