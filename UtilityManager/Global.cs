/*
 * Holds the add-in's shared constants, its mutable static state and a few helpers. The constants
 * are field names matched against workbook columns and names of document-sheet rows. The state is
 * written by one part and read by another; for example, FrmImport sets ExcelSheetsName and
 * IPOption, and FrmDataSummary sets the three select queries and RecordSetCreated. The helpers
 * read resource strings, parse a marker context into Visio objects, write a quoted value into a
 * document-sheet row, and build the legend table.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.Office.Interop.Visio;

namespace UtilityManager
{
    /// <summary>
    /// Settings, names and helpers shared by every part of the add-in.
    /// </summary>
    public static class Global
    {
        #region Enums

        /// <summary>
        /// How a background job ended.
        /// </summary>
        public enum ThreadStop
        {
            /// <summary>
            /// CANCELLED and COMPLETED are second names for CANCEL (0) and COMPLETE (1), so each
            /// pair compares equal.
            /// </summary>
            CANCEL,
            COMPLETE,
            ERROR,
            CANCELLED = CANCEL,
            COMPLETED = COMPLETE
        }

        /// <summary>
        /// Where server load is read from: current readings (WMI) or history (Operations Manager).
        /// </summary>
        public enum DataOption
        {
            /// <summary>
            /// WMI equals CurrentMetric (0) and SCOM equals DurationMetric (1).
            /// </summary>
            CurrentMetric,
            DurationMetric,
            WMI = CurrentMetric,
            SCOM = DurationMetric
        }

        /// <summary>
        /// How the workbook is imported: worksheets and columns mapped by the user, or the
        /// add-in's own layout.
        /// </summary>
        public enum InputDataOption
        {
            EXCELWIZARD,
            EXCELMANUAL
        }

        #endregion

        #region Field names

        public const string NA = "NA";

        /// <summary>
        /// Some texts repeat across tables: "Colo Name" appears in all three, and "Max Units",
        /// "Power Rating" and "Rack Name" each in two. Each is a column header, so the text must
        /// match the sheet exactly.
        /// </summary>
        public const string ColoFieldColoName = "Colo Name";
        public const string ColoFieldMaxUnits = "Max Units";

        public const string RackFieldRackName = "Rack Name";
        public const string RackFieldPowerRating = "Power Rating";
        public const string RackFieldMaxUnits = "Max Units";
        public const string RackFieldColoName = "Colo Name";

        public const string ServerFieldNetworkName = "Network Name";
        public const string ServerFieldPowerRating = "Power Rating";
        public const string ServerFieldRackSpace = "Rack Space Used";
        public const string ServerFieldRackName = "Rack Name";
        public const string ServerFieldColoName = "Colo Name";
        public const string ServerFieldIPAdress = "IP Address";
        public const string ServerFieldOperatingSystem = "Operating System";
        public const string ServerFieldProcessor = "Processor";
        public const string ServerFieldCpuUsage = "CPU Usage";
        public const string ServerFieldTotalMem = "Total Physical Memory";
        public const string ServerFieldAvailMem = "Available Physical Memory";
        public const string ServerFieldIsVirtual = "Virtual Server";
        public const string ServerFieldNetworkUsage = "Network Usage";

        /// <summary>
        /// Each equals a sheet name in FrmDataSummary without its trailing $.
        /// </summary>
        public const string ColoDataRecordSetName = "Colo Details";
        public const string RackDataRecordSetName = "Rack Details";
        public const string ServerDataRecordSetName = "Server Details";

        // Names of the document-sheet User rows that keep the settings in a drawing.
        public const string CpuUsageThresholdProp = "CpuUsageThreshold";
        public const string MaxServerConsolidateProp = "MaxServerConsolidate";
        public const string ScomServerNameProp = "ScomServerName";
        public const string UserNameProp = "UserName";
        public const string WindowsAuthenticationProp = "WindowsAuthentication";
        public const string UserCredentialsProp = "UserCredentials";
        public const string DataOptionProp = "DataOption";

        /// <summary>
        /// Computed once at type initialisation from the assembly's folder, so both files are
        /// looked for beside the add-in assembly.
        /// </summary>
        public static readonly string RackServerTemplate = Path.Combine(AppPath(), "RackServer.vtx");
        public static readonly string RackServerStencil = Path.Combine(AppPath(), "RackServer.vsx");

        #endregion

        #region Settings and state

        public static Application VisioApp;

        /// <summary>
        /// Starting values until some other code changes them; CpuUsageThreshold starts at 20 and
        /// MaxServerConsolidate at 4.
        /// </summary>
        public static DataOption DTOption = DataOption.CurrentMetric;
        public static InputDataOption IPOption = InputDataOption.EXCELWIZARD;
        public static int CpuUsageThreshold = 20;
        public static int MaxServerConsolidate = 4;
        public static string ServerName = string.Empty;
        public static string UserName = string.Empty;
        public static string Password = string.Empty;
        public static bool WindowsAuthentication = true;
        public static bool UserCredentials;

        public static bool RecordSetCreated;
        public static bool InternalDocOpen;

        public static string ExcelConnString;
        public static string[] ExcelSheetsName;
        public static string[] ExcelColoColumnNames;
        public static string[] ExcelRackColumnNames;
        public static string[] ExcelServerColumnNames;
        public static string SheetColoSelect;
        public static string SheetRackSelect;
        public static string SheetServerSelect;
        /// <summary>
        /// Start at -1, the value a ComboBox's SelectedIndex takes when nothing is selected.
        /// </summary>
        public static int CmbColoIndex = -1;
        public static int CmbRackIndex = -1;
        public static int CmbServerIndex = -1;
        public static string ColoSelectQuery;
        public static string RackSelectQuery;
        public static string ServerSelectQuery;
        public static string AdoColoXml;
        public static string AdoRackXml;
        public static string AdoServerXml;

        #endregion

        #region Methods

        /// <summary>
        /// Folder of the add-in assembly.
        /// </summary>
        public static string AppPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        public static string GetResourceString(string key)
        {
            // ResourceManager.GetString returns null for a missing key, and callers get that null.
            return GlobalResource.ResourceManager.GetString(key, GlobalResource.Culture);
        }

        /// <summary>
        /// Parses a marker context "/RackServerAddin /command /doc=n /page=n /shape=name" into the
        /// add-in id, the command and the document, page and shape it names.
        /// </summary>
        public static void GetVisioObjects(string context, Application app, ref Document doc, ref Page page,
            ref Shape shape, ref string docUniqueID, ref string contextParm)
        {
            // Trace for "/RackServerAddin /cmd /doc=1 /page=2 /shape=S": splitting gives "",
            // "RackServerAddin ", "cmd ", "doc=1 " and so on. Trimming strips the spaces and the
            // empty item is skipped. Keys are handled in text order, and page uses doc while shape
            // uses page, so doc must precede page and page must precede shape.
            foreach (string part in context.Split('/'))
            {
                string item = part.Trim();
                int equals = item.IndexOf('=');
                if (item.Length == 0)
                    continue;
                if (equals < 0)
                {
                    // Only a null ref argument is filled. The first bare item fills docUniqueID
                    // and the second fills contextParm; a third is dropped.
                    if (docUniqueID == null)
                        docUniqueID = item;
                    else if (contextParm == null)
                        contextParm = item;
                    continue;
                }
                // The value is everything after the first '=', so "shape=a=b" gives key "shape"
                // and value "a=b". An empty value or an unknown key leaves every ref argument
                // unchanged.
                string value = item.Substring(equals + 1);
                if (value.Length == 0)
                    continue;
                switch (item.Substring(0, equals))
                {
                    case "doc":
                        // Convert.ToInt32 throws a FormatException on a non-numeric value. The
                        // number indexes the Visio collection, which starts at 1.
                        doc = app.Documents[Convert.ToInt32(value, CultureInfo.InvariantCulture)];
                        break;
                    case "page":
                        page = doc.Pages[Convert.ToInt32(value, CultureInfo.InvariantCulture)];
                        break;
                    case "shape":
                        // The shape is looked up by name, not by number.
                        shape = page.Shapes[value];
                        break;
                }
            }
        }

        /// <summary>
        /// Writes a value as a quoted string into a row of the document sheet, adding the section
        /// and row when missing.
        /// </summary>
        public static void UpdateDocumentProperty(Document document, short section, string name, string value)
        {
            Shape sheet = document.DocumentSheet;
            // Only the Prop section gets "Prop."; any other section gets "User.". For example, a
            // User section with "UserName" gives "User.UserName".
            string cellName = (section == (short)VisSectionIndices.visSectionProp ? "Prop." : "User.") + name;
            // A zero result means the section or cell is absent, so it is added before the write.
            if (sheet.get_SectionExists(section, (short)VisExistsFlags.visExistsAnywhere) == 0)
                sheet.AddSection(section);
            if (sheet.get_CellExistsU(cellName, (short)VisExistsFlags.visExistsAnywhere) == 0)
                sheet.AddNamedRow(section, name, 0);
            // The quotes make Visio hold the value as text. For example, "20" is stored as the
            // formula "20" with quotes, not as a number.
            sheet.get_CellsU(cellName + ".Value").FormulaU = "\"" + value + "\"";
        }

        public static bool ShapePropertyExist(Shape shape, string propName)
        {
            // Any nonzero result counts as existing.
            return shape.get_CellExistsU(propName, (short)VisExistsFlags.visExistsAnywhere) != 0;
        }

        /// <summary>
        /// Legend text and fill colour for each code written into User.RackVirtualizable and
        /// User.ServerVirtualizable: 0 not analysed, 1 virtualizable, 2 error or no data,
        /// 3 not virtualizable.
        /// </summary>
        public static Hashtable AddLegends()
        {
            // Keys are the resource texts. Two identical texts make Hashtable.Add throw, and a
            // missing resource gives a null key, which also throws. A Hashtable keeps no order, so
            // callers must not rely on it for the code order.
            Hashtable legends = new Hashtable();
            legends.Add(GetResourceString("LegendNotAnalyzed"), "RGB(255,255,255)");
            legends.Add(GetResourceString("LegendVirtualizable"), "RGB(0,176,80)");
            legends.Add(GetResourceString("LegendNoData"), "RGB(255,192,0)");
            legends.Add(GetResourceString("LegendNotVirtualizable"), "RGB(255,0,0)");
            return legends;
        }

        #endregion
    }
}
