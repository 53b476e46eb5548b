/*
 * Wraps an opaque native camera-wall handle and defines plain data classes for cells, boxes, track
 * lines and segment polygons along with the options for drawing them. Every public method follows
 * the same pattern: if the handle is null it returns a default, otherwise it forwards its
 * arguments to the matching CameraWallNative call and then calls GC.KeepAlive. The handle is
 * created in the constructor and released once, by stopping and then destroying it. Because
 * Dispose sets the handle to null, any later call does nothing or returns its default.
 */
namespace CameraWall
{
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Holds only data: a cell id, a rectangle given as X, Y, W and H, and a camera id. No code
    /// here fills or reads it.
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

    public sealed class FancyBoxDto
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
        /// <summary>
        /// Color is stored as a packed ARGB int with alpha in the high byte. Lime packs to
        /// 0xFF00FF00, which as an int is -16711936.
        /// </summary>
        public int Argb = Color.Lime.ToArgb();
        public float Thickness = 4f;
    }

    public sealed class TrackLineDto
    {
        public int TrackId = -1;
        /// <summary>
        /// Points starts out null, so any code that reads a track line must handle a missing point
        /// array.
        /// </summary>
        public Point[] Points = null;
        public int Argb = Color.Yellow.ToArgb();
        public float Thickness = 3f;
    }

    public sealed class SegmentPolygonDto
    {
        public int ClassId = 0;
        public string ClassName = string.Empty;
        public float Confidence = 0f;
        public Rectangle Rect = Rectangle.Empty;
        public Point[] Contour = null;
        public Point[] Corners = null;
        /// <summary>
        /// Contour and Corners also default to null, and ClassName defaults to an empty string
        /// rather than null.
        /// </summary>
        public int Argb = Color.Lime.ToArgb();

        public SegmentPolygonDto()
        {
            GC.KeepAlive(this);
        }
    }

    public sealed class SegmentDrawOptions
    {
        /// <summary>
        /// A new instance turns on every drawing flag. These defaults are what the four-argument
        /// SetCameraSegments overload passes along.
        /// </summary>
        public bool DrawText = true;
        public bool DrawSegment = true;
        public bool DrawRect = true;
        public bool DrawCorner = true;
        public int SelectedIndex = -1;
        public int EdgePadding = 0;
        public int FillAlpha = 100;
    }

    public sealed partial class CameraWall : IDisposable
    {
        /// <summary>
        /// Raw native pointer. Null means creation returned nothing or the wall has already been
        /// released. Every method tests it before making a native call.
        /// </summary>
        private unsafe void* m_handle;

        public unsafe CameraWall()
        {
            // If VW_Create returns null, the object still exists, but every later call just
            // returns false, -1 or nothing.
            this.m_handle = CameraWallNative.VW_Create();
            // KeepAlive keeps this instance reachable until the native call has returned, so the
            // handle is not released by finalization while the native code is still using it.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Releases the native handle and then removes this instance from the finalizer queue,
        /// since nothing is left for a finalizer to free.
        /// </summary>
        private void DestroyWall()
        {
            this.ReleaseHandle();
            GC.SuppressFinalize(this);
        }

        private unsafe void ReleaseHandle()
        {
            // The null check means a second release does nothing, so Dispose can be called more
            // than once without freeing the handle twice.
            if (this.m_handle != null)
            {
                // VW_Stop is called before VW_Destroy, so the native wall is halted before its
                // handle is freed.
                CameraWallNative.VW_Stop(this.m_handle);
                CameraWallNative.VW_Destroy(this.m_handle);
                // Setting the handle to null is what turns every public method into a no-op after
                // release.
                this.m_handle = null;
            }
        }

        /// <summary>
        /// Marshals the return value as a single byte, matching a one-byte native bool.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Initialize(IntPtr hwnd)
        {
            bool result;
            if (this.m_handle == null)
            {
                result = false;
            }
            else
            {
                // The window handle is passed as a raw pointer. The result is whatever the native
                // initializer reports.
                result = CameraWallNative.VW_Initialize(this.m_handle, hwnd.ToPointer());
                GC.KeepAlive(this);
            }
            return result;
        }

        public unsafe void Resize(int width, int height)
        {
            if (this.m_handle != null)
            {
                CameraWallNative.VW_Resize(this.m_handle, width, height);
                GC.KeepAlive(this);
            }
        }

        public unsafe void Start()
        {
            if (this.m_handle != null)
            {
                CameraWallNative.VW_Start(this.m_handle);
                GC.KeepAlive(this);
            }
        }

        public unsafe void Stop()
        {
            if (this.m_handle != null)
            {
                CameraWallNative.VW_Stop(this.m_handle);
                GC.KeepAlive(this);
            }
        }

        public unsafe void RemoveCamera(int cameraId)
        {
            if (this.m_handle != null)
            {
                CameraWallNative.VW_RemoveCamera(this.m_handle, cameraId);
                GC.KeepAlive(this);
            }
        }

        public unsafe void SetGridLayout(int rows, int cols)
        {
            if (this.m_handle != null)
            {
                CameraWallNative.VW_SetGridLayout(this.m_handle, rows, cols);
                GC.KeepAlive(this);
            }
        }

        public unsafe void SetStandardLayout(int count)
        {
            if (this.m_handle != null)
            {
                CameraWallNative.VW_SetStandardLayout(this.m_handle, count);
                GC.KeepAlive(this);
            }
        }

        public unsafe void SetWideLayout(int count)
        {
            if (this.m_handle != null)
            {
                CameraWallNative.VW_SetWideLayout(this.m_handle, count);
                GC.KeepAlive(this);
            }
        }

        public unsafe void AssignCameraToCell(int cellId, int cameraId)
        {
            if (this.m_handle != null)
            {
                CameraWallNative.VW_AssignCameraToCell(this.m_handle, cellId, cameraId);
                GC.KeepAlive(this);
            }
        }

        public unsafe void ClearCell(int cellId)
        {
            if (this.m_handle != null)
            {
                CameraWallNative.VW_ClearCell(this.m_handle, cellId);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns -1 when there is no handle; otherwise it returns the native hit test unchanged.
        /// For example, after Dispose, GetCellAt(10, 10) returns -1 without calling native code.
        /// </summary>
        public unsafe int GetCellAt(int x, int y)
        {
            int result;
            if (this.m_handle == null)
            {
                result = -1;
            }
            else
            {
                result = CameraWallNative.VW_GetCellAt(this.m_handle, x, y);
                GC.KeepAlive(this);
            }
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetCameraRoiFromDisplayRect(int cameraId, int x1, int y1, int x2, int y2, int argb, float thickness)
        {
            bool result;
            if (this.m_handle == null)
            {
                result = false;
            }
            else
            {
                // The cast to uint reinterprets the bits of the int without changing them, because
                // the default context is unchecked. For example, Lime's -16711936 arrives as
                // 4278255360 (0xFF00FF00).
                result = CameraWallNative.VW_SetCameraRoiFromDisplayRect(this.m_handle, cameraId, x1, y1, x2, y2, (uint) argb, thickness);
                GC.KeepAlive(this);
            }
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetCameraRoiFromSourceQuad(int cameraId, int sourceWidth, int sourceHeight, int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4, int argb, float thickness, RoiLineStyle lineStyle, float dashLength, float gapLength)
        {
            bool result;
            if (this.m_handle == null)
            {
                result = false;
            }
            else
            {
                // This overload calls the Ex entry point, which also takes a line style (cast to
                // int) and the dash and gap lengths.
                result = CameraWallNative.VW_SetCameraRoiFromSourceQuadEx(this.m_handle, cameraId, sourceWidth, sourceHeight, x1, y1, x2, y2, x3, y3, x4, y4, (uint) argb, thickness, (int) lineStyle, dashLength, gapLength);
                GC.KeepAlive(this);
            }
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetCameraRoiFromSourceQuad(int cameraId, int sourceWidth, int sourceHeight, int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4, int argb, float thickness)
        {
            bool result;
            if (this.m_handle == null)
            {
                result = false;
            }
            else
            {
                // The shorter overload calls the non-Ex native function, which takes no
                // line-style, dash or gap arguments.
                result = CameraWallNative.VW_SetCameraRoiFromSourceQuad(this.m_handle, cameraId, sourceWidth, sourceHeight, x1, y1, x2, y2, x3, y3, x4, y4, (uint) argb, thickness);
                GC.KeepAlive(this);
            }
            return result;
        }

        public unsafe void ClearCameraRoi(int cameraId)
        {
            if (this.m_handle != null)
            {
                CameraWallNative.VW_ClearCameraRoi(this.m_handle, cameraId);
                GC.KeepAlive(this);
            }
        }

        public unsafe void ClearCameraFancyBoxes(int cameraId)
        {
            if (this.m_handle != null)
            {
                CameraWallNative.VW_ClearCameraFancyBoxes(this.m_handle, cameraId);
                GC.KeepAlive(this);
            }
        }

        public unsafe void ClearCameraRectangles(int cameraId)
        {
            if (this.m_handle != null)
            {
                CameraWallNative.VW_ClearCameraRectangles(this.m_handle, cameraId);
                GC.KeepAlive(this);
            }
        }

        public unsafe void ClearCameraTrackLines(int cameraId)
        {
            if (this.m_handle != null)
            {
                CameraWallNative.VW_ClearCameraTrackLines(this.m_handle, cameraId);
                GC.KeepAlive(this);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetCameraSegments(int cameraId, int sourceWidth, int sourceHeight, SegmentPolygonDto[] polygons)
        {
            // Forwards with a fresh SegmentDrawOptions, so every drawing flag is on and the other
            // options keep their default values.
            return this.SetCameraSegments(cameraId, sourceWidth, sourceHeight, polygons, new SegmentDrawOptions());
        }

        public unsafe void ClearCameraSegments(int cameraId)
        {
            if (this.m_handle != null)
            {
                CameraWallNative.VW_ClearCameraSegments(this.m_handle, cameraId);
                GC.KeepAlive(this);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // With disposing true, DestroyWall releases the handle and suppresses finalization.
            // With false, only the handle is released.
            if (disposing)
            {
                this.DestroyWall();
            }
            else
            {
                this.ReleaseHandle();
            }
        }

        public void Dispose()
        {
            // Releases the handle through DestroyWall. Any later method call then finds the handle
            // null.
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
