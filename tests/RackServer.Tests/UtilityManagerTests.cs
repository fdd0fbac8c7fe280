/*
 * Two checks of UtilityManager's Global. The first drives a live Visio application and has
 * GetVisioObjects turn a marker string into a document, page, shape and its two leading words. The
 * second scans the project's source folders for literal GetResourceString keys and requires each
 * of them to exist in GlobalResource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Visio;
using UtilityManager;
using Xunit;

namespace RackServer.Tests
{
    public class UtilityManagerTests
    {
        [Fact]
        public void GetVisioObjectsParsesTheMarkerContext()
        {
            Application app = new Application();
            // A first blank document makes the drawing document 2, which is the document /doc=2 in
            // the marker refers to.
            app.Documents.Add("");
            Document drawing = app.Documents.Add("");
            Shape rect = drawing.Pages[1].DrawRectangle(1, 1, 2, 2);
            Document doc = null;
            Page page = null;
            Shape shape = null;
            string docUniqueID = null;
            string contextParm = null;

            // The marker gives the /RackServerAddin and /AnalyzeRack words back as docUniqueID and
            // contextParm, and resolves /doc, /page and /shape to objects.
            Global.GetVisioObjects("/RackServerAddin /AnalyzeRack /doc=2 /page=1 /shape=" + rect.Name, app,
                ref doc, ref page, ref shape, ref docUniqueID, ref contextParm);

            Assert.Equal("RackServerAddin", docUniqueID);
            Assert.Equal("AnalyzeRack", contextParm);
            Assert.Same(drawing, doc);
            Assert.Same(drawing.Pages[1], page);
            Assert.Same(rect, shape);
        }

        [Fact]
        public void EveryResourceKeyUsedInTheSourcesExists()
        {
            DirectoryInfo root = new DirectoryInfo(Path.GetDirectoryName(new Uri(typeof(UtilityManagerTests).Assembly.CodeBase).LocalPath));
            // Climbs up from the output folder to the first folder that contains the
            // UtilityManager source directory.
            while (!Directory.Exists(Path.Combine(root.FullName, "UtilityManager")))
                root = root.Parent;
            List<string> missing = new List<string>();
            foreach (string part in new[] { "DataManager", "ExcelManager", "RackServerManager", "VisioManager", "UtilityManager", "AddIn" })
            {
                foreach (FileInfo file in new DirectoryInfo(Path.Combine(root.FullName, part)).GetFiles("*.cs", SearchOption.AllDirectories))
                {
                    // Only keys written as a string literal in the call are matched, so keys
                    // passed in variables or built at run time are not checked.
                    foreach (Match match in Regex.Matches(File.ReadAllText(file.FullName), "GetResourceString\\(\"([^\"]+)\"\\)"))
                    {
                        // ResourceManager.GetString returns null for a key the resources lack.
                        if (GlobalResource.ResourceManager.GetString(match.Groups[1].Value) == null)
                            missing.Add(match.Groups[1].Value);
                    }
                }
            }
            Assert.Empty(missing);
        }
    }
}
