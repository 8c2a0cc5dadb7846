/*
 * Keeps a view item's selected camera and fisheye settings in the item's string properties. The
 * camera is stored as its FQID serialized to XML. The fisheye state (position, view mode, camera
 * model and one pan/tilt/zoom entry per slot) is stored as one small XML document under a single
 * key. SetFishEyeValues copies values into the fields and writes that XML, saving only on request.
 * GetFishEyeValues parses any stored XML back into the same fields and then copies them out to the
 * caller, so the fields act as a cache shared by both methods.
 */
using System.Windows.Forms;
using System.Xml;

//VideoOS Platform SDK
using VideoOS.Platform;
using VideoOS.Platform.UI;
using VideoOS.Platform.Util;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Client;
using VideoOS.Platform.Live;

using SamsungFishEye;
namespace FishEyeViewer.Client
{
    public class FishEyeViewItemManager : ViewItemManager
    {
        /// <summary>
        /// Property key under which the fisheye XML document is stored.
        /// </summary>
        private const string StwFishEyeProperty = "StwFishEyeValue";


        private Item selectedCamera = null;

        /// <summary>
        /// A null ptzValue means no fisheye entries are known yet, which makes GetFishEyeValues
        /// return false.
        /// </summary>
        private FishEyePtzValue[] ptzValue = null;
        private FishEyePosition position;
        private FishEyeView viewMode;
        private FishEyeCameraModel cameraModel;

        public FishEyeViewItemManager()
            : base("FishEyeViewItemManager")
        {
        }

        /// <summary>
        /// Method called when the properties for the view item have been loaded.
        /// </summary>
        public override void PropertiesLoaded()
        {
        }

        public override ViewItemUserControl GenerateViewItemUserControl()
        {
            // A new control is created on each call and bound to this manager.
            return new FishEyeViewItemUserControl(this);
        }

        public Item SelectedCamera
        {
            // The FQID is stored as XML text so GetCameraInfo can rebuild it, and properties are
            // saved at once, unlike SetFishEyeValues, which saves only when bSave is true.
            set
            {
                selectedCamera = value;
                SetProperty(ClientControl.EmbeddedCameraFQIDProperty, selectedCamera.FQID.ToXmlNode().OuterXml);
                SaveProperties();
            }
            get
            {
                return selectedCamera;
            }
        }

