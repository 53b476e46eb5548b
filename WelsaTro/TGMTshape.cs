/*
 * Geometry tests for detection boxes on System.Drawing rectangles: whether a point lies in a
 * rectangle, whether one rectangle fits wholly in another, and whether a box grown by a margin
 * reaches or crosses the edges of a larger one. All three methods are static, keep no state and
 * compare integer edges directly.
 */
using System.Drawing;

namespace WelsaTro
{
    /// <summary>
    /// Thư viện liên quan đến hình dạng trong AI / Computer Vision
    /// </summary>
    public class TGMTshape
    {
        /// <summary>
        /// Kiểm tra 1 điểm có nằm trong hình chữ nhật hay không.
        /// </summary>
        /// <param name="point">Điểm</param>
        /// <param name="rect">Hình chữ nhật</param>
        /// <returns>True: Nằm trong; False: Nằm ngoài</returns>
        public static bool IsInsideRect(Point point, Rectangle rect)
        {
            // Every edge is inclusive, including X + Width and Y + Height, so for rect (10,10,5,5)
            // the point (15,15) counts as inside.
            var x = point.X;
            var y = point.Y;

            return x >= rect.X
                && y >= rect.Y
                && x <= (rect.X + rect.Width)
                && y <= (rect.Y + rect.Height);
        }

        /// <summary>
        /// Kiểm tra hình chữ nhật 1 có nằm trọn trong hình chữ nhật 2 hay không
        /// </summary>
        public static bool IsInside(Rectangle rect1, Rectangle rect2)
        {
            // Edges are inclusive, so a rectangle equal to rect2 counts as inside it.
            return rect1.Left >= rect2.Left
                && rect1.Top >= rect2.Top
                && rect1.Left + rect1.Width <= rect2.Left + rect2.Width
                && rect1.Top + rect1.Height <= rect2.Top + rect2.Height;
        }

        /// <summary>
        /// Kiểm tra smallRect có nằm trọn bên trong bigRect hay không.
        /// Có thể thêm sai số padding để xem là còn nằm trong (false) hay bị chồng (true).
        /// </summary>
        /// <returns>
        /// true nếu smallRect (bao gồm padding) có phần vượt ra ngoài bigRect, false nếu hoàn toàn nằm trong bigRect.
        /// </returns>
        public static bool IsOverlap(Rectangle smallRect, Rectangle bigRect, int padding = 0)
        {
            // Ngăn rect rỗng
            if (smallRect.Width <= 0 || smallRect.Height <= 0 ||
                bigRect.Width <= 0 || bigRect.Height <= 0)
            {
                return true; // rect rỗng có thể coi là vượt bigRect
            }

            // Padding grows the small box on all four sides, and a negative padding shrinks it
            // instead.
            int smallLeft = smallRect.Left - padding;
            int smallTop = smallRect.Top - padding;
            int smallRight = smallRect.Right + padding;
            int smallBottom = smallRect.Bottom + padding;

            // Only a negative padding larger than half the width or height can invert the edges
            // here.
            if (smallLeft > smallRight || smallTop > smallBottom)
            {
                // rect với padding bị đảo => coi như nằm ngoài
                return true;
            }

            // Kiểm tra 4 cạnh
            // 1) Nếu smallLeft <= bigRect.Left => vượt trái
            // 2) Nếu smallTop <= bigRect.Top => vượt trên
            // 3) Nếu smallRight >= bigRect.Right => vượt phải
            // 4) Nếu smallBottom >= bigRect.Bottom => vượt dưới
            if (smallLeft <= bigRect.Left ||
                smallTop <= bigRect.Top ||
                smallRight >= bigRect.Right ||
                smallBottom >= bigRect.Bottom)
            {
                // Touching counts as crossing: small (10,10,20,20) in big (0,0,100,100) with
                // padding 10 gives a left edge of 0, equal to big's, so the result is true;
                // padding 5 gives 5 to 35 on both axes and falls through to false.
                return true; // vượt ra ngoài => coi như overlap
            }

            // Còn bên trong
            return false;
        }
    }
}
