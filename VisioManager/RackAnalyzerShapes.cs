namespace VisioManager
{
    using System;
    using Microsoft.Office.Interop.Visio;

    /// <summary>
    /// The rest of RackAnalyzer: writing a server's code into the server shapes drawn for it.
    /// </summary>
    internal partial class RackAnalyzer
    {
        /// <summary>
        /// The server shapes on the rack's page that are linked to the server row get User.ServerVirtualizable.
        /// </summary>
        private void UpdateServerVirtualizableProp(Shape rackShape, int rowID, string code)
        {
            Page page = rackShape.ContainingPage;
            Array shapeIDs;
            page.GetShapesLinkedToDataRow(ServerDR.ID, rowID, out shapeIDs);
            foreach (int shapeID in shapeIDs)
            {
                Document.UpdateShapeProperty(page.Shapes.get_ItemFromID(shapeID), (short)VisSectionIndices.visSectionUser, "ServerVirtualizable", code);
            }
        }
    }
}
