/*
 * Shows a camera's fisheye image dewarped by a FishEyeControl, fed from a live or a playback
 * bitmap source for the selected camera, and lets the user pan, tilt and zoom the dewarped regions
 * with the mouse. The view item manager supplies the camera and the stored position, view, model
 * and PTZ values, and takes them back on Close or from the default-position menu. Live frames
 * arrive through the live source's events. Playback runs on its own thread, which every 10 ms
 * adopts a newly opened source, runs any pending navigation command and fetches the frame for the
 * last time the client reported. Calls into the fisheye control from the UI, live and playback
 * threads share fishEyeControlLock, and Init must run before Close.
 */
using System;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Live;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.UI;
using SamsungFishEye;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using BitmapData = VideoOS.Platform.Data.BitmapData;
using Message = VideoOS.Platform.Messaging.Message;

namespace FishEyeViewer.Client
{
    public partial class FishEyeViewItemUserControl : ViewItemUserControl
    {
        #region Variables
        private const string strFont = "Arial";
        private const string strTitleHeader = "[FishEye] ";
        /// <summary>
        /// Size of ptzValue, giving one PTZ slot for each region index the control can report.
        /// </summary>
        private const int maxPtzIndex = 4;
        /// <summary>
        /// Recomputed on every resize and clamped to the range 7 to 12 before ChangeTitle uses it.
        /// </summary>
        private float sizeFont = 5.0f;
        /// <summary>
        /// The title's font, disposed when ChangeTitle replaces it.
        /// </summary>
        private Font fontTitle = null;
        private string strTitle = string.Empty;
        private StringFormat drawFormat = new StringFormat();

        /// <summary>
        /// Taken only by BitmapDataToBitmap.
        /// </summary>
        private object bitmapDrawingLock = new object();
        /// <summary>
        /// Serializes every call into fishEyeControl, because the UI thread, the live source's
        /// event thread and the playback thread all reach it.
        /// </summary>
        private object fishEyeControlLock = new object();

        private Panel panelTitle;
        private Label labelTitle;
        private FishEyeControl fishEyeControl;

        /// <summary>
        /// True while the control shows a text message instead of video. It is set by ModeHandler
        /// and the live status handler and cleared when a frame is drawn; mouse drags are ignored
        /// while it is true.
        /// </summary>
        private bool bDisplayMessage = false;

        // mouse
        private bool isClick = false;
        /// <summary>
        /// Region under the last mouse press or wheel event, as reported by GetPtzIndex; a negative
        /// value means no PTZ region and disables drag and zoom.
        /// </summary>
        private int ptzIndex;
        private MouseButtons clickedButton = MouseButtons.None;
        private System.Drawing.Point pointLast;
        private System.Drawing.Point pointCurr;

        // option
        private FishEyePosition position;
        private FishEyeView viewMode;
        private FishEyeCameraModel cameraModel;
        /// <summary>
        /// Holds the current pan, tilt and zoom of each region. Mouse handlers change it and push
        /// it into the control, while the position and view handlers read it back from the control.
        /// </summary>
        private FishEyePtzValue[] ptzValue = new FishEyePtzValue[maxPtzIndex];

        // ptz
        private FishEyeViewItemManager viewItemManager = null;
        /// <summary>
        /// Tokens returned by RegisterReceiver, kept so that RemoveApplicationEventListeners can
        /// unregister them.
        /// </summary>
        private object playbackTimeReceiver = null;
        private object playbackCommandReceiver = null;
        private object modeChangedReceiver = null;
        private object themeChangedReceiver = null;

        /// <summary>
        /// Guards the live and playback source fields. The playback thread holds it for a whole
        /// control-and-fetch pass, so ModeHandler and Close cannot close a source in the middle of
        /// a fetch.
        /// </summary>
        private object bitmapSourceLock = new object();

        // live
        private BitmapLiveSource bitmapLiveSource = null;
        /// <summary>
        /// True when no live session is open; OpenLiveSession only starts a session while this is
        /// true, so a second call cannot open a second session.
        /// </summary>
        private bool bStopLive = true;

        // playback
        private BitmapVideoSource bitmapVideoSource = null;
        /// <summary>
        /// A playback source created by OpenPlaybackSession but not yet initialized. The playback
        /// thread initializes it and moves it into bitmapVideoSource, so Init on the source always
        /// runs on that thread.
        /// </summary>
        private BitmapVideoSource bitmapVideoSourceNext = null;
        private bool bStopPlayback = true;

        /// <summary>
        /// Navigation steps requested by playback commands. PlaybackControlFunction runs one of
        /// them and then resets the field to None.
        /// </summary>
        private enum MyPlayCommand { None, Start, End, NextSequence, PrevSequence, NextFrame, PrevFrame }

        // common
        private bool bHidden = false;
        /// <summary>
        /// Set once by Close. It ends the playback loop, blocks new sessions and stops
        /// time-information messages.
        /// </summary>
        private bool bStop = false;
        private Thread threadPlayback;

