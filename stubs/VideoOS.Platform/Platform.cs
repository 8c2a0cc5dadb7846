// Stand-in for part of the VideoOS.Platform SDK: plug-in definition, items, configuration and the
// message hub of the client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    /// <summary>
    /// The base of a plug-in that the client loads.
    /// </summary>
    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract System.Drawing.Image Icon { get; }
        public abstract void Init();
        public abstract void Close();

        public virtual Guid SharedNodeId
        {
            get { return Guid.Empty; }
        }

        public virtual string Manufacturer
        {
            get { return string.Empty; }
        }

        public virtual string VersionString
        {
            get { return string.Empty; }
        }

        public virtual List<ViewItemPlugin> ViewItemPlugins
        {
            get { return new List<ViewItemPlugin>(); }
        }

        public virtual bool IncludeInExport
        {
            get { return false; }
        }

        public virtual ExportManager GenerateExportManager(ExportParameters exportParameters)
        {
            return null;
        }
    }

    /// <summary>
    /// The modes of the client's window.
    /// </summary>
    public enum Mode
    {
        ClientLive,
        ClientPlayback,
        ClientSetup
    }

    /// <summary>
    /// The kinds of item.
    /// </summary>
    public static class Kind
    {
        public static readonly Guid Camera = new Guid("5135BA21-F1DC-4321-806A-6CE2017343C0");
    }

    /// <summary>
    /// Identifies an item; its XML form reads back into the same identity.
    /// </summary>
    public class FQID
    {
        public FQID(Guid kind, Guid objectId)
        {
            this.Kind = kind;
            this.ObjectId = objectId;
        }

        /// <summary>
        /// Reads the XML written by ToXmlNode.
        /// </summary>
        public FQID(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xml);
            this.Kind = new Guid(document.DocumentElement["Kind"].InnerText);
            this.ObjectId = new Guid(document.DocumentElement["ObjectId"].InnerText);
        }

        public Guid Kind { get; private set; }
        public Guid ObjectId { get; private set; }

        public XmlNode ToXmlNode()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("FQID");
            root.AppendChild(document.CreateElement("Kind")).InnerText = this.Kind.ToString();
            root.AppendChild(document.CreateElement("ObjectId")).InnerText = this.ObjectId.ToString();
            return document.AppendChild(root);
        }
    }

    /// <summary>
    /// A configured item, such as a camera.
    /// </summary>
    public class Item
    {
        public Item(FQID fqid, string name)
        {
            this.FQID = fqid;
            this.Name = name;
        }

        public FQID FQID { get; private set; }
        public string Name { get; private set; }
    }

    /// <summary>
    /// The configuration of the stand-in recording server: one camera for each sub-folder of the
    /// data folder, named after it, with an id made from that name so it stays the same between runs.
    /// </summary>
    public class Configuration
    {
        private static readonly Configuration instance = new Configuration();

        public static Configuration Instance
        {
            get { return instance; }
        }

        public List<Item> GetItems()
        {
            List<Item> items = new List<Item>();
            if (Directory.Exists(Util.DataFolder.Path))
            {
                foreach (string folder in Directory.GetDirectories(Util.DataFolder.Path).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string name = Path.GetFileName(folder);
                    using (MD5 md5 = MD5.Create())
                    {
                        Guid id = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
                        items.Add(new Item(new FQID(Platform.Kind.Camera, id), name));
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// The item with that id, or null when there is none.
        /// </summary>
        public Item GetItem(FQID fqid)
        {
            return GetItems().FirstOrDefault(i => i.FQID.ObjectId == fqid.ObjectId);
        }
    }

    /// <summary>
    /// Hands each posted message to every receiver whose filter names its id, on the poster's thread.
    /// </summary>
    public class EnvironmentManager
    {
        private static readonly EnvironmentManager instance = new EnvironmentManager();
        private readonly List<Registration> receivers = new List<Registration>();

        public static EnvironmentManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Returns the token that UnRegisterReceiver takes.
        /// </summary>
        public object RegisterReceiver(MessageReceiver receiver, MessageIdFilter filter)
        {
            Registration registration = new Registration { Receiver = receiver, Filter = filter };
            lock (this.receivers)
            {
                this.receivers.Add(registration);
            }
            return registration;
        }

        public void UnRegisterReceiver(object token)
        {
            lock (this.receivers)
            {
                this.receivers.Remove(token as Registration);
            }
        }

        public void PostMessage(Message message)
        {
            PostMessage(message, null, null);
        }

        public void PostMessage(Message message, FQID destination, FQID sender)
        {
            List<Registration> targets;
            lock (this.receivers)
            {
                targets = this.receivers.Where(r => r.Filter.MessageId == message.MessageId).ToList();
            }
            foreach (Registration target in targets)
            {
                target.Receiver(message, destination, sender);
            }
        }

        private class Registration
        {
            public MessageReceiver Receiver;
            public MessageIdFilter Filter;
        }
    }
}
