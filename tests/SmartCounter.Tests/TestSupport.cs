using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The program keeps its state in static fields, files of the working folder and one main window.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartCounter.Tests
{
    /// <summary>
    /// Runs test code on one long-lived thread that owns every window, as the program's UI thread does.
    /// </summary>
    static class Ui
    {
        static readonly BlockingCollection<Action> m_work = new BlockingCollection<Action>();
        static Exception m_modalError;

        static Ui()
        {
            Thread thread = new Thread(() =>
            {
                foreach (Action action in m_work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                m_work.Add(() =>
                {
                    try
                    {
                        action();
                        if (m_modalError != null)
                            throw new Exception("in a modal dialog", m_modalError);
                    }
                    catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
                    finally { m_modalError = null; done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>
        /// Pumps window messages on the UI thread until the condition holds or the time is up.
        /// </summary>
        public static bool PumpUntil(Func<bool> condition, int timeoutMs)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Runs the action once, shortly after the modal dialog that the caller opens next is shown;
        /// if it fails, the dialog is closed and Run reports the failure.
        /// </summary>
        public static void WhenModal(Action action)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                timer.Dispose();
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    m_modalError = ex;
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                        form.Close();
                }
            };
            timer.Start();
        }

        public static object Get(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>
        /// Raises an event the way Windows Forms does, through the control's protected On... method.
        /// </summary>
        public static void Raise(Control control, string onMethod, EventArgs e)
        {
            typeof(Control).GetMethod(onMethod, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }
    }

    static class Files
    {
        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "sc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A folder of frames on a white background in which rectangles move down by step pixels a frame.
        /// </summary>
        public static string MakeFrames(string dir, int width, int height, params Tuple<Color, int, int>[] vehicles)
        {
            Directory.CreateDirectory(dir);
            int frame = 0;
            foreach (Tuple<Color, int, int> vehicle in vehicles)
            {
                for (int y = vehicle.Item2; y <= vehicle.Item3; y += 5)
                {
                    using (Bitmap bmp = new Bitmap(width, height))
                    using (Graphics g = Graphics.FromImage(bmp))
                    using (SolidBrush brush = new SolidBrush(vehicle.Item1))
                    {
                        g.Clear(Color.White);
                        g.FillRectangle(brush, width / 2 - 30, y, 60, 40);
                        bmp.Save(Path.Combine(dir, string.Format("f{0:000}.png", frame++)), System.Drawing.Imaging.ImageFormat.Png);
                    }
                }
            }
            return dir;
        }
    }
}
