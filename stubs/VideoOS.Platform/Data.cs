// Stand-in for part of the VideoOS.Platform SDK: playback of a camera of the stand-in recording
// server, whose recording is a folder of image files named by their UTC recording time.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace VideoOS.Platform.Data
{
    /// <summary>
    /// A camera's recording: the image files of its folder, one frame each, named by their time
    /// in UTC as yyyyMMdd-HHmmss-fff; files with other names are not frames.
    /// </summary>
    internal static class Recording
    {
        internal const string TimeFormat = "yyyyMMdd-HHmmss-fff";

        /// <summary>
        /// The frames' times and files, earliest first.
        /// </summary>
        internal static List<KeyValuePair<DateTime, string>> Frames(Item camera)
        {
            List<KeyValuePair<DateTime, string>> frames = new List<KeyValuePair<DateTime, string>>();
            string folder = Path.Combine(Util.DataFolder.Path, camera.Name);
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    DateTime time;
                    if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(file), TimeFormat, CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out time))
                    {
                        frames.Add(new KeyValuePair<DateTime, string>(time, file));
                    }
                }
            }
            return frames.OrderBy(f => f.Key).ToList();
        }

        /// <summary>
        /// Decodes an image file into the bytes of a Format24bppRgb bitmap, rows padded to 4 bytes.
        /// </summary>
        internal static byte[] Decode(string file, out int width, out int height)
        {
            using (Bitmap image = new Bitmap(file))
            using (Bitmap bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                }
                width = bitmap.Width;
                height = bitmap.Height;
                System.Drawing.Imaging.BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                byte[] bytes = new byte[locked.Stride * height];
                Marshal.Copy(locked.Scan0, bytes, 0, bytes.Length);
                bitmap.UnlockBits(locked);
                return bytes;
            }
        }
    }

    /// <summary>
    /// A frame in the Format24bppRgb layout, rows padded to 4 bytes: what live and recorded frames share.
    /// </summary>
    public class BitmapPlanes : IDisposable
    {
        private readonly int width;
        private readonly int height;
        private byte[] bytes;

        internal BitmapPlanes(int width, int height, byte[] bytes)
        {
            this.width = width;
            this.height = height;
            this.bytes = bytes;
        }

        public int GetPlaneWidth(int plane)
        {
            return this.width;
        }

        public int GetPlaneHeight(int plane)
        {
            return this.height;
        }

        public byte[] GetPlaneBytes(int plane)
        {
            return this.bytes;
        }

        public void Dispose()
        {
            this.bytes = null;
        }
    }

    /// <summary>
    /// One recorded frame and the times around it, all in UTC.
    /// </summary>
    public class BitmapData : BitmapPlanes
    {
        internal BitmapData(int width, int height, byte[] bytes)
            : base(width, height, bytes)
        {
        }

        public DateTime DateTime { get; internal set; }
        public DateTime NextDateTime { get; set; }
        public DateTime PreviousDateTime { get; set; }
        public bool IsPreviousAvailable { get; internal set; }
    }

    /// <summary>
    /// Reads a camera's recording frame by frame around a cursor. Frames more than
    /// SequenceGap apart belong to different sequences.
    /// </summary>
    public class BitmapVideoSource
    {
        /// <summary>
        /// A longer pause between two frames starts a new sequence.
        /// </summary>
        public static readonly TimeSpan SequenceGap = TimeSpan.FromSeconds(5);

        private readonly Item camera;
        private List<KeyValuePair<DateTime, string>> frames = new List<KeyValuePair<DateTime, string>>();
        private int cursor = -1;

        public BitmapVideoSource(Item camera)
        {
            this.camera = camera;
        }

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
            this.cursor = -1;
        }

        public void Close()
        {
            this.frames.Clear();
        }

        /// <summary>
        /// Puts the cursor on the frame at or before the time, or before the first frame.
        /// </summary>
        public void GoTo(DateTime time, string direction)
        {
            this.cursor = this.frames.FindLastIndex(f => f.Key <= time);
        }

        public object GetAtOrBefore(DateTime time)
        {
            int index = this.frames.FindLastIndex(f => f.Key <= time);
            return index < 0 ? null : MoveTo(index);
        }

        public object GetNext()
        {
            return MoveTo(this.cursor + 1);
        }

        public BitmapData GetPrevious()
        {
            return MoveTo(this.cursor - 1);
        }

        public BitmapData GetBegin()
        {
            return MoveTo(0);
        }

        public BitmapData GetEnd()
        {
            return MoveTo(this.frames.Count - 1);
        }

        public BitmapData GetNextSequence()
        {
            for (int i = Math.Max(this.cursor + 1, 1); i < this.frames.Count; i++)
            {
                if (StartsSequence(i))
                {
                    return MoveTo(i);
                }
            }
            return null;
        }

        public BitmapData GetPreviousSequence()
        {
            int start = this.cursor;
            while (start > 0 && !StartsSequence(start))
            {
                start--;
            }
            for (int i = start - 1; i >= 0; i--)
            {
                if (StartsSequence(i))
                {
                    return MoveTo(i);
                }
            }
            return null;
        }

        private bool StartsSequence(int index)
        {
            return index == 0 || this.frames[index].Key - this.frames[index - 1].Key > SequenceGap;
        }

        /// <summary>
        /// Moves the cursor to the frame and reads it, or returns null when there is no such frame.
        /// </summary>
        private BitmapData MoveTo(int index)
        {
            if (index < 0 || index >= this.frames.Count)
            {
                return null;
            }
            this.cursor = index;
            int width;
            int height;
            byte[] bytes = Recording.Decode(this.frames[index].Value, out width, out height);
            bool isPreviousAvailable = index > 0;
            return new BitmapData(width, height, bytes)
            {
                DateTime = this.frames[index].Key,
                PreviousDateTime = this.frames[isPreviousAvailable ? index - 1 : index].Key,
                NextDateTime = this.frames[Math.Min(index + 1, this.frames.Count - 1)].Key,
                IsPreviousAvailable = isPreviousAvailable,
            };
        }
    }
}
