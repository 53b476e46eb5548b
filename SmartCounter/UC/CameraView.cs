/*
 * Hosts one camera: a native renderer draws the stream into a panel, and a background loop pulls
 * the newest frame for object detection and tracking. Start builds the detector and tracker once,
 * sets up the renderer, loads this camera's ROI quad from ROI.txt and starts the loop. The loop
 * and Detect share the _isReading flag, so only one frame is processed at a time. Detect filters
 * boxes, draws them, updates parallel per-track history lists and reports each track once when its
 * centre enters the quad. Double-clicking moves the control into a borderless fullscreen form,
 * leaving a placeholder in its original slot.
 */
using SmartCounter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TGMT;
using TGMTcontrols;
using WelsaTro;
using System.Linq;

namespace SmartCounter.UC
{
    public class CameraView : UserControl
    {
        Color pinkColor = Color.FromArgb(255, 1, 228);
        Color limeColor = Color.FromArgb(0, 176, 236);

        /// <summary>
        /// Track ids already passed to AddItem, so each is reported at most once while its history
        /// is kept. RemoveExpiredTrackHistories also drops the id from here, but RemoveTrackHistory
        /// does not.
        /// </summary>
        List<int> _IDshowns = new List<int>();
        List<int> _IDs = new List<int>();
        // History centroid của từng IDs. Luôn giữ song song theo thứ tự 1 - 1 với _IDs
        List<List<Point>> _centroids = new List<List<Point>>();
        /// <summary>
        /// For each entry of _IDs, the _trackingFrameIndex at which that track was last seen. Every
        /// add and remove touches _IDs, _centroids and this list together, so a single index refers
        /// to the same track in all three.
        /// </summary>
        readonly List<int> _lastSeenFrames = new List<int>();
        /// <summary>
        /// Each track keeps its latest 20 centres, with the oldest dropped first.
        /// GetMovementDirection looks back at most 6 entries within this window.
        /// </summary>
        const int MAX_CENTROIDS = 20;
        /// <summary>
        /// A history is dropped once more than 10 tracked frames pass without its id. For example,
        /// a track last seen at frame 100 is kept through frame 110 and removed at frame 111.
        /// </summary>
        const int MAX_MISSING_FRAMES = 10;
        /// <summary>
        /// Advanced once per Detect call with tracking on, before the tracker update. Only
        /// ResetTracking sets it back to 0.
        /// </summary>
        int _trackingFrameIndex;

        /// <summary>
        /// This camera's ROI from ROI.txt, or null when there is none. The entry test reads it as
        /// an axis-aligned box: points 0 and 1 give the X range, and points 0 and 2 give the Y
        /// range.
        /// </summary>
        Quad _quad;
        /// <summary>
        /// Set by Stop and cleared by Start. The loop, Detect and the resolution probe read it from
        /// other threads and stop their work when it is set.
        /// </summary>
        private bool m_formClosed = false;

        /// <summary>
        /// Detect builds a new list and swaps it in under this lock instead of editing _rects in
        /// place, so a reader holding the lock always sees one complete frame's boxes.
        /// </summary>
        object _lockerRect = new object();
        List<Rectangle> _rects = new List<Rectangle>();

        /// <summary>
        /// Stays -1 until Start. It then serves as the camera id for the renderer and as the index
        /// into Program.ways and Program.cameras.
        /// </summary>
        public int _camIdx = -1;

        Pen _penDash = new Pen(Color.Blue, 6) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash };
        Pen _penRect = new Pen(Color.Lime, 6);
        Pen _limePen = new Pen(Color.Lime, 6);
        Pen _yellowPen = new Pen(Color.Yellow, 6);
        List<Color> _colors = new List<Color>() { Color.Lime, Color.Yellow, Color.Cyan, Color.Magenta, Color.Orange, Color.Pink, Color.LightGreen, Color.LightBlue };

        SolidBrush _redBrush = new SolidBrush(Color.FromArgb(255, 1, 228));
        SolidBrush _whiteBrush = new SolidBrush(Color.White);
        int _fontSize = 30;

        /// <summary>
        /// Margin in pixels given to IsOverlap when Detect rejects boxes that come too close to the
        /// frame border.
        /// </summary>
        int _PADDING = 10;

        Font font = new Font("Arial", 30, FontStyle.Bold, GraphicsUnit.Pixel);

        /// <summary>
        /// True while a frame is being processed or the display is not ready yet. It starts true so
        /// the loop idles until InitNativeDisplay clears it. The loop sets it before starting each
        /// Detect task and the task clears it in finally, so a new frame is taken only after the
        /// previous one is done.
        /// </summary>
        AtomicBool _isReading = new AtomicBool(true);

        /// <summary>
        /// Text from Program.ways for this camera; when not empty it is appended to the title
        /// label.
        /// </summary>
        string _way = "";

        // Sử dụng namespace đầy đủ cho CameraWall
        private CameraWall.CameraWall _displayWall;


        /// <summary>
        /// Created on the first Start and reused by later Start calls.
        /// </summary>
        private YOLODetector _detector;


        // tracker cho luong nay
        private YOLOBYTETracker _tracker;
        /// <summary>
        /// Cancels the frame loop; StopDetect disposes it and sets it to null.
        /// </summary>
        private System.Threading.CancellationTokenSource _aiLoopCts;
        private Task _detectLoopTask;
        /// <summary>
        /// The latest per-frame Detect task; Stop waits on it before tearing down the renderer.
        /// </summary>
        private Task _detectTask;
        /// <summary>
        /// Reset to 0 on Start. Each poll passes it to TryGetLatestAiFrameBitmap and replaces it
        /// with the frame id that comes back.
        /// </summary>
        private ulong _lastAiFrameId;
        /// <summary>
        /// Source frame size, taken from the renderer probe, from ROI.txt, or from a crop snapshot.
        /// SetQuad passes it so the quad can be placed in the right coordinates.
        /// </summary>
        private int _sourceWidth;
        private int _sourceHeight;

