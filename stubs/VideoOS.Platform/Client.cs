// Stand-in for part of the VideoOS.Platform SDK: the bases of view item plug-ins, their managers,
// user controls and export managers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace VideoOS.Platform.Client
{
    /// <summary>
    /// A kind of view item that the client offers in its view palette.
    /// </summary>
    public abstract class ViewItemPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract System.Drawing.Image Icon { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract ViewItemManager GenerateViewItemManager();
    }

    /// <summary>
    /// Keeps one view item's properties. Saved properties are written to the data folder under the
    /// manager's name, and a manager of the same name made later starts with them.
    /// </summary>
    public abstract class ViewItemManager
    {
        private readonly string name;
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        protected ViewItemManager(string name)
        {
            this.name = name;
            this.FQID = new FQID(Guid.Empty, Guid.NewGuid());
            if (File.Exists(PropertiesFile))
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(PropertiesFile);
                foreach (XmlElement property in document.DocumentElement.ChildNodes)
                {
                    this.properties[property.GetAttribute("Key")] = property.GetAttribute("Value");
                }
            }
        }

        /// <summary>
        /// Raised when the properties are saved.
        /// </summary>
        public event EventHandler PropertyChangedEvent;

        public FQID FQID { get; private set; }

        private string PropertiesFile
        {
            get { return Path.Combine(Util.DataFolder.Path, this.name + ".properties.xml"); }
        }

        /// <summary>
        /// The property's value, or null when it is not set.
        /// </summary>
        public string GetProperty(string key)
        {
            string value;
            return this.properties.TryGetValue(key, out value) ? value : null;
        }

        public void SetProperty(string key, string value)
        {
            this.properties[key] = value;
        }

        public void SaveProperties()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = (XmlElement)document.AppendChild(document.CreateElement("Properties"));
            foreach (KeyValuePair<string, string> property in this.properties)
            {
                XmlElement element = (XmlElement)root.AppendChild(document.CreateElement("Property"));
                element.SetAttribute("Key", property.Key);
                element.SetAttribute("Value", property.Value);
            }
            document.Save(PropertiesFile);
            if (PropertyChangedEvent != null)
            {
                PropertyChangedEvent(this, EventArgs.Empty);
            }
        }

        public virtual void PropertiesLoaded()
        {
        }

        public abstract ViewItemUserControl GenerateViewItemUserControl();
    }

    /// <summary>
    /// What the client tells a view item about its window.
    /// </summary>
    public class WindowInformation
    {
        /// <summary>
        /// The window's current mode, as the client last set it.
        /// </summary>
        public Mode Mode { get; set; }
    }

    /// <summary>
    /// The control a view item shows in its window.
    /// </summary>
    public class ViewItemUserControl : UserControl
    {
        public ViewItemUserControl()
        {
            this.WindowInformation = new WindowInformation();
        }

        /// <summary>
        /// Raised by FireClickEvent, for the client.
        /// </summary>
        public event EventHandler ClickEvent;

        /// <summary>
        /// Raised by FireDoubleClickEvent, for the client.
        /// </summary>
        public event EventHandler DoubleClickEvent;

        public WindowInformation WindowInformation { get; private set; }

        public virtual bool ShowToolbar
        {
            get { return true; }
        }

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }

        public void FireClickEvent()
        {
            if (ClickEvent != null)
            {
                ClickEvent(this, EventArgs.Empty);
            }
        }

        public void FireDoubleClickEvent()
        {
            if (DoubleClickEvent != null)
            {
                DoubleClickEvent(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// What the client knows of an export when it starts.
    /// </summary>
    public class ExportParameters
    {
    }

    /// <summary>
    /// Takes part in an export of the plug-in's view items.
    /// </summary>
    public abstract class ExportManager
    {
        protected ExportManager(ExportParameters exportParameters)
        {
        }

        public abstract void ExportStarting();
        public abstract void ExportComplete();
        public abstract void ExportFailed();
        public abstract void ExportCancelled();
        public abstract string LastErrorMessage { get; }
        public abstract int Progress { get; }
    }

    /// <summary>
    /// Names of view item properties that the client knows.
    /// </summary>
    public static class ClientControl
    {
        /// <summary>
        /// The view item's camera, as the XML of its FQID.
        /// </summary>
        public const string EmbeddedCameraFQIDProperty = "EmbeddedCameraFQID";
    }
}