        /// <summary>
        /// Written by the message handler and consumed by the playback thread, which clears it only
        /// after the command ran without an exception.
        /// </summary>
        private MyPlayCommand _nextCommand = MyPlayCommand.None;
        /// <summary>
        /// Time the playback thread should show next. DateTime.MinValue means nothing is pending,
        /// and the fetch step sets it back to MinValue once it takes a value.
        /// </summary>
        private DateTime _nextToFetchTime = DateTime.MinValue;
        /// <summary>
        /// Time of the frame now on screen. It lets the fetch skip a request for the same time and
        /// lets ShowBitmap skip redrawing a frame it already shows.
        /// </summary>
        private DateTime _currentShownTime = DateTime.MinValue;
        private PlaybackTimeInformationData _currentTimeInformation;
        /// <summary>
        /// Either "Stop", "Forward" or "Reverse". It picks the fetch strategy, and the Forward and
        /// Reverse values are also passed to GoTo as the direction.
        /// </summary>
        private string _mode = "Stop";

        #endregion

        #region Constructor
        /// <summary>
        /// Builds the menu, the black title panel and the docked fisheye control, then loads the
        /// saved fisheye settings and applies them to the control.
        /// </summary>
        public FishEyeViewItemUserControl(FishEyeViewItemManager viewItemManager)
        {
            this.viewItemManager = viewItemManager;

            InitializeComponent();
            // Subscribed after InitializeComponent, so resizing refreshes the title font size and
            // padding and updates bHidden.
            Resize += new EventHandler(FishEyeViewItemUserControl_Resize);
            ContextMenuStrip = this.contextMenuStrip;

            panelTitle = new Panel();
            labelTitle = new Label();
            panelTitle.SuspendLayout();
            SuspendLayout();

            // fishEyeControl
            lock (fishEyeControlLock)
            {
                // The control is docked to fill; it is added before the title panel, so the
                // top-docked title keeps its strip and the control fills the rest.
                this.fishEyeControl = new FishEyeControl();
                this.fishEyeControl.Dock = DockStyle.Fill;
                this.fishEyeControl.Location = new Point(0, 0);
                this.fishEyeControl.Name = "fishEyeControl";
                this.fishEyeControl.Size = new Size(this.Width, this.Height);
                this.fishEyeControl.MouseDown += new MouseEventHandler(fishEyeControl_MouseDown);
                this.fishEyeControl.MouseUp += new MouseEventHandler(fishEyeControl_MouseUp);
                this.fishEyeControl.MouseMove += new MouseEventHandler(fishEyeControl_MouseMove);
                this.fishEyeControl.MouseWheel += new MouseEventHandler(fishEyeControl_MouseWheel);
                this.fishEyeControl.DoubleClick += new EventHandler(fishEyeControl_DoubleClick);

                // Initialize runs before any SetCameraModel, SetPositionAndViewType or
                // SetPtzPosition call below.
                this.fishEyeControl.Initialize();
            }

            // panelTitle
            panelTitle.Dock = DockStyle.Top;
            panelTitle.BackColor = Color.Black;
            panelTitle.Location = new Point(0, 0);
            panelTitle.AutoSize = true;
            panelTitle.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panelTitle.Controls.Add(labelTitle);

            // labelTitle
            labelTitle.Dock = DockStyle.Fill;
            labelTitle.ForeColor = Color.White;
            labelTitle.AutoSize = true;

            // add controls finally
            Controls.Add(this.fishEyeControl);
            Controls.Add(panelTitle);
            panelTitle.ResumeLayout();
            this.ResumeLayout();

            // get fisheye values from configuration
            viewItemManager.GetCameraInfo();
            // Each slot gets an object first, so GetFishEyeValues and the control's
            // Get/SetPtzPosition calls always receive a non-null slot.
            for (int i = 0; i < ptzValue.Length; i++)
            {
                ptzValue[i] = new FishEyePtzValue();
            }
            // When saved values exist, each enum value is used directly as an index into its
            // submenu, so the enum order must match the menu order: position Ceiling, Ground,
            // Wall; view with seven items; camera model with two.
            if (viewItemManager.GetFishEyeValues(ref ptzValue, ref position, ref viewMode, ref cameraModel))
            {
                ((ToolStripMenuItem)this.positionToolStripMenuItem.DropDownItems[(int)position]).Checked = true;
                ((ToolStripMenuItem)this.viewToolStripMenuItem.DropDownItems[(int)viewMode]).Checked = true;
                ((ToolStripMenuItem)this.cameraModelToolStripMenuItem.DropDownItems[(int)cameraModel]).Checked = true;

                // Applies model, then position and view, then each stored PTZ slot, and dewarps
                // once with all of them in place.
                lock (fishEyeControlLock)
                {
                    this.fishEyeControl.SetCameraModel(cameraModel);
                    this.fishEyeControl.SetPositionAndViewType(position, viewMode);
                    for (int i = 0; i < ptzValue.Length; i++)
                    {
                        this.fishEyeControl.SetPtzPosition(i, ref ptzValue[i]);
                    }
                    this.fishEyeControl.Dewarp(false, true);
                }
            }
            else
            {
                // With no saved values, clicking the first item of each submenu runs the normal
                // click handlers, which set the fields, check the items and configure the control.
                this.positionToolStripMenuItem.DropDownItems[0].PerformClick();
                this.viewToolStripMenuItem.DropDownItems[0].PerformClick();
                this.cameraModelToolStripMenuItem.DropDownItems[0].PerformClick();
            }

            // setting for drawing message
            drawFormat.Alignment = StringAlignment.Center;
        }

