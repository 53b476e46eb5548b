/*
 * Tests drive the CameraWall through its public calls only. The first test adds a 3×2 PNG still as
 * camera 1 and an RTSP address with nothing behind it as camera 2, then starts the wall. It checks
 * that camera 1 hands back its frame once, with exact pixels and source size, and that camera 2
 * gives neither a frame nor a resolution. The second test disposes a fresh wall and then calls
 * every method, expecting false or -1 and no exception.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using CameraWall;
using Xunit;
using Wall = CameraWall.CameraWall;

namespace SmartCounter.Tests
{
    public class CameraWallTests
    {
        /// <summary>
        /// Pixels are laid out row-major in a 3-wide image: index i goes to x = i % 3, y = i / 3,
        /// so index 4 (Black) lands at (1, 1).
        /// </summary>
        static readonly Color[] Pixels = { Color.Red, Color.Lime, Color.Blue, Color.White, Color.Black, Color.FromArgb(10, 20, 30) };

        static string StillImage()
        {
            // Each call writes into a new temporary folder from Files.NewDir, so no two images
            // share a path.
            string path = Path.Combine(Files.NewDir(), "still.png");
            using (Bitmap bmp = new Bitmap(3, 2))
            {
                for (int i = 0; i < Pixels.Length; i++)
                    bmp.SetPixel(i % 3, i / 3, Pixels[i]);
                // PNG is lossless, so the exact ARGB comparison later in the test can hold.
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void StillCamera_GivesItsFrameOnceAndItsSize()
        {
            using (Wall wall = new Wall())
            {
                // The non-zero value 1 is passed in place of a real window handle.
                Assert.True(wall.Initialize(new IntPtr(1)));
                Assert.True(wall.AddCamera(1, StillImage()));
                Assert.True(wall.AddCamera(2, "rtsp://localhost/none"));
                wall.Start();

                ulong id = 0;
                Bitmap bmp = null;
                // A last-seen id of 0 asks for any frame; on success id holds the frame's id and
                // bmp a bitmap the test then disposes.
                Assert.True(wall.TryGetLatestAiFrameBitmap(1, 0, ref id, ref bmp));
                using (bmp)
                {
                    Assert.Equal(new Size(3, 2), bmp.Size);
                    for (int i = 0; i < Pixels.Length; i++)
                        Assert.Equal(Pixels[i].ToArgb(), bmp.GetPixel(i % 3, i / 3).ToArgb());
                }
                Bitmap newer = null;
                ulong newerId = 0;
                // Asking again with the id just received must fail for a still image, and the ref
                // values are left null and 0.
                Assert.False(wall.TryGetLatestAiFrameBitmap(1, id, ref newerId, ref newer));
                Assert.Null(newer);
                Assert.Equal(0UL, newerId);

                int width = -1, height = -1;
                Assert.True(wall.TryGetCameraSourceResolution(1, ref width, ref height));
                Assert.Equal(3, width);
                Assert.Equal(2, height);
                // Resetting to -1 shows that a failed call leaves the ref values untouched.
                width = height = -1;
                Assert.False(wall.TryGetCameraSourceResolution(2, ref width, ref height));
                Assert.Equal(-1, width);
                Assert.False(wall.TryGetLatestAiFrameBitmap(2, 0, ref newerId, ref newer));
            }
        }

        [Fact]
        public void DisposedWall_EveryCallIsHarmless()
        {
            // Dispose is called before Initialize or Start, and again at the end, so a repeated
            // Dispose must not throw either.
            Wall wall = new Wall();
            wall.Dispose();

            int width = 0, height = 0;
            ulong id = 0;
            Bitmap bmp = null;
            Assert.False(wall.Initialize(new IntPtr(1)));
            Assert.False(wall.AddCamera(1, StillImage()));
            Assert.False(wall.TryGetCameraSourceResolution(1, ref width, ref height));
            Assert.False(wall.TryGetLatestAiFrameBitmap(1, 0, ref id, ref bmp));
            Assert.Equal(-1, wall.GetCellAt(0, 0));
            Assert.False(wall.SetCameraRoiFromDisplayRect(1, 0, 0, 10, 10, 0, 1f));
            Assert.False(wall.SetCameraRoiFromSourceQuad(1, 10, 10, 0, 0, 9, 0, 9, 9, 0, 9, 0, 1f));
            Assert.False(wall.SetCameraRoiFromSourceQuad(1, 10, 10, 0, 0, 9, 0, 9, 9, 0, 9, 0, 1f, RoiLineStyle.Dash, 4f, 2f));
            Assert.False(wall.SetCameraFancyBoxes(1, 10, 10, new[] { new Rectangle(1, 1, 2, 2) }, 0, 1f));
            Assert.False(wall.SetCameraTrackLines(1, 10, 10, new[] { new TrackLineDto { Points = new[] { Point.Empty, new Point(5, 5) } } }));
            Assert.False(wall.SetCameraSegments(1, 10, 10, new[] { new SegmentPolygonDto() }));
            // These calls return nothing, so the test only requires that they do not throw.
            wall.Resize(100, 100);
            wall.Start();
            wall.Stop();
            wall.SetGridLayout(2, 2);
            wall.SetStandardLayout(4);
            wall.SetWideLayout(4);
            wall.AssignCameraToCell(0, 1);
            wall.ClearCell(0);
            wall.ClearCameraRoi(1);
            wall.ClearCameraFancyBoxes(1);
            wall.ClearCameraRectangles(1);
            wall.ClearCameraTrackLines(1);
            wall.ClearCameraSegments(1);
            wall.RemoveCamera(1);
            wall.Dispose();
        }
    }
}
