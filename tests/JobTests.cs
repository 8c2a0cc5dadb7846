/*
 * Drives each job of the fish-eye plug-in end to end: registering, placing the view item, picking
 * a camera, live and playback video, the position, view and camera model menus, mouse PTZ, saving
 * a default, closing, export, clicks and resizing. Most tests build a ViewItem, place it, act
 * through its menus, mouse events and client messages, and wait with ViewItem.Until for results
 * that arrive on other threads. "Cam A" and "Empty" are sub-folders of the data folder, and the
 * picker is expected to list exactly two cameras.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FishEyeHost;
using FishEyeViewer.Client;
using SamsungFishEye;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Live;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.UI;
using Xunit;

namespace FishEyeViewer.Tests
{
    /// <summary>
    /// One test for each job of the plug-in, through its classes as the host joins them.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Expected when the chosen camera gives no frames, as "Empty" does in Live.
        /// </summary>
        private const string connectionLost = "The server has lost connection to the camera";

        [Fact]
        public void Register()
        {
            using (ViewItem view = new ViewItem())
            {
                FishEyeViewerDefinition definition = view.Definition;
                // The plug-in list is empty before Init and again after Close, so Init creates the
                // one view item plug-in and Close drops it.
                Assert.Empty(definition.ViewItemPlugins);
                definition.Init();
                ViewItemPlugin plugin = definition.ViewItemPlugins.Single();
                Assert.Equal("Fish Eye", plugin.Name);
                Assert.Equal(new Guid("277F8612-C3B8-40AE-847F-C688AE51D643"), plugin.Id);
                Assert.NotNull(plugin.Icon);
                Assert.Equal("Quavilor", definition.Name);
                Assert.Equal("Quavilor Velnelor", definition.Manufacturer);
                Assert.Equal(new Guid("2D6DF211-8EEC-4023-A9B8-99FB9EE87AE5"), definition.Id);
                Assert.Equal(new Guid("AECDFF8F-75C2-4D27-9A47-E868CD46C7E8"), definition.SharedNodeId);
                Assert.Equal("1.0.0.0", definition.VersionString);
                Assert.NotNull(definition.Icon);
                definition.Close();
                Assert.Empty(definition.ViewItemPlugins);
            }
        }

        [Fact]
        public void PlaceTheViewItem()
        {
            using (ViewItem view = new ViewItem().Place())
            {
                Assert.Equal("[FishEye] ", view.Title.Text);
                Assert.Equal(DockStyle.Top, view.Title.Parent.Dock);
                Assert.Equal(DockStyle.Fill, view.FishEye.Dock);
                Assert.False(view.Control.ShowToolbar);
                // The first three menus are groups of choices: in each, exactly one entry is
                // checked, and at first it is the first one.
                for (int menu = 0; menu < 3; menu++)
                {
                    Assert.True(view.Menu(menu, 0).Checked);
                    Assert.Equal(1, view.Menu(menu).DropDownItems.Cast<ToolStripMenuItem>().Count(i => i.Checked));
                }
            }
        }

        [Fact]
        public void SelectCamera()
        {
            using (ViewItem view = new ViewItem().Place())
            {
                ToolStripMenuItem select = view.Menu(4);
                Assert.Equal("&Select Camera", select.Text);
                // Cancel must leave both the title and the stored camera property untouched.
                Pick(select, "buttonCancel");
                Assert.Equal("[FishEye] ", view.Title.Text);
                Assert.Null(view.Manager.GetProperty(ClientControl.EmbeddedCameraFQIDProperty));

                // OK takes the first listed camera, since the picker selects its first item on
                // Init; the choice is written to the properties file in the view item's folder,
                // and video then starts.
                Pick(select, "buttonOK");
                Assert.Equal("[FishEye] Cam A", view.Title.Text);
                Assert.Equal("Cam A", view.Manager.SelectedCamera.Name);
                Assert.Contains("EmbeddedCameraFQID", File.ReadAllText(Path.Combine(view.Folder, "FishEyeViewItemManager.properties.xml")));
                ViewItem.Until(() => view.FishEye.Frame != null);
            }
        }

        /// <summary>
        /// Clicks the menu item, then the picker's button once the picker shows its cameras.
        /// </summary>
        private static void Pick(ToolStripMenuItem select, string button)
        {
            // Ticks are handled by the message loop that runs while the click is being handled, so
            // the timer starts before PerformClick and is disposed once it returns; every 50 ms it
            // looks for the visible picker, checks it lists both cameras and presses the named
            // button.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                ItemPickerForm picker = Application.OpenForms.OfType<ItemPickerForm>().FirstOrDefault();
                if (picker != null && picker.Visible)
                {
                    timer.Stop();
                    Assert.Equal(2, ((ListBox)picker.Controls["listItems"]).Items.Count);
                    ((Button)picker.Controls[button]).PerformClick();
                }
            };
            timer.Start();
            select.PerformClick();
            timer.Dispose();
        }

        [Fact]
        public void Live()
        {
            using (ViewItem view = new ViewItem().Place())
            {
                view.SelectCamera("Cam A");
                ViewItem.Until(() => view.FishEye.Frame != null && view.FishEye.Message == null);
                // The top-left pixel must change, which shows frames keep arriving rather than one
                // still image.
                Color first = view.FishEye.Frame.GetPixel(0, 0);
                ViewItem.Until(() => view.FishEye.Frame.GetPixel(0, 0) != first);

                // Switching to the camera with no frames replaces the video with the
                // lost-connection message.
                view.SelectCamera("Empty");
                ViewItem.Until(() => view.FishEye.Message == connectionLost);
            }
        }

        [Fact]
        public void Playback()
        {
            using (ViewItem view = new ViewItem())
            {
                view.Place(Mode.ClientPlayback).SelectCamera("Cam A");
                // Frames are numbered 0 to 7 by ViewItem.FrameTime; the time information for frame
                // 7 gives frame 6 as PreviousTime and names the selected camera as its item.
                Assert.Equal(ViewItem.FrameTime(6), view.Shown(7).PreviousTime);
                Assert.Equal(view.Manager.SelectedCamera.FQID, view.Information.Last().Item);

                string[] commands = { "Begin", "Next", "NextSequence", "PreviousSequence", "End", "Previous" };
                // NextSequence jumps from 1 to 4 and PreviousSequence from 4 back to 0, while Next
                // and Previous move one frame.
                int[] frames = { 0, 1, 4, 0, 7, 6 };
                for (int i = 0; i < commands.Length; i++)
                {
                    ViewItem.Command(commands[i]);
                    PlaybackTimeInformationData shown = view.Shown(frames[i]);
                    ViewItem.Until(() => view.Gotos.LastOrDefault() == ViewItem.FrameTime(frames[i]));
                    // NextTime is the following frame, capped at the last: for frame 7, Min(8, 7)
                    // gives frame 7 again.
                    Assert.Equal(ViewItem.FrameTime(Math.Min(frames[i] + 1, 7)), shown.NextTime);
                }

                // While playing, each timeline time shows the next frame in the play direction:
                // forward from 1 shows 2, reverse from 5 shows 4; once stopped, 500 ms past frame
                // 0 shows frame 0 itself, with PreviousTime 10 ms before it.
                ViewItem.Command("PlayForward");
                ViewItem.Timeline(ViewItem.FrameTime(1));
                view.Shown(2);
                ViewItem.Command("PlayReverse");
                ViewItem.Timeline(ViewItem.FrameTime(5));
                view.Shown(4);
                ViewItem.Command("PlayStop");
                ViewItem.Timeline(ViewItem.FrameTime(0).AddMilliseconds(500));
                Assert.Equal(ViewItem.FrameTime(0).AddMilliseconds(-10), view.Shown(0).PreviousTime);
            }
        }

        [Fact]
        public void ModeSwitch()
        {
            using (ViewItem view = new ViewItem().Place())
            {
                view.SelectCamera("Cam A");
                ViewItem.Until(() => view.FishEye.Frame != null);

                view.SetMode(Mode.ClientPlayback);
                view.Shown(7);
                view.SetMode(Mode.ClientSetup);
                // Three frame intervals would let live frames arrive if any still flowed; in setup
                // mode there must be none, only the connecting message.
                Thread.Sleep(3 * (int)BitmapLiveSource.FrameInterval.TotalMilliseconds);
                Assert.Equal("Connecting to Cam A", view.FishEye.Message);
                Assert.Null(view.FishEye.Frame);

                view.SetMode(Mode.ClientLive);
                ViewItem.Until(() => view.FishEye.Message == null && view.FishEye.Frame != null);
            }
        }

        [Fact]
        public void PositionMenu()
        {
            using (ViewItem view = new ViewItem().Place())
            {
                view.Menu(1, 3).PerformClick();
                view.Mouse("OnMouseWheel", 10, 10, 120);
                // Changing the position moves the check mark and sets pane 0 to tilt 0 and zoom 1.
                view.Menu(0, 2).PerformClick();
                Assert.True(view.Menu(0, 2).Checked);
                Assert.False(view.Menu(0, 0).Checked);
                Assert.Equal(0.0, view.Ptz(0).Tilt);
                Assert.Equal(1.0, view.Ptz(0).Zoom);

                // The wheel adds to the values read back from the new layout.
                view.Mouse("OnMouseWheel", 10, 10, 120);
                // One wheel notch of 120 adds 0.24, so 1 becomes 1.24.
                Assert.Equal(1.24, view.Ptz(0).Zoom, 6);
            }
        }

        [Fact]
        public void ViewMenu()
        {
            using (ViewItem view = new ViewItem().Place())
            {
                view.Control.Size = new Size(400, 300);
                // At 400 by 300 the point (300, 250) lies in no pane of the first layout (-1), but
                // in pane 3 of layout 3.
                Assert.Equal(-1, view.FishEye.GetPtzIndex(new Point(300, 250)));

                view.Menu(1, 3).PerformClick();
                Assert.True(view.Menu(1, 3).Checked);
                Assert.False(view.Menu(1, 0).Checked);
                Assert.Equal(3, view.FishEye.GetPtzIndex(new Point(300, 250)));
                view.Mouse("OnMouseWheel", 300, 250, -120);
                // A notch of -120 takes 0.24 off, so pane 3 started at zoom 1; its pan reads 0.75.
                Assert.Equal(0.76, view.Ptz(3).Zoom, 6);
                Assert.Equal(0.75, view.Ptz(3).Pan, 6);
            }
        }

        [Fact]
        public void CameraModelMenu()
        {
            using (ViewItem view = new ViewItem().Place())
            {
                view.Menu(1, 4).PerformClick();
                view.Mouse("OnMouseWheel", 10, 10, 240);
                // Two notches of 0.24 each reach 1.48, and the camera model change keeps both the
                // view layout and that zoom.
                view.Menu(2, 1).PerformClick();
                Assert.True(view.Menu(2, 1).Checked);
                Assert.False(view.Menu(2, 0).Checked);
                Assert.True(view.Menu(1, 4).Checked);
                Assert.Equal(1.48, view.Ptz(0).Zoom, 6);
            }
        }

        [Fact]
        public void MousePtz()
        {
            using (ViewItem view = new ViewItem().Place(Mode.ClientSetup))
            {
                view.Control.Size = new Size(400, 300);
                view.Menu(1, 5).PerformClick();
                FishEyePtzValue before = view.Ptz(2);
                // Dragging 100 px right and 100 px up inside pane 2 adds 0.15 to both pan and
                // tilt, so upward motion raises tilt.
                view.Mouse("OnMouseDown", 300, 250);
                view.Mouse("OnMouseMove", 400, 150);
                view.Mouse("OnMouseUp", 400, 150);
                Assert.Equal(before.Pan + 0.15, view.Ptz(2).Pan, 6);
                Assert.Equal(before.Tilt + 0.15, view.Ptz(2).Tilt, 6);
                view.Mouse("OnMouseWheel", 300, 250, 120);
                Assert.Equal(before.Zoom + 0.24, view.Ptz(2).Zoom, 6);

                // A drag that starts in the overview pane, or while a message is shown, moves no pane.
                double[] pans = { view.Ptz(0).Pan, view.Ptz(1).Pan, view.Ptz(2).Pan };
                view.Mouse("OnMouseDown", 50, 50);
                view.Mouse("OnMouseMove", 150, 50);
                view.Mouse("OnMouseUp", 150, 50);
                // Choosing a camera in setup mode shows the connecting message, which must block
                // the next drag.
                view.SelectCamera("Cam A");
                Assert.Equal("Connecting to Cam A", view.FishEye.Message);
                view.Mouse("OnMouseDown", 300, 250);
                view.Mouse("OnMouseMove", 400, 150);
                Assert.Equal(pans, new[] { view.Ptz(0).Pan, view.Ptz(1).Pan, view.Ptz(2).Pan });
            }
        }

        [Fact]
        public void SetAsDefaultPosition()
        {
            using (ViewItem view = new ViewItem().Place())
            {
                view.Menu(1, 3).PerformClick();
                // Sets a non-first entry in all three menus and a zoom, then menu 3 stores them as
                // the default in the properties file.
                view.Menu(0, 1).PerformClick();
                view.Menu(2, 1).PerformClick();
                view.Mouse("OnMouseWheel", 10, 10, 120);
                FishEyePtzValue zoomed = view.Ptz(0);
                view.Menu(3).PerformClick();
                Assert.Contains("StwFishEyeValue", File.ReadAllText(Path.Combine(view.Folder, "FishEyeViewItemManager.properties.xml")));

                using (ViewItem again = new ViewItem())
                {
                    // The saved file is copied in before Place so the second view item loads it;
                    // it must come up with the same checks and pane values.
                    File.Copy(Path.Combine(view.Folder, "FishEyeViewItemManager.properties.xml"), Path.Combine(again.Folder, "FishEyeViewItemManager.properties.xml"));
                    again.Place();
                    Assert.True(again.Menu(0, 1).Checked && again.Menu(1, 3).Checked && again.Menu(2, 1).Checked);
                    Assert.False(again.Menu(0, 0).Checked || again.Menu(1, 0).Checked || again.Menu(2, 0).Checked);
                    Assert.Equal(zoomed.Zoom, again.Ptz(0).Zoom, 6);
                    Assert.Equal(view.Ptz(3).Pan, again.Ptz(3).Pan, 6);
                }
            }
        }

        [Fact]
        public void Close()
        {
            using (ViewItem view = new ViewItem().Place())
            {
                view.SelectCamera("Cam A");
                ViewItem.Until(() => view.FishEye.Frame != null);
                view.Menu(1, 2).PerformClick();
                // After Close the frame is cleared and the manager's property holds the current
                // layout (view 2), but the properties file has no StwFishEyeValue.
                view.Close();

                Assert.Null(view.FishEye.Frame);
                Assert.Contains("<ViewMode>2</ViewMode>", view.Manager.GetProperty("StwFishEyeValue"));
                Assert.DoesNotContain("StwFishEyeValue", File.ReadAllText(Path.Combine(view.Folder, "FishEyeViewItemManager.properties.xml")));

                // A closed view item no longer follows the client.
                view.SetMode(Mode.ClientLive);
                Assert.Null(view.FishEye.Message);
            }
        }

        [Fact]
        public void Export()
        {
            FishEyeViewerDefinition definition = new FishEyeViewerDefinition();
            // Export needs no placed view item; its start and complete steps must leave progress
            // at 100 and an empty error text.
            Assert.True(definition.IncludeInExport);
            ExportManager export = definition.GenerateExportManager(new ExportParameters());
            Assert.Equal("FishEyeExportManager", export.GetType().Name);
            export.ExportStarting();
            export.ExportComplete();
            Assert.Equal(100, export.Progress);
            Assert.Equal("", export.LastErrorMessage);
        }

        [Fact]
        public void ClickAndDoubleClick()
        {
            using (ViewItem view = new ViewItem())
            using (HostForm host = new HostForm())
            {
                ViewItemUserControl control = host.Controls.OfType<ViewItemUserControl>().Single();
                FishEyeControl fishEye = control.Controls.OfType<FishEyeControl>().Single();
                int clicks = 0;
                control.ClickEvent += (s, e) => clicks++;
                try
                {
                    // A left mouse-down on the fish-eye control must raise the view item's
                    // ClickEvent once, and a double-click must maximize the host window.
                    ViewItem.Raise(fishEye, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    Assert.Equal(1, clicks);
                    ViewItem.Raise(fishEye, "OnDoubleClick", EventArgs.Empty);
                    Assert.Equal(FormWindowState.Maximized, host.WindowState);
                }
                finally
                {
                    // Closing the window closes the view item and the plug-in.
                    host.Show();
                    host.Close();
                }
            }
        }

        [Fact]
        public void Resize()
        {
            using (ViewItem view = new ViewItem().Place())
            {
                // Title font and padding follow the height: 400, 100 and 1000 give font sizes 10,
                // 7 and 12 and left padding height / 20, that is 20, 5 and 50.
                int[] heights = { 400, 100, 1000 };
                float[] sizes = { 10, 7, 12 };
                for (int i = 0; i < heights.Length; i++)
                {
                    view.Control.Size = new Size(300, heights[i]);
                    Assert.Equal(sizes[i], view.Title.Font.Size, 3);
                    Assert.Equal(heights[i] / 20, view.Title.Parent.Padding.Left);
                }

                // At zero size no frame is drawn even after three frame intervals; giving the
                // control a size again brings frames.
                view.Control.Size = Size.Empty;
                view.SelectCamera("Cam A");
                Thread.Sleep(3 * (int)BitmapLiveSource.FrameInterval.TotalMilliseconds);
                Assert.Null(view.FishEye.Frame);
                view.Control.Size = new Size(300, 200);
                ViewItem.Until(() => view.FishEye.Frame != null);
            }
        }
    }
}
