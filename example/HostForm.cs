// The example host: a short stand-in for the video management client that loads the plug-in. It
// does the client's part and no more: it registers the plug-in, places its view item, switches the
// window's mode, sends the playback commands and runs the playback clock (the client's timeline).
using System;
using System.Drawing;
using System.Windows.Forms;
using FishEyeViewer;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace FishEyeHost
{
    /// <summary>
    /// Window that holds the plug-in's single view item, with a toolbar of mode and playback
    /// buttons above it and a status bar below it that shows the times the view item reports.
    /// </summary>
    public class HostForm : Form
    {
        #region Variables
        /// <summary>
        /// Each tick moves the timeline by direction times this many milliseconds, so playback runs
        /// at real speed in either direction.
        /// </summary>
        private const int clockInterval = 200;
        private readonly FishEyeViewerDefinition definition = new FishEyeViewerDefinition();
        private readonly ViewItemUserControl viewItemUserControl;
        private readonly ToolStripStatusLabel labelTime = new ToolStripStatusLabel();
        private readonly Timer clock = new Timer();
        /// <summary>
        /// Kept so that OnFormClosed can unregister the receiver.
        /// </summary>
        private readonly object receiverGoto;
        private readonly object receiverInformation;
        /// <summary>
        /// The timeline's time, in UTC.
        /// </summary>
        private DateTime time = DateTime.UtcNow;
        /// <summary>
        /// 1 while playing forward, -1 in reverse, 0 when stopped.
        /// </summary>
        private int direction = 0;
        #endregion

        public HostForm()
        {
            this.definition.Init();
            // The host shows only the first view item plug-in that the definition offers.
            ViewItemPlugin plugin = this.definition.ViewItemPlugins[0];
            this.Text = this.definition.Name + " - " + plugin.Name;
            this.ClientSize = new Size(800, 600);

            ToolStrip strip = new ToolStrip();
            strip.LayoutStyle = ToolStripLayoutStyle.Flow;
            strip.Items.Add(new ToolStripLabel(plugin.Name, plugin.Icon));
            strip.Items.Add(new ToolStripSeparator());
            strip.Items.Add("Live", null, (s, e) => SetMode(Mode.ClientLive));
            strip.Items.Add("Playback", null, (s, e) => SetMode(Mode.ClientPlayback));
            strip.Items.Add("Setup", null, (s, e) => SetMode(Mode.ClientSetup));
            strip.Items.Add(new ToolStripSeparator());
            foreach (string command in new[] { "Begin", "PreviousSequence", "Previous", "PlayReverse", "PlayStop", "PlayForward", "Next", "NextSequence", "End" })
            {
                string name = command;
                // Each button posts its own text as the command name; for example, the PlayForward
                // button sends "PlayForward".
                strip.Items.Add(name, null, (s, e) => SendPlaybackCommand(name));
            }
            StatusStrip status = new StatusStrip();
            status.Items.Add(this.labelTime);

            ViewItemManager manager = plugin.GenerateViewItemManager();
            // Lets the manager act on its properties before the user control is made from it.
            manager.PropertiesLoaded();
            this.viewItemUserControl = manager.GenerateViewItemUserControl();
            this.viewItemUserControl.Dock = DockStyle.Fill;
            // A double-click in the view item toggles the window between maximized and normal.
            this.viewItemUserControl.DoubleClickEvent += (s, e) =>
                this.WindowState = this.WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
            this.Controls.Add(this.viewItemUserControl);
            // The filling view item is added before the two strips because docking lays out the
            // last-added control first, so the view item gets only the space the strips leave.
            this.Controls.Add(strip);
            this.Controls.Add(status);

            // The view item posts these from its playback thread, so the window is updated
            // through BeginInvoke.
            this.receiverGoto = EnvironmentManager.Instance.RegisterReceiver(Handler_PlaybackCommand, new MessageIdFilter("SmartClient.PlaybackCommand"));
            this.receiverInformation = EnvironmentManager.Instance.RegisterReceiver(Handler_DeviceInformation, new MessageIdFilter("SmartClient.PlaybackDeviceInformation"));

            // Runs after both receivers are registered, so a message of either kind posted from
            // Init already reaches a handler.
            this.viewItemUserControl.Init();

            this.clock.Interval = clockInterval;
            this.clock.Tick += new EventHandler(clock_Tick);
            this.clock.Start();
        }

        #region Client's part
        private void SetMode(Mode mode)
        {
            // Any mode change stops the timeline, so returning to playback starts paused.
            this.direction = 0;
            this.viewItemUserControl.WindowInformation.Mode = mode;
            EnvironmentManager.Instance.PostMessage(new Message(MessageId.System.ModeChangedIndication, mode));
        }

        private void SendPlaybackCommand(string command)
        {
            // Only PlayForward, PlayReverse and PlayStop change the direction; the other commands
            // keep it, so pressing Next while playing forward keeps the time advancing. Each
            // command carries the timeline's current time.
            this.direction = command == "PlayForward" ? 1 : command == "PlayReverse" ? -1 : command == "PlayStop" ? 0 : this.direction;
            EnvironmentManager.Instance.PostMessage(new Message("SmartClient.PlaybackIndication", new PlaybackCommandData { Command = command, DateTime = this.time }));
        }

        private void PostTime()
        {
            EnvironmentManager.Instance.PostMessage(new Message("SmartClient.PlaybackCurrentTimeIndication", this.time));
        }

        private void clock_Tick(object sender, EventArgs e)
        {
            if (this.direction != 0)
            {
                // For example, in reverse at 12:00:00.000 one tick gives 11:59:59.800.
                this.time += TimeSpan.FromMilliseconds(this.direction * clockInterval);
                PostTime();
            }
        }

        private object Handler_PlaybackCommand(Message message, FQID destination, FQID sender)
        {
            // Data of another type or null gives null here and is ignored, as is any command other
            // than Goto.
            PlaybackCommandData data = message.Data as PlaybackCommandData;
            if (data != null && data.Command == "Goto")
            {
                // The time is set on the window's thread, the same thread where clock_Tick reads
                // and advances it.
                BeginInvoke(new MethodInvoker(() =>
                {
                    this.time = data.DateTime;
                    PostTime();
                }));
            }
            return null;
        }

        private object Handler_DeviceInformation(Message message, FQID destination, FQID sender)
        {
            PlaybackTimeInformationData data = (PlaybackTimeInformationData)message.Data;
            // The label is set on the window's thread; each time is shown to the millisecond.
            BeginInvoke(new MethodInvoker(() =>
                this.labelTime.Text = string.Format("{0:HH:mm:ss.fff} (previous {1:HH:mm:ss.fff}, next {2:HH:mm:ss.fff})", data.CurrentTime, data.PreviousTime, data.NextTime)));
            return null;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The clock stops first so that no tick posts a time during teardown; the receivers go
            // next so that no handler queues more work for this window, then the view item closes
            // before the definition.
            this.clock.Stop();
            EnvironmentManager.Instance.UnRegisterReceiver(this.receiverGoto);
            EnvironmentManager.Instance.UnRegisterReceiver(this.receiverInformation);
            this.viewItemUserControl.Close();
            this.definition.Close();
            base.OnFormClosed(e);
        }
        #endregion

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on its user-interface thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new HostForm());
        }
    }
}
