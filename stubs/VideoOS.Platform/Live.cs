// Stand-in for part of the VideoOS.Platform SDK: live video of a camera of the stand-in recording
// server, which plays the camera's recorded frames in turn at a steady rate.
using System;
using System.Collections.Generic;
using System.Threading;
using VideoOS.Platform.Data;

namespace VideoOS.Platform.Live
{
    public enum BitmapFormat
    {
        RGB
    }

    /// <summary>
    /// The state of a live source.
    /// </summary>
    [Flags]
    public enum StatusFlags
    {
        Starting = 1,
        VideoDecodeStarted = 2,
        ServerDataWaiting = 4,
        ConnectionLost = 8,
        Stopped = 16
    }

    /// <summary>
    /// One live frame in the Format24bppRgb layout, rows padded to 4 bytes.
    /// </summary>
    public class LiveSourceBitmapContent : BitmapPlanes
    {
        internal LiveSourceBitmapContent(int width, int height, byte[] bytes)
            : base(width, height, bytes)
        {
        }
    }

    public class LiveContentEventArgs : EventArgs
    {
        public object LiveContent { get; internal set; }
    }

    public class LiveStatusEventArgs : EventArgs
    {
        public StatusFlags CurrentStatusFlags { get; internal set; }
    }

    /// <summary>
    /// While started, hands the camera's frames in turn, one every FrameInterval, on its own
    /// thread: first Starting, then VideoDecodeStarted with the first frame, or ConnectionLost
    /// when the camera has no readable frame.
    /// </summary>
    public class BitmapLiveSource
    {
        public static readonly TimeSpan FrameInterval = TimeSpan.FromMilliseconds(200);

        private readonly Item camera;
        private List<KeyValuePair<DateTime, string>> frames;
        private Thread thread;
        private volatile bool running;

        public BitmapLiveSource(Item camera, BitmapFormat format)
        {
            this.camera = camera;
        }

        public event EventHandler LiveContentEvent;
        public event EventHandler LiveStatusEvent;

        /// <summary>
        /// Not used by the stand-in: frames come in their own size.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Not used by the stand-in: frames come in their own size.
        /// </summary>
        public int Height { get; set; }

        public void SetKeepAspectRatio(bool keepAspectRatio, bool fill)
        {
        }

        public void Init()
        {
            this.frames = Recording.Frames(this.camera);
        }

        public bool LiveModeStart
        {
            get
            {
                return this.running;
            }
            set
            {
                if (value && !this.running)
                {
                    this.running = true;
                    this.thread = new Thread(Deliver) { IsBackground = true };
                    this.thread.Start();
                }
                else if (!value && this.running)
                {
                    this.running = false;
                    this.thread.Join(TimeSpan.FromSeconds(2));
                }
            }
        }

        public void Close()
        {
            LiveModeStart = false;
        }

        private void Deliver()
        {
            RaiseStatus(StatusFlags.Starting);
            bool decoding = false;
            int failures = 0;
            for (int index = 0; this.running && failures < this.frames.Count; index = (index + 1) % this.frames.Count)
            {
                LiveSourceBitmapContent content;
                try
                {
                    int width;
                    int height;
                    byte[] bytes = Recording.Decode(this.frames[index].Value, out width, out height);
                    content = new LiveSourceBitmapContent(width, height, bytes);
                    failures = 0;
                }
                catch (Exception)
                {
                    failures++;
                    continue;
                }
                if (!decoding)
                {
                    decoding = true;
                    RaiseStatus(StatusFlags.VideoDecodeStarted);
                }
                EventHandler handler = LiveContentEvent;
                if (handler != null)
                {
                    handler(this, new LiveContentEventArgs { LiveContent = content });
                }
                Thread.Sleep(FrameInterval);
            }
            if (this.running)
            {
                RaiseStatus(StatusFlags.ConnectionLost);
            }
        }

        private void RaiseStatus(StatusFlags flags)
        {
            EventHandler handler = LiveStatusEvent;
            if (handler != null)
            {
                handler(this, new LiveStatusEventArgs { CurrentStatusFlags = flags });
            }
        }
    }
}
