/*
 * Stand-in for the maker's native camera-wall renderer, whose VW_ functions CameraWall calls through
 * CameraWallNative; it decodes the streams and draws the wall into a window. It can't be had here,
 * so this plain managed replacement keeps what the CameraWall wrapper gives it (cameras, cells,
 * layout, size, ROI, boxes, lines, segments) and answers from that. A handle stands for one
 * renderer state. It decodes no video and draws nothing: a camera whose URL is a local image file
 * is a still camera, a folder of images plays its files in name order at 10 frames a second from
 * Start and then holds the last one, and any other URL gives no frame. Frames are handed over as
 * 32-bit BGRA pixels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>
/// All renderer state lives in one static dictionary from handle to Renderer, and every public call
/// takes a lock on it; handles are counter values turned into pointers, not addresses. Layout, cell
/// and overlay calls only record what they are given, copying the caller's arrays so the pointers
/// need not outlive the call. Frames come in two steps: VW_GetLatestAiFrameInfo turns time since
/// VW_Start into a file index (2.35 s with at least 24 files gives index 23, frame id 24), decodes
/// that file outside the lock and keeps its pixels; VW_CopyAiFrame then copies them only while that
/// id is still the decoded one.
/// </summary>
public static unsafe class CameraWallNative
{
    private const int FRAMES_PER_SECOND = 10;
    private static readonly string[] IMAGE_EXTENSIONS = { ".jpg", ".jpeg", ".png", ".bmp" };
    private static readonly Dictionary<IntPtr, Renderer> m_renderers = new Dictionary<IntPtr, Renderer>();
    private static long m_nextHandle = 0;

    private class Camera
    {
        public string[] Files = new string[0];
        public int Width;
        public int Height;
        public DateTime? StartTime;
        public ulong DecodedId;
        public int[] Pixels;
        public Dictionary<string, object> Overlays = new Dictionary<string, object>();
    }

    private class Renderer
    {
        public IntPtr Window;
        public int Width;
        public int Height;
        public bool Started;
        public int Rows = 1;
        public int Cols = 1;
        public int CellCount = 1;
        public Dictionary<int, Camera> Cameras = new Dictionary<int, Camera>();
        public Dictionary<int, int> Cells = new Dictionary<int, int>();
    }

    private static Renderer Find(void* handle)
    {
        Renderer renderer;
        m_renderers.TryGetValue((IntPtr)handle, out renderer);
        return renderer;
    }

    private static Camera FindCamera(void* handle, int cameraId)
    {
        Renderer renderer = Find(handle);
        Camera camera = null;
        if (renderer != null)
            renderer.Cameras.TryGetValue(cameraId, out camera);
        return camera;
    }

    private static int[] Copy(int* values, int count)
    {
        int[] copy = new int[count];
        for (int i = 0; i < count; i++)
            copy[i] = values[i];
        return copy;
    }

    private static bool SetOverlay(void* handle, int cameraId, string name, object value)
    {
        lock (m_renderers)
        {
            Camera camera = FindCamera(handle, cameraId);
            if (camera == null)
                return false;
            if (value == null)
                camera.Overlays.Remove(name);
            else
                camera.Overlays[name] = value;
            return true;
        }
    }

    public static void* VW_Create()
    {
        lock (m_renderers)
        {
            IntPtr handle = new IntPtr(++m_nextHandle);
            m_renderers[handle] = new Renderer();
            return handle.ToPointer();
        }
    }

    public static void VW_Destroy(void* handle)
    {
        lock (m_renderers)
            m_renderers.Remove((IntPtr)handle);
    }

    public static bool VW_Initialize(void* handle, void* hwnd)
    {
        lock (m_renderers)
        {
            Renderer renderer = Find(handle);
            if (renderer == null || hwnd == null)
                return false;
            renderer.Window = (IntPtr)hwnd;
            return true;
        }
    }

    public static void VW_Resize(void* handle, int width, int height)
    {
        lock (m_renderers)
        {
            Renderer renderer = Find(handle);
            if (renderer == null)
                return;
            renderer.Width = width;
            renderer.Height = height;
        }
    }

    public static void VW_Start(void* handle)
    {
        lock (m_renderers)
        {
            Renderer renderer = Find(handle);
            if (renderer == null)
                return;
            renderer.Started = true;
            foreach (Camera camera in renderer.Cameras.Values)
            {
                if (camera.StartTime == null)
                    camera.StartTime = DateTime.Now;
            }
        }
    }

    public static void VW_Stop(void* handle)
    {
        lock (m_renderers)
        {
            Renderer renderer = Find(handle);
            if (renderer == null)
                return;
            renderer.Started = false;
            foreach (Camera camera in renderer.Cameras.Values)
                camera.StartTime = null;
        }
    }

    public static bool VW_AddCamera(void* handle, int cameraId, char* url, bool hardwareDecoding)
    {
        string path = new string(url);
        Camera camera = new Camera();
        if (Directory.Exists(path))
        {
            camera.Files = Directory.GetFiles(path)
                .Where(f => IMAGE_EXTENSIONS.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal)
                .ToArray();
        }
        else if (File.Exists(path) && IMAGE_EXTENSIONS.Contains(Path.GetExtension(path).ToLowerInvariant()))
        {
            camera.Files = new[] { path };
        }
        if (camera.Files.Length > 0)
        {
            using (Image first = Image.FromFile(camera.Files[0]))
            {
                camera.Width = first.Width;
                camera.Height = first.Height;
            }
        }
        lock (m_renderers)
        {
            Renderer renderer = Find(handle);
            if (renderer == null)
                return false;
            renderer.Cameras[cameraId] = camera;
            return true;
        }
    }

    public static void VW_RemoveCamera(void* handle, int cameraId)
    {
        lock (m_renderers)
        {
            Renderer renderer = Find(handle);
            if (renderer == null)
                return;
            renderer.Cameras.Remove(cameraId);
            foreach (int cellId in renderer.Cells.Where(c => c.Value == cameraId).Select(c => c.Key).ToList())
                renderer.Cells.Remove(cellId);
        }
    }

    private static void SetLayout(void* handle, int rows, int cols, int cellCount)
    {
        lock (m_renderers)
        {
            Renderer renderer = Find(handle);
            if (renderer == null || rows <= 0 || cols <= 0)
                return;
            renderer.Rows = rows;
            renderer.Cols = cols;
            renderer.CellCount = cellCount;
            foreach (int cellId in renderer.Cells.Keys.Where(c => c >= cellCount).ToList())
                renderer.Cells.Remove(cellId);
        }
    }

    public static void VW_SetGridLayout(void* handle, int rows, int cols)
    {
        SetLayout(handle, rows, cols, rows * cols);
    }

    public static void VW_SetStandardLayout(void* handle, int count)
    {
        int cols = (int)Math.Ceiling(Math.Sqrt(count));
        SetLayout(handle, cols == 0 ? 0 : (count + cols - 1) / cols, cols, count);
    }

    public static void VW_SetWideLayout(void* handle, int count)
    {
        int cols = (int)Math.Ceiling(Math.Sqrt(count * 16.0 / 9.0));
        SetLayout(handle, cols == 0 ? 0 : (count + cols - 1) / cols, cols, count);
    }

    public static void VW_AssignCameraToCell(void* handle, int cellId, int cameraId)
    {
        lock (m_renderers)
        {
            Renderer renderer = Find(handle);
            if (renderer != null && cellId >= 0 && cellId < renderer.CellCount)
                renderer.Cells[cellId] = cameraId;
        }
    }

    public static void VW_ClearCell(void* handle, int cellId)
    {
        lock (m_renderers)
        {
            Renderer renderer = Find(handle);
            if (renderer != null)
                renderer.Cells.Remove(cellId);
        }
    }

    public static int VW_GetCellAt(void* handle, int x, int y)
    {
        lock (m_renderers)
        {
            Renderer renderer = Find(handle);
            if (renderer == null || x < 0 || y < 0 || x >= renderer.Width || y >= renderer.Height)
                return -1;
            int cellId = (y * renderer.Rows / renderer.Height) * renderer.Cols + (x * renderer.Cols / renderer.Width);
            return cellId < renderer.CellCount ? cellId : -1;
        }
    }

    public static bool VW_SetCameraRoiFromDisplayRect(void* handle, int cameraId, int x1, int y1, int x2, int y2, uint argb, float thickness)
    {
        return SetOverlay(handle, cameraId, "roi", new object[] { new[] { x1, y1, x2, y2 }, argb, thickness });
    }

    public static bool VW_SetCameraRoiFromSourceQuad(void* handle, int cameraId, int sourceWidth, int sourceHeight, int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4, uint argb, float thickness)
    {
        return VW_SetCameraRoiFromSourceQuadEx(handle, cameraId, sourceWidth, sourceHeight, x1, y1, x2, y2, x3, y3, x4, y4, argb, thickness, 0, 0f, 0f);
    }

    public static bool VW_SetCameraRoiFromSourceQuadEx(void* handle, int cameraId, int sourceWidth, int sourceHeight, int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4, uint argb, float thickness, int lineStyle, float dashLength, float gapLength)
    {
        return SetOverlay(handle, cameraId, "roi", new object[] { new[] { sourceWidth, sourceHeight, x1, y1, x2, y2, x3, y3, x4, y4 }, argb, thickness, lineStyle, dashLength, gapLength });
    }

    public static void VW_ClearCameraRoi(void* handle, int cameraId)
    {
        SetOverlay(handle, cameraId, "roi", null);
    }

    public static bool VW_SetCameraFancyBoxes(void* handle, int cameraId, int sourceWidth, int sourceHeight, int* rects, int count, uint argb, float thickness)
    {
        return SetOverlay(handle, cameraId, "boxes", new object[] { sourceWidth, sourceHeight, Copy(rects, count * 4), argb, thickness });
    }

    public static void VW_ClearCameraFancyBoxes(void* handle, int cameraId)
    {
        SetOverlay(handle, cameraId, "boxes", null);
    }

    public static void VW_ClearCameraRectangles(void* handle, int cameraId)
    {
        SetOverlay(handle, cameraId, "rectangles", null);
    }

    public static bool VW_SetCameraTrackLines(void* handle, int cameraId, int sourceWidth, int sourceHeight, int* trackIds, int* pointCounts, int* points, uint* argbs, float* thicknesses, int lineCount)
    {
        int[] counts = Copy(pointCounts, lineCount);
        object[] lines = new object[lineCount];
        for (int i = 0; i < lineCount; i++)
            lines[i] = new object[] { trackIds[i], argbs[i], thicknesses[i] };
        return SetOverlay(handle, cameraId, "lines", new object[] { sourceWidth, sourceHeight, lines, counts, Copy(points, counts.Sum() * 2) });
    }

    public static void VW_ClearCameraTrackLines(void* handle, int cameraId)
    {
        SetOverlay(handle, cameraId, "lines", null);
    }

    public static bool VW_SetCameraSegments(void* handle, int cameraId, int sourceWidth, int sourceHeight, int polygonCount, int* classIds, float* confidences, int* rects, uint* argbs, char* classNames, int* contourCounts, int* contours, int* cornerCounts, int* corners, bool drawText, bool drawSegment, bool drawRect, bool drawCorner, int selectedIndex, int edgePadding, int fillAlpha)
    {
        int[] contourSizes = Copy(contourCounts, polygonCount);
        int[] cornerSizes = Copy(cornerCounts, polygonCount);
        float[] scores = new float[polygonCount];
        uint[] colors = new uint[polygonCount];
        for (int i = 0; i < polygonCount; i++)
        {
            scores[i] = confidences[i];
            colors[i] = argbs[i];
        }
        return SetOverlay(handle, cameraId, "segments", new object[]
        {
            sourceWidth, sourceHeight, Copy(classIds, polygonCount), scores, Copy(rects, polygonCount * 4), colors,
            new string(classNames).Split('\n'), contourSizes, Copy(contours, contourSizes.Sum() * 2), cornerSizes, Copy(corners, cornerSizes.Sum() * 2),
            new object[] { drawText, drawSegment, drawRect, drawCorner, selectedIndex, edgePadding, fillAlpha }
        });
    }

    public static void VW_ClearCameraSegments(void* handle, int cameraId)
    {
        SetOverlay(handle, cameraId, "segments", null);
    }

    public static bool VW_GetCameraSourceResolution(void* handle, int cameraId, int* width, int* height)
    {
        lock (m_renderers)
        {
            Camera camera = FindCamera(handle, cameraId);
            if (camera == null || camera.Files.Length == 0)
                return false;
            *width = camera.Width;
            *height = camera.Height;
            return true;
        }
    }

    /// <summary>
    /// Decodes the camera's current frame when it is newer than lastFrameId and gives its id and size.
    /// </summary>
    public static bool VW_GetLatestAiFrameInfo(void* handle, int cameraId, ulong lastFrameId, ulong* frameId, int* width, int* height)
    {
        string file;
        ulong id;
        lock (m_renderers)
        {
            Renderer renderer = Find(handle);
            Camera camera = FindCamera(handle, cameraId);
            if (renderer == null || camera == null || !renderer.Started || camera.StartTime == null || camera.Files.Length == 0)
                return false;
            int index = (int)Math.Min((DateTime.Now - camera.StartTime.Value).TotalSeconds * FRAMES_PER_SECOND, camera.Files.Length - 1);
            id = (ulong)index + 1;
            if (id <= lastFrameId)
                return false;
            if (camera.DecodedId == id)
            {
                *frameId = id;
                *width = camera.Width;
                *height = camera.Height;
                return true;
            }
            file = camera.Files[index];
        }

        int[] pixels;
        int w, h;
        using (Bitmap bmp = new Bitmap(file))
        {
            w = bmp.Width;
            h = bmp.Height;
            pixels = new int[w * h];
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < h; y++)
                Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * w, w);
            bmp.UnlockBits(data);
        }

        lock (m_renderers)
        {
            Camera camera = FindCamera(handle, cameraId);
            if (camera == null)
                return false;
            camera.DecodedId = id;
            camera.Pixels = pixels;
            camera.Width = w;
            camera.Height = h;
            *frameId = id;
            *width = w;
            *height = h;
            return true;
        }
    }

    /// <summary>
    /// Copies the decoded frame frameId into a caller's 32-bit BGRA buffer of the size that
    /// VW_GetLatestAiFrameInfo gave; false when that frame is no longer the decoded one.
    /// </summary>
    public static bool VW_CopyAiFrame(void* handle, int cameraId, ulong frameId, void* buffer, int stride)
    {
        lock (m_renderers)
        {
            Camera camera = FindCamera(handle, cameraId);
            if (camera == null || camera.DecodedId != frameId || camera.Pixels == null)
                return false;
            for (int y = 0; y < camera.Height; y++)
                Marshal.Copy(camera.Pixels, y * camera.Width, (IntPtr)((byte*)buffer + y * stride), camera.Width);
            return true;
        }
    }
}
