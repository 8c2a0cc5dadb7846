using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace FishEyeViewer
{
    /// <summary>
    /// FishEyeViewer plugin entry point.
    /// When a new plugin is created, this is the only place you have to add it to.
    /// </summary>
    public class FishEyeViewerDefinition : PluginDefinition
    {
        /// <summary>
        /// These strings reach users through Name, Manufacturer and the view item's Name, so
        /// changing them changes what the client displays.
        /// </summary>
        internal static string stringPluginNodeName = "Quavilor";
        internal static string stringPluginManufacture = "Quavilor Velnelor";
        internal static string stringPluginViewItemName = "Fish Eye";
        /// <summary>
        /// The view item's Id returns this value, so it must stay unique and unchanged or views
        /// saved with this item will no longer resolve to it.
        /// </summary>
        internal static Guid guidFishEyeViewerViewItemPlugin = new Guid("277F8612-C3B8-40AE-847F-C688AE51D643");

        /// <summary>
        /// The ID of the tool node is the ID of the AdminPlugin.
        /// </summary>
        internal static Guid guidPluginTopNode = new Guid("AECDFF8F-75C2-4D27-9A47-E868CD46C7E8");
        /// <summary>
        /// The ID of the FishEyeViewer plugin
        /// </summary>
        internal static Guid guidFishEyeViewerPluginId   = new Guid("2D6DF211-8EEC-4023-A9B8-99FB9EE87AE5");

        /// <summary>
        /// Filled only by Init and emptied by Close, so ViewItemPlugins is empty before Init and
        /// after Close.
        /// </summary>
        private List<ViewItemPlugin> listViewItemPlugin = new List<ViewItemPlugin>();

        public override System.Drawing.Image Icon
        {
            get
            {
                // Throws if the "icon" resource is missing or not an Icon, and each read creates a
                // new Bitmap.
                return ((System.Drawing.Icon)Resource.ResourceManager.GetObject("icon")).ToBitmap();
            }
        }

        public override Guid Id
        {
           get
           {
               return guidFishEyeViewerPluginId;
           }
        }
        
        /// <summary>
        /// Plugins returning the same shared node ID are grouped under one node, which is why this
        /// is the admin plugin's ID and not this plugin's own Id.
        /// </summary>
        public override Guid SharedNodeId
        {
            get
            {
                return guidPluginTopNode;
            }
        }
        
        /// <summary>
        /// The name displayed in the tree.
        /// </summary>
        public override string Name
        {
            get { return stringPluginNodeName; }
        }
        
        /// <summary>
        /// Called to initialize your plugin.
        /// </summary>
        public override void Init()
        {
            // Init adds without checking, so a second Init without Close would register the view
            // item twice.
            listViewItemPlugin.Add(new Client.FishEyeViewItemPlugin());
        }
        
        /// <summary>
        /// Called when your plugin is unloaded - typically when the app is closed.
        /// Theoretically you may not have to clean up here but it would be good practice.
        /// </summary>
        public override void Close()
        {
            listViewItemPlugin.Clear();
        }

        /// <summary>
        /// Company name.
        /// </summary>
        public override string Manufacturer
        {
            get { return stringPluginManufacture; }
        }


        /// <summary>
        /// Assembly version - should be retrieved from the AssemblyVersion property.
        /// </summary>
        public override string VersionString 
        {
            // Follows the assembly version, so this string changes only when AssemblyVersion
            // changes.
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// ViewItemPlugins registered in FishEyeViewer
        /// </summary>
        public override List<ViewItemPlugin> ViewItemPlugins
        {
            get
            {
                // The live list is returned, so anything the caller adds or removes changes this
                // plugin's registration.
                return listViewItemPlugin;
            }
        }

        /// <summary>
        /// Created when your plugin will be included in any exports
        /// </summary>
        public override bool IncludeInExport
        {
            get
            {
                // Returning true makes the client call GenerateExportManager for exports.
                return true;
            }
        }

        /// <summary>
        /// Creates the ExportManager used when creating exports of your plugin type
        /// </summary>
        /// <param name="exportParameters">Information about Export when it starts generate export</param>
        /// <returns>Instance of FishEyeExportManager</returns>
        public override ExportManager GenerateExportManager(ExportParameters exportParameters)
        {
            // A new manager is built for each export, carrying that export's parameters.
            return new Client.FishEyeExportManager(exportParameters);
        }
        

    }
}
