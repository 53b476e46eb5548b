/*
 * Wraps a native camera-wall handle for per-camera calls. These calls add a stream, read its
 * source size, copy the latest AI frame into a Bitmap, and pass overlay data such as boxes, track
 * lines and segment polygons. Each method that calls native code reads m_handle into a local and
 * returns false when it is null, then calls GC.KeepAlive(this) after the native call.
 * Variable-length per-item data is flattened into parallel arrays plus one joined point buffer,
 * with a count per item. Reading a frame takes two calls: size information first, then a copy into
 * the locked bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace CameraWall
{
    public enum RoiLineStyle
    {
        Solid = 0,
        Dash = 1
    }

    public sealed unsafe partial class CameraWall
    {
        public bool AddCamera(int cameraId, string url, bool hardwareDecoding)
        {
            // The handle is read once into a local, so the null check and the native call use the
            // same value.
            void* handle = m_handle;
            if (handle == null)
            {
                return false;
            }
            bool result;
            // fixed pins the string's characters only for this call, and a null url yields a null
            // pointer.
            fixed (char* pUrl = url)
            {
                result = CameraWallNative.VW_AddCamera(handle, cameraId, pUrl, hardwareDecoding);
            }
            // Keeps this instance reachable until the native call has returned, so any cleanup
            // tied to collecting it cannot run while the handle is still in use.
            GC.KeepAlive(this);
            return result;
        }

        public bool AddCamera(int cameraId, string url)
        {
            // Hardware decoding is off in this overload.
            return AddCamera(cameraId, url, false);
        }

        public bool TryGetCameraSourceResolution(int cameraId, ref int width, ref int height)
        {
            void* handle = m_handle;
            if (handle == null)
            {
                return false;
            }
            // The native call writes into locals, and the ref arguments are assigned only on
            // success, so on failure the caller's width and height keep their values.
            int w = 0;
            int h = 0;
            bool result = CameraWallNative.VW_GetCameraSourceResolution(handle, cameraId, &w, &h);
            GC.KeepAlive(this);
            if (result)
            {
                width = w;
                height = h;
            }
            return result;
        }

        /// <summary>
        /// True with a new Bitmap, which the caller disposes, when the camera's latest frame is newer
        /// than lastFrameId; 0 takes the latest frame in any case.
        /// </summary>
        public bool TryGetLatestAiFrameBitmap(int cameraId, ulong lastFrameId, ref ulong frameId, ref Bitmap bmp)
        {
            void* handle = m_handle;
            if (handle == null)
            {
                return false;
            }
            ulong id = 0;
            int width = 0;
            int height = 0;
            // On false no Bitmap is allocated and frameId and bmp are left unchanged.
            if (!CameraWallNative.VW_GetLatestAiFrameInfo(handle, cameraId, lastFrameId, &id, &width, &height))
            {
                GC.KeepAlive(this);
                return false;
            }
            // A zero or negative width or height from the info call makes this constructor throw.
            Bitmap frame = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = frame.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            // The copy asks for the same id whose size was just reported. Stride is the byte count
            // of one row, which for 32bpp ARGB is width times 4, so a 1280-wide frame gives 5120.
            bool copied = CameraWallNative.VW_CopyAiFrame(handle, cameraId, id, data.Scan0.ToPointer(), data.Stride);
            // The bits are unlocked before the result is checked, so the bitmap is in a normal
            // state whether it is kept or disposed.
            frame.UnlockBits(data);
            GC.KeepAlive(this);
            if (!copied)
            {
                frame.Dispose();
                return false;
            }
            frameId = id;
            bmp = frame;
            return true;
        }

        public bool SetCameraFancyBoxes(int cameraId, int sourceWidth, int sourceHeight, Rectangle[] rects, int argb, float thickness)
        {
            void* handle = m_handle;
            if (handle == null)
            {
                return false;
            }
            bool result;
            // Each Rectangle goes across as four consecutive ints: X, Y, Width, Height. A null or
            // empty array gives a null pointer, and with it a count of 0.
            fixed (Rectangle* pRects = rects)
            {
                // The unchecked cast keeps the bits, so -16777216 (opaque black, 0xFF000000)
                // becomes 4278190080.
                result = CameraWallNative.VW_SetCameraFancyBoxes(handle, cameraId, sourceWidth, sourceHeight, (int*)pRects, rects == null ? 0 : rects.Length, (uint)argb, thickness);
            }
            GC.KeepAlive(this);
            return result;
        }

        public bool SetCameraTrackLines(int cameraId, int sourceWidth, int sourceHeight, TrackLineDto[] lines)
        {
            void* handle = m_handle;
            if (handle == null)
            {
                return false;
            }
            // With two lines of 3 and 2 points, pointCounts is {3, 2} and allPoints holds 5 points
            // in line order. A line with null Points counts 0 and adds no points.
            int count = lines == null ? 0 : lines.Length;
            int[] trackIds = new int[count];
            int[] pointCounts = new int[count];
            uint[] argbs = new uint[count];
            float[] thicknesses = new float[count];
            List<Point> points = new List<Point>();
            for (int i = 0; i < count; i++)
            {
                trackIds[i] = lines[i].TrackId;
                pointCounts[i] = lines[i].Points == null ? 0 : lines[i].Points.Length;
                argbs[i] = (uint)lines[i].Argb;
                thicknesses[i] = lines[i].Thickness;
                if (lines[i].Points != null)
                {
                    points.AddRange(lines[i].Points);
                }
            }
            Point[] allPoints = points.ToArray();
            bool result;
            // All five buffers stay pinned only until the native call returns.
            fixed (int* pTrackIds = trackIds, pPointCounts = pointCounts)
            fixed (Point* pPoints = allPoints)
            fixed (uint* pArgbs = argbs)
            fixed (float* pThicknesses = thicknesses)
            {
                result = CameraWallNative.VW_SetCameraTrackLines(handle, cameraId, sourceWidth, sourceHeight, pTrackIds, pPointCounts, (int*)pPoints, pArgbs, pThicknesses, count);
            }
            GC.KeepAlive(this);
            return result;
        }

        public bool SetCameraSegments(int cameraId, int sourceWidth, int sourceHeight, SegmentPolygonDto[] polygons, SegmentDrawOptions options)
        {
            void* handle = m_handle;
            if (handle == null)
            {
                return false;
            }
            int count = polygons == null ? 0 : polygons.Length;
            int[] classIds = new int[count];
            float[] confidences = new float[count];
            Rectangle[] rects = new Rectangle[count];
            uint[] argbs = new uint[count];
            string[] classNames = new string[count];
            int[] contourCounts = new int[count];
            int[] cornerCounts = new int[count];
            List<Point> contours = new List<Point>();
            List<Point> corners = new List<Point>();
            for (int i = 0; i < count; i++)
            {
                SegmentPolygonDto polygon = polygons[i];
                classIds[i] = polygon.ClassId;
                confidences[i] = polygon.Confidence;
                rects[i] = polygon.Rect;
                argbs[i] = (uint)polygon.Argb;
                // Null names become empty entries in the joined string passed below, so {"car",
                // null, "bus"} gives "car\n\nbus", one line per polygon.
                classNames[i] = polygon.ClassName;
                contourCounts[i] = polygon.Contour == null ? 0 : polygon.Contour.Length;
                cornerCounts[i] = polygon.Corners == null ? 0 : polygon.Corners.Length;
                if (polygon.Contour != null)
                {
                    contours.AddRange(polygon.Contour);
                }
                if (polygon.Corners != null)
                {
                    corners.AddRange(polygon.Corners);
                }
            }
            Point[] allContours = contours.ToArray();
            Point[] allCorners = corners.ToArray();
            bool result;
            fixed (int* pClassIds = classIds, pContourCounts = contourCounts, pCornerCounts = cornerCounts)
            fixed (float* pConfidences = confidences)
            fixed (Rectangle* pRects = rects)
            fixed (uint* pArgbs = argbs)
            fixed (char* pClassNames = string.Join("\n", classNames))
            fixed (Point* pContours = allContours, pCorners = allCorners)
            {
                // Contours and corners each have their own count array for splitting their flat
                // point buffers. The draw options follow as separate scalar arguments.
                result = CameraWallNative.VW_SetCameraSegments(handle, cameraId, sourceWidth, sourceHeight, count, pClassIds, pConfidences, (int*)pRects, pArgbs, pClassNames, pContourCounts, (int*)pContours, pCornerCounts, (int*)pCorners,
                    options.DrawText, options.DrawSegment, options.DrawRect, options.DrawCorner, options.SelectedIndex, options.EdgePadding, options.FillAlpha);
            }
            GC.KeepAlive(this);
            return result;
        }
    }
}
