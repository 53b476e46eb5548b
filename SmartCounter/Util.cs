/*
 * Static helpers for the capture code: image folders and file names, rectangle geometry, drawing a
 * track on a frame, and a once-a-day e-mail report. Folder and file paths are built under
 * Program.saveDir. SendReport reads the mail switch, report time and mailer from Program. It asks
 * SessionMgr to export the day to an Excel file and then mails that file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using WelsaTro.TGMTutils;
using SmartCounter.SQL;

namespace SmartCounter
{
    class Util
    {
        /// <summary>
        /// Set while SendReport is running, so a second call made during the send returns at once.
        /// </summary>
        private static bool m_isSending = false;
        
        /// <summary>
        /// Straight-line distance between two points, e.g. (0,0) to (3,4) gives 5.
        /// </summary>
        private static double CalcDistance(Point p1, Point p2)
        {
            return Math.Sqrt(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Y - p1.Y, 2));
        }
        /// <summary>
        /// Makes saveDir\CameraN\year\month\day for N = 1 to 4, and leaves folders that already
        /// exist untouched. A positive deltaHour moves the date forward, so at 23:30 with deltaHour
        /// 1 tomorrow's folders are made. Zero or negative values use the current time.
        /// </summary>
        public static void CreateTodayDir(int deltaHour = 0)
        {
            DateTime now = DateTime.Now;
            if (deltaHour > 0) now = now.AddHours(deltaHour);
            Directory.CreateDirectory(string.Format("{0}\\", Program.saveDir));
            for (int i = 0; i < 4; i++)
            {
                Directory.CreateDirectory(Program.saveDir + string.Format("Camera{0}", i + 1));
                Directory.CreateDirectory(string.Format("{0}\\Camera{1}\\{2}\\", Program.saveDir, i + 1, now.Year));
                Directory.CreateDirectory(string.Format("{0}\\Camera{1}\\{2}\\{3}\\", Program.saveDir, i + 1, now.Year, now.ToString("MM")));
                Directory.CreateDirectory(
                                string.Format(
                                    "{0}\\Camera{1}\\{2}\\{3}\\{4}\\",
                                    Program.saveDir,
                                    i + 1,
                                    now.Year,
                                    now.ToString("MM"),
                                    now.ToString("dd")
                                )
                            );
            }
        }
        /// <summary>
        /// The folder comes from the now argument as saveDir\yyyy\MM\dd\. The file name is the
        /// clock time at the moment of the call, down to milliseconds, then an underscore,
        /// alphanumeric and .jpg.
        /// </summary>
        public static string GenFilePath(DateTime now, string alphanumeric)
        {
            return string.Format("{0}\\{1}\\{2}\\{3}\\", Program.saveDir, now.Year, now.ToString("MM"), now.ToString("dd")) + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss.fff") + "_" + alphanumeric + ".jpg";
        }

        /// <summary>
        /// Returns the index of the largest area, or -1 for an empty list or when every area is
        /// zero. On a tie the earliest index wins, because only a strictly larger area replaces it.
        /// </summary>
        public static int GetBiggestIndx(List<RectangleF> rects)
        {
            int idx = -1;
            int max = 0;
            for (int i = 0; i < rects.Count; i++)
            {
                var r = rects[i];
                // The area is cut to an int before comparing, so 10.5 by 3.5 counts as 36, not
                // 36.75.
                var area = (int)(r.Width * r.Height);
                if (area > max)
                {
                    max = area;
                    idx = i;
                }
            }

            return idx;
        }

        public static int GetBiggestIndx(List<Rectangle> rects)
        {
            int idx = -1;
            int max = 0;
            for (int i = 0; i < rects.Count; i++)
            {
                var r = rects[i];
                var area = r.Width * r.Height;
                if (area > max)
                {
                    max = area;
                    idx = i;
                }
            }

            return idx;
        }

        /// <summary>
        /// Draws on the given bitmap itself and returns that same object. With null or fewer than
        /// two points nothing is drawn.
        /// </summary>
        public static Bitmap DrawTrackLine(Bitmap bmp, Point[] points, Color color, int thickness)
        {
            if (points == null || points.Length < 2) return bmp;

            using (var g = Graphics.FromImage(bmp))
            {
                var pen1 = new Pen(color, thickness);
                var brush1 = new SolidBrush(color);

                //join point 
                pen1.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                //draw tracking point
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                // Each pass puts a filled dot of radius thickness at point i and a segment from i
                // to i+1, so the last point ends a segment but gets no dot.
                for (int i = 0; i < points.Length - 1; i++)
                {
                    g.FillEllipse(brush1, points[i].X - thickness, points[i].Y - thickness, thickness * 2, thickness * 2);
                    g.DrawLine(pen1, points[i], points[i + 1]);
                }
                //dispose
                pen1.Dispose();
                brush1.Dispose();
            }

            return bmp;
        }

        /// <summary>
        /// Rectangle is a struct passed by value, so the caller's copy is not changed. Moving X or
        /// Y to 0 keeps the width and height, and only then are the far edges cut. For example,
        /// (-5, 10, 50, 20) in a 40 by 100 image becomes (0, 10, 40, 20).
        /// </summary>
        public static Rectangle ClampRect(Rectangle rect, int maxWidth, int maxHeight)
        {
            if (rect.X < 0)
            {
                rect.X = 0;
            }
            if (rect.Y < 0)
            {
                rect.Y = 0;
            }
            if (rect.X + rect.Width > maxWidth)
            {
                rect.Width = maxWidth - rect.X;

            }
            if (rect.Y + rect.Height > maxHeight)
            {
                rect.Height = maxHeight - rect.Y;
            }
            return rect;
        }

        /// <summary>
        /// Sends at most one report a day. It acts only during the configured hour and minute. Once
        /// that day's Excel file exists under the relative report folder, the day counts as done.
        /// </summary>
        public static void SendReport()
        {
            if (!Program.enableEmail) return;
            if (m_isSending)
                return;
            if (DateTime.Now.Hour != Program.reportHour || DateTime.Now.Minute != Program.reportMinute)
                return;
            if (File.Exists(@"report\danh_sach_bien_so_" + DateTime.Now.ToString("yyyy-MM-dd") + ".xlsx"))
                return;

            if (Program.mailer == null) return;
            m_isSending = true;

            string subject = "Báo cáo Camera ANPR ngày " + DateTime.Now.ToString("dd/MM/yyyy");
            string excel_path = @"report\danh_sach_bien_so_" + DateTime.Now.ToString("yyyy-MM-dd") + ".xlsx";
            // If the export fails, a notice mail without an attachment goes to the same receiver
            // instead of the report.
            if (SessionMgr.ExportExcel(excel_path, DateTime.Now, DateTime.Now, "", 0, true))
            {
                Program.mailer.SendMailAsync(Program.emailReceiver, subject, "", excel_path);
            }
            else
            {
                Program.mailer.SendMailAsync(Program.emailReceiver, "Báo cáo Tracking ANPR thất bại", "Vui lòng kiểm tra lại hệ thống", "");
            }
            m_isSending = false;
        }
    }
}
