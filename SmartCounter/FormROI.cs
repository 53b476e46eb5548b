/*
 * Lets the user draw and adjust one four-cornered region over a camera image, and stores it as a
 * line of ROI.txt keyed by camera id. ShowDialog(bmp, cameraID) sets the bitmap and id before Load
 * runs. Load sizes the picture box to the image's aspect ratio, derives the scale factors and
 * reads that camera's saved line back. The quad is kept in display pixels in _quad for painting
 * and dragging, while the first item of lstPoint holds the same corners in bitmap pixels plus the
 * bitmap size. Mouse handlers keep the two in step through the Convert methods, and Save writes
 * that item back to the file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using WelsaTro;

namespace SmartCounter
{
    public partial class FormROI : Form
    {
        /// <summary>
        /// Holds one FormROI instance as a static field; no code in this file reads or writes it.
        /// </summary>
        private static FormROI m_instance;
        /// <summary>
        /// Hover and drag states for the mouse handlers. CheckCollision only ever yields None (draw
        /// a new rectangle) or All (drag the corner stored in m_currentPointIdx), so the edge and
        /// corner members serve only the cursor mapping in ChangeCursor.
        /// </summary>
        public enum Collision
        {
            None,
            NewRect,
            All,
            Top,
            Right,
            Bottom,
            Left,
            TopLeft,
            TopRight,
            BotLeft,
            BotRight,
        }
        private double _aspect;
        /// <summary>
        /// Bitmap pixels per display pixel on each axis. They start at 1 and are recomputed by
        /// AdjustSize. Real = display * scale, display = real / scale.
        /// </summary>
        private double _scaleX = 1;
        private double _scaleY = 1;
        private Bitmap _bmp;
        private Collision _collisionState = Collision.None;
        Size MAX_PICTURE_BOX_SIZE = new Size(800, 600);

        Size ANCHOR_SIZE;
        int ANCHOR_WIDTH = 8;
        int newRectIdx = -1;
        int deltaMove = 1;
        Size mDistanceCurrentRectToMouse;
        Point mCurrentRectBottomRight;
        Point _currentPoint;
        Point _startPoint;
        bool _isMouseDown;
        /// <summary>
        /// Corners in picture-box coordinates. Null means no region is shown for this camera, and
        /// Paint then draws only the drag preview.
        /// </summary>
        Quad _quad;
        /// <summary>
        /// -1 until ShowDialog sets it. Its string form is the first space-separated token of every
        /// ROI.txt line and selects which line belongs to this form.
        /// </summary>
        int m_cameraID = -1;
        /// <summary>
        /// Index 0-3 of the corner last hit by CheckCollision. MovePoint edits this corner and
        /// Paint fills it green.
        /// </summary>
        int m_currentPointIdx;
        SolidBrush redBrush = new SolidBrush(Color.Red);
        SolidBrush blueBrush = new SolidBrush(Color.Blue);
        SolidBrush greenBrush = new SolidBrush(Color.Lime);
        Pen blue_thick = new Pen(Color.Blue, 3f);
        Pen pen_red_thick = new Pen(Color.Red, 2f);
        Pen pen_red_thin = new Pen(Color.Red, 1f);
        Pen pen_blue_thin = new Pen(Color.Blue, 1f);
        Font myFont;
        bool m_isTextboxFocused = false;
        public FormROI()
        {
            InitializeComponent();
        }
        private void FormDraw_Load(object sender, EventArgs e)
        {
            // Turns off the WinForms check for control access from other threads.
            CheckForIllegalCrossThreadCalls = false;
            // ANCHOR_SIZE must be set before the first Paint, which uses it for the corner
            // squares; 8 gives 8x8 squares centred on each corner.
            ANCHOR_SIZE = new Size(ANCHOR_WIDTH, ANCHOR_WIDTH);
            LoadOption();
            KeyPreview = true;
            // LoadQuads calls AdjustSize, so the scale factors exist before the saved real corners
            // are converted to display corners.
            LoadQuads();
            // A 10 ms timer repaints the picture box continuously, so drags and the preview
            // rectangle show without waiting for invalidation.
            timer1.Start();
        }      
        private void LoadOption()
        {
            // Reads a font size, default 14, from the registry helper.
            int fontSize = TGMTregistry.GetInstance().ReadInt("numFontSize", 14);
            myFont = new Font("Arial", fontSize);
        }
        private void FormDraw_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see Tab after a child control handles it; pressing Tab
            // selects the first region line if one exists.
            if (e.KeyCode == Keys.Tab && lstPoint.Items.Count > 0)
            {
                lstPoint.SelectedIndex = 0;
            }
        }
        private void FormROI_SizeChanged(object sender, EventArgs e)
        {
            // Resizes the picture box first so that ConvertToDrawQuad below uses the new scale
            // factors.
            AdjustSize();
            // the quad is kept in display coordinates: it follows the new scale from the real corners of its line
            if (_quad != null && lstPoint.Items.Count > 0)
            {
                // Tokens 1-8 of the line are x1 y1 x2 y2 x3 y3 x4 y4 in bitmap pixels; token 0 is
                // the camera id.
                string[] items = lstPoint.Items[0].ToString().Split(' ');
                _quad = ConvertToDrawQuad(new Quad(int.Parse(items[1]), int.Parse(items[2]), int.Parse(items[3]), int.Parse(items[4]), int.Parse(items[5]), int.Parse(items[6]), int.Parse(items[7]), int.Parse(items[8])));
            }
            pictureBox1.Refresh();
        }           
        private void btn_save_Click(object sender, EventArgs e)
        {
            SaveToFile();
        }
        private void btn_delete_Click(object sender, EventArgs e)
        {
            // Keeps every line whose first token differs from this camera's id and drops all lines
            // that match. LoadQuads creates ROI.txt on load when it is missing. The list and the
            // on-screen quad are then cleared as well.
            List<string> lines = new List<string>(File.ReadAllLines("ROI.txt"));
            List<string> lines_rtv = new List<string>();
            for (int i = 0; i < lines.Count; i++)
            {
                string item = lines[i];
                if (item.Split(' ')[0] != m_cameraID.ToString()) lines_rtv.Add(item);
            }
            File.WriteAllLines("ROI.txt", lines_rtv);
            lstPoint.Items.Clear();
            _quad = null;
            pictureBox1.Refresh();
        }
        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            // Preview appears only while dragging on empty space. A drag up or left gives a
            // negative width or height and draws nothing here, although MouseUp still normalises
            // such a drag into a rectangle.
            if (_isMouseDown && _collisionState == Collision.None)
            {
                int currentRectW = _currentPoint.X - _startPoint.X;
                int currentRectH = _currentPoint.Y - _startPoint.Y;
                //Make sure not to accept negative rectangle
                if (currentRectW > 0 && currentRectH > 0)
                {
                    e.Graphics.DrawRectangle( Pens.Blue, _startPoint.X, _startPoint.Y, currentRectW, currentRectH);
                }
            }
            if (_quad == null) return;
            // With ANCHOR_WIDTH 8, hW is 4, so a corner at (100,50) gets the square (96,46) with
            // size 8x8, centred on the corner.
            int hW = ANCHOR_WIDTH / 2;
            var points = _quad.points;
           
            Rectangle rect1 = new Rectangle(points[0] + new Size(-hW, -hW), ANCHOR_SIZE);
            Rectangle rect2 = new Rectangle(points[1] + new Size(-hW, -hW), ANCHOR_SIZE);
            Rectangle rect3 = new Rectangle(points[2] + new Size(-hW, -hW), ANCHOR_SIZE);
            Rectangle rect4 = new Rectangle(points[3] + new Size(-hW, -hW), ANCHOR_SIZE);
            // Edges run 0→1→2→3→0, so the corner order set in MouseUp (top-left, top-right,
            // bottom-right, bottom-left) draws a closed outline.
            e.Graphics.DrawLine(blue_thick, points[0], points[1]);
            e.Graphics.DrawLine(blue_thick, points[1], points[2]);
            e.Graphics.DrawLine(blue_thick, points[2], points[3]);
            e.Graphics.DrawLine(blue_thick, points[3], points[0]);
            e.Graphics.FillRectangle(redBrush, rect1);
            e.Graphics.FillRectangle(redBrush, rect2);
            e.Graphics.FillRectangle(redBrush, rect3);
            e.Graphics.FillRectangle(redBrush, rect4);
            // All four squares are filled red first, and the selected corner is then overpainted
            // green.
            if (m_currentPointIdx == 0)
            {
                e.Graphics.FillRectangle(greenBrush, rect1);
            }
            else if (m_currentPointIdx == 1)
            {
                e.Graphics.FillRectangle(greenBrush, rect2);
            }
            else if (m_currentPointIdx == 2)
            {
                e.Graphics.FillRectangle(greenBrush, rect3);
            }
            else if (m_currentPointIdx == 3)
            {
                e.Graphics.FillRectangle(greenBrush, rect4);
            }

        }
        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            if (pictureBox1.Image == null) return;
            // Clamps the release point into [0, Width] x [0, Height] of the picture box, so a
            // release outside the image cannot create corners off the bitmap.
            _currentPoint = Clamp(e.Location, new Point(0, 0), new Point(pictureBox1.Width, pictureBox1.Height));
            _isMouseDown = false;
            // _collisionState is frozen while the button is down because ChangeCursor runs only
            // when the button is up. It therefore still tells whether this press started on empty
            // space or on a corner.
            if (_collisionState == Collision.None)
            {
                // Normalises any drag direction. For example, a drag from (50,40) to (10,20) gives
                // x=10, y=20, w=40, h=20.
                int x = Math.Min(_startPoint.X, _currentPoint.X);
                int y = Math.Min(_startPoint.Y, _currentPoint.Y);
                int wW = Math.Abs(_currentPoint.X - _startPoint.X);
                int wH = Math.Abs(_currentPoint.Y - _startPoint.Y);
                // A drag of 1 pixel or less on either axis counts as a click and creates nothing.
                if (wW <= 1 || wH <= 1) return;
                Rectangle rect = new Rectangle(x, y, wW, wH);
                int x1 = rect.X, y1 = rect.Y;
                int x2 = rect.X + wW, y2 = rect.Y;
                int x3 = rect.X + wW, y3 = rect.Y + wH;
                int x4 = rect.X, y4 = rect.Y + wH;
                // Only one region per camera: a new rectangle is accepted only while the list is
                // empty.
                if (lstPoint.Items.Count == 0)
                {
                    _quad = new Quad(x1, y1, x2, y2, x3, y3, x4, y4);
                    Quad realQuad = ConvertToRealQuad(_quad);
                    // Line format: camera id, the four corners in bitmap pixels, then bitmap width
                    // and height. This makes 11 space-separated tokens, and SaveToFile writes this
                    // exact text to ROI.txt.
                    lstPoint.Items.Add(m_cameraID.ToString() + " "
                        + realQuad.points[0].X.ToString() + " "
                        + realQuad.points[0].Y.ToString() + " "
                        + realQuad.points[1].X.ToString() + " "
                        + realQuad.points[1].Y.ToString() + " "
                        + realQuad.points[2].X.ToString() + " "
                        + realQuad.points[2].Y.ToString() + " "
                        + realQuad.points[3].X.ToString() + " "
                        + realQuad.points[3].Y.ToString() + " "
                        + _bmp.Width.ToString() + " "
                        + _bmp.Height.ToString());
                    lstPoint.SelectedIndex = lstPoint.Items.Count - 1;
                    CompleteEdit();
                }
            }
            else if (_collisionState == Collision.All)
            {
                Quad realQuad = ConvertToRealQuad(_quad);
                lstPoint.Items[0] = m_cameraID.ToString() + " "
                          + realQuad.points[0].X.ToString() + " "
                          + realQuad.points[0].Y.ToString() + " "
                          + realQuad.points[1].X.ToString() + " "
                          + realQuad.points[1].Y.ToString() + " "
                          + realQuad.points[2].X.ToString() + " "
                          + realQuad.points[2].Y.ToString() + " "
                          + realQuad.points[3].X.ToString() + " "
                          + realQuad.points[3].Y.ToString() + " "
                          + _bmp.Width.ToString() + " "
                          + _bmp.Height.ToString();
            }
        }
        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            if (pictureBox1.Image == null) return;
            // Restarts the repaint timer for the duration of the drag.
            timer1.Start();
            this._startPoint = e.Location;
            _isMouseDown = true;
        }
        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            if (pictureBox1.Image == null) return;
            _currentPoint = Clamp(e.Location, new Point(0, 0), new Point(pictureBox1.Width, pictureBox1.Height));

            if (_isMouseDown)
            {
                if (_collisionState == Collision.All)
                {
                    MovePoint(_currentPoint);
                }
            }
            else if (_isMouseDown == false)
            {
                ChangeCursor(e.Location);
            }
            pictureBox1.Invalidate();
        }
        public void MovePoint(Point mouseLocation)
        {
            // System.Drawing.Point is a struct, so the corner is copied, changed and written back.
            // Changing the copy alone would leave the list unchanged.
            Point p = _quad.points[m_currentPointIdx];
            // Places the corner at the mouse position minus the stored grab offset, in display
            // pixels.
            p.X = mouseLocation.X - mDistanceCurrentRectToMouse.Width;
            p.Y = mouseLocation.Y - mDistanceCurrentRectToMouse.Height;
            _quad.points[m_currentPointIdx] = p;
        }
        public void MovePoint(int dx, int dy)
        {
            Point p = _quad.points[m_currentPointIdx];
            p.X += dx;
            p.Y += dy;
            _quad.points[m_currentPointIdx] = p;
        }
        Point Clamp(Point p, Point min, Point max)
        {
            // Bounds are inclusive: a point exactly at max stays there, and only values beyond it
            // are pulled in.
            if (p.X > max.X) { p.X = max.X; }
            else if (p.X < min.X) { p.X = min.X; }
            if (p.Y > max.Y) { p.Y = max.Y; }
            else if (p.Y < min.Y) { p.Y = min.Y; }
            return p;
        }        
        private void CompleteEdit()
        {
            Cursor = Cursors.Default;
        }
        private void SaveToFile()
        {
            // With nothing drawn, an error is shown but the dialog still closes with OK and leaves
            // the file untouched.
            if (lstPoint.Items.Count == 0)
            {
                PrintError("Chưa vẽ vùng ROI");
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            string strLine = lstPoint.Items[0].ToString();

            string[] items = strLine.Split(' ');
            if (items.Length != 9)
            {
                int x1 = int.Parse(items[1]);
                int y1 = int.Parse(items[2]);
                int x2 = int.Parse(items[3]);
                int y2 = int.Parse(items[4]);
                int x3 = int.Parse(items[5]);
                int y3 = int.Parse(items[6]);
                int x4 = int.Parse(items[7]);
                int y4 = int.Parse(items[8]);
                _quad = new Quad(x1, y1, x2, y2, x3, y3, x4, y4);             
            }          
            // Replaces the first line whose id token matches this camera, or appends one when none
            // matches. Any later lines with the same id are left as they are.
            List<string> lines = new List<string>(File.ReadAllLines("ROI.txt"));
            bool flag_update_prev_ROI = false;
            for (int row = 0; row < lines.Count; row++)
            {
                string line = lines[row];
                string[] roi_items = line.Split(' ');
                if (roi_items[0] == m_cameraID.ToString())
                {
                    lines[row] = strLine;
                    flag_update_prev_ROI = true;
                    break;
                }
            }
            if (!flag_update_prev_ROI)
            {
                lines.Add(strLine);
            }
            File.WriteAllLines("ROI.txt", lines);
            DialogResult = DialogResult.OK;
            Close();
        }
        private void pictureBox1_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicking while the move cursor shows selects the list entry at newRectIdx, the index
            // ChangeCursor last hit, when that index is in range.
            if (Cursor == Cursors.SizeAll && newRectIdx < lstPoint.Items.Count)
            {
                lstPoint.SelectedIndex = newRectIdx;
                lstPoint.Focus();
            }
        }
        private void lstPoint_KeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down are marked handled, so they do not move the list selection.
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                e.Handled = true;
                return;
            }
            else if (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                return;
            }
            else if (e.KeyCode == Keys.Delete)
            {
                // Removing the selected line also clears the on-screen quad. The neighbour is then
                // reselected: for example, deleting index 0 of one item leaves count 0, so
                // currentIdx equals the count and SelectedIndex becomes -1.
                if (lstPoint.Items.Count > 0 && lstPoint.SelectedIndex > -1)
                {
                    int currentIdx = lstPoint.SelectedIndex;
                    lstPoint.Items.RemoveAt(currentIdx);
                    _quad = null;
                    if (currentIdx > -1 & currentIdx < lstPoint.Items.Count)
                    {
                        lstPoint.SelectedIndex = currentIdx;
                    }
                    else if (currentIdx == lstPoint.Items.Count)
                    {
                        lstPoint.SelectedIndex = (lstPoint.Items.Count - 1);
                    }
                    CompleteEdit();
                    pictureBox1.Refresh();
                }
                Cursor = Cursors.Default;
            }
            else if (e.KeyCode == Keys.Return)
            {
                // Enter ends editing and clears the selection.
                CompleteEdit();
                lstPoint.SelectedIndex = -1;
            }
        }
        public void LoadQuads()
        {
            // Clears the list before reading, so calling this again does not stack duplicate
            // lines.
            errorProvider1.Clear();
            lstPoint.Items.Clear();
            AdjustSize();
            string filePath = "ROI.txt";
            // Creates an empty ROI.txt on first use, so the delete and save handlers can read it
            // later.
            if (!File.Exists(filePath))
            {
                File.WriteAllText(filePath, "");
                return;
            }
            string[] lines = File.ReadAllLines(filePath);
            if (lines.Length == 0) return;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                string[] items = line.Split(' ');
                // Skips lines with fewer than 9 tokens or another camera's id. The loop stops at
                // the first match, so only one region per camera is loaded.
                if (items.Length < 9 || items[0] != m_cameraID.ToString()) continue;
                lstPoint.Items.Add(line);
                int x1 = int.Parse(items[1]);
                int y1 = int.Parse(items[2]);
                int x2 = int.Parse(items[3]);
                int y2 = int.Parse(items[4]);
                int x3 = int.Parse(items[5]);
                int y3 = int.Parse(items[6]);
                int x4 = int.Parse(items[7]);
                int y4 = int.Parse(items[8]);
                Quad realQuad = new Quad(x1, y1, x2, y2, x3, y3, x4, y4);
                // Stored corners are bitmap pixels. Dividing by the current scale places them on
                // the resized picture box.
                _quad = ConvertToDrawQuad(realQuad);
                break;
            }
        }
        Collision CheckCollision(Point mousePoint)
        {
            // A hit is any point within 8 display pixels, measured as straight-line distance, of a
            // corner. Corners are tested in order 0-3 and the first within range wins, setting
            // m_currentPointIdx as a side effect.
            double offset = ANCHOR_WIDTH;
            for (int rectIdx = 0; rectIdx < _quad.points.Count; rectIdx++)
            {
                double x = mousePoint.X - _quad.points[rectIdx].X;
                double y = mousePoint.Y - _quad.points[rectIdx].Y;
                double dist = Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2));
                if (dist <= offset)
                {

                    m_currentPointIdx = rectIdx;
                    return Collision.All;
                }
            }
            return Collision.None;
        }
        Point GetCurrentPoint()
        {
            // If nothing is selected but lines exist, selects the first line, then uses the
            // selected index as the corner index into _quad.
            if (lstPoint.SelectedIndex == -1 && lstPoint.Items.Count > 0) lstPoint.SelectedIndex = 0;
            return GetPoint(lstPoint.SelectedIndex);
        }
        Point GetPoint(int index)
        {
            return _quad.points[index];
        }
        void ChangeCursor(Point p)
        {
            // Without a quad there is nothing to grab, so the state resets to None, which makes
            // the next press draw a new rectangle.
            if (_quad == null)
            {
                _collisionState = Collision.None;
            }
            // Outside the picture box the cursor is reset, but _collisionState keeps its last
            // value.
            if (p.X > pictureBox1.Width || p.Y > pictureBox1.Height)
            {
                Cursor = Cursors.Default;
                return;
            }
            if (_quad == null)
            {
                _collisionState = Collision.None;
                Cursor = Cursors.Default;
                return;
            }
            for (int rectIdx = 0; rectIdx < _quad.points.Count; rectIdx++)
            {
                // This sets _collisionState, which MouseMove and MouseUp read to decide between
                // dragging a corner and drawing a rectangle.
                _collisionState = CheckCollision(p);
                if (_collisionState == Collision.All)
                {
                    Cursor = Cursors.SizeAll;
                }
                else if (_collisionState == Collision.TopLeft || _collisionState == Collision.BotRight)
                {
                    Cursor = Cursors.SizeNWSE;
                }
                else if (_collisionState == Collision.TopRight || _collisionState == Collision.BotLeft)
                {
                    Cursor = Cursors.SizeNESW;
                }
                else if (_collisionState == Collision.Left || _collisionState == Collision.Right)
                {
                    Cursor = Cursors.SizeWE;
                }
                else if (_collisionState == Collision.Top || _collisionState == Collision.Bottom)
                {
                    Cursor = Cursors.SizeNS;
                }
                else if (_collisionState == Collision.NewRect)
                {
                    Cursor = Cursors.Hand;
                }
                else
                {
                    Cursor = Cursors.Default;
                }
                if (_collisionState != Collision.None)
                {
                    // A hit on an index that differs from the list selection still shows the move
                    // cursor; newRectIdx records the hit for MouseClick.
                    if (rectIdx != lstPoint.SelectedIndex)
                    {
                        Cursor = Cursors.SizeAll;
                    }
                    newRectIdx = rectIdx;
                    return;
                }
            }
            Cursor = Cursors.Default;
        }
        private void lstRect_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Repaints only for a valid selection while an image is loaded.
            if (lstPoint.SelectedIndex < 0 || lstPoint.SelectedIndex > lstPoint.Items.Count) return;
            if (pictureBox1.Image == null) return;
            pictureBox1.Refresh();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            pictureBox1.Refresh();
        }
        private void timerClear_Tick(object sender, EventArgs e)
        {
            // Stops itself on its first 2000 ms tick, so it acts as a one-shot timer.
            timerClear.Stop();
        }
        public DialogResult ShowDialog(Bitmap bmp, int cameraID)
        {
            // The bitmap and camera id must be set before ShowDialog, because Load fires during
            // ShowDialog and uses both to size the picture box and pick the file line.
            _bmp = bmp;
            pictureBox1.Image = _bmp;
            m_cameraID = cameraID;
            return ShowDialog();
        }
        public void PrintError(string message)
        {
            lblMessage.ForeColor = Color.Red;
            // Prefixes the message with a 12-hour "(hh:mm:ss)" time; PrintSuccess and PrintMessage
            // below differ only in colour.
            lblMessage.Text = DateTime.Now.ToString("(hh:mm:ss)") + message;
        }
        public void PrintSuccess(string message)
        {
            lblMessage.ForeColor = Color.Green;
            lblMessage.Text = DateTime.Now.ToString("(hh:mm:ss)") + message;
        }
        public void PrintMessage(string message)
        {
            lblMessage.ForeColor = Color.Black;
            lblMessage.Text = DateTime.Now.ToString("(hh:mm:ss)") + message;
        }
        void AdjustSize()
        {
            if (_bmp == null) return;
            int w = panelDesktop.Width;
            int h = panelDesktop.Height;
            // Fits the image inside panelDesktop keeping its aspect ratio. For a 1920x1080 image
            // in a 976x597 panel, 1.778 > 1.635, so the width becomes 976 and the height
            // (int)(976/1.778) = 549.
            _aspect = (double)_bmp.Width / _bmp.Height;
            double formAspect = (double)w / h;
            // When both aspect ratios are equal, neither branch runs and the current picture box
            // size is kept.
            if (_aspect > formAspect)
            {
                pictureBox1.Width = w;
                pictureBox1.Height = (int)(pictureBox1.Width / _aspect);
            }
            else if (_aspect < formAspect)
            {
                pictureBox1.Height = h;
                pictureBox1.Width = (int)(pictureBox1.Height * _aspect);
            }
            // The scale factors come from the box size after any truncation. In the example above,
            // both are about 1.967 bitmap pixels per display pixel.
            _scaleX = (double)_bmp.Width / pictureBox1.Width;
            _scaleY = (double)_bmp.Height / pictureBox1.Height;
        }
        //Convert Real Points to Draw Points
        public List<Point> ConvertToDrawPoint(Quad quad)
        {
            // The four corners are converted in order, so index 0-3 matches the source quad.
            List<Point> drawPoints = new List<Point>()
            {
                ConvertToDrawPoint(quad.points[0]),
                ConvertToDrawPoint(quad.points[1]),
                ConvertToDrawPoint(quad.points[2]),
                ConvertToDrawPoint(quad.points[3]),
            };
            return drawPoints;
        }
        //Convert Real Quad to Draw Quad
        public Quad ConvertToDrawQuad(Quad quad)
        {
            // Returns a new Quad, leaving the source corners unchanged.
            return new Quad() { points = ConvertToDrawPoint(quad) };
        }      
        //Convert Real Points to Draw Point
        public Point ConvertToDrawPoint(Point p)
        {
            // Division truncates. Real (1000,500) at scale 1.967 gives display (508,254), so a
            // round trip through ConvertToRealPoint can lose up to a pixel.
            return new Point()
            {
                X = (int)(p.X / _scaleX),
                Y = (int)(p.Y / _scaleY)
            };
        }
        //Convert Draw Points to Real Points
        public List<Point> ConvertToRealPoint(Quad quad)
        {
            List<Point> realPoint = new List<Point>()
            {
                ConvertToRealPoint(quad.points[0]),
                ConvertToRealPoint(quad.points[1]),
                ConvertToRealPoint(quad.points[2]),
                ConvertToRealPoint(quad.points[3])
            };
            return realPoint;
        }
        //Convert Draw Quad to Real Quad
        public Quad ConvertToRealQuad(Quad quad)
        {
            return new Quad() { points = ConvertToRealPoint(quad) };
        }
        //Convert Draw Point to Real Point
        public Point ConvertToRealPoint(Point p)
        {
            // Truncates after multiplying: display (508,254) at scale 1.967 gives real (999,499).
            return new Point()
            {
                X = (int)(p.X * _scaleX),
                Y = (int)(p.Y * _scaleY)
            };
        }
    }
}
