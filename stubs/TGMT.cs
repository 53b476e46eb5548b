// Stand-in for the maker's TGMT library, which can't be had here: the YOLO detector,
// the BYTE tracker and the licence manager, written from the way the program calls them.
// No model can be had, so the detector reads no weights: it finds the regions of a frame
// that differ clearly from its background colour. The tracker matches boxes by IoU.
// The licence manager never reports an activated licence.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace TGMT
{
    /// <summary>One detected object.</summary>
    public class Box
    {
        public Rectangle rect;
        public float score;
        public int classID;
        public string className;

        public Box(Rectangle rect, float score, int classID, string className)
        {
            this.rect = rect;
            this.score = score;
            this.classID = classID;
            this.className = className;
        }
    }

    /// <summary>The detections of one frame.</summary>
    public class Predicted
    {
        public List<Box> boxes = new List<Box>();
    }

    /// <summary>
    /// Stand-in detector: every 4-connected region of pixels that differ clearly from the
    /// background colour (the top-left pixel) becomes a box.
    /// </summary>
    public class YOLODetector
    {
        // A pixel differs clearly when |dR| + |dG| + |dB| from the background exceeds this.
        private const int DiffThreshold = 60;

        private readonly string m_weightPath;
        private readonly int m_inputWidth;
        private readonly int m_inputHeight;
        private readonly List<string> m_classes;

        public YOLODetector(string weightPath, string classesPath, int inputWidth, int inputHeight)
        {
            m_weightPath = weightPath;
            m_inputWidth = inputWidth;
            m_inputHeight = inputHeight;
            m_classes = ReadNames(classesPath);
        }

        public Predicted Detect(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }

            Predicted predicted = new Predicted();
            int width = bitmap.Width;
            int height = bitmap.Height;
            if (width <= 0 || height <= 0)
            {
                return predicted;
            }

            // Copy the pixels out as 32bpp BGRA; the bitmap is only read.
            Rectangle all = new Rectangle(0, 0, width, height);
            BitmapData data = bitmap.LockBits(all, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int stride = Math.Abs(data.Stride);
            byte[] pixels = new byte[stride * height];
            try
            {
                if (data.Stride > 0)
                {
                    Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                }
                else
                {
                    // Bottom-up bitmap: copy row by row so that row 0 is the top row.
                    for (int y = 0; y < height; y++)
                    {
                        IntPtr row = new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride);
                        Marshal.Copy(row, pixels, y * stride, stride);
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }

            int bgB = pixels[0];
            int bgG = pixels[1];
            int bgR = pixels[2];

            bool[] differs = new bool[width * height];
            for (int y = 0; y < height; y++)
            {
                int offset = y * stride;
                for (int x = 0; x < width; x++)
                {
                    int p = offset + x * 4;
                    int diff = Math.Abs(pixels[p] - bgB) + Math.Abs(pixels[p + 1] - bgG) + Math.Abs(pixels[p + 2] - bgR);
                    differs[y * width + x] = diff > DiffThreshold;
                }
            }

            bool[] visited = new bool[width * height];
            Stack<int> stack = new Stack<int>();
            for (int start = 0; start < differs.Length; start++)
            {
                if (!differs[start] || visited[start])
                {
                    continue;
                }

                // Iterative flood fill of one region.
                int minX = width, minY = height, maxX = -1, maxY = -1;
                long count = 0;
                long sumRed = 0;
                visited[start] = true;
                stack.Push(start);
                while (stack.Count > 0)
                {
                    int index = stack.Pop();
                    int x = index % width;
                    int y = index / width;
                    count++;
                    sumRed += pixels[y * stride + x * 4 + 2];
                    if (x < minX) minX = x;
                    if (x > maxX) maxX = x;
                    if (y < minY) minY = y;
                    if (y > maxY) maxY = y;

                    if (x > 0) Visit(index - 1, differs, visited, stack);
                    if (x < width - 1) Visit(index + 1, differs, visited, stack);
                    if (y > 0) Visit(index - width, differs, visited, stack);
                    if (y < height - 1) Visit(index + width, differs, visited, stack);
                }

                Rectangle rect = new Rectangle(minX, minY, maxX - minX + 1, maxY - minY + 1);
                float score = (float)count / (rect.Width * rect.Height);
                double meanRed = (double)sumRed / count;
                int classID = 0;
                string className = string.Empty;
                if (m_classes.Count > 0)
                {
                    classID = (int)(meanRed * m_classes.Count / 256);
                    classID = Math.Max(0, Math.Min(m_classes.Count - 1, classID));
                    className = m_classes[classID];
                }
                predicted.boxes.Add(new Box(rect, score, classID, className));
            }
            return predicted;
        }

        private static void Visit(int index, bool[] differs, bool[] visited, Stack<int> stack)
        {
            if (differs[index] && !visited[index])
            {
                visited[index] = true;
                stack.Push(index);
            }
        }

        // One name a line, blank lines skipped; a missing file throws.
        internal static List<string> ReadNames(string path)
        {
            List<string> names = new List<string>();
            foreach (string line in File.ReadAllLines(path))
            {
                string name = line.Trim();
                if (name.Length > 0)
                {
                    names.Add(name);
                }
            }
            return names;
        }
    }

    /// <summary>A track reported by YOLOBYTETracker.Update.</summary>
    public class TrackResultManaged
    {
        public int id;
        public RectangleF rect;
        public float score;
        public int classID;
        public string className;
    }

    /// <summary>
    /// A small IoU tracker: detections are matched to the existing tracks greedily, best IoU
    /// first; unmatched confident detections start new tracks; stale tracks are dropped.
    /// </summary>
    public class YOLOBYTETracker
    {
        private class Track
        {
            public int Id;
            public RectangleF Rect;
            public float Score;
            public int ClassId;
            public string ClassName;
            public int LastFrame;
        }

        private struct Pair
        {
            public float Iou;
            public int TrackIndex;
            public int DetectionIndex;
        }

        private readonly float m_trackThresh;
        private readonly int m_trackBuffer;
        private readonly float m_matchThresh;
        private readonly int m_maxAge;
        private readonly List<Track> m_tracks = new List<Track>();
        private List<string> m_classes = new List<string>();
        private int m_frame = 0;
        private int m_nextId = 1;

        public YOLOBYTETracker(float trackThresh, int trackBuffer, float matchThresh, int maxAge)
        {
            m_trackThresh = trackThresh;
            m_trackBuffer = trackBuffer;
            m_matchThresh = matchThresh;
            m_maxAge = maxAge;
        }

        public void loadClassesFromFile(string path)
        {
            m_classes = YOLODetector.ReadNames(path);
        }

        public TrackResultManaged[] Update(RectangleF[] rects, float[] scores, string[] classNames, int[] classIds)
        {
            m_frame++;
            int count = rects == null || scores == null ? 0 : Math.Min(rects.Length, scores.Length);

            // Every track/detection pair close enough to match, best IoU first.
            List<Pair> pairs = new List<Pair>();
            for (int t = 0; t < m_tracks.Count; t++)
            {
                for (int d = 0; d < count; d++)
                {
                    float iou = IoU(m_tracks[t].Rect, rects[d]);
                    if (iou > 0 && 1 - iou <= m_matchThresh)
                    {
                        pairs.Add(new Pair { Iou = iou, TrackIndex = t, DetectionIndex = d });
                    }
                }
            }
            pairs.Sort(ComparePairs);

            Track[] trackOfDetection = new Track[count];
            bool[] trackMatched = new bool[m_tracks.Count];
            foreach (Pair pair in pairs)
            {
                if (trackMatched[pair.TrackIndex] || trackOfDetection[pair.DetectionIndex] != null)
                {
                    continue;
                }
                trackMatched[pair.TrackIndex] = true;
                trackOfDetection[pair.DetectionIndex] = m_tracks[pair.TrackIndex];
            }

            List<TrackResultManaged> results = new List<TrackResultManaged>();
            for (int d = 0; d < count; d++)
            {
                Track track = trackOfDetection[d];
                if (track == null)
                {
                    if (scores[d] < m_trackThresh)
                    {
                        continue;
                    }
                    track = new Track();
                    track.Id = m_nextId++;
                    m_tracks.Add(track);
                }
                int classId = classIds != null && d < classIds.Length ? classIds[d] : 0;
                string className = classNames != null && d < classNames.Length ? classNames[d] : null;
                track.Rect = rects[d];
                track.Score = scores[d];
                track.ClassId = classId;
                track.ClassName = ResolveClassName(className, classId);
                track.LastFrame = m_frame;

                TrackResultManaged result = new TrackResultManaged();
                result.id = track.Id;
                result.rect = track.Rect;
                result.score = track.Score;
                result.classID = track.ClassId;
                result.className = track.ClassName;
                results.Add(result);
            }

            m_tracks.RemoveAll(IsStale);
            return results.ToArray();
        }

        private bool IsStale(Track track)
        {
            return m_frame - track.LastFrame > m_trackBuffer;
        }

        private string ResolveClassName(string className, int classId)
        {
            if (!string.IsNullOrEmpty(className))
            {
                return className;
            }
            if (classId >= 0 && classId < m_classes.Count)
            {
                return m_classes[classId];
            }
            return string.Empty;
        }

        private static int ComparePairs(Pair a, Pair b)
        {
            int c = b.Iou.CompareTo(a.Iou);
            if (c != 0)
            {
                return c;
            }
            c = a.TrackIndex.CompareTo(b.TrackIndex);
            return c != 0 ? c : a.DetectionIndex.CompareTo(b.DetectionIndex);
        }

        private static float IoU(RectangleF a, RectangleF b)
        {
            RectangleF inter = RectangleF.Intersect(a, b);
            if (inter.Width <= 0 || inter.Height <= 0)
            {
                return 0f;
            }
            float interArea = inter.Width * inter.Height;
            float union = a.Width * a.Height + b.Width * b.Height - interArea;
            return union > 0 ? interArea / union : 0f;
        }
    }

    /// <summary>Stand-in for the licence server client: no licence can ever be activated.</summary>
    public class LicenseMgr
    {
        public bool IsLicenseActivated()
        {
            return false;
        }
    }
}
