/*
 * Sets up a fresh temporary folder of generated PNG frames, points `VIDEOOS_STUB_DATA` at it, and
 * places the plug-in's view item as the host would. Tests call `Place` first, because `FishEye`,
 * `Title`, `Menu`, `SetMode`, `Ptz` and `Mouse` read `Control` or `Manager`, which stay null until
 * then. Two receivers registered in the constructor queue the playback time information and
 * playback commands that get posted, and `Shown` and `Until` poll for up to ten seconds. `Dispose`
 * closes the control unless `Close` already ran, unregisters both receivers, closes the definition
 * and deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FishEyeViewer.Client;
using SamsungFishEye;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Xunit;
using Message = VideoOS.Platform.Messaging.Message;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FishEyeViewer.Tests
{
    /// <summary>
    /// Joins the plug-in's classes as the example host does, on a data folder of its own that holds
    /// "Cam A", eight frames in two sequences, and "Empty", a camera with no frames.
    /// </summary>
    internal sealed class ViewItem : IDisposable
    {
        public static readonly DateTime Start = new DateTime(2026, 8, 1, 12, 0, 0, DateTimeKind.Utc);
        public readonly FishEyeViewerDefinition Definition = new FishEyeViewerDefinition();
        public readonly ConcurrentQueue<PlaybackTimeInformationData> Information = new ConcurrentQueue<PlaybackTimeInformationData>();
        public readonly ConcurrentQueue<DateTime> Gotos = new ConcurrentQueue<DateTime>();
        /// <summary>
        /// A new GUID per instance gives each harness its own folder, which `Dispose` removes.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "fisheye-" + Guid.NewGuid());
        public FishEyeViewItemManager Manager;
        public ViewItemUserControl Control;
        private readonly object receiverInformation;
        private readonly object receiverGoto;
        /// <summary>
        /// Set by `Close` so that `Dispose` does not close the control a second time.
        /// </summary>
        private bool closed = false;

        public ViewItem()
        {
            Directory.CreateDirectory(Path.Combine(this.Folder, "Empty"));
            Directory.CreateDirectory(Path.Combine(this.Folder, "Cam A"));
            for (int i = 0; i < 8; i++)
            {
                using (Bitmap frame = new Bitmap(32, 24))
                using (Graphics graphics = Graphics.FromImage(frame))
                {
                    // The red channel is 20 times the index, from 0 for frame 0 up to 140 for
                    // frame 7, so no two frames share a colour.
                    graphics.Clear(Color.FromArgb(20 * i, 200, 100));
                    // The file name is the frame's time to the millisecond, so frame 5, at 61
                    // seconds past `Start`, is named for that instant.
                    frame.Save(Path.Combine(this.Folder, "Cam A", FrameTime(i).ToString("yyyyMMdd-HHmmss-fff") + ".png"), ImageFormat.Png);
                }
            }
            Environment.SetEnvironmentVariable("VIDEOOS_STUB_DATA", this.Folder);
            this.receiverInformation = EnvironmentManager.Instance.RegisterReceiver((m, d, s) =>
            {
                // The cast assumes every message with this id carries a
                // `PlaybackTimeInformationData`.
                this.Information.Enqueue((PlaybackTimeInformationData)m.Data);
                return null;
            }, new MessageIdFilter("SmartClient.PlaybackDeviceInformation"));
            this.receiverGoto = EnvironmentManager.Instance.RegisterReceiver((m, d, s) =>
            {
                this.Gotos.Enqueue(((PlaybackCommandData)m.Data).DateTime);
                return null;
            }, new MessageIdFilter("SmartClient.PlaybackCommand"));
        }

        /// <summary>
        /// Frames 0 to 3 a second apart, then 4 to 7 a minute later.
        /// </summary>
        public static DateTime FrameTime(int index)
        {
            // Index 3 gives 3 seconds past `Start`, index 4 gives 60 and index 7 gives 63, which
            // leaves a 57-second gap between the two sequences.
            return Start.AddSeconds(index < 4 ? index : 56 + index);
        }

        public FishEyeControl FishEye
        {
            // `Single` throws unless the control holds exactly one `FishEyeControl` directly among
            // its children.
            get { return this.Control.Controls.OfType<FishEyeControl>().Single(); }
        }

        public Label Title
        {
            // Assumes the control has exactly one `Panel` and that its first child is the label.
            get { return (Label)this.Control.Controls.OfType<Panel>().Single().Controls[0]; }
        }

        /// <summary>
        /// Registers the plug-in and places its view item, as the host does.
        /// </summary>
        public ViewItem Place(Mode mode = Mode.ClientLive)
        {
            this.Definition.Init();
            // Takes the first view item plug-in that `Init` registered.
            this.Manager = (FishEyeViewItemManager)this.Definition.ViewItemPlugins[0].GenerateViewItemManager();
            this.Manager.PropertiesLoaded();
            this.Control = this.Manager.GenerateViewItemUserControl();
            // The mode is set before `Init`, so the control initialises in that mode.
            this.Control.WindowInformation.Mode = mode;
            this.Control.Init();
            return this;
        }

        public void SelectCamera(string name)
        {
            this.Manager.SelectedCamera = Configuration.Instance.GetItems().Single(i => i.Name == name);
        }

        /// <summary>
        /// The item of the context menu's submenu, or the top item when index is -1.
        /// </summary>
        public ToolStripMenuItem Menu(int menu, int index = -1)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)this.Control.ContextMenuStrip.Items[menu];
            // A negative index returns the top-level item itself instead of an entry in its
            // drop-down.
            return index < 0 ? item : (ToolStripMenuItem)item.DropDownItems[index];
        }

        public void SetMode(Mode mode)
        {
            this.Control.WindowInformation.Mode = mode;
            // The window's mode is changed first and the indication is posted after it, so a
            // receiver reading `WindowInformation` sees the new mode.
            EnvironmentManager.Instance.PostMessage(new Message(MessageId.System.ModeChangedIndication, mode));
        }

        public static void Command(string command)
        {
            EnvironmentManager.Instance.PostMessage(new Message("SmartClient.PlaybackIndication", new PlaybackCommandData { Command = command }));
        }

        public static void Timeline(DateTime time)
        {
            EnvironmentManager.Instance.PostMessage(new Message("SmartClient.PlaybackCurrentTimeIndication", time));
        }

        /// <summary>
        /// Waits until the last time information shown is the frame's.
        /// </summary>
        public PlaybackTimeInformationData Shown(int frame)
        {
            // Only the newest entry is compared, so an earlier match that a later frame has
            // replaced does not satisfy the wait.
            Until(() => this.Information.LastOrDefault()?.CurrentTime == FrameTime(frame));
            return this.Information.Last();
        }

        public FishEyePtzValue Ptz(int slot)
        {
            FishEyePtzValue value = new FishEyePtzValue();
            // `GetPtzPosition` fills the value through the ref parameter for the given slot.
            this.FishEye.GetPtzPosition(slot, ref value);
            return value;
        }

        /// <summary>
        /// Raises a mouse event on the fisheye control, as a user's mouse would.
        /// </summary>
        public void Mouse(string handler, int x, int y, int delta = 0)
        {
            Raise(this.FishEye, handler, new MouseEventArgs(MouseButtons.Left, 1, x, y, delta));
        }

        /// <summary>
        /// Calls the control's protected handler, such as OnDoubleClick.
        /// </summary>
        public static void Raise(Control target, string handler, EventArgs args)
        {
            // The method is looked up on `Control`, but `Invoke` dispatches virtually, so an
            // override in the target's class is the one that runs.
            typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(target, new object[] { args });
        }

        public static void Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 20 milliseconds until the condition holds or ten seconds pass.
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(20);
            }
            // The condition is checked once more, so a timeout ends as a failed assertion and not
            // as a silent return.
            Assert.True(condition());
        }

        public void Close()
        {
            this.closed = true;
            this.Control.Close();
        }

        public void Dispose()
        {
            if (this.Control != null && !this.closed)
            {
                Close();
            }
            EnvironmentManager.Instance.UnRegisterReceiver(this.receiverInformation);
            EnvironmentManager.Instance.UnRegisterReceiver(this.receiverGoto);
            this.Definition.Close();
            // Deletes recursively, because the folder still holds the generated frames and the
            // empty camera folder.
            Directory.Delete(this.Folder, true);
        }
    }
}