        /// <summary>
        /// State that EnterFullscreen saves and RestoreFromFullscreen uses to put the control back
        /// exactly where it was.
        /// </summary>
        private Form _fullscreenForm;
        private Control _fullscreenOriginalParent;
        private Panel _fullscreenPlaceholder;
        private int _fullscreenOriginalIndex;
        private Rectangle _fullscreenOriginalBounds;
        private DockStyle _fullscreenOriginalDock;
        private AnchorStyles _fullscreenOriginalAnchor;
        private Padding _fullscreenOriginalMargin;
        private TableLayoutPanelCellPosition _fullscreenOriginalCell;
        private int _fullscreenOriginalRowSpan;
        private int _fullscreenOriginalColumnSpan;
        private IntPtr _fullscreenOriginalRenderHandle;

        private IContainer components = null;
        private Panel pnCamera0;
        private BackgroundWorker workerLoading;
        private GradientPanel gradientPanel1;
        private ProcessingControl circle0;
        private Label lbl_ID;
        private DefaultButton btn_option;
        private DefaultButton btn_takePicture;
        private DefaultButton btn_crop;

        /// <summary>
        /// Child panels and the label receive their own mouse events, so the double-click handler
        /// is attached to each of them as well as to the control. Otherwise a double-click over the
        /// video or the header would not toggle fullscreen.
        /// </summary>
        public CameraView()
        {
            
            InitializeComponent();

            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint |
                        ControlStyles.AllPaintingInWmPaint |
                        ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();

            circle0.Enabled = false;

            MouseDoubleClick += CameraView_MouseDoubleClick;
            pnCamera0.MouseDoubleClick += CameraView_MouseDoubleClick;
            gradientPanel1.MouseDoubleClick += CameraView_MouseDoubleClick;
            lbl_ID.MouseDoubleClick += CameraView_MouseDoubleClick;
        }