        /// <summary>
        /// Returns false when no camera FQID is stored (property null or empty) and true otherwise,
        /// without checking what the configuration lookup returned.
        /// </summary>
        public bool GetCameraInfo()
        {
            string selectedCameraFqidString = GetProperty(ClientControl.EmbeddedCameraFQIDProperty);

            if (selectedCameraFqidString != null && selectedCameraFqidString != "")
            {
                FQID selectedCameraFQID = new FQID(selectedCameraFqidString);
                selectedCamera = Configuration.Instance.GetItem(selectedCameraFQID);

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// When the property holds XML, it overwrites the cached fields first; otherwise cached
        /// values from an earlier SetFishEyeValues call are used. Returns false, leaving the ref
        /// parameters unchanged, when no PTZ entries are known.
        /// </summary>
        public bool GetFishEyeValues(ref FishEyePtzValue[] ptzValue, ref FishEyePosition position, ref FishEyeView viewMode, ref FishEyeCameraModel cameraModel)
        {
            string szFishEyeProperty = GetProperty(StwFishEyeProperty);

            if (szFishEyeProperty != null && szFishEyeProperty != "")
            {
                XmlDocument xn = new XmlDocument();
                // Disables external resource resolution so loading the stored XML does not fetch
                // outside entities such as DTDs.
                xn.XmlResolver = null;
                xn.LoadXml(szFishEyeProperty);

                XmlNode positionNode = xn.DocumentElement.SelectSingleNode("/STW/FishEye/Position");
                XmlNode viewModeNode = xn.DocumentElement.SelectSingleNode("/STW/FishEye/ViewMode");
                XmlNode cameraModelNode = xn.DocumentElement.SelectSingleNode("/STW/FishEye/CameraModel");
                XmlNodeList ptzNode = xn.DocumentElement.SelectNodes("/STW/FishEye/PTZ");

                // TryParse leaves res at 0 on failure, so missing or bad text falls back to the
                // enum's zero value; for example, Position text "abc" yields (FishEyePosition)0.
                if (positionNode != null)
                {
                    int res = 0;
                    int.TryParse(positionNode.InnerText, out res);
                    this.position = (FishEyePosition)res;
                }
                if (viewModeNode != null)
                {
                    int res = 0;
                    int.TryParse(viewModeNode.InnerText, out res);
                    this.viewMode = (FishEyeView)res;
                }
                if (cameraModelNode != null)
                {
                    int res = 0;
                    int.TryParse(cameraModelNode.InnerText, out res);
                    this.cameraModel = (FishEyeCameraModel)res;
                }

                if (ptzNode.Count > 0)
                {
                    // The array is sized by the number of PTZ elements, and each entry is placed
                    // by its SEQ attribute, so three nodes with SEQ 0, 1 and 2 fill slots 0, 1 and
                    // 2 in order.
                    this.ptzValue = new FishEyePtzValue[ptzNode.Count];
                    foreach (XmlNode ptzInfo in ptzNode)
                    {
                        int seq = 0;
                        int.TryParse(ptzInfo.Attributes["SEQ"].Value, out seq);

                        this.ptzValue[seq] = new FishEyePtzValue();
                        double.TryParse(ptzInfo.Attributes["PAN"].Value, out this.ptzValue[seq].Pan);
                        double.TryParse(ptzInfo.Attributes["TILT"].Value, out this.ptzValue[seq].Tilt);
                        double.TryParse(ptzInfo.Attributes["ZOOM"].Value, out this.ptzValue[seq].Zoom);
                    }
                }                
            }
            
            if (this.ptzValue == null)
            {
                return false;
            }

            // The parameters share the fields' names, so this. marks the cached source and the
            // bare name marks the caller's variable.
            position = this.position;
            viewMode = this.viewMode;
            cameraModel = this.cameraModel;

            // Fresh objects are written into the caller's existing array, so the caller must pass
            // an array with at least as many slots as there are cached entries.
            for (int i = 0; i < this.ptzValue.Length; i++)
            {
                ptzValue[i] = new FishEyePtzValue();
                ptzValue[i].Pan = this.ptzValue[i].Pan;
                ptzValue[i].Tilt = this.ptzValue[i].Tilt;
                ptzValue[i].Zoom = this.ptzValue[i].Zoom;
            }

            return true;
        }

        /// <summary>
        /// Replaces the cached settings with copies of the arguments and writes them to the
        /// property as XML. Always returns true.
        /// </summary>
        public bool SetFishEyeValues(FishEyePtzValue[] ptzValue, FishEyePosition position, FishEyeView viewMode, FishEyeCameraModel cameraModel, bool bSave = false)
        {
            this.ptzValue = new FishEyePtzValue[ptzValue.Length];
            this.position = position;
            this.viewMode = viewMode;
            this.cameraModel = cameraModel;

            // Copying each entry keeps later changes to the caller's objects from altering the
            // cache.
            for (int i = 0; i < this.ptzValue.Length; i++)
            {
                this.ptzValue[i] = new FishEyePtzValue();
                this.ptzValue[i].Pan = ptzValue[i].Pan;
                this.ptzValue[i].Tilt = ptzValue[i].Tilt;
                this.ptzValue[i].Zoom = ptzValue[i].Zoom;
            }

            // Builds STW/FishEye with Position, ViewMode and CameraModel elements and one PTZ
            // element per entry, which are the paths GetFishEyeValues reads. Enums are written as
            // integers to match the integer parse on read.
            XmlDocument xn = new XmlDocument();
            XmlNode stwNode = xn.AppendChild(xn.CreateElement("STW"));
            XmlNode fisheye = stwNode.AppendChild(xn.CreateElement("FishEye"));

            XmlNode positionNode = fisheye.AppendChild(xn.CreateElement("Position"));
            positionNode.InnerText = ((int)position).ToString();

            XmlNode viewModeNode = fisheye.AppendChild(xn.CreateElement("ViewMode"));
            viewModeNode.InnerText = ((int)viewMode).ToString();

            XmlNode cameraModelNode = fisheye.AppendChild(xn.CreateElement("CameraModel"));
            cameraModelNode.InnerText = ((int)cameraModel).ToString();

            for (int i = 0; i < ptzValue.Length; i++)
            {
                XmlElement node = (XmlElement)fisheye.AppendChild(xn.CreateElement("PTZ"));
                // SEQ records the array index, so reading puts each entry back into the same slot.
                node.SetAttribute("SEQ", i.ToString());
                node.SetAttribute("PAN", ptzValue[i].Pan.ToString());
                node.SetAttribute("TILT", ptzValue[i].Tilt.ToString());
                node.SetAttribute("ZOOM", ptzValue[i].Zoom.ToString());
            }

            SetProperty(StwFishEyeProperty, xn.OuterXml);

            // Without bSave, the new XML is only set on the item and is not persisted yet.
            if (bSave)
                SaveProperties();

            return true;
        }
    }
}
