/*
 * Unit tests for static helpers: a Quad's bounding box, per-camera day folders and image file
 * paths built under Program.saveDir, picking the largest rectangle, drawing a track line, and
 * clamping a rectangle into an image. The two tests that set Program.saveDir put it back in a
 * finally block, because it is static state that other tests read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using Xunit;

namespace SmartCounter.Tests
{
    public class HelperTests
    {
        [Fact]
        public void Quad_GetBounding()
        {
            // The corners (10,20), (50,15), (55,60) and (5,58) span x 5..55 and y 15..60, which
            // gives the box at (5,15) sized 50 by 45.
            Assert.Equal(new Rectangle(5, 15, 50, 45), new Quad(10, 20, 50, 15, 55, 60, 5, 58).GetBounding());
            // A Quad with no points is expected to throw rather than return an empty box.
            Assert.Throws<InvalidOperationException>(() => new Quad().GetBounding());
        }

        /// <summary>
        /// Expected day folder root\CameraN\yyyy\MM\dd\, always joined with backslashes.
        /// </summary>
        static string DayDir(string root, int camera, DateTime day)
        {
            return string.Format("{0}\\Camera{1}\\{2}\\{3}\\{4}\\", root, camera, day.Year, day.ToString("MM"), day.ToString("dd"));
        }

        [Fact]
        public void CreateTodayDir_MakesEachCameraDayFolder()
        {
            string saved = Program.saveDir;
            // The trailing separator matters because the expected paths append "Camera" straight
            // onto the root.
            string root = Files.NewDir() + Path.DirectorySeparatorChar;
            try
            {
                Program.saveDir = root;
                Util.CreateTodayDir(48);
                // A negative offset is expected to create no folder for the earlier day, which the
                // last check in the loop asserts.
                Util.CreateTodayDir(-48);
                DateTime now = DateTime.Now;
                for (int camera = 1; camera <= 4; camera++)
                {
                    Assert.True(Directory.Exists(root + "Camera" + camera));
                    Assert.True(Directory.Exists(DayDir(root, camera, now)));
                    Assert.True(Directory.Exists(DayDir(root, camera, now.AddHours(48))));
                    Assert.False(Directory.Exists(DayDir(root, camera, now.AddHours(-48))));
                }
            }
            finally
            {
                Program.saveDir = saved;
            }
        }

        [Fact]
        public void GenFilePath_FolderFromArgumentNameFromClock()
        {
            string saved = Program.saveDir;
            try
            {
                Program.saveDir = "root";
                // One millisecond of slack, because the name's stamp keeps only milliseconds and
                // can fall just below the moment taken here.
                DateTime before = DateTime.Now.AddMilliseconds(-1);
                // The date argument picks only the folder. The file name's stamp comes from the
                // clock, so it must lie between before and after.
                string path = Util.GenFilePath(new DateTime(2020, 1, 2, 3, 4, 5), "51A12345");
                DateTime after = DateTime.Now;

                string folder = "root\\2020\\01\\02\\";
                Assert.StartsWith(folder, path);
                Assert.EndsWith("_51A12345.jpg", path);
                // The stamp is the 23 characters that follow the folder.
                DateTime stamp = DateTime.ParseExact(path.Substring(folder.Length, 23), "yyyy-MM-dd-HH-mm-ss.fff", CultureInfo.InvariantCulture);
                Assert.InRange(stamp, before, after);
            }
            finally
            {
                Program.saveDir = saved;
            }
        }

        [Fact]
        public void GetBiggestIndx_BothOverloads()
        {
            Assert.Equal(-1, Util.GetBiggestIndx(new List<Rectangle>()));
            Assert.Equal(-1, Util.GetBiggestIndx(new List<Rectangle> { new Rectangle(1, 1, 0, 5), new Rectangle(1, 1, 5, 0) }));
            // The areas are 4, 6 and 6, so the first of the tied largest wins and index 1 is
            // expected.
            Assert.Equal(1, Util.GetBiggestIndx(new List<Rectangle> { new Rectangle(0, 0, 2, 2), new Rectangle(0, 0, 2, 3), new Rectangle(9, 9, 3, 2) }));

            Assert.Equal(-1, Util.GetBiggestIndx(new List<RectangleF>()));
            Assert.Equal(-1, Util.GetBiggestIndx(new List<RectangleF> { new RectangleF(0, 0, 0.9f, 0.9f) }));
            Assert.Equal(1, Util.GetBiggestIndx(new List<RectangleF> { new RectangleF(0, 0, 2, 2), new RectangleF(0, 0, 2, 3), new RectangleF(9, 9, 3, 2) }));
            // The exact areas are 36 and 36.75, yet index 0 is expected. Whole-number sizes match
            // this: 6x6=36 against 10x3=30. In the same way, 0.9x0.9 becomes zero, which matches
            // the -1 above.
            Assert.Equal(0, Util.GetBiggestIndx(new List<RectangleF> { new RectangleF(0, 0, 6, 6), new RectangleF(0, 0, 10.5f, 3.5f) }));
        }

        [Fact]
        public void DrawTrackLine_DrawsOnTheSameBitmap()
        {
            using (Bitmap bmp = new Bitmap(50, 50))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.White);

                Assert.Same(bmp, Util.DrawTrackLine(bmp, null, Color.Red, 3));
                // Null or a single point is expected to draw nothing and still return the same
                // bitmap.
                Assert.Same(bmp, Util.DrawTrackLine(bmp, new[] { new Point(25, 25) }, Color.Red, 3));
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(25, 25).ToArgb());

                Assert.Same(bmp, Util.DrawTrackLine(bmp, new[] { new Point(10, 10), new Point(40, 10) }, Color.Red, 3));
                Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(25, 10).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(25, 25).ToArgb());
            }
        }

        [Fact]
        public void ClampRect_MovesThenCuts()
        {
            // x -5 is moved to 0 first, then the width of 50 is cut to the 40-pixel image. The
            // second case does the same on y, and the height of 200 is cut to 100.
            Assert.Equal(new Rectangle(0, 10, 40, 20), Util.ClampRect(new Rectangle(-5, 10, 50, 20), 40, 100));
            Assert.Equal(new Rectangle(10, 0, 5, 100), Util.ClampRect(new Rectangle(10, -5, 5, 200), 40, 100));
        }
    }
}
