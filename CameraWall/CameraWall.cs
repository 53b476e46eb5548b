/*
 * Wraps a native camera-wall object in a managed class and defines plain data objects for cell
 * geometry and overlay drawing. The constructor creates the native handle. Nearly every public
 * method copies the handle, checks it for null, and forwards its arguments to the matching
 * CameraWallNative function, so once the handle is released those calls do nothing or return false
 * or -1. Dispose or the finalizer stops and then destroys the native object. GC.KeepAlive after
 * each native call keeps the wrapper from being finalized, and the handle freed, while the raw
 * pointer is still in use.
 */
using System;
using System.Drawing;

namespace CameraWall
{
    /// <summary>
    /// One grid cell: its id, position and size, and the camera shown in it.
    /// </summary>
    public sealed class CellDto
    {
        public int CellId;
        public int X;
        public int Y;
        public int W;
        public int H;
        public int CameraId;
    }

    /// <summary>
    /// A box overlay with its color stored as a packed ARGB int; by default it is lime and 4 units
    /// thick.
    /// </summary>
    public sealed class FancyBoxDto
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public int Argb = Color.Lime.ToArgb();
        public float Thickness = 4f;
    }

    public sealed class TrackLineDto
    {
        /// <summary>
        /// -1 is the default before a track id is set.
        /// </summary>
        public int TrackId = -1;
        /// <summary>
        /// Null until the caller supplies the polyline's vertices.
        /// </summary>
        public Point[] Points = null;
        public int Argb = Color.Yellow.ToArgb();
        public float Thickness = 3f;
    }

    /// <summary>
    /// One detected segment with its class label, confidence, bounding rectangle, contour and
    /// corner points; the point arrays default to null.
    /// </summary>
    public sealed class SegmentPolygonDto
    {
        public int ClassId = 0;
        public string ClassName = string.Empty;
        public float Confidence = 0f;
        public Rectangle Rect = Rectangle.Empty;
        public Point[] Contour = null;
        public Point[] Corners = null;
        public int Argb = Color.Lime.ToArgb();
    }

    /// <summary>
    /// Drawing switches for segment overlays; by default every element is drawn and nothing is
    /// selected.
    /// </summary>
    public sealed class SegmentDrawOptions
    {
        public bool DrawText = true;
        public bool DrawSegment = true;
        public bool DrawRect = true;
        public bool DrawCorner = true;
        /// <summary>
        /// -1 means no polygon is highlighted.
        /// </summary>
        public int SelectedIndex = -1;
        public int EdgePadding = 0;
        /// <summary>
        /// Alpha of the polygon fill; the default is 100.
        /// </summary>
        public int FillAlpha = 100;
    }

    public sealed unsafe partial class CameraWall : IDisposable
    {
        /// <summary>
        /// Raw pointer owned by this instance; it is set to null once released, and every method
        /// tests that before calling native code.
        /// </summary>
        private void* m_handle;

        public CameraWall()
        {
            m_handle = CameraWallNative.VW_Create();
            // Keeps the object reachable until the native create call has returned and the handle
            // is stored.
            GC.KeepAlive(this);
        }

        ~CameraWall()
        {
            // Runs only if Dispose was never called, because Dispose suppresses finalization; it
            // frees the native object through the non-disposing path.
            Dispose(false);
        }

        /// <summary>
        /// Frees the native object, then turns off the finalizer because nothing remains for it to
        /// release.
        /// </summary>
        private void Destroy()
        {
            ReleaseHandle();
            GC.SuppressFinalize(this);
        }

        private void ReleaseHandle()
        {
            // The handle is copied to a local, so the null check and the calls below see one
            // value.
            void* handle = m_handle;
            if (handle != null)
            {
                // Rendering is stopped before the object is destroyed. Setting the field to null
                // afterwards makes any later release, Dispose or method call a no-op.
                CameraWallNative.VW_Stop(handle);
                CameraWallNative.VW_Destroy(m_handle);
                m_handle = null;
            }
        }

        /// <summary>
        /// Binds the native wall to a window handle given as an IntPtr. Returns false without
        /// calling native code when no handle exists.
        /// </summary>
        public bool Initialize(IntPtr hwnd)
        {
            if (m_handle == null)
            {
                return false;
            }
            bool result = CameraWallNative.VW_Initialize(m_handle, hwnd.ToPointer());
            GC.KeepAlive(this);
            return result;
        }

        public void Resize(int width, int height)
        {
            void* handle = m_handle;
            if (handle != null)
            {
                CameraWallNative.VW_Resize(handle, width, height);
                GC.KeepAlive(this);
            }
        }

        public void Start()
        {
            void* handle = m_handle;
            if (handle != null)
            {
                CameraWallNative.VW_Start(handle);
                GC.KeepAlive(this);
            }
        }

        public void Stop()
        {
            void* handle = m_handle;
            if (handle != null)
            {
                CameraWallNative.VW_Stop(handle);
                GC.KeepAlive(this);
            }
        }

        public void RemoveCamera(int cameraId)
        {
            void* handle = m_handle;
            if (handle != null)
            {
                CameraWallNative.VW_RemoveCamera(handle, cameraId);
                GC.KeepAlive(this);
            }
        }

        public void SetGridLayout(int rows, int cols)
        {
            void* handle = m_handle;
            if (handle != null)
            {
                CameraWallNative.VW_SetGridLayout(handle, rows, cols);
                GC.KeepAlive(this);
            }
        }

        public void SetStandardLayout(int count)
        {
            void* handle = m_handle;
            if (handle != null)
            {
                CameraWallNative.VW_SetStandardLayout(handle, count);
                GC.KeepAlive(this);
            }
        }

        public void SetWideLayout(int count)
        {
            void* handle = m_handle;
            if (handle != null)
            {
                CameraWallNative.VW_SetWideLayout(handle, count);
                GC.KeepAlive(this);
            }
        }

        public void AssignCameraToCell(int cellId, int cameraId)
        {
            void* handle = m_handle;
            if (handle != null)
            {
                CameraWallNative.VW_AssignCameraToCell(handle, cellId, cameraId);
                GC.KeepAlive(this);
            }
        }

        public void ClearCell(int cellId)
        {
            void* handle = m_handle;
            if (handle != null)
            {
                CameraWallNative.VW_ClearCell(handle, cellId);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Hit-tests a point against the layout and passes through the native cell id, or returns
        /// -1 when the handle is gone.
        /// </summary>
        public int GetCellAt(int x, int y)
        {
            void* handle = m_handle;
            if (handle == null)
            {
                return -1;
            }
            int cellId = CameraWallNative.VW_GetCellAt(handle, x, y);
            GC.KeepAlive(this);
            return cellId;
        }

        /// <summary>
        /// The int ARGB is cast to uint without changing its bits. For example, Color.Lime.ToArgb()
        /// is -16711936 and is passed as 0xFF00FF00.
        /// </summary>
        public bool SetCameraRoiFromDisplayRect(int cameraId, int x1, int y1, int x2, int y2, int argb, float thickness)
        {
            void* handle = m_handle;
            if (handle == null)
            {
                return false;
            }
            bool result = CameraWallNative.VW_SetCameraRoiFromDisplayRect(handle, cameraId, x1, y1, x2, y2, (uint)argb, thickness);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Maps a quadrilateral given in source-frame pixels, sized sourceWidth by sourceHeight,
        /// onto the camera's display. The line-style enum is passed as its int value, with dash and
        /// gap lengths, to the extended native call.
        /// </summary>
        public bool SetCameraRoiFromSourceQuad(int cameraId, int sourceWidth, int sourceHeight, int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4, int argb, float thickness, RoiLineStyle lineStyle, float dashLength, float gapLength)
        {
            void* handle = m_handle;
            if (handle == null)
            {
                return false;
            }
            bool result = CameraWallNative.VW_SetCameraRoiFromSourceQuadEx(handle, cameraId, sourceWidth, sourceHeight, x1, y1, x2, y2, x3, y3, x4, y4, (uint)argb, thickness, (int)lineStyle, dashLength, gapLength);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Same as the styled overload but calls the plain native function, so it passes no line
        /// style, dash or gap.
        /// </summary>
        public bool SetCameraRoiFromSourceQuad(int cameraId, int sourceWidth, int sourceHeight, int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4, int argb, float thickness)
        {
            void* handle = m_handle;
            if (handle == null)
            {
                return false;
            }
            bool result = CameraWallNative.VW_SetCameraRoiFromSourceQuad(handle, cameraId, sourceWidth, sourceHeight, x1, y1, x2, y2, x3, y3, x4, y4, (uint)argb, thickness);
            GC.KeepAlive(this);
            return result;
        }

        public void ClearCameraRoi(int cameraId)
        {
            void* handle = m_handle;
            if (handle != null)
            {
                CameraWallNative.VW_ClearCameraRoi(handle, cameraId);
                GC.KeepAlive(this);
            }
        }

        public void ClearCameraFancyBoxes(int cameraId)
        {
            void* handle = m_handle;
            if (handle != null)
            {
                CameraWallNative.VW_ClearCameraFancyBoxes(handle, cameraId);
                GC.KeepAlive(this);
            }
        }

        public void ClearCameraRectangles(int cameraId)
        {
            void* handle = m_handle;
            if (handle != null)
            {
                CameraWallNative.VW_ClearCameraRectangles(handle, cameraId);
                GC.KeepAlive(this);
            }
        }

        public void ClearCameraTrackLines(int cameraId)
        {
            void* handle = m_handle;
            if (handle != null)
            {
                CameraWallNative.VW_ClearCameraTrackLines(handle, cameraId);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Uses a fresh SegmentDrawOptions: text, segment, rectangle and corners drawn, no
        /// selection, zero padding and fill alpha 100.
        /// </summary>
        public bool SetCameraSegments(int cameraId, int sourceWidth, int sourceHeight, SegmentPolygonDto[] polygons)
        {
            return SetCameraSegments(cameraId, sourceWidth, sourceHeight, polygons, new SegmentDrawOptions());
        }

        public void ClearCameraSegments(int cameraId)
        {
            void* handle = m_handle;
            if (handle != null)
            {
                CameraWallNative.VW_ClearCameraSegments(handle, cameraId);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// A true argument means an explicit Dispose: it goes through Destroy, which also
        /// suppresses finalization. The finalizer path only releases the handle.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
            else
            {
                ReleaseHandle();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            // Keeps the instance alive until disposal has finished, so the finalizer cannot run
            // while the handle is being released.
            GC.KeepAlive(this);
        }
    }
}