        /// <summary>
        /// Zooms the region under the cursor. One standard wheel notch (Delta 120) adds 0.24 to
        /// Zoom, and a notch back (Delta −120) subtracts 0.24.
        /// </summary>
        void fishEyeControl_MouseWheel(object sender, MouseEventArgs e)
        {
            ptzIndex = this.fishEyeControl.GetPtzIndex(e.Location);
            if (ptzIndex >= 0)
            {
                this.ptzValue[ptzIndex].Zoom += 0.002 * e.Delta;
                lock (fishEyeControlLock)
                {
                    this.fishEyeControl.SetPtzPosition(ptzIndex, ref ptzValue[ptzIndex]);
                    this.fishEyeControl.Dewarp(true, true);
                }
            }
        }

        private void BitmapDataToBitmap(int width, int height, byte[] arrByte, ref Bitmap bitmap)
        {
            lock (bitmapDrawingLock)
            {
                if (bitmap == null || bitmap.Width != width || bitmap.Height != height)
                {
                    if (bitmap != null)
                    {
                        bitmap.Dispose();
                    }
                    bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                }

                Rectangle rect = new Rectangle(0, 0, width, height);
                System.Drawing.Imaging.BitmapData bmpData =
                    bitmap.LockBits(rect, ImageLockMode.ReadWrite, bitmap.PixelFormat);

                IntPtr ptr = bmpData.Scan0;
                int bytes = Math.Abs(bmpData.Stride) * height;
                Marshal.Copy(arrByte, 0, ptr, bytes);
                bitmap.UnlockBits(bmpData);
            }
        }
        #endregion

        #region Resizing and change title
        /// <summary>
        /// A control sized 0×0 is treated as hidden, and live frames are then dropped. The title
        /// padding is height/20 and the font is height×0.025 clamped to 7–12; for example, a height
        /// of 200 gives padding 10 and font 7, 400 gives 20 and 10, and 600 gives 30 and 12.
        /// </summary>
        private void FishEyeViewItemUserControl_Resize(object sender, EventArgs e)
        {
            if (this.Width == 0 && this.Height == 0)
            {
                bHidden = true;
            }
            else
            {
                bHidden = false;
            }

            int interval = this.Size.Height / 20;
            float sizeF = this.Size.Height * 0.025f;

            if (sizeF < 7.0f)
            {
                sizeFont = 7.0f;
            }
            else if (sizeF > 12.0f)
            {
                sizeFont = 12.0f;
            }
            else
            {
                sizeFont = sizeF;
            }
            this.panelTitle.Padding = new Padding(interval, 0, interval, 0);

            ChangeTitle();
            System.Diagnostics.Trace.WriteLine("UserControl Resized");
        }

        #endregion

        #region Thread about Bitmap
        /// <summary>
        /// Body of the playback thread. Each pass holds bitmapSourceLock and fetches only when
        /// PlaybackControlFunction returns true, then sleeps 10 ms outside the lock so other
        /// threads can take it; the loop ends once Close sets bStop.
        /// </summary>
        private void ThreadFuncPlayback()
        {
            while (!bStop)
            {
                lock (bitmapSourceLock)
                {
                    if(PlaybackControlFunction()) PlaybackFetchFunction();
                }
                System.Threading.Thread.Sleep(10);
            }
        }
        #endregion

        #region Mouse Events
        void fishEyeControl_DoubleClick(object sender, EventArgs e)
        {
            FireDoubleClickEvent();
        }

        /// <summary>
        /// Left-button drag pans and tilts the pressed region by 0.0015 per pixel. Dragging 100 px
        /// right adds 0.15 to Pan, and dragging 20 px down subtracts 0.03 from Tilt, because screen
        /// Y grows downward.
        /// </summary>
        void fishEyeControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (isClick && !bDisplayMessage)
            {
                pointCurr = e.Location;
                if (clickedButton == MouseButtons.Left)
                {
                    if (ptzIndex >= 0)
                    {
                        this.ptzValue[ptzIndex].Pan += 0.0015f * (pointCurr.X - pointLast.X);
                        this.ptzValue[ptzIndex].Tilt -= 0.0015f * (pointCurr.Y - pointLast.Y);
                        lock (fishEyeControlLock)
                        {
                            this.fishEyeControl.SetPtzPosition(ptzIndex, ref ptzValue[ptzIndex]);
                            this.fishEyeControl.Dewarp(true, false);
                        }
                    }
                    // The reference point moves on every left-drag event, even outside a region,
                    // so each delta counts only the movement since the last event.
                    pointLast = pointCurr;
                }
            }
        }

        void fishEyeControl_MouseUp(object sender, MouseEventArgs e)
        {
            isClick = false;
        }

        /// <summary>
        /// Fires the click event, takes focus and records which button and region the drag starts
        /// on.
        /// </summary>
        void fishEyeControl_MouseDown(object sender, MouseEventArgs e)
        {
            FireClickEvent();
            this.Focus();

            clickedButton = e.Button;
            ptzIndex = this.fishEyeControl.GetPtzIndex(e.Location);
            if (ptzIndex > maxPtzIndex) ptzIndex = -1;

            isClick = true;
            // Both points start at the press location, so the first move measures its delta from
            // where the button went down.
            pointLast = pointCurr = e.Location;
        }
        #endregion

        #region Changing fishEye PTZ Values

