using System;
using System.Drawing;

using VideoOS.Platform;
using VideoOS.Platform.Client;
using System.Resources;

namespace FishEyeViewer.Client
{
    /// <summary>
    /// The FishEyeViewerItemPlugin define interaction with Viewitem.
    /// In this case we define the manager of viewitem plugin.
    /// </summary>
    class FishEyeViewItemPlugin : ViewItemPlugin
    {
        /// <summary>
        /// The release of resource.
        /// </summary>
        public override void Close()
        {
            
        }

        /// <summary>
        /// Set the manager of viewitem plugin.
        /// </summary>
        /// <returns>Instance of a manager of viewitem plugin</returns>
        public override ViewItemManager GenerateViewItemManager()
        {
            // Returns a fresh manager on each call, so no view item state is shared between view
            // items.
            return new FishEyeViewItemManager();
        }

        /// <summary>
        /// Set the icon of viewitem plugin
        /// It is displayed at the SmartClient view palette.
        /// </summary>
        public override System.Drawing.Image Icon
        {
            get
            {
                // Throws if the "icon" resource is missing or not an Icon, and each read creates a
                // new Bitmap.
                return ((System.Drawing.Icon)Resource.ResourceManager.GetObject("icon")).ToBitmap();
            }
        }

        /// <summary>
        /// Set the unique id assigned to each viewitem plugin.
        /// </summary>
        public override Guid Id
        {
            get
            {
                // Uses the definition's view item GUID, so both classes must keep referring to the
                // same value.
                return FishEyeViewerDefinition.guidFishEyeViewerViewItemPlugin;
            }
        }

        /// <summary>
        /// The Initialization of resource.
        /// </summary>
        public override void Init()
        {
            
        }

        /// <summary>
        /// Set the name of viewitem plugin.
        /// It is displayed at the SmartClient view palette.
        /// </summary>
        public override string Name
        {
            get
            {
                return FishEyeViewerDefinition.stringPluginViewItemName;
            }
        }
    }

    /// <summary>
    /// Status texts shown to users, kept here so they can be changed in one place.
    /// </summary>
    static class DisplayMessage
    {
        public const string CONNECTION_LOST = "The server has lost connection to the camera";
        public const string CLIENT_LIVE_STOPED = "STOPPED";
        public const string SERVER_FAILED = "Connection to server failed. Retrying...";
        /// <summary>
        /// Ends with a space because the caller appends the target name.
        /// </summary>
        public const string CONNECTING = "Connecting to ";
        public const string TEST1 = "TEST1";
        public const string TEST2 = "TEST2";
    }
}
