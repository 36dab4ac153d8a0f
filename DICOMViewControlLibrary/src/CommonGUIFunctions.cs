using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DICOMCommon;

namespace DICOMViewControlLibrary
{
    public static class CommonGUIFunctions
    {
        /// <summary>
        /// Fills the "Send to" menu item with one sub-item per server (its Tag is the ServerInfo), each calling OnClick.
        /// </summary>
        public static void AddServersToContextMenu(ToolStripMenuItem MenuItem, List<ServerInfo> Servers, EventHandler OnClick)
        {
            MenuItem.DropDownItems.Clear();
            if (Servers == null)
                return;
            foreach (ServerInfo server in Servers)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(server.Description != null && server.Description != "" ? server.Description : server.TargetAE);
                item.Tag = server;
                item.Click += OnClick;
                MenuItem.DropDownItems.Add(item);
            }
        }
    }
}