        /// <summary>
        /// Rebuilds the title from the fixed prefix plus the selected camera's name, or the prefix
        /// alone when no camera is selected.
        /// </summary>
        private void ChangeTitle()
        {
            this.strTitle = strTitleHeader;
            if (viewItemManager.SelectedCamera != null)
            {
                this.strTitle += viewItemManager.SelectedCamera.Name;
            }

            labelTitle.Text = this.strTitle;
            // The old font is disposed only after the label holds the new one, so the label never
            // refers to a disposed font.
            Font fontPrevious = this.fontTitle;
            this.fontTitle = new Font(strFont, sizeFont);
            labelTitle.Font = this.fontTitle;
            if (fontPrevious != null)
            {
                fontPrevious.Dispose();
            }
        }

        #endregion

        #region ViewItemUserControl

        public override bool ShowToolbar
        {
            get { return false; }
        }

        /// <summary>
        /// Registers the message receivers before starting the playback thread and opening the
        /// first session for the current client mode.
        /// </summary>
        public override void Init()
        {
            SetUpApplicationEventListeners();
            threadPlayback = new System.Threading.Thread(ThreadFuncPlayback);
            threadPlayback.Start();
            ModeHandler(WindowInformation.Mode);
            ChangeTitle();
        }

        /// <summary>
        /// Order matters: bStop is set first so the loop exits and no new session opens, the
        /// sessions are closed under the source lock, and Join waits for the thread before the
        /// values are saved (with false as the last argument) and the control is released.
        /// </summary>
        public override void Close()
        {
            bStop = true;
            lock (bitmapSourceLock)
            {
                CloseLiveSession();
                ClosePlaybackSession();
            }

            RemoveApplicationEventListeners();
            // Join is reached only after bStop is true, otherwise the playback loop would never
            // end and this call would block.
            threadPlayback.Join();

            // save crrent fishEye values
            viewItemManager.SetFishEyeValues(ptzValue, position, viewMode, cameraModel, false);

            lock (fishEyeControlLock)
            {
                this.fishEyeControl.Release();
            }
        }

