/*
 * Tests for the WelsaTro helper library, one fact per helper: spelling money amounts in Vietnamese
 * words, text and path cleanup, rectangle tests, an atomic flag, cross-thread invocation, sound,
 * INI reading, bitmap handling and a machine identifier. Most facts call static helpers directly
 * and check returned values. The invocation test builds a window handle through Ui.Run so that it
 * belongs to the shared UI thread. Facts that need files take a fresh folder from Files.NewDir.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using WelsaTro;
using Xunit;

namespace SmartCounter.Tests
{
    public class WelsaTroTests
    {
        [Fact]
        public void ReadMoney_ReadsEachDigitRule()
        {
            Assert.Equal("Không đồng", TGMTutil.ReadMoney(0));
            Assert.Equal("Hai mươi mốt đồng", TGMTutil.ReadMoney(21));
            Assert.Equal("Mười một đồng", TGMTutil.ReadMoney(11));
            Assert.Equal("Mười lăm đồng", TGMTutil.ReadMoney(15));
            Assert.Equal("Năm đồng", TGMTutil.ReadMoney(5));
            // 1005 reads as one thousand, zero hundred, then "lẻ" before the lone unit five, so an
            // empty tens place gets that word instead of being skipped.
            Assert.Equal("Một ngàn không trăm lẻ năm đồng", TGMTutil.ReadMoney(1005));
            Assert.Equal("Một triệu đồng", TGMTutil.ReadMoney(1000000));
            Assert.Equal("Một ngàn tỷ đồng", TGMTutil.ReadMoney(1000000000000));
            Assert.Equal("Âm hai mươi mốt đồng", TGMTutil.ReadMoney(-21));
            // A negative amount is the word "Âm" followed by the positive reading with its first
            // letter lowered, even at 1e15.
            Assert.Equal("Âm " + TGMTutil.ReadMoney(1e15).ToLower(), TGMTutil.ReadMoney(-1e15));
        }

        [Fact]
        public void TextHelpers_FollowTheirRules()
        {
            // Đ becomes D and tone marks are dropped; null comes back as null and an empty string
            // stays empty.
            Assert.Equal("Duong", TGMTutil.RemoveVNaccent("Đường"));
            Assert.Null(TGMTutil.RemoveVNaccent(null));
            Assert.Equal("", TGMTutil.RemoveVNaccent(""));
            // Accents are removed and every character that is not a letter or digit, here the
            // space and hyphen, is dropped.
            Assert.Equal("S12A", TGMTutil.ConvertToAlphanumeric("Số 12-A"));

            // Surrounding spaces are accepted. A host without a dot, the display-name form and an
            // empty string are all rejected.
            Assert.True(TGMTutil.IsValidEmail(" an.nguyen@example.com "));
            Assert.False(TGMTutil.IsValidEmail("user@localhost"));
            Assert.False(TGMTutil.IsValidEmail("An <an@example.com>"));
            Assert.False(TGMTutil.IsValidEmail(""));

            Assert.Matches(new Regex(@"^\d{4}-\d{2}-\d{2}\.\d{2}-\d{2}-\d{2}$"), TGMTutil.GetCurrentDateTime(true));
            Assert.Equal(8, TGMTutil.RandomString(8).Length);

            // A trailing backslash is added only when missing, and an empty path stays empty.
            Assert.Equal("", TGMTutil.CorrectPath(""));
            Assert.Equal(@"c:\a\", TGMTutil.CorrectPath(@"c:\a"));
            Assert.Equal(@"c:\a\", TGMTutil.CorrectPath(@"c:\a\"));
        }

        [Fact]
        public void Shapes_CompareEdges()
        {
            Rectangle rect = new Rectangle(10, 10, 5, 5);
            // Rectangle(10,10,5,5) has Right 15 and Bottom 15, so both edges count as inside,
            // while 16 and 9 fall just outside.
            Assert.True(TGMTshape.IsInsideRect(new Point(15, 15), rect));
            Assert.True(TGMTshape.IsInsideRect(new Point(10, 10), rect));
            Assert.False(TGMTshape.IsInsideRect(new Point(16, 12), rect));
            Assert.False(TGMTshape.IsInsideRect(new Point(12, 9), rect));

            Assert.True(TGMTshape.IsInside(rect, rect));
            // Moving the inner rectangle one pixel right puts its right edge at 16, past the outer
            // one's 15.
            Assert.False(TGMTshape.IsInside(new Rectangle(11, 10, 5, 5), rect));

            Rectangle big = new Rectangle(0, 0, 100, 100);
            Rectangle small = new Rectangle(10, 10, 20, 20);
            // For this pair, a third argument of 10 reports overlap and 5 does not. A negative
            // value of -11 also reports overlap.
            Assert.True(TGMTshape.IsOverlap(small, big, 10));
            Assert.False(TGMTshape.IsOverlap(small, big, 5));
            // Touching the outer right edge (70 + 30 = 100) and a zero-width rectangle both count
            // as overlapping.
            Assert.True(TGMTshape.IsOverlap(new Rectangle(70, 50, 30, 10), big));
            Assert.True(TGMTshape.IsOverlap(new Rectangle(10, 10, 0, 20), big));
            Assert.True(TGMTshape.IsOverlap(small, big, -11));

            // A 40x20 box scaled by 1.5 becomes 60x30 around the same centre (120,110), so its
            // corner moves to 120-30 = 90 and 110-15 = 95.
            Assert.Equal(new Rectangle(90, 95, 60, 30), TGMTtransform.Expand(new Size(640, 480), new Rectangle(100, 100, 40, 20), 1.5f));
        }

        [Fact]
        public void AtomicBool_GetSetReset()
        {
            AtomicBool flag = new AtomicBool();
            Assert.False(flag.Get());
            flag.Set(true);
            Assert.True(flag.Get());
            flag.Reset();
            Assert.False(flag.Get());
            Assert.True(new AtomicBool(true).Get());
        }

        [Fact]
        public void InvokeSafe_RunsInlineOrOnTheUiThread()
        {
            // This control never creates a handle, so both calls run the action inline on the test
            // thread. Exceptions from the action do not escape either call.
            using (Control noHandle = new Control())
            {
                bool queued = false, waited = false;
                TGMTthread.BeginInvokeSafe(noHandle, () => queued = true);
                TGMTthread.InvokeSafe(noHandle, () => waited = true);
                Assert.True(queued && waited);
                TGMTthread.BeginInvokeSafe(noHandle, () => { throw new InvalidOperationException(); });
                TGMTthread.InvokeSafe(noHandle, () => { throw new InvalidOperationException(); });
            }

            Control control = null;
            int uiThread = 0;
            Ui.Run(() =>
            {
                control = new Control();
                // Reading Handle creates the window on the UI thread, so later calls from other
                // threads must be marshalled there.
                IntPtr handle = control.Handle;
                uiThread = Thread.CurrentThread.ManagedThreadId;
            });
            try
            {
                int begunOn = 0, invokedOn = 0;
                TGMTthread.BeginInvokeSafe(control, () => begunOn = Thread.CurrentThread.ManagedThreadId);
                Thread worker = new Thread(() => TGMTthread.InvokeSafe(control, () => invokedOn = Thread.CurrentThread.ManagedThreadId));
                worker.Start();
                // The worker's InvokeSafe blocks until the UI thread handles the message, which
                // happens only while PumpUntil calls DoEvents inside Ui.Run. Without that pumping,
                // both actions would wait until the timeout.
                Ui.Run(() => Assert.True(Ui.PumpUntil(() => begunOn != 0 && invokedOn != 0, 5000)));
                Assert.True(worker.Join(5000));
                Assert.Equal(uiThread, begunOn);
                Assert.Equal(uiThread, invokedOn);
            }
            finally
            {
                // The control is disposed on the thread that created its handle.
                Ui.Run(() => control.Dispose());
            }
        }

        [Fact]
        public void PlaySoundAsync_MissingFile_False()
        {
            // A missing sound file gives false instead of an exception.
            Assert.False(TGMTsound.PlaySoundAsync(Path.Combine(Files.NewDir(), "none.mp3")));
        }

        [Fact]
        public void Ini_ReadsOneSectionWithDefaults()
        {
            string path = Path.Combine(Files.NewDir(), "test.ini");
            // The file checks several parsing rules. Section names are trimmed and matched without
            // case. Names and values are trimmed, only the first '=' splits a line, and lines
            // starting with ';' or '#' are skipped. Keys from other sections stay invisible.
            File.WriteAllLines(path, new[]
            {
                "[Other]", "Name=other", "Extra=1",
                "[ Main ]", " Name = main ", "; Skipped = 1", "# Hashed = 1",
                "Count=7", "Ratio=0.5", "Flag=TRUE", "Off=0", "Bad=abc", "Url=a=b",
                "[Last]", "Count=9"
            });
            TGMTini ini = TGMTini.GetInstance();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // In de-DE the decimal separator is a comma, so reading "0.5" as 0.5 shows that
                // float parsing does not follow the thread culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                ini.LoadConfig(path, "main");
                Assert.Equal("main", ini.ReadString("NAME", ""));
                Assert.Equal("a=b", ini.ReadString("Url", ""));
                Assert.Equal("-", ini.ReadString("Extra", "-"));
                Assert.Equal("-", ini.ReadString("; Skipped", "-"));
                Assert.Equal("-", ini.ReadString("# Hashed", "-"));
                Assert.Equal(7, ini.ReadInt("count", 0));
                // Values that cannot be parsed return the caller's default, for int, float and
                // bool alike.
                Assert.Equal(3, ini.ReadInt("Bad", 3));
                Assert.Equal(4, ini.ReadInt("Missing", 4));
                Assert.Equal(0.5f, ini.ReadFloat("Ratio", 0f));
                Assert.Equal(1.5f, ini.ReadFloat("Bad", 1.5f));
                Assert.True(ini.ReadBool("Flag", false));
                Assert.False(ini.ReadBool("Off", true));
                Assert.True(ini.ReadBool("Bad", true));
                Assert.False(ini.ReadBool("Missing", false));

                // Loading another section replaces the previous keys, so Count=7 from Main no
                // longer answers.
                ini.LoadConfig(path, "Other");
                Assert.Equal("other", ini.ReadString("Name", ""));
                Assert.Equal(-1, ini.ReadInt("Count", -1));
            }
            finally
            {
                // The culture is restored so later tests on this thread parse as before.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Throws<FileNotFoundException>(() => ini.LoadConfig(Path.Combine(Files.NewDir(), "none.ini"), "Main"));
        }

        [Fact]
        public void Images_CloneCropAndEncode()
        {
            using (Bitmap source = new Bitmap(10, 8, PixelFormat.Format32bppArgb))
            {
                source.SetPixel(7, 6, Color.Red);
                source.SetPixel(9, 7, Color.Blue);
                // The clone owns its own pixels: painting the source green afterwards leaves the
                // clone red.
                using (Bitmap clone = TGMTimage.FastClone(source))
                {
                    source.SetPixel(7, 6, Color.Green);
                    Assert.Equal(source.Size, clone.Size);
                    Assert.Equal(Color.Red.ToArgb(), clone.GetPixel(7, 6).ToArgb());
                }
                Assert.Null(TGMTimage.FastClone(null));

                // The crop is clipped to the 10x8 source, leaving 4x3. Crop pixel (1,1) maps to
                // source (7,6) and (3,2) maps to (9,7).
                using (Bitmap crop = TGMTimage.CropBitmap(source, new Rectangle(6, 5, 20, 20)))
                {
                    Assert.Equal(new Size(4, 3), crop.Size);
                    Assert.Equal(Color.Green.ToArgb(), crop.GetPixel(1, 1).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), crop.GetPixel(3, 2).ToArgb());
                }

                // The Base64 text decodes to a JPEG of the source's size.
                byte[] jpeg = Convert.FromBase64String(TGMTimage.ImageToBase64(source));
                using (Image decoded = Image.FromStream(new MemoryStream(jpeg)))
                {
                    Assert.Equal(ImageFormat.Jpeg, decoded.RawFormat);
                    Assert.Equal(source.Size, decoded.Size);
                }
            }
        }

        [Fact]
        public void GetUDID_IsStableMd5Hex()
        {
            string udid = TGMThardware.GetUDID();
            // The identifier is 32 upper-case hex digits and is the same on repeated calls.
            Assert.Matches(new Regex("^[0-9A-F]{32}$"), udid);
            Assert.Equal(udid, TGMThardware.GetUDID());
        }
    }
}