        /// <summary>
        /// Order matters here. Detector and tracker must exist before the loop runs, and the
        /// renderer must exist before LoadQuads, because SetQuad does nothing without a renderer.
        /// StartDetect comes last. Any exception is shown in a message box. The finally stops the
        /// spinner even on success, and the resolution probe stops it again once a size is known.
        /// </summary>
        public void Start(int idx)
        {
           
            _camIdx = idx;
            _way = Program.ways[idx];
            lbl_ID.Text = $"CAMERA {idx + 1}";
            if (_way != "")
                lbl_ID.Text += $" - {_way}";
            this.m_formClosed = false;
            this.circle0.Enabled = true;
            // With the renderer cleared, InitNativeDisplay builds a new one on every Start.
            _displayWall = null;
            _lastAiFrameId = 0;
            try
            {
                if (_detector == null)
                {
                    _detector = new TGMT.YOLODetector(Program.weightPath, Program.classesPath, Program.inputWidth, Program.inputHeight);
                }
                if (_tracker == null)
                {
                    _tracker = new TGMT.YOLOBYTETracker(Program.trackThresh, Program.trackBuffer, Program.matchThresh, Program.maxAge);
                    _tracker.loadClassesFromFile(Program.classesPath);
                }

                InitNativeDisplay(Program.cameras[_camIdx], pnCamera0);

                LoadQuads();

                StartDetect();

                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                circle0.Enabled = false;
            }
        }
        /// <summary>
        /// An empty url returns early and leaves _isReading true, so the frame loop keeps idling.
        /// The panel handle has to exist before it is given to the renderer.
        /// </summary>
        private void InitNativeDisplay(string url, Panel panelDisplay)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                circle0.Enabled = false;
                return;
            }

            if (!panelDisplay.IsHandleCreated)
            {
                panelDisplay.CreateControl();
            }

            if (_displayWall == null)
            {
                _displayWall = new CameraWall.CameraWall();
                if (!_displayWall.Initialize(panelDisplay.Handle))
                {
                    throw new Exception("Cannot initialize native camera renderer.");
                }

                _displayWall.Resize(panelDisplay.ClientSize.Width, panelDisplay.ClientSize.Height);
                _displayWall.SetGridLayout(1, 1);
                // Unsubscribing before subscribing keeps exactly one Resize handler, even when the
                // panel already had one attached.
                panelDisplay.Resize -= pnCamera0_Resize;
                panelDisplay.Resize += pnCamera0_Resize;
            }

            // The camera is removed before it is added, so a repeated call replaces the stream
            // instead of adding a second one.
            _displayWall.RemoveCamera(_camIdx);
            _displayWall.AddCamera(_camIdx, url, Program.enableHardwareDecoding);
            _displayWall.AssignCameraToCell(0, _camIdx);
            _displayWall.ClearCameraRoi(_camIdx);
            _displayWall.Start();

            // Runs without being awaited; the label gains the resolution whenever the probe
            // succeeds.
            _ = UpdateSourceResolutionAsync();

            // The renderer is ready, so clearing the flag lets DetectLoopAsync start pulling
            // frames.
            _isReading.Set(false);

            WelsaTro.TGMTsound.PlaySoundAsync("comedy_pop_finger_in_mouth_001.mp3");
        }

        /// <summary>
        /// Polls the renderer up to 50 times, 100 ms apart, which gives up after about 5 seconds.
        /// It stops early if Stop has run or the renderer is gone. On success it stores the size
        /// and posts the label and spinner update through BeginInvoke.
        /// </summary>
        private async Task UpdateSourceResolutionAsync()
        {
            for (int i = 0; i < 50; i++)
            {
                if (m_formClosed || _displayWall == null)
                    return;

                int width = 0;
                int height = 0;
                if (_displayWall.TryGetCameraSourceResolution(_camIdx, ref width, ref height))
                {
                    _sourceWidth = width;
                    _sourceHeight = height;

                    if (!this.IsDisposed && this.IsHandleCreated)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            lbl_ID.Text += $" ({width}x{height})";
                            circle0.Enabled = false;
                        }));
                    }
                    return;
                }

                await Task.Delay(100);
            }

            Console.WriteLine($"Camera {_camIdx}: source resolution is not available.");
        }
        /// <summary>
        /// Skips zero or negative sizes, such as those of a minimized or collapsed panel, and
        /// passes any other client size on to the renderer.
        /// </summary>
        private void pnCamera0_Resize(object sender, EventArgs e)
        {
            Panel panel = sender as Panel;
            if (_displayWall == null || panel == null)
                return;

            int width = panel.ClientSize.Width;
            int height = panel.ClientSize.Height;
            if (width <= 0 || height <= 0)
                return;

            _displayWall.Resize(width, height);
        }

        /// <summary>
        /// Unlike InitNativeDisplay, this leaves out the hardware-decoding flag, the ROI clear and
        /// the resolution probe. It only swaps the stream, or does the full setup when there is no
        /// renderer yet.
        /// </summary>
        private void RestartDisplay(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return;

            if (_displayWall == null)
            {
                InitNativeDisplay(url, pnCamera0);
                return;
            }

            _displayWall.RemoveCamera(_camIdx);
            _displayWall.AddCamera(_camIdx, url);
            _displayWall.AssignCameraToCell(0, _camIdx);
            _displayWall.Start();
        }
        private void StartDetect()
        {
            // Cancels any running loop first, so a repeated Start leaves one loop per control.
            StopDetect();

            _aiLoopCts = new CancellationTokenSource();
            CancellationToken token = _aiLoopCts.Token;
            _detectLoopTask = Task.Run(() => DetectLoopAsync(token), token);
        }

        /// <summary>
        /// A synchronous loop on a pool thread that blocks with Thread.Sleep and returns a finished
        /// Task only after it exits. It polls every 100 ms while the display is missing, a frame is
        /// in flight or no frame is ready. Exceptions are swallowed and the loop carries on.
        /// </summary>
        private Task DetectLoopAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested && !m_formClosed)
            {
                try
                {
                    if (_displayWall == null || _isReading.Get())
                    {
                        Thread.Sleep(100);
                        continue;
                    }

                    ulong frameId = 0;
                    Bitmap bmp = null;
                    if (!_displayWall.TryGetLatestAiFrameBitmap(_camIdx, _lastAiFrameId, ref frameId, ref bmp))
                    {
                        Thread.Sleep(100);
                        continue;
                    }

                    // The flag is set before the task is queued, so the next pass of the loop
                    // waits for this frame instead of taking another.
                    _lastAiFrameId = frameId;
                    _isReading.Set(true);
                    // Advances the spinner on the UI thread once per frame taken.
                    TGMTthread.BeginInvokeSafe(this, () => circle0.Next());
                    // The bitmap is handed over to this task, which disposes it in finally whether
                    // Detect succeeds or throws.
                    _detectTask = Task.Run(() =>
                    {
                        try
                        {
                            Detect(bmp);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"Camera {_camIdx}: {ex.Message}");
                            _isReading.Set(false);
                        }
                        finally
                        {
                            bmp.Dispose();
                            _isReading.Set(false);
                        }
                    });
                }
                catch
                {
                }
            }

            return Task.CompletedTask;
        }


        /// <summary>
        /// Cancel only signals the token. The loop leaves at its next check, and this method does
        /// not wait for it.
        /// </summary>
        private void StopDetect()
        {
            if (_aiLoopCts != null)
            {
                _aiLoopCts.Cancel();
                _aiLoopCts.Dispose();
                _aiLoopCts = null;
            }
        }
        public void Stop()
        {
            // The flag is set first, so the loop and any running Detect stop early before the
            // renderer is torn down.
            m_formClosed = true;
            StopDetect();
            // the frame in hand finishes before the renderer goes
            _detectTask?.Wait();

            if (_displayWall != null)
            {
                _displayWall.Stop();
                _displayWall.RemoveCamera(_camIdx);
                _displayWall.Dispose();
                _displayWall = null;
            }
        }


        /// <summary>
        /// Each line of ROI.txt is "cam x1 y1 x2 y2 x3 y3 x4 y4", optionally followed by "width
        /// height". For example, "0 100 50 500 50 500 400 100 400 1920 1080" sets the quad for
        /// camera 0 together with its source size. Lines with fewer than 9 tokens are skipped, and
        /// the first line for this camera wins. A bad number makes int.Parse throw, which Start
        /// reports in its message box.
        /// </summary>
        private void LoadQuads()
        {
            _quad = null;

            var filePath = "ROI.txt";
            if (!File.Exists(filePath))
            {
                SetQuad();
                return;
            }

            var lines = System.IO.File.ReadAllLines(filePath);
            if (lines.Length == 0)
            {
                SetQuad();
                return;
            }

            foreach (var line in lines)
            {
                var tokens = line.Split(' ');
                if (tokens.Length >= 9)
                {
                    var camIdx = int.Parse(tokens[0]);
                    if (camIdx == _camIdx)
                    {
                        var x1 = int.Parse(tokens[1]);
                        var y1 = int.Parse(tokens[2]);
                        var x2 = int.Parse(tokens[3]);
                        var y2 = int.Parse(tokens[4]);
                        var x3 = int.Parse(tokens[5]);
                        var y3 = int.Parse(tokens[6]);
                        var x4 = int.Parse(tokens[7]);
                        var y4 = int.Parse(tokens[8]);

                        // The size is read only when exactly 11 tokens are present; with 10 tokens
                        // the tenth is ignored.
                        if (tokens.Length == 11)
                        {
                            _sourceWidth = int.Parse(tokens[9]);
                            _sourceHeight = int.Parse(tokens[10]);
                        }
                        _quad = new Quad(x1, y1, x2, y2, x3, y3, x4, y4);
                        break;
                    }
                }
            }

            SetQuad();
        }
        /// <summary>
        /// No quad, a quad without 4 points, or a quad with every point at (0,0) clears the ROI.
        /// Otherwise the quad is sent with the source size so the renderer can map it onto the
        /// display.
        /// </summary>
        private void SetQuad()
        {
            if (_displayWall == null)
                return;

            if (_quad == null || _quad.points.Count != 4 || _quad.points.All(p => p.X == 0 && p.Y == 0))
            {
                _displayWall.ClearCameraRoi(_camIdx);
                return;
            }

            _displayWall.SetCameraRoiFromSourceQuad(
                _camIdx,
                _sourceWidth,
                _sourceHeight,
                _quad.points[0].X, _quad.points[0].Y,
                _quad.points[1].X, _quad.points[1].Y,
                _quad.points[2].X, _quad.points[2].Y,
                _quad.points[3].X, _quad.points[3].Y,
                Color.Blue.ToArgb(),
                3f,
                CameraWall.RoiLineStyle.Dash,
                14f,
                8f);
        }
        /// <summary>
        /// Builds the detector on the worker's thread. The completion handler then clears
        /// _isReading and stops the spinner.
        /// </summary>
        private void workerLoading_DoWork(object sender, DoWorkEventArgs e)
        {
            _detector = new YOLODetector(Program.weightPath, Program.classesPath, Program.inputWidth, Program.inputHeight);
        }
        private void workerLoading_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _isReading.Set(false);
            circle0.Enabled = false;
        }
        /// <summary>
        /// Takes the newest frame by passing 0 as the last frame id, and records its size so an ROI
        /// drawn on it matches the source coordinates. The quad is reloaded after the dialog so a
        /// saved ROI takes effect straight away. The finally disposes the snapshot even if the
        /// dialog throws.
        /// </summary>
        private void btn_crop_Click(object sender, EventArgs e)
        {
            if (_displayWall == null)
            {
                MessageBox.Show("Camera chưa kết nối", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            ulong frameId = 0;
            Bitmap bmp = null;
            if (!_displayWall.TryGetLatestAiFrameBitmap(_camIdx, 0, ref frameId, ref bmp))
            {
                MessageBox.Show("Không đọc được camera", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (bmp == null)
                return;

            _sourceWidth = bmp.Width;
            _sourceHeight = bmp.Height;
            try
            {
                var fm = new FormROI();
                fm.ShowDialog(bmp, _camIdx);
                LoadQuads();
            }
            finally
            {
                bmp?.Dispose();
            }
        }
        private void btn_takePicture_Click(object sender, EventArgs e)
        {
            // The name has one-second resolution, so two captures within the same second write to
            // the same file.
            var dtStr = DateTime.Now.ToString("yyyy-MM-dd__HH-mm-ss");
            var path = $@"{Application.StartupPath}\input\{dtStr}.jpg";

            if (_displayWall == null)
            {
                MessageBox.Show("Camera chưa kết nối", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            ulong frameId = 0;
            Bitmap bmp = null;
            if (!_displayWall.TryGetLatestAiFrameBitmap(_camIdx, 0, ref frameId, ref bmp))
            {
                MessageBox.Show("Không đọc được camera", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The input folder under the application directory must already exist for the save to
            // succeed.
            bmp.Save(path, ImageFormat.Jpeg);
            bmp.Dispose();

            FormMain.GetInstance().PrintSuccess(path, 2000);


            // Opens the saved image with the program the shell associates with JPEG files.
            System.Diagnostics.Process.Start(path);
        }
        private void btn_option_Click(object sender, EventArgs e)
        {
      
        }

        /// <summary>
        /// Runs on a pool thread, one frame at a time. Boxes are filtered in order: empty size,
        /// score below Program.minQuadScore when that is positive, class outside
        /// Program.targetClasses when that list is set, and boxes whose expanded rectangle touches
        /// the frame border. The boxes left are drawn, fed to the tracker, and used to report
        /// tracks that enter the quad.
        /// </summary>
        private void Detect(Bitmap frame)
        {
            if (frame == null || m_formClosed)
                return;

            Size frameSize = frame.Size;
            Rectangle frameRect = new Rectangle(0, 0, frame.Width, frame.Height);

            Bitmap frameTracking = null;
            Bitmap fullResFrame = null;
            Bitmap detectionFrame = null;
            try
            {
                // frameTracking is kept untouched for crops, while detection runs on its own
                // clone, so the caller's bitmap is only read. All clones are released in finally.
                frameTracking = TGMTimage.FastClone(frame);
                fullResFrame = TGMTimage.FastClone(frame);

                float positionRatio = 1;

                detectionFrame = TGMTimage.FastClone(fullResFrame);

                Predicted predicted = _detector.Detect(detectionFrame);

                int count = predicted.boxes.Count;
                var rects = new List<Rectangle>();
                var boxes = new List<Box>();
                var trackerRects = new List<RectangleF>();
                var confidences = new List<float>();
                var classNames = new List<string>();
                var classIds = new List<int>();
                for (int i = 0; i < count; i++)
                {
                    Box box = predicted.boxes[i];
                    Rectangle rect = box.rect;
                    if (rect.Width <= 0 || rect.Height <= 0)
                        continue;
                    if (Program.minQuadScore > 0f && box.score < Program.minQuadScore)
                        continue;
                    // Skipped classes are logged in the main form one box at a time.
                    if (Program.targetClasses != null && Program.targetClasses.Count > 0 && !Program.targetClasses.Contains(box.className))
                    {
                        FormMain.GetInstance().PrintError($"Bỏ qua loại: {box.className}", 2000);
                        continue;
                    }

                    rect.X = (int)(rect.X * positionRatio);
                    rect.Y = (int)(rect.Y * positionRatio);
                    rect.Width = (int)(rect.Width * positionRatio);
                    rect.Height = (int)(rect.Height * positionRatio);
                    // The box is grown by Program.EXPAND_RATIO and then tested against the frame
                    // edges with _PADDING. Objects cut off at the border are dropped before
                    // tracking.
                    if (TGMTshape.IsOverlap(TGMTtransform.Expand(frameSize, rect, Program.EXPAND_RATIO), frameRect, _PADDING))
                    {
                        FormMain.GetInstance().PrintMessage("Đối tượng vượt ra ngoài khung hình", 2000);
                        continue;
                    }

                    // These four lists stay index-aligned and are passed to the tracker as
                    // parallel arrays.
                    trackerRects.Add(new RectangleF(rect.X, rect.Y, rect.Width, rect.Height));
                    rects.Add(rect);
                    confidences.Add(box.score);
                    classNames.Add(box.className);
                    classIds.Add(box.classID);

                    box.rect = rect;
                    boxes.Add(box);
                }

                lock (_lockerRect)
                    _rects = new List<Rectangle>(rects);

                // Boxes are sent in frame pixels together with the frame size. An empty result
                // clears the old boxes, so they do not stay on screen.
                if (Program.enableRenderResult && !m_formClosed && _displayWall != null)
                {
                    if (rects.Count > 0)
                    {
                        _displayWall.SetCameraFancyBoxes(
                            _camIdx,
                            frameSize.Width,
                            frameSize.Height,
                            rects.ToArray(),
                            Color.Lime.ToArgb(),
                            4f
                            );
                    }
                    else
                    {
                        _displayWall.ClearCameraFancyBoxes(_camIdx);
                    }
                }


                if (Program.enableTracking)
                {
                    // The counter is advanced before the update, so both new histories and
                    // refreshed ones are stamped with this frame's number.
                    _trackingFrameIndex++;
                    TrackResultManaged[] results = _tracker.Update(trackerRects.ToArray(), confidences.ToArray(), classNames.ToArray(), classIds.ToArray());
                    var imagePoints = _quad != null ? _quad.points : null;
                    for (int i = 0; i < results.Length; i++)
                    {
                        TrackResultManaged track = results[i];
                        RectangleF trackRectF = track.rect;
                        // A track whose centre has left the frame loses its history right away
                        // instead of waiting to expire.
                        if (IsTrackOutsideFrame(trackRectF, frameSize))
                        {
                            RemoveTrackHistory(track.id);
                            continue;
                        }

                        Rectangle trackRect = new Rectangle((int)trackRectF.X, (int)trackRectF.Y, (int)trackRectF.Width, (int)trackRectF.Height);
                        Rectangle expandedRect = TGMTtransform.Expand(frameSize, trackRect, Program.EXPAND_RATIO);
                        GetTrackColor(track.id);
                        Point trackCenter = new Point((int)(trackRectF.X + (trackRectF.Width / 2f)), (int)(trackRectF.Y + (trackRectF.Height / 2f)));

                        // A new id starts with a single centre. A known id gains a point only when
                        // its centre has moved, so a still object does not fill the 20-point
                        // window, yet its last-seen frame is refreshed either way.
                        int historyIndex = _IDs.IndexOf(track.id);
                        if (historyIndex < 0)
                        {
                            _IDs.Add(track.id);
                            _centroids.Add(new List<Point> { trackCenter });
                            _lastSeenFrames.Add(_trackingFrameIndex);
                            historyIndex = _IDs.Count - 1;
                        }
                        else
                        {
                            List<Point> history = _centroids[historyIndex];
                            if (history.Count == 0 || history[history.Count - 1] != trackCenter)
                                history.Add(trackCenter);
                            while (history.Count > MAX_CENTROIDS)
                                history.RemoveAt(0);
                            _lastSeenFrames[historyIndex] = _trackingFrameIndex;
                        }

                        // Strict bounds test against the quad. With points (100,50), (500,50),
                        // (500,400), (100,400), a centre of (300,200) passes, while (100,200)
                        // fails because the comparison is strict. The id is recorded before
                        // posting, so a later frame cannot report it again.
                        if (!_IDshowns.Contains(track.id)
                            && imagePoints != null
                            && trackCenter.X > imagePoints[0].X && trackCenter.X < imagePoints[1].X
                            && trackCenter.Y > imagePoints[0].Y && trackCenter.Y < imagePoints[2].Y)
                        {
                            _IDshowns.Add(track.id);

                            // frameTracking is disposed at the end of this method, so the UI
                            // callback gets its own clone and crop. It disposes both with using
                            // after AddItem. The direction is worked out now from the history as
                            // it stands.
                            Bitmap frame_ = TGMTimage.FastClone(frameTracking);
                            Bitmap cropped_ = TGMTimage.CropBitmap(frame_, expandedRect);
                            string direction = GetMovementDirection(_centroids[historyIndex]);

                            TGMTthread.BeginInvokeSafe(this, () =>
                           {
                               using (frame_)
                               using (cropped_)
                               {
                                   FormMain.GetInstance().AddItem(frame_, cropped_, _camIdx, expandedRect, track, direction);
                               }
                           });
                        }
                    }

                    // Expiry runs after the loop, so every track seen in this frame has already
                    // refreshed its last-seen value.
                    RemoveExpiredTrackHistories();

                    UpdateCameraWallTrackLines(_camIdx, frameSize.Width, frameSize.Height);
                }
                else
                {
                    _displayWall.ClearCameraTrackLines(_camIdx);
                }

                // Waits at least 10 ms per frame while _isReading is still true, which also limits
                // how fast the loop can start the next frame.
                Thread.Sleep(Program.delay < 10 ? 10 : Program.delay);
            }
            finally
            {
                frameTracking?.Dispose();
                fullResFrame?.Dispose();
                detectionFrame?.Dispose();
            }
        }

        /// <summary>
        /// Only the left button toggles; other buttons are ignored.
        /// </summary>
        private void CameraView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ToggleFullscreen();
            }
        }

        /// <summary>
        /// Calls from other threads are sent back to the UI thread. Closing the fullscreen form
        /// raises FormClosing, and that handler does the restore.
        /// </summary>
        private void ToggleFullscreen()
        {
            if (IsDisposed || Disposing)
                return;

            if (InvokeRequired)
            {
                BeginInvoke(new Action(ToggleFullscreen));
                return;
            }

            if (_fullscreenForm != null)
            {
                _fullscreenForm.Close();
            }
            else
            {
                EnterFullscreen();
            }
        }

        /// <summary>
        /// Needs a parent, and does nothing if fullscreen is already active. A placeholder with the
        /// same bounds, dock, anchor, margin and table cell takes this control's slot, so siblings
        /// do not reflow while it is away. The form is borderless, topmost and covers the screen
        /// the control was on.
        /// </summary>
        private void EnterFullscreen()
        {
            if (_fullscreenForm != null || Parent == null)
                return;

            Form owner = FindForm();
            Screen screen = Screen.FromControl(this);
            _fullscreenOriginalParent = Parent;
            _fullscreenOriginalIndex = Parent.Controls.GetChildIndex(this);
            _fullscreenOriginalBounds = Bounds;
            _fullscreenOriginalDock = Dock;
            _fullscreenOriginalAnchor = Anchor;
            _fullscreenOriginalMargin = Margin;
            _fullscreenOriginalRenderHandle = pnCamera0.IsHandleCreated ? pnCamera0.Handle : IntPtr.Zero;

            TableLayoutPanel parentTableLayout = _fullscreenOriginalParent as TableLayoutPanel;
            if (parentTableLayout != null)
            {
                _fullscreenOriginalCell = parentTableLayout.GetCellPosition(this);
                _fullscreenOriginalRowSpan = parentTableLayout.GetRowSpan(this);
                _fullscreenOriginalColumnSpan = parentTableLayout.GetColumnSpan(this);
            }

            _fullscreenPlaceholder = new Panel
            {
                Bounds = Bounds,
                Dock = Dock,
                Anchor = Anchor,
                Margin = Margin,
                MinimumSize = MinimumSize,
                BackColor = BackColor
            };

            // Layout is suspended so that removing the control, adding the placeholder and moving
            // it to the original index happen in one layout pass.
            _fullscreenOriginalParent.SuspendLayout();
            try
            {
                _fullscreenOriginalParent.Controls.Remove(this);
                _fullscreenOriginalParent.Controls.Add(_fullscreenPlaceholder);
                _fullscreenOriginalParent.Controls.SetChildIndex(_fullscreenPlaceholder, _fullscreenOriginalIndex);

                TableLayoutPanel placeholderTableLayout = _fullscreenOriginalParent as TableLayoutPanel;
                if (placeholderTableLayout != null)
                {
                    placeholderTableLayout.SetCellPosition(_fullscreenPlaceholder, _fullscreenOriginalCell);
                    placeholderTableLayout.SetRowSpan(_fullscreenPlaceholder, _fullscreenOriginalRowSpan);
                    placeholderTableLayout.SetColumnSpan(_fullscreenPlaceholder, _fullscreenOriginalColumnSpan);
                }
            }
            finally
            {
                _fullscreenOriginalParent.ResumeLayout(true);
            }

            _fullscreenForm = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.Manual,
                Bounds = screen.Bounds,
                ShowInTaskbar = false,
                KeyPreview = true,
                TopMost = true,
                BackColor = Color.Black
            };
            _fullscreenForm.KeyDown += FullscreenForm_KeyDown;
            _fullscreenForm.FormClosing += FullscreenForm_FormClosing;

            _fullscreenForm.Show(owner);

            // Add the camera after the fullscreen form has a real handle; the native renderer creates its HWND synchronously.
            _fullscreenForm.Controls.Add(this);
            Margin = Padding.Empty;
            Dock = DockStyle.Fill;

            RefreshNativeRendererSize();
            CheckNativeRenderHandle();
        }

        /// <summary>
        /// Escape closes the fullscreen form; marking the key handled and suppressing it keeps it
        /// from reaching other controls.
        /// </summary>
        private void FullscreenForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Escape)
                return;

            e.Handled = true;
            e.SuppressKeyPress = true;
            _fullscreenForm?.Close();
        }

        private void FullscreenForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            RestoreFromFullscreen();
        }

        /// <summary>
        /// _fullscreenForm is cleared before anything else, so a second call returns at once. If
        /// the old parent or this control is disposed, only the placeholder is cleaned up.
        /// Otherwise the control goes back to its saved index, table cell and spans.
        /// </summary>
        private void RestoreFromFullscreen()
        {
            Form fullscreenForm = _fullscreenForm;
            Control originalParent = _fullscreenOriginalParent;

            if (fullscreenForm == null)
                return;

            _fullscreenForm = null;
            fullscreenForm.Controls.Remove(this);

            if (originalParent == null || originalParent.IsDisposed || IsDisposed)
            {
                _fullscreenPlaceholder?.Dispose();
                _fullscreenPlaceholder = null;
                _fullscreenOriginalParent = null;
                return;
            }

            originalParent.SuspendLayout();
            try
            {
                originalParent.Controls.Remove(_fullscreenPlaceholder);
                originalParent.Controls.Add(this);
                // The saved index is limited to the last valid position in case the parent now has
                // fewer children.
                originalParent.Controls.SetChildIndex(this, Math.Min(_fullscreenOriginalIndex, originalParent.Controls.Count - 1));

                TableLayoutPanel parentTableLayout = originalParent as TableLayoutPanel;
                if (parentTableLayout != null)
                {
                    parentTableLayout.SetCellPosition(this, _fullscreenOriginalCell);
                    parentTableLayout.SetRowSpan(this, _fullscreenOriginalRowSpan);
                    parentTableLayout.SetColumnSpan(this, _fullscreenOriginalColumnSpan);
                }

                Margin = _fullscreenOriginalMargin;
                Anchor = _fullscreenOriginalAnchor;
                Dock = _fullscreenOriginalDock;
                // Bounds are restored only when the control is not docked, because docking sets
                // the bounds from the parent.
                if (Dock == DockStyle.None)
                    Bounds = _fullscreenOriginalBounds;
            }
            finally
            {
                originalParent.ResumeLayout(true);
                _fullscreenPlaceholder.Dispose();
                _fullscreenPlaceholder = null;
                _fullscreenOriginalParent = null;
            }

            RefreshNativeRendererSize();
            CheckNativeRenderHandle();
        }

        /// <summary>
        /// Reuses the resize handler to push the panel's current size to the renderer after the
        /// control has moved between parents.
        /// </summary>
        private void RefreshNativeRendererSize()
        {
            if (_displayWall != null && pnCamera0.IsHandleCreated)
            {
                pnCamera0_Resize(pnCamera0, EventArgs.Empty);
            }
        }

        private void CheckNativeRenderHandle()
        {
            if (_fullscreenOriginalRenderHandle == IntPtr.Zero || !pnCamera0.IsHandleCreated)
                return;

        }

        /// <summary>
        /// Builds one line per history that has at least one point, using source-frame coordinates.
        /// The renderer is checked only after the lines are built, and an empty set clears the
        /// lines shown before.
        /// </summary>
        private void UpdateCameraWallTrackLines(int cameraId, int sourceWidth, int sourceHeight)
        {
            var trackLines = new List<CameraWall.TrackLineDto>();
            for (int i = 0; i < _centroids.Count; i++)
            {
                List<Point> points = _centroids[i];
                if (points == null || points.Count == 0)
                    continue;

                trackLines.Add(new CameraWall.TrackLineDto
                {
                    TrackId = _IDs[i],
                    Points = points.ToArray(),
                    Argb = Color.Lime.ToArgb(),
                    Thickness = 4f
                });
            }

            if (m_formClosed || _displayWall == null)
                return;

            if (trackLines.Count == 0)
            {
                _displayWall.ClearCameraTrackLines(cameraId);
            }
            else
            {
                _displayWall.SetCameraTrackLines(cameraId, sourceWidth, sourceHeight, trackLines.ToArray());
            }
        }

        private void RemoveExpiredTrackHistories()
        {
            // Walks backwards so that RemoveAt does not shift entries that have not been visited
            // yet. All three lists and the shown-id list are trimmed together.
            for (int i = _IDs.Count - 1; i >= 0; i--)
            {
                if (_trackingFrameIndex - _lastSeenFrames[i] <= MAX_MISSING_FRAMES)
                    continue;

                int trackId = _IDs[i];
                _IDs.RemoveAt(i);
                _centroids.RemoveAt(i);
                _lastSeenFrames.RemoveAt(i);
                _IDshowns.Remove(trackId);
            }
        }

        /// <summary>
        /// Empties every history list and the shown-id list, restarts the frame counter and clears
        /// the drawn lines.
        /// </summary>
        private void ResetTracking(int cameraId)
        {
            _IDs.Clear();
            _centroids.Clear();
            _lastSeenFrames.Clear();
            _IDshowns.Clear();
            _trackingFrameIndex = 0;

            if (_displayWall != null)
                _displayWall.ClearCameraTrackLines(cameraId);
        }

        /// <summary>
        /// Uses the box centre. The right and bottom edges are exclusive: in a frame 1920 wide, a
        /// centre X of 1920 counts as outside.
        /// </summary>
        private bool IsTrackOutsideFrame(RectangleF rect, Size frameSize)
        {
            float centerX = rect.X + (rect.Width * 0.5f);
            float centerY = rect.Y + (rect.Height * 0.5f);
            return centerX < 0f || centerX >= frameSize.Width || centerY < 0f || centerY >= frameSize.Height;
        }

        /// <summary>
        /// Removes the id from the three parallel lists, but leaves _IDshowns unchanged.
        /// </summary>
        private void RemoveTrackHistory(int trackId)
        {
            int historyIndex = _IDs.IndexOf(trackId);
            if (historyIndex < 0)
                return;

            _IDs.RemoveAt(historyIndex);
            _centroids.RemoveAt(historyIndex);
            _lastSeenFrames.RemoveAt(historyIndex);
        }

        private static Color GetTrackColor(int trackId)
        {
            Color[] palette =
            {
                Color.Lime,
                Color.Yellow,
                Color.Cyan,
                Color.Orange,
                Color.Magenta,
                Color.DeepSkyBlue,
                Color.Red,
                Color.White
            };

            // Clearing the sign bit keeps the index valid for negative ids. For example, -1
            // becomes 2147483647, which gives 7 (White), and id 10 gives 2 (Cyan).
            int normalizedId = trackId & 0x7fffffff;
            int index = normalizedId % palette.Length;
            return palette[index];
        }

        /// <summary>
        /// Compares the latest centre with the one up to 6 entries earlier. A move shorter than 12
        /// pixels, that is a squared distance under 144, returns "UNKNOWN". Otherwise a move up or
        /// a purely sideways move gives "Vào", and a move down gives "Ra". For example, from
        /// (100,300) to (105,280): dx=5, dy=-20, the squared distance is 425, so the result is
        /// "Vào". The long casts stop the squares from overflowing.
        /// </summary>
        private static string GetMovementDirection(List<Point> history)
        {
            if (history == null || history.Count < 2)
                return "UNKNOWN";

            int lastIndex = history.Count - 1;
            int pastIndex = Math.Max(0, lastIndex - 6);

            Point past = history[pastIndex];
            Point current = history[lastIndex];

            int dx = current.X - past.X;
            int dy = current.Y - past.Y;

            const int deadZone = 12;
            if (((long)dx * dx) + ((long)dy * dy) < deadZone * deadZone)
                return "UNKNOWN";

            if (dy <= 0) // di vao
            {
                return "Vào";
            }
            else // di ra
            {
                return "Ra";
            }
        }

        /// <summary>
        /// Disposes the designer container, then lets the base class dispose child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a header panel docked to the top, holding the title, the spinner and the buttons,
        /// with btn_option hidden, and a video panel that fills the rest. The fill panel is added
        /// before the header, so the header docks first and the video panel takes the space below
        /// it.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnCamera0 = new Panel();
            this.workerLoading = new BackgroundWorker();
            this.gradientPanel1 = new GradientPanel();
            this.btn_crop = new DefaultButton();
            this.btn_takePicture = new DefaultButton();
            this.btn_option = new DefaultButton();
            this.circle0 = new ProcessingControl();
            this.lbl_ID = new Label();
            this.gradientPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnCamera0
            // 
            this.pnCamera0.BackColor = SystemColors.GradientActiveCaption;
            this.pnCamera0.Dock = DockStyle.Fill;
            this.pnCamera0.Location = new Point(0, 40);
            this.pnCamera0.Name = "pnCamera0";
            this.pnCamera0.Size = new Size(271, 135);
            this.pnCamera0.TabIndex = 44;
            // 
            // workerLoading
            // 
            this.workerLoading.DoWork += new DoWorkEventHandler(this.workerLoading_DoWork);
            this.workerLoading.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.workerLoading_RunWorkerCompleted);
            // 
            // gradientPanel1
            // 
            this.gradientPanel1.BorderColor = Color.DarkGray;
            this.gradientPanel1.BorderThickness = 1;
            this.gradientPanel1.Color1 = Color.FromArgb(250, 250, 250);
            this.gradientPanel1.Color2 = Color.FromArgb(230, 230, 230);
            this.gradientPanel1.Controls.Add(this.btn_crop);
            this.gradientPanel1.Controls.Add(this.btn_takePicture);
            this.gradientPanel1.Controls.Add(this.btn_option);
            this.gradientPanel1.Controls.Add(this.circle0);
            this.gradientPanel1.Controls.Add(this.lbl_ID);
            this.gradientPanel1.Dock = DockStyle.Top;
            this.gradientPanel1.GradientDirection = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.gradientPanel1.Location = new Point(0, 0);
            this.gradientPanel1.Name = "gradientPanel1";
            this.gradientPanel1.Padding = new Padding(1);
            this.gradientPanel1.Size = new Size(271, 40);
            this.gradientPanel1.TabIndex = 45;
            // 
            // btn_crop
            // 
            this.btn_crop.Active1 = Color.FromArgb(222, 222, 222);
            this.btn_crop.Active2 = Color.FromArgb(143, 157, 174);
            this.btn_crop.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btn_crop.BackColor = Color.Transparent;
            this.btn_crop.DialogResult = DialogResult.OK;
            this.btn_crop.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            this.btn_crop.ForeColor = Color.FromArgb(37, 40, 43);
            this.btn_crop.Icon = SmartCounter.Properties.Resources.crop_32;
            this.btn_crop.ImageLocation = new Point(0, 0);
            this.btn_crop.ImageSize = new Size(22, 22);
            this.btn_crop.Inactive1 = Color.FromArgb(244, 244, 244);
            this.btn_crop.Inactive2 = Color.FromArgb(157, 169, 181);
            this.btn_crop.Location = new Point(196, 3);
            this.btn_crop.Name = "btn_crop";
            this.btn_crop.Radius = 6;
            this.btn_crop.Size = new Size(33, 33);
            this.btn_crop.Stroke = 1;
            this.btn_crop.StrokeColor = Color.FromArgb(162, 170, 177);
            this.btn_crop.TabIndex = 36;
            this.btn_crop.Transparency = false;
            this.btn_crop.Click += new EventHandler(this.btn_crop_Click);
            // 
            // btn_takePicture
            // 
            this.btn_takePicture.Active1 = Color.FromArgb(222, 222, 222);
            this.btn_takePicture.Active2 = Color.FromArgb(143, 157, 174);
            this.btn_takePicture.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btn_takePicture.BackColor = Color.Transparent;
            this.btn_takePicture.DialogResult = DialogResult.OK;
            this.btn_takePicture.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            this.btn_takePicture.ForeColor = Color.FromArgb(37, 40, 43);
            this.btn_takePicture.Icon = SmartCounter.Properties.Resources.take_photo_icon_32;
            this.btn_takePicture.ImageLocation = new Point(0, 0);
            this.btn_takePicture.ImageSize = new Size(22, 22);
            this.btn_takePicture.Inactive1 = Color.FromArgb(244, 244, 244);
            this.btn_takePicture.Inactive2 = Color.FromArgb(157, 169, 181);
            this.btn_takePicture.Location = new Point(234, 3);
            this.btn_takePicture.Name = "btn_takePicture";
            this.btn_takePicture.Radius = 6;
            this.btn_takePicture.Size = new Size(33, 33);
            this.btn_takePicture.Stroke = 1;
            this.btn_takePicture.StrokeColor = Color.FromArgb(162, 170, 177);
            this.btn_takePicture.TabIndex = 35;
            this.btn_takePicture.Transparency = false;
            this.btn_takePicture.Click += new EventHandler(this.btn_takePicture_Click);
            // 
            // btn_option
            // 
            this.btn_option.Active1 = Color.FromArgb(222, 222, 222);
            this.btn_option.Active2 = Color.FromArgb(143, 157, 174);
            this.btn_option.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btn_option.BackColor = Color.Transparent;
            this.btn_option.DialogResult = DialogResult.OK;
            this.btn_option.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            this.btn_option.ForeColor = Color.FromArgb(37, 40, 43);
            this.btn_option.Icon = SmartCounter.Properties.Resources.cog_24;
            this.btn_option.ImageLocation = new Point(0, 0);
            this.btn_option.ImageSize = new Size(20, 20);
            this.btn_option.Inactive1 = Color.FromArgb(244, 244, 244);
            this.btn_option.Inactive2 = Color.FromArgb(157, 169, 181);
            this.btn_option.Location = new Point(115, 4);
            this.btn_option.Name = "btn_option";
            this.btn_option.Radius = 6;
            this.btn_option.Size = new Size(33, 33);
            this.btn_option.Stroke = 1;
            this.btn_option.StrokeColor = Color.FromArgb(162, 170, 177);
            this.btn_option.TabIndex = 34;
            this.btn_option.Transparency = false;
            this.btn_option.Visible = false;
            this.btn_option.Click += new EventHandler(this.btn_option_Click);
            // 
            // circle0
            // 
            this.circle0.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.circle0.BackColor = Color.Transparent;
            this.circle0.Enabled = false;
            this.circle0.IndexColor = Color.FromArgb(17, 141, 198);
            this.circle0.Interval = 50;
            this.circle0.Location = new Point(154, 0);
            this.circle0.Name = "circle0";
            this.circle0.NCircle = 8;
            this.circle0.Others = Color.LightGray;
            this.circle0.Radius = 4;
            this.circle0.Size = new Size(36, 36);
            this.circle0.TabIndex = 1;
            this.circle0.Text = "processingControl1";
            // 
            // lbl_ID
            // 
            this.lbl_ID.AutoSize = true;
            this.lbl_ID.BackColor = Color.Transparent;
            this.lbl_ID.Font = new Font("Segoe UI Semibold", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lbl_ID.ForeColor = Color.FromArgb(36, 82, 125);
            this.lbl_ID.Location = new Point(8, 8);
            this.lbl_ID.Name = "lbl_ID";
            this.lbl_ID.Size = new Size(90, 25);
            this.lbl_ID.TabIndex = 0;
            this.lbl_ID.Text = "CAMERA";
            // 
            // CameraView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.pnCamera0);
            this.Controls.Add(this.gradientPanel1);
            this.Name = "CameraView";
            this.Size = new Size(271, 175);
            this.gradientPanel1.ResumeLayout(false);
            this.gradientPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