        /// <summary>
        /// Subscribes to camera changes on the view item manager and to four platform messages;
        /// each receiver token is kept for RemoveApplicationEventListeners.
        /// </summary>
        private void SetUpApplicationEventListeners()
        {
            // Listener for changes in the ViewItemManager 
            viewItemManager.PropertyChangedEvent += new EventHandler(viewItemManager_PropertyChangedEvent);

            // Listener for Playback time
            playbackTimeReceiver = VideoOS.Platform.EnvironmentManager.Instance.RegisterReceiver(
                new MessageReceiver(Handler_PlaybackCurrentTime),
                new MessageIdFilter("SmartClient.PlaybackCurrentTimeIndication"));

            // Listener for Playback control
            playbackCommandReceiver = EnvironmentManager.Instance.RegisterReceiver(
                new MessageReceiver(Handler_Playback),
                new MessageIdFilter("SmartClient.PlaybackIndication"));

            // Listener for Mode Changed
            modeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(
                new MessageReceiver(Handler_ModeChanged),
                new MessageIdFilter(MessageId.System.ModeChangedIndication));

            // Listener for Theme Changed
            themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(
                new MessageReceiver(Handler_ThemeChanged),
                new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
        }

        /// <summary>
        /// Mirror of SetUpApplicationEventListeners. The fields are cleared afterwards so the stale
        /// tokens are not kept.
        /// </summary>
        private void RemoveApplicationEventListeners()
        {
            // Listener for changes in the ViewItemManager 
            viewItemManager.PropertyChangedEvent -= new EventHandler(viewItemManager_PropertyChangedEvent);

            // Listener for Playback time
            EnvironmentManager.Instance.UnRegisterReceiver(playbackTimeReceiver);

            // Listener for Playback control
            EnvironmentManager.Instance.UnRegisterReceiver(playbackCommandReceiver);

            // Listener for Mode
            EnvironmentManager.Instance.UnRegisterReceiver(modeChangedReceiver);

            // Listener for Theme
            EnvironmentManager.Instance.UnRegisterReceiver(themeChangedReceiver);

            playbackTimeReceiver = null;
            playbackCommandReceiver = null;
            modeChangedReceiver = null;
            themeChangedReceiver = null;
        }

        #endregion

        #region Live and playback session

        /// <summary>
        /// Reached from Init, from the mode-changed message and after a camera change. It closes
        /// any open session, shows a connecting message when a camera is selected, then opens the
        /// session that fits the new mode. Setup mode opens no session.
        /// </summary>
        private void ModeHandler(VideoOS.Platform.Mode mode)
        {
            lock (bitmapSourceLock)
            {
                if (!bStopLive)
                {
                    CloseLiveSession();
                }
                if (!bStopPlayback)
                {
                    ClosePlaybackSession();
                }

                // With no camera selected the control keeps its last content, and neither open
                // method starts a session.
                if (viewItemManager.SelectedCamera != null)
                {
                    lock (fishEyeControlLock)
                    {
                        this.fishEyeControl.ClearBitmap();
                        this.fishEyeControl.DrawMessage("Connecting to " + viewItemManager.SelectedCamera.Name);

                        bDisplayMessage = true;
                    }
                }

                switch (mode)
                {
                    case VideoOS.Platform.Mode.ClientLive:
                        OpenLiveSession();
                        break;
                    case VideoOS.Platform.Mode.ClientPlayback:
                        // Entering playback always starts in the Stop mode, whatever mode the last
                        // playback session had.
                        _mode = "Stop";
                        OpenPlaybackSession();
                        break;
                    case VideoOS.Platform.Mode.ClientSetup:
                        break;
                }
            }
        }

        /// <summary>
        /// Opens a live RGB bitmap source for the selected camera, wired to the content and status
        /// handlers, and marks live as running.
        /// </summary>
        private void OpenLiveSession()
        {
            if (!bStop && bStopLive && viewItemManager.SelectedCamera != null)
            {
                // Set up LiveSource
                this.bitmapLiveSource = new BitmapLiveSource(this.viewItemManager.SelectedCamera, BitmapFormat.RGB);
                this.bitmapLiveSource.LiveContentEvent += new EventHandler(bitmapLiveSource_LiveContentEvent);
                this.bitmapLiveSource.LiveStatusEvent += new EventHandler(bitmapLiveSource_LiveStatusEvent);

                this.bitmapLiveSource.Width = 0;
                this.bitmapLiveSource.Height = 0;
                this.bitmapLiveSource.SetKeepAspectRatio(true, true);

                bitmapLiveSource.Init();
                // Frames start to arrive on the content event only after Init and LiveModeStart =
                // true.
                this.bitmapLiveSource.LiveModeStart = true;

                bStopLive = false;
            }
        }

        /// <summary>
        /// Unhooks the handlers before stopping and closing the source, so no late frame reaches
        /// the control; with no source it does nothing.
        /// </summary>
        private void CloseLiveSession()
        {
            if (this.bitmapLiveSource != null)
            {
                bStopLive = true;
                this.bitmapLiveSource.LiveContentEvent -= new EventHandler(bitmapLiveSource_LiveContentEvent);
                this.bitmapLiveSource.LiveStatusEvent -= new EventHandler(bitmapLiveSource_LiveStatusEvent);
                this.bitmapLiveSource.LiveModeStart = false;
                bitmapLiveSource.Close();
                this.bitmapLiveSource = null;
            }
        }

        /// <summary>
        /// Only stages the source in bitmapVideoSourceNext; the playback thread calls Init and
        /// starts using it on its next pass.
        /// </summary>
        private void OpenPlaybackSession()
        {
            if (!bStop && bStopPlayback && viewItemManager.SelectedCamera != null)
            {
                this.bitmapVideoSourceNext = new BitmapVideoSource(this.viewItemManager.SelectedCamera);
                this.bitmapVideoSourceNext.Width = 0;
                this.bitmapVideoSourceNext.Height = 0;
                this.bitmapVideoSourceNext.SetKeepAspectRatio(true, true);

                // Seeds the first fetch with the current time, so in the Stop mode the first frame
                // shown is the last one recorded at or before now.
                this._nextToFetchTime = DateTime.UtcNow;

                bStopPlayback = false;
            }
        }

        private void ClosePlaybackSession()
        {
            // Marked as stopped first, so a later ModeHandler does not call this again and
            // OpenPlaybackSession accepts a new session.
            bStopPlayback = true;
            if (this.bitmapVideoSource != null)
            {
                this.bitmapVideoSource.Close();
            }
            this.bitmapVideoSource = null;
            // A source opened but not yet taken up by the playback thread is dropped too.
            if (this.bitmapVideoSourceNext != null)
            {
                this.bitmapVideoSourceNext.Close();
            }
            this.bitmapVideoSourceNext = null;
        }
        #endregion

        #region Event Handler of live
        // Listen to content, message or error
        void bitmapLiveSource_LiveContentEvent(object sender, EventArgs e)
        {
            // content is loaded into LiveSource object. 
            LiveContentEventArgs liveArg = e as LiveContentEventArgs;
            if (liveArg.LiveContent != null)
            {
                LiveSourceBitmapContent bitmapContent = liveArg.LiveContent as LiveSourceBitmapContent;
                if (bitmapContent != null)
                {
                    // Frames received while the control is hidden are not drawn but are still
                    // disposed below.
                    if (!bHidden)
                    {
                        lock (fishEyeControlLock)
                        {
                            this.fishEyeControl.SetBitmap(
                                bitmapContent.GetPlaneWidth(0), bitmapContent.GetPlaneHeight(0),
                                System.Drawing.Imaging.PixelFormat.Format24bppRgb,
                                bitmapContent.GetPlaneBytes(0), true);
                            bDisplayMessage = false;
                        }
                    }
                    // Dispose runs for every bitmap frame, drawn or not, after the control has
                    // taken the bytes.
                    bitmapContent.Dispose();
                }
            }
        }

        // Live status event
        void bitmapLiveSource_LiveStatusEvent(object sender, EventArgs e)
        {
            LiveStatusEventArgs liveStatusArg = e as LiveStatusEventArgs;
            // This runs on the live source's event thread, so it takes fishEyeControlLock like the
            // content handler.
            lock (fishEyeControlLock)
            {
                // The checks are independent. For example, flags holding only Stopped pass both
                // the Stopped check and the last check, so DrawMessage runs twice and the
                // connection message comes last.
                if ((liveStatusArg.CurrentStatusFlags & StatusFlags.ConnectionLost) == StatusFlags.ConnectionLost)
                {
                    this.fishEyeControl.DrawMessage("The server has lost connection to the camera");
                    bDisplayMessage = true;
                }
                if ((liveStatusArg.CurrentStatusFlags & StatusFlags.Stopped) == StatusFlags.Stopped)
                {
                    this.fishEyeControl.DrawMessage("STOPPED");
                    bDisplayMessage = true;
                }
                // Any non-zero status that has none of ServerDataWaiting, Starting or
                // VideoDecodeStarted set is shown as a lost connection.
                if ((liveStatusArg.CurrentStatusFlags & StatusFlags.ServerDataWaiting) != StatusFlags.ServerDataWaiting &&
                    (liveStatusArg.CurrentStatusFlags & StatusFlags.Starting) != StatusFlags.Starting &&
                    (liveStatusArg.CurrentStatusFlags & StatusFlags.VideoDecodeStarted) != StatusFlags.VideoDecodeStarted &&
                    liveStatusArg.CurrentStatusFlags != 0)
                {
                    this.fishEyeControl.DrawMessage("The server has lost connection to the camera");
                    bDisplayMessage = true;
                }
            }
        }
        #endregion

        #region Event Handler of Playback Time
        // Current time
        private object Handler_PlaybackCurrentTime(Message message, FQID dest, FQID sender)
        {
            // Only records the time; the playback thread fetches it later, and a newer time
            // received first replaces it.
            _nextToFetchTime = (DateTime)message.Data;
            return null;
        }
        #endregion

        #region Event Handler of Playback Control
        /// <summary>
        /// Navigation commands become a pending MyPlayCommand for the playback thread, the play
        /// commands only change _mode, and Goto and unknown commands are ignored.
        /// </summary>
        private object Handler_Playback(Message message, FQID dest, FQID sender)
        {
            var playbackCommandData = message.Data as PlaybackCommandData;

            if (playbackCommandData != null)
            {
                switch (playbackCommandData.Command)
                {
                    case "Begin":
                        this._nextCommand = MyPlayCommand.Start;
                        break;
                    case "End":
                        this._nextCommand = MyPlayCommand.End;
                        break;
                    case "Previous":
                        this._nextCommand = MyPlayCommand.PrevFrame;
                        break;
                    case "Next":
                        this._nextCommand = MyPlayCommand.NextFrame;
                        break;
                    case "PreviousSequence":
                        this._nextCommand = MyPlayCommand.PrevSequence;
                        break;
                    case "NextSequence":
                        this._nextCommand = MyPlayCommand.NextSequence;
                        break;
                    // "Play" is treated the same as "PlayForward".
                    case "PlayForward":
                    case "Play":
                        this._mode = "Forward";
                        break;
                    case "PlayReverse":
                        this._mode = "Reverse";
                        break;
                    case "PlayStop":
                        this._mode = "Stop";
                        break;
                    case "Goto":
                        break;
                    default:
                        break;
                }
            }
            return null;
        }
        #endregion

        #region Event Handler of Mode and Theme
        // Change Mode
        private object Handler_ModeChanged(Message message, FQID destination, FQID source)
        {
            // Runs ModeHandler on the thread that delivers the message, under the same locks the
            // UI path takes.
            ModeHandler((VideoOS.Platform.Mode)message.Data);
            return null;
        }

        // Change Theme
        private object Handler_ThemeChanged(Message message, FQID destination, FQID source)
        {
            return null;
        }
        #endregion

        #region Event Handler of Change in the camera
        /// <summary>
        /// A camera change refreshes the title and reopens the session for the current mode so the
        /// new camera's video is shown.
        /// </summary>
        private void viewItemManager_PropertyChangedEvent(object sender, EventArgs e)
        {
            ChangeTitle();
            ModeHandler(WindowInformation.Mode);
        }
        #endregion

        #region Handling of UI
        /// <summary>
        /// Looks up which submenu item was clicked; a sender outside this submenu is ignored. The
        /// check mark moves from the old position to the new one.
        /// </summary>
        private void PositionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int menu_index = this.positionToolStripMenuItem.DropDownItems.IndexOf(sender as ToolStripItem);
            if (menu_index < 0) return;
            ((ToolStripMenuItem)this.positionToolStripMenuItem.DropDownItems[(int)position]).Checked = false;
            ((ToolStripMenuItem)sender).Checked = true;

            // The item's index in the submenu is cast straight to FishEyePosition.
            position = (FishEyePosition)menu_index;

            lock (fishEyeControlLock)
            {
                this.fishEyeControl.SetPositionAndViewType(position, viewMode);
                // After a layout change the PTZ values are read back from the control, so ptzValue
                // matches what the control now uses.
                for (int i = 0; i < ptzValue.Length; i++)
                {
                    this.fishEyeControl.GetPtzPosition(i, ref ptzValue[i]);
                }
                this.fishEyeControl.Dewarp(true, true);
            }
        }

