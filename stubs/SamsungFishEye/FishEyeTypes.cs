// Stand-in for part of the camera maker's SamsungFishEye dewarping library: its value types.
namespace SamsungFishEye
{
    /// <summary>
    /// Where the PTZ pane looks: pan is turns around the lens (1 is a full turn), tilt runs from
    /// the rim (0) towards the centre (1), zoom enlarges (1 shows half the frame's height).
    /// </summary>
    public class FishEyePtzValue
    {
        public double Pan;
        public double Tilt;
        public double Zoom;
    }

    /// <summary>
    /// How the camera is mounted, in the order of the Position menu.
    /// </summary>
    public enum FishEyePosition
    {
        Ceiling,
        Ground,
        Wall
    }

    /// <summary>
    /// The layouts of the panes, in the order of the View menu.
    /// </summary>
    public enum FishEyeView
    {
        Overview,
        SinglePanorama,
        DoublePanorama,
        QuadView,
        SingleRectangle,
        Overview3Rectangles,
        SinglePanorama2Rectangles
    }

    /// <summary>
    /// The camera models, in the order of the Camera Model menu.
    /// </summary>
    public enum FishEyeCameraModel
    {
        SNF7010,
        SNF8010
    }
}
