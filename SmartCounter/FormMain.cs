/*
 * Starts the application and holds its settings as static fields of Program, which the rest of the
 * tool reads. The fields keep these defaults until something assigns them. Main sets up the
 * registry store and loads config.ini before running the single FormMain instance. Any exception
 * that escapes is shown in a message box. Quad stores corner points and gives their axis-aligned
 * bounding box.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelsaTro.TGMTutils;
using SmartCounter.SQL;
using System.Windows.Media.Media3D;
using WelsaTro;
using System.Net.Http;
using System.Security.Policy;
namespace SmartCounter
{
    public class Quad
    {
        /// <summary>
        /// Corners stay in the order they are added. The parameterless constructor leaves the list
        /// empty.
        /// </summary>
        public List<System.Drawing.Point> points = new List<System.Drawing.Point>();
        public Quad()
        { }

        public Quad(int x0, int y0, int x1, int y1, int x2, int y2, int x3, int y3)
        {
            points.Add(new System.Drawing.Point(x0, y0));
            points.Add(new System.Drawing.Point(x1, y1));
            points.Add(new System.Drawing.Point(x2, y2));
            points.Add(new System.Drawing.Point(x3, y3));
        }
        /// <summary>
        /// Takes the smallest and largest X and Y. Corners (10,20), (50,15), (55,60) and (5,58)
        /// give the rectangle (5, 15, 50, 45). LINQ Min throws InvalidOperationException when
        /// points is empty.
        /// </summary>
        public System.Drawing.Rectangle GetBounding()
        {
            int minX = points.Min(p => p.X);
            int minY = points.Min(p => p.Y);
            int maxX = points.Max(p => p.X);
            int maxY = points.Max(p => p.Y);
            return new System.Drawing.Rectangle(minX, minY, maxX-minX, maxY-minY);
        }
    }
    static class Program
    {
        #region config
        public static string title = "";
        public static string method = "Single";
        public static string saveDir = @"images\";
        public static int interval = 200;
        /// <summary>
        /// classes and classesVN are paired by index, nine entries each, so any reordering or
        /// addition must be made in both lists.
        /// </summary>
        public static List<string> classes = new List<string>() { "bicycle", "bike", "tricycle", "car", "truck", "dump", "bus", "special", "container" };
        public static List<string> classesVN = new List<string>() { "Xe đạp", "Xe máy", "Xe lôi", "Xe hơi", "Xe tải", "Xe ben", "Xe buýt", "Xe chuyên dụng", "Container" };

        /// <summary>
        /// Not created here, so these stay null until assigned.
        /// </summary>
        public static List<string> cameras;
        public static List<string> ways;

        public static int wcMicroIdx = -1;
        public static int wcIdx = -1;
        public static bool enableSound = false;

        public static bool inited = false;
        public static bool enableCamera0 = false;
        public static bool enableCamera1 = false;
        public static bool enableCamera2 = false;
        public static bool enableCamera3 = false;
        public static int totalSession = 0;

        public static int minLength = 6;
        public static bool autoWarp = true;

        public static string weightPath = "model/best_vehicle.onnx";
        public static string classesPath = "model/vehicle.names";
        public static int inputWidth = 1024;
        public static int inputHeight = 1024;
        public static float minQuadScore = 0.5f;

        public static bool enableRenderResult = true;
        public static int maxReader = 4;
        public static bool enableHardwareDecoding = false;

        public static bool checkMinArea = true;
        public static int minArea = 3000;
        public static bool checkMinSize = true;
        public static int minWidth = 30;
        public static int minHeight = 15;
        public static float EXPAND_RATIO = 1.1f;
        //tracking
        public static int numResult = 50;
        public static bool enableTracking = true;
        public static float trackThresh = 0.25f;
        public static int trackBuffer = 30;
        public static float matchThresh = 0.8f;
        public static int maxAge = 10;

        //export option
        public static string delimiter = ";";
        public static int delay = 0;
        public static bool drawOutput = false;
        public static bool checkDuplicate = false;

        public static int secondDuplicate = 60;

        //email
        public static bool enableEmail = false;
        /// <summary>
        /// While this is null, Util.SendReport returns without sending.
        /// </summary>
        public static TGMTemail mailer;
        public static string emailSender;
        public static string passwordSender;
        public static string emailReceiver;
        /// <summary>
        /// Util.SendReport acts only while the clock shows exactly this hour and minute; the
        /// defaults mean midnight.
        /// </summary>
        public static int reportHour = 0;
        public static int reportMinute = 0;

        //cloud
        public static bool enableCloud = false;
        public static string host = "https://cloud.example";
        public static string emailCloud = "";
        public static string secretKey = "";
        public static string parkName = "";

        //license
        public static TGMT.LicenseMgr licenseMgr;

        //new track
        public static string sound_newAppear = @"sound\DING.mp3";
        public static List<string> targetClasses;
        #endregion
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                // Both stores are set up before FormMain.GetInstance is called. A failure here
                // therefore stops the form from opening and lands in the message box below.
                TGMTregistry.GetInstance().Init("SmartCounter");
                TGMTini.GetInstance().LoadConfig("config.ini", "SmartCounter");
               
                Application.Run(FormMain.GetInstance());
            }
            catch (Exception ex)
            {
                // Any exception thrown by setup or out of Application.Run ends here; Main then
                // returns and the process exits.
                MessageBox.Show(ex.Message, string.Format("Liên hệ: 0900.000.000"));
            }
        }
    }
}
