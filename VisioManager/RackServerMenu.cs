namespace VisioManager
{
    using System;
    using Microsoft.Office.Core;
    using UtilityManager;

    /// <summary>
    /// The add-in's menu on Visio's menu bar and its toolbar. The menu is shared by the drawings: its items queue the
    /// add-in's marker events for the active drawing, which the drawing's Document then handles.
    /// </summary>
    internal class RackServerMenu
    {
        private const string MenuTag = "RackServerMenu";
        private static CommandBarButton statusWindowItem;
        private RackToolBar rackToolBar;

        /// <summary>
        /// Adds the menu "Rack Server" to the menu bar unless another drawing already did.
        /// </summary>
        internal void BuildMenu(Document rackDocument)
        {
            CommandBar menuBar = ((CommandBars)Global.VisioApp.CommandBars)["Menu Bar"];
            foreach (CommandBarControl control in menuBar.Controls)
            {
                if (control.Tag == MenuTag)
                {
                    return;
                }
            }
            CommandBarPopup menu = (CommandBarPopup)menuBar.Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
            menu.Caption = Global.GetResourceString("RackServerMenu_Caption");
            menu.Tag = MenuTag;
            AddMenuItem(menu, "Command_ImportData", "ImportData");
            AddMenuItem(menu, "Command_Analyze", "Analyze");
            AddMenuItem(menu, "Command_Virtualize", "Virtualize");
            statusWindowItem = AddMenuItem(menu, "Command_StatusWindow", "StatusWindow");
        }

        /// <summary>
        /// Builds the add-in's toolbar for this drawing.
        /// </summary>
        internal void CreateToolbar(Document rackDocument)
        {
            rackToolBar = new RackToolBar();
            rackToolBar.RackDocument = rackDocument;
            rackToolBar.CreateToolbar();
        }

        /// <summary>
        /// Keeps the Status Window item's check state in step with the status window.
        /// </summary>
        internal void AddinMenu_UIBuilder_RefreshUIObject(string action)
        {
            if (statusWindowItem == null)
            {
                return;
            }
            switch (action)
            {
                case "SetStatusWindow":
                    statusWindowItem.State = MsoButtonState.msoButtonDown;
                    break;
                case "ResetStatusWindow":
                    statusWindowItem.State = MsoButtonState.msoButtonUp;
                    break;
                case "ToggleStatus":
                    statusWindowItem.State = statusWindowItem.State == MsoButtonState.msoButtonDown ? MsoButtonState.msoButtonUp : MsoButtonState.msoButtonDown;
                    break;
            }
        }

        /// <summary>
        /// Shows a hidden window and hides a shown one.
        /// </summary>
        internal static void ToggleWindowState(AddonWindowWrapper window)
        {
            window.Visible = !window.Visible;
        }

        private static CommandBarButton AddMenuItem(CommandBarPopup menu, string captionKey, string marker)
        {
            CommandBarButton item = (CommandBarButton)menu.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            item.Caption = Global.GetResourceString(captionKey);
            item.Tag = marker;
            item.Click += new _CommandBarButtonEvents_ClickEventHandler(MenuItem_Click);
            return item;
        }

        private static void MenuItem_Click(CommandBarButton ctrl, ref bool cancelDefault)
        {
            Global.VisioApp.QueueMarkerEvent("/RackServerAddin /" + ctrl.Tag + " /doc=" + Global.VisioApp.ActiveDocument.Index);
        }
    }
}
