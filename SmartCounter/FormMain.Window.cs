/*
 * The main window. Load reads config.ini into the Program fields, starts a CameraView for each
 * enabled camera and the report timer. AddItem takes each vehicle that a camera view counts: it saves
 * the frame and the crop under saveDir, builds the Session and adds a result card to the WPF list.
 * No field holds a WPF or ElementHost type and those types appear only in the methods that make the
 * host and the card, so the window still opens, and counts, where WPF can't load (Mono).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using SmartCounter.SQL;
using SmartCounter.UC;
using TGMT;
using WelsaTro;
using WelsaTro.TGMTutils;

namespace SmartCounter
{
    public partial class FormMain : Form
    {
        private static FormMain m_instance;
        internal readonly CameraView[] m_cameraViews = new CameraView[4];
        /// <summary>
        /// The WpfResultList, held as object so that this form loads without WPF.
        /// </summary>
        private object m_resultList;

        public FormMain()
        {
            InitializeComponent();
        }

        public static FormMain GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new FormMain();
            }
            return m_instance;
        }

        /// <summary>
        /// Reads config.ini, which Program.Main has loaded, into the Program fields; a missing key
        /// keeps the field's default. The mailer is made only when e-mail is enabled.
        /// </summary>
        internal static void LoadConfig()
        {
            TGMTini ini = TGMTini.GetInstance();
            Program.title = ini.ReadString("title", Program.title);
            Program.cameras = new List<string>();
            Program.ways = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                Program.cameras.Add(ini.ReadString("camera" + i, ""));
                Program.ways.Add(ini.ReadString("way" + i, ""));
            }
            Program.enableCamera0 = ini.ReadBool("enableCamera0", Program.enableCamera0);
            Program.enableCamera1 = ini.ReadBool("enableCamera1", Program.enableCamera1);
            Program.enableCamera2 = ini.ReadBool("enableCamera2", Program.enableCamera2);
            Program.enableCamera3 = ini.ReadBool("enableCamera3", Program.enableCamera3);
            Program.saveDir = ini.ReadString("saveDir", Program.saveDir);
            Program.delay = ini.ReadInt("delay", Program.delay);
            Program.enableTracking = ini.ReadBool("enableTracking", Program.enableTracking);
            Program.enableRenderResult = ini.ReadBool("enableRenderResult", Program.enableRenderResult);
            Program.minQuadScore = ini.ReadFloat("minQuadScore", Program.minQuadScore);
            Program.targetClasses = ini.ReadString("targetClasses", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).ToList();
            Program.enableSound = ini.ReadBool("enableSound", Program.enableSound);

            Program.enableEmail = ini.ReadBool("enableEmail", Program.enableEmail);
            Program.emailSender = ini.ReadString("emailSender", Program.emailSender);
            Program.passwordSender = ini.ReadString("passwordSender", Program.passwordSender);
            Program.emailReceiver = ini.ReadString("emailReceiver", Program.emailReceiver);
            Program.reportHour = ini.ReadInt("reportHour", Program.reportHour);
            Program.reportMinute = ini.ReadInt("reportMinute", Program.reportMinute);
            if (Program.enableEmail)
            {
                Program.mailer = new TGMTemail(Program.emailSender, Program.passwordSender, ini.ReadString("smtpHost", "localhost"), ini.ReadInt("smtpPort", 25), ini.ReadBool("smtpSsl", false));
            }

            Program.enableCloud = ini.ReadBool("enableCloud", Program.enableCloud);
            Program.host = ini.ReadString("host", Program.host);
            Program.emailCloud = ini.ReadString("emailCloud", Program.emailCloud);
            Program.secretKey = ini.ReadString("secretKey", Program.secretKey);
            Program.parkName = ini.ReadString("parkName", Program.parkName);
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            LoadConfig();
            Text = Program.title;
            Program.licenseMgr = new LicenseMgr();
            Util.CreateTodayDir();
            Program.totalSession = SessionMgr.CountTotalSession();
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "input"));
            CreateResultList();

            bool[] enabled = { Program.enableCamera0, Program.enableCamera1, Program.enableCamera2, Program.enableCamera3 };
            for (int i = 0; i < enabled.Length; i++)
            {
                if (enabled[i])
                    ShowCamera(i);
            }
            timerReport.Start();
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            foreach (CameraView view in m_cameraViews)
            {
                view?.Stop();
            }
        }

        /// <summary>
        /// Adds the camera's view on first use, then (re)starts it when the camera has a stream.
        /// </summary>
        private void ShowCamera(int camIdx)
        {
            if (m_cameraViews[camIdx] == null)
            {
                m_cameraViews[camIdx] = new CameraView { Dock = DockStyle.Fill };
                tableCamera.Controls.Add(m_cameraViews[camIdx]);
                int count = tableCamera.Controls.Count;
                tableCamera.ColumnCount = count > 1 ? 2 : 1;
                tableCamera.RowCount = (count + 1) / 2;
                tableCamera.ColumnStyles.Clear();
                tableCamera.RowStyles.Clear();
                for (int i = 0; i < tableCamera.ColumnCount; i++)
                    tableCamera.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                for (int i = 0; i < tableCamera.RowCount; i++)
                    tableCamera.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            }
            if (Program.cameras[camIdx] == "")
                return;

            AddRecentStream(Program.cameras[camIdx]);
            m_cameraViews[camIdx].Stop();
            m_cameraViews[camIdx].Start(camIdx);
        }

        /// <summary>
        /// Joins the stream to the registry value that PopupRecent lists, once.
        /// </summary>
        private static void AddRecentStream(string stream)
        {
            TGMTregistry registry = TGMTregistry.GetInstance();
            List<string> streams = registry.ReadString("streams", "").Split(';').Where(s => s != "").ToList();
            if (streams.Contains(stream))
                return;
            streams.Add(stream);
            registry.SaveValue("streams", string.Join(";", streams));
        }

        private void btn_recent_Click(object sender, EventArgs e)
        {
            string stream = PopupRecent.GetInstance().Choose();
            if (stream == "")
                return;
            Program.cameras[0] = stream;
            ShowCamera(0);
        }

        private void timerReport_Tick(object sender, EventArgs e)
        {
            Util.SendReport();
            Util.CreateTodayDir(1);
        }

        public void PrintError(string message, int ms = 0)
        {
            Print(message, Color.Red, ms);
        }

        public void PrintMessage(string message, int ms)
        {
            Print(message, Color.Black, ms);
        }

        public void PrintSuccess(string message, int ms)
        {
            Print(message, Color.Green, ms);
        }

        /// <summary>
        /// Shows the message in the status bar from any thread; it is cleared after ms
        /// milliseconds, or stays when ms is 0.
        /// </summary>
        private void Print(string message, Color color, int ms)
        {
            TGMTthread.BeginInvokeSafe(this, () =>
            {
                lblMessage.ForeColor = color;
                lblMessage.Text = DateTime.Now.ToString("(hh:mm:ss)") + message;
                timerClear.Stop();
                if (ms > 0)
                {
                    timerClear.Interval = ms;
                    timerClear.Start();
                }
            });
        }

        private void timerClear_Tick(object sender, EventArgs e)
        {
            timerClear.Stop();
            lblMessage.Text = "";
        }

        /// <summary>
        /// Saves the frame and the crop in today's folder of the camera under saveDir, counts the
        /// vehicle and adds its result card. The caller disposes both bitmaps afterwards.
        /// </summary>
        public void AddItem(Bitmap frame, Bitmap crop, int camIdx, Rectangle rect, TrackResultManaged track, string direction)
        {
            DateTime now = DateTime.Now;
            string name = string.Format("Camera{0}\\{1}\\{2}\\{3}\\{4}_{5}", camIdx + 1, now.Year, now.ToString("MM"), now.ToString("dd"), now.ToString("yyyy-MM-dd-HH-mm-ss.fff"), track.id);
            string framePath = name + "_frame.jpg";
            string platePath = name + "_crop.jpg";
            frame.Save(Program.saveDir + framePath, ImageFormat.Jpeg);
            crop.Save(Program.saveDir + platePath, ImageFormat.Jpeg);
            Program.totalSession++;

            Session session = new Session
            {
                Text = track.className,
                CheckinTime = now,
                ImageFramePath = framePath,
                ImagePlatePath = platePath,
                Score = track.score,
                CameraID = (camIdx + 1).ToString()
            };
            if (Program.enableSound)
            {
                TGMTsound.PlaySoundAsync(Program.sound_newAppear);
            }
            try
            {
                AddResultCard(session, platePath, framePath, camIdx, track, direction);
            }
            catch (Exception ex)
            {
                PrintError(ex.Message, 5000);
            }
        }

        private void CreateResultList()
        {
            try
            {
                HostResultList();
            }
            catch (Exception ex)
            {
                PrintError(ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HostResultList()
        {
            WpfResultList list = new WpfResultList();
            panelResult.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = list });
            m_resultList = list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddResultCard(Session session, string platePath, string framePath, int camIdx, TrackResultManaged track, string direction)
        {
            UCresultWPF card = new UCresultWPF
            {
                _platePath = platePath,
                _framePath = framePath,
                _classID = track.classID,
                _className = track.className,
                _direction = direction,
                _cameraIdx = camIdx,
                _session = session,
                _scoreQuad = track.score,
                _count = Program.totalSession
            };
            card.UpdateDetails();
            ((WpfResultList)m_resultList).AddItem(card);
        }
    }
}
