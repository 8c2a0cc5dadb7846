// Stand-in for the camera maker's SamsungFishEye dewarping control, a renderer that can't be had
// here: it lays out the view's panes and shows in each PTZ pane the part of the frame that its
// pan, tilt and zoom pick, as a plain crop with no real dewarping.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SamsungFishEye
{
    public class FishEyeControl : Control
    {
        #region Variables
        private const int ptzSlots = 4;
        private readonly object sync = new object();
        private readonly FishEyePtzValue[] ptzValues = new FishEyePtzValue[ptzSlots];
        /// <summary>
        /// Each pane: its bounds as parts of the control's size, and its PTZ slot, -1 for an overview.
        /// </summary>
        private readonly List<KeyValuePair<RectangleF, int>> panes = new List<KeyValuePair<RectangleF, int>>();
        private Bitmap frame;
        private string message;
        private FishEyeCameraModel cameraModel;
        #endregion

        public FishEyeControl()
        {
            this.DoubleBuffered = true;
            this.BackColor = Color.Black;
            this.ForeColor = Color.White;
            SetStyle(ControlStyles.ResizeRedraw, true);
            for (int i = 0; i < ptzSlots; i++)
            {
                this.ptzValues[i] = new FishEyePtzValue();
            }
        }

        /// <summary>
        /// The message shown in place of the frame, or null.
        /// </summary>
        public string Message
        {
            get { lock (this.sync) { return this.message; } }
        }

        /// <summary>
        /// A copy of the frame last set, or null.
        /// </summary>
        public Bitmap Frame
        {
            get { lock (this.sync) { return this.frame == null ? null : new Bitmap(this.frame); } }
        }

        #region Library calls
        public void Initialize()
        {
            SetPositionAndViewType(FishEyePosition.Ceiling, FishEyeView.Overview);
        }

        public void Release()
        {
            ClearBitmap();
        }

        public void SetCameraModel(FishEyeCameraModel cameraModel)
        {
            this.cameraModel = cameraModel;
        }

        /// <summary>
        /// Lays out the view's panes and gives each PTZ pane its default values for the position.
        /// </summary>
        public void SetPositionAndViewType(FishEyePosition position, FishEyeView view)
        {
            RectangleF whole = new RectangleF(0, 0, 1, 1);
            RectangleF top = new RectangleF(0, 0, 1, 0.5f);
            RectangleF bottom = new RectangleF(0, 0.5f, 1, 0.5f);
            RectangleF[] quarters = { new RectangleF(0, 0, 0.5f, 0.5f), new RectangleF(0.5f, 0, 0.5f, 0.5f), new RectangleF(0, 0.5f, 0.5f, 0.5f), new RectangleF(0.5f, 0.5f, 0.5f, 0.5f) };
            RectangleF[] bounds;
            int firstPtz = 0;
            switch (view)
            {
                case FishEyeView.Overview:
                    bounds = new[] { whole };
                    firstPtz = 1;
                    break;
                case FishEyeView.DoublePanorama:
                    bounds = new[] { top, bottom };
                    break;
                case FishEyeView.QuadView:
                    bounds = quarters;
                    break;
                case FishEyeView.Overview3Rectangles:
                    bounds = quarters;
                    firstPtz = 1;
                    break;
                case FishEyeView.SinglePanorama2Rectangles:
                    bounds = new[] { top, quarters[2], quarters[3] };
                    break;
                default:
                    bounds = new[] { whole };
                    break;
            }
            lock (this.sync)
            {
                this.panes.Clear();
                for (int i = 0; i < bounds.Length; i++)
                {
                    this.panes.Add(new KeyValuePair<RectangleF, int>(bounds[i], i < firstPtz ? -1 : i - firstPtz));
                }
                int count = bounds.Length - firstPtz;
                for (int slot = 0; slot < ptzSlots; slot++)
                {
                    bool panorama = view != FishEyeView.SingleRectangle && bounds[Math.Min(slot + firstPtz, bounds.Length - 1)].Width == 1;
                    this.ptzValues[slot].Pan = count > 0 ? (double)slot / count : 0;
                    this.ptzValues[slot].Tilt = position == FishEyePosition.Wall ? 0.0 : 0.5;
                    this.ptzValues[slot].Zoom = panorama ? 0.5 : 1.0;
                }
            }
        }

        public void SetPtzPosition(int index, ref FishEyePtzValue value)
        {
            lock (this.sync)
            {
                this.ptzValues[index].Pan = value.Pan;
                this.ptzValues[index].Tilt = value.Tilt;
                this.ptzValues[index].Zoom = value.Zoom;
            }
        }

        public void GetPtzPosition(int index, ref FishEyePtzValue value)
        {
            lock (this.sync)
            {
                value = new FishEyePtzValue { Pan = this.ptzValues[index].Pan, Tilt = this.ptzValues[index].Tilt, Zoom = this.ptzValues[index].Zoom };
            }
        }

        /// <summary>
        /// The PTZ slot of the pane under the point, or -1.
        /// </summary>
        public int GetPtzIndex(Point point)
        {
            lock (this.sync)
            {
                foreach (KeyValuePair<RectangleF, int> pane in this.panes)
                {
                    if (pane.Value >= 0 && PaneBounds(pane.Key).Contains(point))
                    {
                        return pane.Value;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Takes a frame in the Format24bppRgb layout, rows padded to 4 bytes; draws it at once
        /// when draw is true, else at the next Dewarp.
        /// </summary>
        public void SetBitmap(int width, int height, PixelFormat pixelFormat, byte[] bytes, bool draw)
        {
            Bitmap bitmap = new Bitmap(width, height, pixelFormat);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, pixelFormat);
            Marshal.Copy(bytes, 0, data.Scan0, Math.Min(bytes.Length, data.Stride * height));
            bitmap.UnlockBits(data);
            lock (this.sync)
            {
                if (this.frame != null)
                {
                    this.frame.Dispose();
                }
                this.frame = bitmap;
                this.message = null;
            }
            if (draw)
            {
                Repaint();
            }
        }

        public void Dewarp(bool ptzOnly, bool all)
        {
            Repaint();
        }

        public void ClearBitmap()
        {
            lock (this.sync)
            {
                if (this.frame != null)
                {
                    this.frame.Dispose();
                }
                this.frame = null;
            }
            Repaint();
        }

        /// <summary>
        /// Shows the text centred on black until the next frame.
        /// </summary>
        public void DrawMessage(string text)
        {
            lock (this.sync)
            {
                this.message = text;
            }
            Repaint();
        }
        #endregion

        #region Painting
        /// <summary>
        /// Repaints on the control's own thread, without waiting for it.
        /// </summary>
        private void Repaint()
        {
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(new MethodInvoker(Invalidate));
            }
        }

        private Rectangle PaneBounds(RectangleF part)
        {
            return Rectangle.Round(new RectangleF(part.X * Width, part.Y * Height, part.Width * Width, part.Height * Height));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            graphics.Clear(BackColor);
            lock (this.sync)
            {
                if (this.message != null || this.frame == null)
                {
                    TextRenderer.DrawText(graphics, this.message, Font, ClientRectangle, ForeColor,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
                    return;
                }
                foreach (KeyValuePair<RectangleF, int> pane in this.panes)
                {
                    Rectangle target = PaneBounds(pane.Key);
                    graphics.DrawImage(this.frame, target, PaneSource(pane.Value, target), GraphicsUnit.Pixel);
                    graphics.DrawRectangle(Pens.Gray, target.X, target.Y, target.Width - 1, target.Height - 1);
                }
                graphics.DrawString(this.cameraModel.ToString(), Font, Brushes.Gray, 2, 2);
            }
        }

        /// <summary>
        /// The part of the frame a pane shows: the whole frame for an overview, else the crop that
        /// the slot's pan, tilt and zoom pick, shaped like the pane.
        /// </summary>
        private RectangleF PaneSource(int slot, Rectangle target)
        {
            if (slot < 0)
            {
                return new RectangleF(0, 0, this.frame.Width, this.frame.Height);
            }
            FishEyePtzValue value = this.ptzValues[slot];
            double radius = this.frame.Height / 2.0;
            double height = radius / Math.Max(value.Zoom, 0.1);
            double width = height * target.Width / Math.Max(target.Height, 1);
            double distance = radius * (1 - value.Tilt) * 0.5;
            double centreX = this.frame.Width / 2.0 + distance * Math.Sin(2 * Math.PI * value.Pan);
            double centreY = radius - distance * Math.Cos(2 * Math.PI * value.Pan);
            return new RectangleF((float)(centreX - width / 2), (float)(centreY - height / 2), (float)width, (float)height);
        }
        #endregion
    }
}
