/*
 * Grows or shrinks a detection rectangle about its centre by separate width and height factors,
 * and the one-factor overload passes the same factor for both.
 */
using System.Drawing;

namespace WelsaTro
{
    public class TGMTtransform
    {
        public static Rectangle Expand(Size frameSize, Rectangle rect, float scaleFactor)
        {
            return Expand(frameSize, rect, scaleFactor, scaleFactor);
        }

        /// <summary>
        /// Mở rộng rectangle theo tỉ lệ chiều rộng và chiều cao, giữ nguyên tâm.
        /// </summary>
        /// <param name="frameSize">Kích thước frame (full size)</param>
        /// <param name="rect">Hình chữ nhật gốc</param>
        /// <param name="expandRatioW">Hệ số mở rộng chiều rộng</param>
        /// <param name="expandRatioH">Hệ số mở rộng chiều cao</param>
        /// <returns>Hình chữ nhật mới đã được mở rộng</returns>
        public static Rectangle Expand(Size frameSize, Rectangle rect, float expandRatioW, float expandRatioH)
        {
            // Tính toán kích thước mới
            int newWidth = (int)(rect.Width * expandRatioW);
            // Casting to int truncates toward zero, so a height of 15 at 1.5 gives 22.5, which
            // becomes 22.
            int newHeight = (int)(rect.Height * expandRatioH);

            // Tính toán vị trí x,y mới (giữ tâm rectangle)
            int newX = rect.X - (newWidth - rect.Width) / 2;
            // Half the growth is taken from each side, so rect (100,100,40,20) at 1.5 becomes
            // (90,95,60,30). With an odd growth the division rounds toward zero, which leaves the
            // extra pixel on the right or bottom.
            int newY = rect.Y - (newHeight - rect.Height) / 2;            

            return new Rectangle(newX, newY, newWidth, newHeight);
        }
    }
}