        /// <summary>
        /// Same flow as the position handler, with the item index cast to FishEyeView.
        /// </summary>
        private void ViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int menu_index = this.viewToolStripMenuItem.DropDownItems.IndexOf(sender as ToolStripItem);
            if (menu_index < 0) return;
            ((ToolStripMenuItem)this.viewToolStripMenuItem.DropDownItems[(int)viewMode]).Checked = false;
            ((ToolStripMenuItem)sender).Checked = true;

            viewMode = (FishEyeView)menu_index;

            lock (fishEyeControlLock)
            {
                this.fishEyeControl.SetPositionAndViewType(position, viewMode);
                for (int i = 0; i < ptzValue.Length; i++)
                {
                    this.fishEyeControl.GetPtzPosition(i, ref ptzValue[i]);
                }
                this.fishEyeControl.Dewarp(true, true);
            }
        }
        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("OnPaint");
        }

        public override void Refresh()
        {
            System.Diagnostics.Trace.WriteLine("Refresh");
        }

        #region Playback Control and Fetch
        // Play Back Control
        private bool PlaybackControlFunction()
        {
            try
            {
                // Adopts a newly staged source: the old source is closed, and the new one is
                // initialized here on the playback thread.
                if (this.bitmapVideoSourceNext != null)
                {
                    if (this.bitmapVideoSource != null)
                    {
                        this.bitmapVideoSource.Close();
                    }
                    this.bitmapVideoSource = this.bitmapVideoSourceNext;
                    this.bitmapVideoSource.Init();
                    this.bitmapVideoSourceNext = null;
                }
            }
            catch (Exception)
            {
                // If adoption throws, both source fields become null and the pending command and
                // fetch time are dropped, so playback stays idle until ModeHandler stages a new
                // source.
                if (this.bitmapVideoSourceNext != null)
                {
                    this.bitmapVideoSourceNext.Close();
                }
                this.bitmapVideoSourceNext = null;
                this.bitmapVideoSource = null;
                this._nextCommand = MyPlayCommand.None;
                this._nextToFetchTime = DateTime.MinValue;
                // Returning false skips the fetch on this pass. The source that failed is closed
                // and dropped, and the pending command and fetch time are dropped, not retried.
                return false;
            }

            // Runs a pending navigation command against the current source; the frame it returns
            // is shown and the command's time is announced.
            if (this._nextCommand != MyPlayCommand.None && this.bitmapVideoSource != null)
            {
                try
                {
                    BitmapData bitmapData = null;
                    switch (this._nextCommand)
                    {
                        case MyPlayCommand.Start:
                            bitmapData = bitmapVideoSource.GetBegin();
                            break;
                        case MyPlayCommand.End:
                            bitmapData = bitmapVideoSource.GetEnd();
                            break;
                        case MyPlayCommand.PrevSequence:
                            bitmapData = bitmapVideoSource.GetPreviousSequence();
                            break;
                        case MyPlayCommand.NextSequence:
                            bitmapData = bitmapVideoSource.GetNextSequence();
                            break;
                        case MyPlayCommand.PrevFrame:
                            bitmapData = bitmapVideoSource.GetPrevious();
                            break;
                        case MyPlayCommand.NextFrame:
                            bitmapData = bitmapVideoSource.GetNext() as BitmapData;
                            break;
                        default:
                            break;
                    }

                    if (bitmapData != null)
                    {
                        // The fetch time is cleared so the fetch step does not move away from the
                        // frame the command just chose.
                        this._nextToFetchTime = DateTime.MinValue;
                        this.ShowBitmap(bitmapData);

                        PlaybackCommandData playbackCommandData = new PlaybackCommandData();
                        playbackCommandData.Command = "Goto";
                        playbackCommandData.DateTime = bitmapData.DateTime;
                        // Posts a Goto with the frame's time so the client timeline moves to the
                        // frame that is now shown.
                        EnvironmentManager.Instance.PostMessage(new VideoOS.Platform.Messaging.Message("SmartClient.PlaybackCommand", playbackCommandData));

                        bitmapData.Dispose();
                    }
                }
                catch (Exception)
                {
                    // On an exception the pass skips the fetch and leaves _nextCommand set, so the
                    // same command is retried on the next pass 10 ms later.
                    return false;
                }
                // Cleared even when the source returned no frame, so a command at the end of the
                // recording is not retried.
                this._nextCommand = MyPlayCommand.None;
            }
            return true;
        }

        // Fetch an image for playback
        private void PlaybackFetchFunction()
        {
            // Copied into a local once, because the message handler can overwrite the field at any
            // time during this method.
            DateTime nextToFetchTime = this._nextToFetchTime;

            // Fetches only when a time is pending, differs from the frame already shown, and a
            // source exists.
            if (nextToFetchTime != DateTime.MinValue && nextToFetchTime != this._currentShownTime && this.bitmapVideoSource != null)
            {
                if (nextToFetchTime.Kind != DateTimeKind.Local)
                    nextToFetchTime.ToLocalTime();
                // A Local time is converted to UTC; Utc and Unspecified values pass through as
                // they are.
                DateTime dateTime = nextToFetchTime.Kind == DateTimeKind.Local ? nextToFetchTime.ToUniversalTime() : nextToFetchTime;

                // Cleared before fetching, so a failed fetch is not retried unless a new time
                // arrives.
                this._nextToFetchTime = DateTime.MinValue;
                try
                {
                    BitmapData bitmapData = null;
                    // For smooth playback, we are implementing this.
                    switch (this._mode)
                    {
                        // When stopped, the frame at or before the requested time is shown. If it
                        // reports no earlier frame, its previous time is set to 10 ms before it.
                        case "Stop":
                            this.bitmapVideoSource.GoTo(dateTime, "Reverse");
                            bitmapData = this.bitmapVideoSource.GetAtOrBefore(dateTime) as BitmapData;
                            if (bitmapData != null && !bitmapData.IsPreviousAvailable)
                            {
                                bitmapData.PreviousDateTime = bitmapData.DateTime - TimeSpan.FromMilliseconds(10);
                            }
                            break;
                        // In forward play, when the frame has no previous frame, its previous time
                        // becomes 10 ms before the request if the frame is later than that, else
                        // the frame's own time. For example, a request at t with a frame at t+40
                        // ms gives t−10 ms.
                        case "Forward":
                            this.bitmapVideoSource.GoTo(dateTime, this._mode);
                            bitmapData = this.bitmapVideoSource.GetNext() as BitmapData;
                            if (bitmapData != null && !bitmapData.IsPreviousAvailable)
                            {
                                if (dateTime - TimeSpan.FromMilliseconds(10) < bitmapData.DateTime)
                                {
                                    bitmapData.PreviousDateTime = dateTime - TimeSpan.FromMilliseconds(10);
                                }
                                else
                                {
                                    bitmapData.PreviousDateTime = bitmapData.DateTime;
                                }
                            }
                            break;
                        // In reverse play the previous frame is taken, and a missing previous time
                        // is set to 10 ms before the frame.
                        case "Reverse":
                            this.bitmapVideoSource.GoTo(dateTime, this._mode);
                            bitmapData = this.bitmapVideoSource.GetPrevious();
                            if (bitmapData != null && bitmapData.IsPreviousAvailable == false)
                            {
                                bitmapData.PreviousDateTime = bitmapData.DateTime - TimeSpan.FromMilliseconds(10);
                            }
                            break;
                        default:
                            break;
                    }

                    if (bitmapData != null)
                    {
                        this.ShowBitmap(bitmapData);
                        bitmapData.Dispose();
                    }
                }
                catch (Exception)
                {
                    // Any fetch error pauses the thread for 3 s while it still holds
                    // bitmapSourceLock, so ModeHandler and Close wait for the pause to end.
                    System.Threading.Thread.Sleep(3000);
                }
            }
        }

        // Show a playback image and deliver its time information
        private void ShowBitmap(BitmapData bitmapData)
        {
            // Needs a selected camera, since its FQID is read here. The time information is built
            // for every frame, including frames that are not redrawn.
            this._currentTimeInformation = new PlaybackTimeInformationData()
            {
                Item = viewItemManager.SelectedCamera.FQID,
                CurrentTime = bitmapData.DateTime,
                NextTime = bitmapData.NextDateTime,
                PreviousTime = bitmapData.PreviousDateTime,
            };

            // The same frame time is not drawn twice. The control gets the first plane as 24-bit
            // RGB bytes and is dewarped at once.
            if (bitmapData.DateTime != this._currentShownTime)
            {
                lock (fishEyeControlLock) // remove conflict (..between main loop and service thread..)
                {
                    this.fishEyeControl.SetBitmap(bitmapData.GetPlaneWidth(0), bitmapData.GetPlaneHeight(0), System.Drawing.Imaging.PixelFormat.Format24bppRgb, bitmapData.GetPlaneBytes(0), false);
                    this.fishEyeControl.Dewarp(false, true);
                    bDisplayMessage = false;
                }
                this._currentShownTime = bitmapData.DateTime;
            }

            // Deliver a timeinformation message
            if (!bStop)
            {
                // Posts the frame's current, next and previous times so the client can update its
                // timeline, sent with the view item manager's FQID.
                VideoOS.Platform.EnvironmentManager.Instance.PostMessage(new VideoOS.Platform.Messaging.Message("SmartClient.PlaybackDeviceInformation",
                   this._currentTimeInformation), null, viewItemManager.FQID);
            }
        }
        #endregion

        #region Additional UI handler
        /// <summary>
        /// Opens a camera picker over all configured items. On OK it stores the chosen camera and
        /// refreshes the title.
        /// </summary>
        private void SelectCameraToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var dlg = new ItemPickerForm();
            dlg.KindFilter = Kind.Camera;
            dlg.AutoAccept = true;
            dlg.Init(Configuration.Instance.GetItems());
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                viewItemManager.SelectedCamera = dlg.SelectedItem;
                ChangeTitle();
            }
        }

        /// <summary>
        /// Moves the check mark, stores the model and sets it on the control, then reapplies
        /// position, view and the stored PTZ values before dewarping, all under the control lock.
        /// </summary>
        private void CameraModelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            lock (fishEyeControlLock)
            {
                int menu_index = this.cameraModelToolStripMenuItem.DropDownItems.IndexOf(sender as ToolStripItem);
                ((ToolStripMenuItem)this.cameraModelToolStripMenuItem.DropDownItems[(int)cameraModel]).Checked = false;
                ((ToolStripMenuItem)sender).Checked = true;

                // The menu index is cast to FishEyeCameraModel, so the submenu order must match
                // the enum order.
                cameraModel = (FishEyeCameraModel)menu_index;
                switch (menu_index)
                {
                    case 0:
                        this.fishEyeControl.SetCameraModel(FishEyeCameraModel.SNF7010);
                        break;
                    case 1:
                        this.fishEyeControl.SetCameraModel(FishEyeCameraModel.SNF8010);
                        break;
                    default:
                        break;
                }
                // Unlike the position and view handlers, this pushes ptzValue into the control, so
                // the user's PTZ settings survive a model change.
                this.fishEyeControl.SetPositionAndViewType(position, viewMode);
                for (int i = 0; i < ptzValue.Length; i++)
                {
                    this.fishEyeControl.SetPtzPosition(i, ref ptzValue[i]);
                }
                this.fishEyeControl.Dewarp(false, true);
            }
        }

        /// <summary>
        /// Saves the current PTZ values, position, view and model with true as the last argument,
        /// whereas Close saves the same values with false.
        /// </summary>
        private void setAsDefaultPositionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            viewItemManager.SetFishEyeValues(this.ptzValue, this.position, this.viewMode, this.cameraModel, true);
        }
        #endregion
    }
}
