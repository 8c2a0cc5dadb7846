/*
 * Checks two edge cases: reading stored fish-eye values from a manager's property, and a playback
 * step past the last frame. Each test holds a ViewItem for its whole body and checks results
 * through returned values and the goto times it records.
 */
using System.Linq;
using System.Threading;
using FishEyeViewer.Client;
using SamsungFishEye;
using VideoOS.Platform;
using Xunit;

namespace FishEyeViewer.Tests
{
    /// <summary>
    /// The rules and edge cases that the jobs rest on.
    /// </summary>
    public class BranchTests
    {
        [Fact]
        public void GetFishEyeValuesReadsStoredXmlElseReportsNone()
        {
            using (new ViewItem())
            {
                FishEyeViewItemManager manager = new FishEyeViewItemManager();
                FishEyePtzValue[] ptz = new FishEyePtzValue[4];
                FishEyePosition position = FishEyePosition.Ceiling;
                FishEyeView view = FishEyeView.Overview;
                FishEyeCameraModel model = FishEyeCameraModel.SNF7010;
                // With no stored property the call returns false and leaves the array as it was,
                // so slot 0 is still null.
                Assert.False(manager.GetFishEyeValues(ref ptz, ref position, ref view, ref model));
                Assert.Null(ptz[0]);

                // The PTZ elements come in SEQ order 1 then 0; the asserts below show each is
                // stored at its SEQ index, not in document order, and slots with no element stay
                // null.
                manager.SetProperty("StwFishEyeValue", "<STW><FishEye><Position>2</Position><ViewMode>6</ViewMode><CameraModel>1</CameraModel>"
                    + "<PTZ SEQ=\"1\" PAN=\"0.5\" TILT=\"0.25\" ZOOM=\"2\" /><PTZ SEQ=\"0\" PAN=\"0.1\" TILT=\"0\" ZOOM=\"1\" /></FishEye></STW>");
                Assert.True(manager.GetFishEyeValues(ref ptz, ref position, ref view, ref model));
                // Position 2, ViewMode 6 and CameraModel 1 read back as these enum members.
                Assert.Equal(FishEyePosition.Wall, position);
                Assert.Equal(FishEyeView.SinglePanorama2Rectangles, view);
                Assert.Equal(FishEyeCameraModel.SNF8010, model);
                Assert.Equal(new[] { 0.1, 0.5 }, ptz.Take(2).Select(p => p.Pan));
                Assert.Equal(2.0, ptz[1].Zoom);
                Assert.Null(ptz[2]);
            }
        }

        [Fact]
        public void PlaybackStepWithNoFurtherFrameChangesNothing()
        {
            using (ViewItem view = new ViewItem())
            {
                view.Place(Mode.ClientPlayback).SelectCamera("Cam A");
                view.Shown(7);
                ViewItem.Command("End");
                ViewItem.Until(() => view.Gotos.Count == 1);
                ViewItem.Command("Next");
                // Next at the last frame (7) must post no goto; the pause lets a stray one arrive
                // before Previous, so the exact list 7 then 6 shows none did.
                Thread.Sleep(200);
                ViewItem.Command("Previous");
                view.Shown(6);
                Assert.Equal(new[] { ViewItem.FrameTime(7), ViewItem.FrameTime(6) }, view.Gotos);
            }
        }
    }
}
