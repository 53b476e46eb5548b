/*
 * Bitmap helpers for camera frames: a deep copy made by copying the locked pixel buffer, a crop
 * clipped to the bitmap's bounds, and JPEG encoding to base64 text for sending over HTTP. Each
 * returned bitmap is new and owned by the caller, who must dispose it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace WelsaTro
{
    public class TGMTimage
    {
        /// <summary>
        /// Sao chép toàn bộ ảnh, ảnh mới không dùng chung dữ liệu với ảnh gốc
        /// </summary>
        /// <returns>Ảnh mới, null nếu bmp là null</returns>
        public static Bitmap FastClone(Bitmap bmp)
        {
            if (bmp == null)
            {
                return null;
            }

            Rectangle bounds = new Rectangle(0, 0, bmp.Width, bmp.Height);
            Bitmap clone = new Bitmap(bmp.Width, bmp.Height, bmp.PixelFormat);
            try
            {
                if ((bmp.PixelFormat & PixelFormat.Indexed) != 0)
                {
                    clone.Palette = bmp.Palette;
                }

                // Same size and pixel format give the same stride, so the buffer copies in one go.
                BitmapData source = bmp.LockBits(bounds, ImageLockMode.ReadOnly, bmp.PixelFormat);
                try
                {
                    BitmapData target = clone.LockBits(bounds, ImageLockMode.WriteOnly, bmp.PixelFormat);
                    try
                    {
                        byte[] buffer = new byte[Math.Abs(source.Stride) * source.Height];
                        Marshal.Copy(source.Scan0, buffer, 0, buffer.Length);
                        Marshal.Copy(buffer, 0, target.Scan0, buffer.Length);
                    }
                    finally
                    {
                        clone.UnlockBits(target);
                    }
                }
                finally
                {
                    bmp.UnlockBits(source);
                }
            }
            catch
            {
                clone.Dispose();
                throw;
            }

            return clone;
        }

        /// <summary>
        /// Cắt phần ảnh nằm trong rect, rect được giới hạn trong khung ảnh trước
        /// </summary>
        public static Bitmap CropBitmap(Bitmap bmp, Rectangle rect)
        {
            Rectangle area = Rectangle.Intersect(rect, new Rectangle(0, 0, bmp.Width, bmp.Height));
            return bmp.Clone(area, bmp.PixelFormat);
        }

        /// <returns>Ảnh mã hoá JPEG dạng base64</returns>
        public static string ImageToBase64(Bitmap bmp)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bmp.Save(stream, ImageFormat.Jpeg);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
