/*
 * UI tests that open the main window once per test class, through MainWindowFixture, and drive it
 * by invoking protected event methods and clicking named buttons. The fixture writes frames, a
 * ROI.txt line and a config.ini, and loads them into the registry and ini singletons before the
 * form is created, so camera 1 starts counting from that input. Most tests first wait until both
 * vehicles are saved, so that their own clicks cannot disturb the count. Shared state lives in
 * Program's static fields, in ROI.txt in the working directory and in the registry's "streams"
 * value; some tests restore what they change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using SmartCounter.UC;
using WelsaTro;
using Xunit;

namespace SmartCounter.Tests
{
    /// <summary>
    /// The main window, shown once as Program.Main shows it, on a config.ini whose camera 1 plays
    /// two dark vehicles one after the other: the first crosses into the ROI, the second appears inside it.
    /// </summary>
    public class MainWindowFixture : IDisposable
    {
        /// <summary>
        /// Path returned for the generated frames. It is camera0's stream and is later expected
        /// among the registry's recent streams.
        /// </summary>
        public readonly string Frames;
        public readonly string SaveDir;
        public int TotalAtLoad;
        public FormMain Form;

        public MainWindowFixture()
        {
            string dir = Files.NewDir();
            Color dark = Color.FromArgb(40, 40, 40);
            Frames = Files.MakeFrames(Path.Combine(dir, "frames"), 320, 240, Tuple.Create(dark, 20, 180), Tuple.Create(dark, 75, 180));
            // Ends with a separator, because the day folders are appended straight onto saveDir.
            SaveDir = Path.Combine(dir, "images") + Path.DirectorySeparatorChar;
            // Line for camera index 0: the corners (100,80), (220,80), (220,160) and (100,160),
            // then 320 240, which is the frames' size. The file sits in the working directory, so
            // the ROI editor tests below read and rewrite it.
            File.WriteAllText("ROI.txt", "0 100 80 220 80 220 160 100 160 320 240\n");
            string ini = Path.Combine(dir, "config.ini");
            // The ini's key index 0 is what the window shows as camera 1 and holds in
            // m_cameraViews[0].
            File.WriteAllText(ini, "[SmartCounter]\nenableCamera0=1\ncamera0=" + Frames + "\nway0=Vào\nsaveDir=" + SaveDir + "\n");
            // Registry and ini are set up before FormMain.GetInstance runs, so the form starts
            // from this config.
            TGMTregistry.GetInstance().Init("SmartCounter.Tests");
            TGMTini.GetInstance().LoadConfig(ini, "SmartCounter");
            Ui.Run(() =>
            {
                Form = FormMain.GetInstance();
                Form.Show();
                // Read right after showing, so the count test measures only the increase even if
                // the session total already holds earlier rows.
                TotalAtLoad = Program.totalSession;
            });
        }

        public CameraView Camera1 { get { return Form.m_cameraViews[0]; } }

        public string[] SavedImages()
        {
            // Searches every subfolder, because images land in per-camera day folders.
            return Directory.GetFiles(SaveDir, "*.jpg", SearchOption.AllDirectories);
        }

        /// <summary>
        /// Waits on the UI thread until both vehicles are saved, so the tests that follow don't disturb the counting.
        /// </summary>
        public void WaitForCount()
        {
            // Four files means two vehicles, each saving a frame and a crop.
            Ui.Run(() => Ui.PumpUntil(() => SavedImages().Length >= 4, 30000));
        }

        public void Dispose()
        {
            Ui.Run(() => Form.Close());
        }
    }

    public class MainWindowTests : IClassFixture<MainWindowFixture>
    {
        readonly MainWindowFixture m_main;

        public MainWindowTests(MainWindowFixture main)
        {
            m_main = main;
        }

        /// <summary>
        /// Builds a one-click mouse event at (x, y) with zero wheel delta for the named protected
        /// handler.
        /// </summary>
        static void Mouse(Control control, string onMethod, int x, int y, MouseButtons button = MouseButtons.Left)
        {
            Ui.Raise(control, onMethod, new MouseEventArgs(button, 1, x, y, 0));
        }

        /// <summary>
        /// Looks up the Button member by name and calls PerformClick, so its Click handlers run as
        /// they would for a user click.
        /// </summary>
        static void Click(object owner, string button)
        {
            ((Button)Ui.Get(owner, button)).PerformClick();
        }

        [Fact]
        public void CountsEachVehicleThatEntersTheRoi()
        {
            m_main.WaitForCount();

            string[] images = m_main.SavedImages();
            Assert.Equal(4, images.Length);
            // Two sessions added since load, one for each vehicle.
            Assert.Equal(2, Program.totalSession - m_main.TotalAtLoad);
            // Today's Camera1\yyyy\MM\dd\ folder, joined with backslashes like the layout checked
            // in HelperTests.
            string today = string.Format("Camera1\\{0:yyyy}\\{0:MM}\\{0:dd}\\", DateTime.Now);
            Assert.All(images, path => Assert.Contains(today, path));
            // Frame images are expected at the full 320x240 input size; crops are only counted.
            foreach (string frame in images.Where(p => p.EndsWith("_frame.jpg")))
            {
                using (Image image = Image.FromFile(frame))
                    Assert.Equal(new Size(320, 240), image.Size);
            }
            Assert.Equal(2, images.Count(p => p.EndsWith("_crop.jpg")));
            // The header is expected to name camera 1 and its way, then the frame size in
            // parentheses.
            Ui.Run(() => Assert.StartsWith("CAMERA 1 - Vào (", ((Label)Ui.Get(m_main.Camera1, "lbl_ID")).Text));
            Assert.Contains(m_main.Frames, TGMTregistry.GetInstance().ReadString("streams", "").Split(';'));
        }

        [Fact]
        public void LoadsConfigIntoProgramAndThrowsWithoutConfig()
        {
            // Every static field of Program is saved here and put back in the finally, because
            // FormMain.LoadConfig overwrites them while the shared window keeps using them.
            FieldInfo[] fields = typeof(Program).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            object[] saved = fields.Select(f => f.GetValue(null)).ToArray();
            try
            {
                string ini = Path.Combine(Files.NewDir(), "config.ini");
                // The comment line and the [Other] section's title check that only the
                // SmartCounter section is read. targetClasses has a space after the comma that is
                // expected to be trimmed.
                File.WriteAllText(ini, "; comment\n[Other]\ntitle=wrong\n[SmartCounter]\ntitle=Gate A\ncamera1=rtsp://cam\nway1=Ra\nenableCamera1=1\n" +
                    "saveDir=out\\\ndelay=5\nenableTracking=0\nminQuadScore=0.25\ntargetClasses=car, truck\nenableEmail=1\nemailSender=a@b.vn\n" +
                    "reportHour=7\nenableCloud=1\nhost=http://localhost:1\nsecretKey=k\n");
                TGMTini.GetInstance().LoadConfig(ini, "SmartCounter");
                // Cleared first, so the NotNull check proves that LoadConfig built a mailer from
                // enableEmail and emailSender.
                Program.mailer = null;
                FormMain.LoadConfig();

                Assert.Equal("Gate A", Program.title);
                // Only camera1 is set, so the other three entries are expected as empty strings,
                // not null.
                Assert.Equal(new[] { "", "rtsp://cam", "", "" }, Program.cameras);
                Assert.Equal("Ra", Program.ways[1]);
                Assert.True(Program.enableCamera1);
                Assert.Equal("out\\", Program.saveDir);
                Assert.Equal(5, Program.delay);
                Assert.False(Program.enableTracking);
                Assert.Equal(0.25f, Program.minQuadScore);
                Assert.Equal(new[] { "car", "truck" }, Program.targetClasses);
                Assert.NotNull(Program.mailer);
                Assert.Equal(7, Program.reportHour);
                Assert.True(Program.enableCloud);
                Assert.Equal("http://localhost:1", Program.host);
                Assert.Equal("k", Program.secretKey);
                // Absent from the ini, so true is the expected default.
                Assert.True(Program.enableRenderResult);

                // A missing ini file is expected to throw FileNotFoundException rather than load
                // empty values.
                Assert.Throws<FileNotFoundException>(() => TGMTini.GetInstance().LoadConfig("no-such-config.ini", "SmartCounter"));
            }
            finally
            {
                for (int i = 0; i < fields.Length; i++)
                    fields[i].SetValue(null, saved[i]);
            }
        }

        [Fact]
        public void StatusMessagesShowAndClearAfterTheirTime()
        {
            m_main.WaitForCount();
            Ui.Run(() =>
            {
                FormMain form = m_main.Form;
                ToolStripStatusLabel label = form.lblMessage;

                // Shown for 300 in green, with a prefix before the text, and cleared well within
                // the 3000 ms wait.
                form.PrintSuccess("saved", 300);
                Assert.EndsWith("saved", label.Text);
                Assert.Equal(Color.Green, label.ForeColor);
                Assert.True(Ui.PumpUntil(() => label.Text == "", 3000));

                // No time is given, so the error is expected to stay through a 600 ms wait.
                form.PrintError("stays");
                Assert.False(Ui.PumpUntil(() => label.Text == "", 600));
                Assert.Equal(Color.Red, label.ForeColor);

                // Called from a pool thread to cover the cross-thread path. The label is then
                // expected to show the text in black once the UI thread pumps.
                Task.Run(() => form.PrintMessage("from a worker", 0)).Wait();
                Assert.True(Ui.PumpUntil(() => label.Text.EndsWith("from a worker"), 3000));
                Assert.Equal(Color.Black, label.ForeColor);
            });
        }

        [Fact]
        public void TakePictureSavesTheLatestFrameAndShowsItsPath()
        {
            m_main.WaitForCount();
            Ui.Run(() =>
            {
                try
                {
                    Click(m_main.Camera1, "btn_takePicture");
                }
                catch (Win32Exception)
                {
                    // Under Mono no shell program opens the image; it is saved before that.
                }
                string text = m_main.Form.lblMessage.Text;
                // The saved path follows the first ')' in the status text. The file is deleted
                // afterwards.
                string path = text.Substring(text.IndexOf(')') + 1);
                Assert.Contains("input", path);
                using (Image image = Image.FromFile(path))
                    Assert.True(image.Width > 0);
                File.Delete(path);
            });
        }

        [Fact]
        public void DoubleClickShowsFullScreenAndEscOrDoubleClickPutsItBack()
        {
            m_main.WaitForCount();
            Ui.Run(() =>
            {
                CameraView view = m_main.Camera1;
                TableLayoutPanel table = m_main.Form.tableCamera;
                // Remembered so the Esc case can check that the view returns to the same cell.
                TableLayoutPanelCellPosition cell = table.GetCellPosition(view);

                Mouse(view, "OnMouseDoubleClick", 10, 10);
                Form fullscreen = view.FindForm();
                // A double-click moves the view out of the table into a separate form, where it
                // fills the whole form.
                Assert.NotSame(m_main.Form, fullscreen);
                Assert.Equal(DockStyle.Fill, view.Dock);
                Assert.DoesNotContain(view, table.Controls.Cast<Control>());

                // Esc on the full-screen form returns the view to its old cell, and the table is
                // expected to hold just this view.
                Ui.Raise(fullscreen, "OnKeyDown", new KeyEventArgs(Keys.Escape));
                Assert.Same(table, view.Parent);
                Assert.Equal(cell, table.GetCellPosition(view));
                Assert.Single(table.Controls);

                // A second double-click toggles back as well, without Esc.
                Mouse(view, "OnMouseDoubleClick", 10, 10);
                Assert.NotSame(table, view.Parent);
                Mouse(view, "OnMouseDoubleClick", 10, 10);
                Assert.Same(table, view.Parent);
            });
        }

        [Fact]
        public void RecentStreamsListChoosesAndDeletes()
        {
            TGMTregistry registry = TGMTregistry.GetInstance();
            // The previous stream list is saved here and restored in the finally.
            string before = registry.ReadString("streams", "");
            try
            {
                Ui.Run(() =>
                {
                    PopupRecent popup = PopupRecent.GetInstance();
                    ListView list = (ListView)Ui.Get(popup, "listView1");
                    // Empty entries around ';' are skipped, so only a and b become rows, numbered
                    // from 1.
                    registry.SaveValue("streams", "a;;b;");
                    string[] rows = null;
                    // Selects the second row and confirms, so Choose is expected to return b; rows
                    // records what the list showed.
                    Ui.WhenModal(() =>
                    {
                        rows = list.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text).ToArray();
                        list.Items[1].Selected = true;
                        Click(popup, "btn_ok");
                    });
                    Assert.Equal("b", popup.Choose());
                    Assert.Equal(new[] { "1 a", "2 b" }, rows);

                    // Deleting the first row and closing without OK gives an empty choice and
                    // leaves b as the only stored stream.
                    Ui.WhenModal(() =>
                    {
                        list.Items[0].Selected = true;
                        Click(popup, "btn_delete");
                        popup.Close();
                    });
                    Assert.Equal("", popup.Choose());
                    Assert.Equal("b", registry.ReadString("streams", ""));
                });
            }
            finally
            {
                registry.SaveValue("streams", before);
            }
        }

        [Fact]
        public void ChosenRecentStreamRestartsCameraOne()
        {
            m_main.WaitForCount();
            // A 200x100 still image, listed second, gives a header size distinct from the 320x240
            // frames.
            string still = Path.Combine(Files.NewDir(), "still.png");
            using (Bitmap bmp = new Bitmap(200, 100))
                bmp.Save(still, System.Drawing.Imaging.ImageFormat.Png);
            TGMTregistry registry = TGMTregistry.GetInstance();
            registry.SaveValue("streams", m_main.Frames + ";" + still);

            Ui.Run(() =>
            {
                ListView list = (ListView)Ui.Get(PopupRecent.GetInstance(), "listView1");
                Ui.WhenModal(() =>
                {
                    list.Items[1].Selected = true;
                    Click(PopupRecent.GetInstance(), "btn_ok");
                });
                // The recent button opens the popup. The chosen path replaces camera 1's stream,
                // and the header is expected to report the new size within 5 s.
                Click(m_main.Form, "btn_recent");

                Assert.Equal(still, Program.cameras[0]);
                Label header = (Label)Ui.Get(m_main.Camera1, "lbl_ID");
                Assert.True(Ui.PumpUntil(() => header.Text == "CAMERA 1 - Vào (200x100)", 5000), header.Text);
            });
            // Choosing a stream neither reorders nor adds to the stored list.
            Assert.Equal(m_main.Frames + ";" + still, registry.ReadString("streams", ""));
        }

        [Fact]
        public void RoiEditorDrawsDragsAndSavesAndTheCameraReloadsIt()
        {
            m_main.WaitForCount();
            Ui.Run(() =>
            {
                FormROI editor = null;
                // Expected corners: the drag from (20,20) to (100,60) makes a box with corners
                // (20,20), (100,20), (100,60) and (20,60). The press at (101,61), one pixel off,
                // grabs (100,60) and drags it to (130,90).
                Point[] drawn = { new Point(20, 20), new Point(100, 20), new Point(130, 90), new Point(20, 60) };
                Point[] real = null;
                Ui.WhenModal(() =>
                {
                    editor = Application.OpenForms.OfType<FormROI>().Single();
                    PictureBox picture = editor.pictureBox1;
                    // The fixture's ROI line is selected and deleted with the Delete key, which
                    // leaves the list empty before drawing.
                    editor.lstPoint.SelectedIndex = 0;
                    Ui.Raise(editor.lstPoint, "OnKeyDown", new KeyEventArgs(Keys.Delete));
                    Assert.Empty(editor.lstPoint.Items);

                    Mouse(picture, "OnMouseDown", 20, 20);
                    Mouse(picture, "OnMouseMove", 100, 60);
                    Mouse(picture, "OnMouseUp", 100, 60);
                    Mouse(picture, "OnMouseMove", 101, 61, MouseButtons.None);
                    Mouse(picture, "OnMouseDown", 101, 61);
                    Mouse(picture, "OnMouseMove", 130, 90);
                    Mouse(picture, "OnMouseUp", 130, 90);
                    // Converted before the resize, while the picture still has the scale the
                    // points were drawn at.
                    real = drawn.Select(editor.ConvertToRealPoint).ToArray();

                    // After a resize the corners are drawn at the new scale, so the old place holds none.
                    editor.Size = new Size(editor.Width - 300, editor.Height - 150);
                    // A press at the moved corner's old place should grab nothing, so the saved
                    // corners are still expected to equal real.
                    Mouse(picture, "OnMouseMove", 130, 90, MouseButtons.None);
                    Mouse(picture, "OnMouseDown", 130, 90);
                    Mouse(picture, "OnMouseUp", 130, 90);
                    Click(editor, "btn_save");
                });
                // The crop button opens the editor as a dialog, and the gestures above act on it.
                // Afterwards camera 1 is expected to hold the saved points in its _quad.
                Click(m_main.Camera1, "btn_crop");

                // Only the camera index 0 line is checked. It must equal the editor's list entry
                // and start with the real corners.
                string line = File.ReadAllLines("ROI.txt").Single(l => l.StartsWith("0 "));
                Assert.Equal(editor.lstPoint.Items[0].ToString(), line);
                Assert.StartsWith("0 " + string.Join(" ", real.Select(p => p.X + " " + p.Y)), line);
                Quad quad = (Quad)Ui.Get(m_main.Camera1, "_quad");
                Assert.Equal(real, quad.points);
            });
        }

        [Fact]
        public void RoiEditorDeleteButtonRemovesTheLineAndSaveWithoutRoiWarns()
        {
            // A line for camera index 3 with arbitrary corners and size; others is what ROI.txt
            // should hold once that line is removed.
            File.AppendAllText("ROI.txt", "3 1 2 3 4 5 6 7 8 100 100\n");
            string[] others = File.ReadAllLines("ROI.txt").Where(l => !l.StartsWith("3 ")).ToArray();
            Ui.Run(() =>
            {
                using (Bitmap bmp = new Bitmap(100, 100))
                {
                    FormROI editor = new FormROI();
                    // Delete in the editor opened for camera 3 removes its line and leaves every
                    // other line unchanged.
                    Ui.WhenModal(() => Click(editor, "btn_delete"));
                    editor.ShowDialog(bmp, 3);
                    Assert.Equal(others, File.ReadAllLines("ROI.txt"));

                    editor = new FormROI();
                    Ui.WhenModal(() =>
                    {
                        // Saving with no ROI drawn shows a warning and writes nothing to ROI.txt.
                        Ui.Raise(editor, "OnKeyUp", new KeyEventArgs(Keys.Tab));
                        Click(editor, "btn_save");
                    });
                    editor.ShowDialog(bmp, 3);
                    Assert.EndsWith("Chưa vẽ vùng ROI", ((ToolStripStatusLabel)Ui.Get(editor, "lblMessage")).Text);
                    Assert.Equal(others, File.ReadAllLines("ROI.txt"));
                }
            });
        }
    }
}
