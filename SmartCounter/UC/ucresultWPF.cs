/*
 * Shows one detection result as a card with a frame image, a plate image and labels, and lets the
 * user open, copy or delete the saved images behind it. The caller sets the public fields and then
 * calls UpdateDetails, which loads both images from Program.saveDir, updates the labels on the UI
 * thread, and then either uploads the result or saves the session. The upload runs through
 * SendPlateToServer, and OnResponse shows the outcome as a cloud icon and then saves the session.
 * _bmpFrame and _bmpVehicle are shared by UpdateDetails, SendPlateToServer and RemoveFromParent,
 * which frees them once the card leaves its WpfResultList.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WelsaTro;

namespace SmartCounter.UC
{
    public partial class UCresultWPF : UserControl
    {
        /// <summary>
        /// Paths relative to Program.saveDir; each use joins them by plain string concatenation, so
        /// saveDir must end with a separator.
        /// </summary>
        public string _platePath = "";
        public string _framePath = "";
        public int _classID = -1;
        public string _className = "";
        public string _direction = "";
        public int _cameraIdx = -1;
        public SmartCounter.SQL.Session _session;
        /// <summary>
        /// Holds the image loaded from _platePath, and _bmpFrame holds the one from _framePath;
        /// both stay alive so SendPlateToServer can clone them later.
        /// </summary>
        public Bitmap _bmpVehicle;
        public Bitmap _bmpFrame;
        /// <summary>
        /// Found in the constructor and used only by SetHighlight; it stays null if the root is not
        /// a Border wrapping a Grid.
        /// </summary>
        private Grid innerGrid;
        public float _scoreQuad;
        public float _scoreText;
        public int _count;
        public bool _notify;

        public UCresultWPF()
        {
            InitializeComponent();
            // The handlers are wired through FindName and type checks, so a missing element leaves
            // that click unhandled instead of throwing.
            if (this.Content is Border rootBorder)
            {
                innerGrid = rootBorder.Child as Grid;
            }
            if (this.FindName("imgFrame") is System.Windows.Controls.Image imgFrameControl)
            {
                imgFrameControl.MouseLeftButtonDown += ImgFrame_MouseLeftButtonDown;
            }
            if (this.FindName("imgPlate") is System.Windows.Controls.Image imgPlateControl)
            {
                imgPlateControl.MouseLeftButtonDown += ImgPlate_MouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Must run after the path, class, direction, score, count and camera fields are set,
        /// because it reads all of them.
        /// </summary>
        public void UpdateDetails()
        {
            Bitmap bmpFrameToDisplay = null;
            Bitmap bmpPlateToDisplay = null;
            try
            {
                // read from memory, so the files stay free to delete; an earlier pair is released
                _bmpFrame?.Dispose();
                _bmpVehicle?.Dispose();
                _bmpFrame = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(Program.saveDir + _framePath))) as Bitmap;
                _bmpVehicle = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(Program.saveDir + _platePath))) as Bitmap;
                // The displayed images come from clones, so the kept originals are never touched
                // by the UI conversion.
                bmpFrameToDisplay = TGMTimage.FastClone(_bmpFrame);
                bmpPlateToDisplay = TGMTimage.FastClone(_bmpVehicle);
                // Invoke blocks until the labels and images are set, so the clones are still alive
                // while they are converted and are only disposed afterwards in finally.
                Dispatcher.Invoke(() =>
                {
                    imgFrame.Source = BitmapToImageSource(bmpFrameToDisplay);
                    imgPlate.Source = BitmapToImageSource(bmpPlateToDisplay);
                    string className = "";
                    // Out-of-range or unset class ids leave the name empty, so the label reads " :
                    // " plus the direction.
                    if (_classID >= 0 && _classID < Program.classesVN.Count)
                    {
                        className = Program.classesVN[_classID];
                    }
                    // The index is zero-based, so _cameraIdx 0 is shown as "Camera 1".
                    lbl_camera.Text = "Camera " + (_cameraIdx + 1).ToString();
                    lbl_way.Text = className + " : " + _direction;
                    lbl_plateScore.Text = "Score: " + _scoreQuad.ToString("0.00");
                    lbl_count.Text = _count.ToString();
                    lbl_time.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    // Only this one direction value changes the label colour, and nothing resets
                    // it, so a reused card keeps the colour.
                    if (_direction == "Ra")
                    {
                        lbl_way.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 1, 228));
                    }
                });
                // With cloud enabled, the session is saved in OnResponse after the upload; without
                // cloud, it is saved here only when the license is active, and otherwise not at
                // all.
                if (Program.enableCloud)
                {
                    SendPlateToServer();
                }
                else if (Program.licenseMgr.IsLicenseActivated())
                {
                    _session.Save();
                }
            }
            finally
            {
                bmpFrameToDisplay?.Dispose();
                bmpPlateToDisplay?.Dispose();
            }
        }

        /// <summary>
        /// Encodes the bitmap to PNG in memory; OnLoad copies the pixels during EndInit so the
        /// stream can close, and Freeze lets the image be used from any thread. A null bitmap gives
        /// a null source.
        /// </summary>
        private BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            if (bitmap == null)
                return null;
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Png);
                memory.Position = 0;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }

        /// <summary>
        /// A double click passes the saved plate file to Process.Start; a missing file is ignored
        /// without a message.
        /// </summary>
        private void ImgPlate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (!File.Exists(Program.saveDir + _platePath))
                {
                    return;
                }
                Process.Start(Program.saveDir + _platePath);
            }
        }

        private void ImgFrame_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (!File.Exists(Program.saveDir + _framePath))
                {
                    return;
                }
                Process.Start(Program.saveDir + _framePath);
            }
        }

        private void txtPlate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
            }
        }

        /// <summary>
        /// Runs synchronously up to the await, so the clones and label text are taken while
        /// UpdateDetails is still running; being async void, its errors reach only the catch below.
        /// </summary>
        public async void SendPlateToServer()
        {
            Bitmap frameSnapshot = null;
            Bitmap plateSnapshot = null;
            try
            {
                // Only the file names are sent, not the folders under saveDir.
                var platePath = Path.GetFileName(_platePath);
                var framePath = Path.GetFileName(_framePath);
                string plateText = "";
                string camId = "";
                Dispatcher.Invoke(() =>
                {
                    frameSnapshot = TGMTimage.FastClone(_bmpFrame);
                    plateSnapshot = TGMTimage.FastClone(_bmpVehicle);
                    // The "plate" value is the text of the class and direction label, and camId is
                    // the camera label text, such as "Camera 1".
                    plateText = lbl_way.Text;
                    camId = lbl_camera.Text;
                    imgCloud.Source = BitmapToImageSource(Properties.Resources.cloud_gray);
                    imgCloud.Visibility = Visibility.Visible;
                });
                // Base64 encoding runs off the UI thread; the finally block disposes the snapshots
                // only after this await finishes.
                var result = await Task.Run(() =>
                {
                    var plateBase64 = TGMTimage.ImageToBase64(plateSnapshot);
                    var frameBase64 = TGMTimage.ImageToBase64(frameSnapshot);
                    return (PlateBase64: plateBase64, FrameBase64: frameBase64);
                });
                var req = new Dictionary<string, string>
                {
                    { "plate", plateText },
                    { "scoreQuad", _scoreQuad.ToString() },
                    { "scoreText", _scoreText.ToString() },
                    { "udid", TGMThardware.GetUDID() },
                    { "parkName", Program.parkName },
                    { "cameraID", camId },
                    { "plateBase64", result.PlateBase64 },
                    { "frameBase64", result.FrameBase64 },
                    { "platePath", platePath },
                    { "framePath", framePath },
                    { "software", "SmartCounter" },
                    { "timeSoftware", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                    { "notify", _notify ? "1" : "0" },
                    { "owner", Program.emailCloud },
                    { "secretkey", Program.secretKey }
                };
                // The reply goes to OnResponse, which also saves the session.
                TGMTonline.SendPOSTrequest(Program.host + "/api/session/add", req, OnResponse);
            }
            catch (Exception ex)
            {
                FormMain.GetInstance().PrintError(ex.Message);
            }
            finally
            {
                frameSnapshot?.Dispose();
                plateSnapshot?.Dispose();
            }
        }

        /// <summary>
        /// Dispatcher.Invoke lets this update imgCloud whatever thread calls it. Status 200 shows
        /// the green icon; any other code shows the red one and prints the body. The session is
        /// saved in either case.
        /// </summary>
        private void OnResponse(int statusCode, string response)
        {
            Dispatcher.Invoke(() =>
            {
                if (statusCode == 200)
                {
                    imgCloud.Source = BitmapToImageSource(Properties.Resources.cloud_green);
                }
                else
                {
                    imgCloud.Source = BitmapToImageSource(Properties.Resources.cloud_red);
                    FormMain.GetInstance().PrintError(response);
                }
                _session.Save();
            });
        }

        /// <summary>
        /// True paints the inner grid yellow, false restores the normal background; it does nothing
        /// if innerGrid was not found.
        /// </summary>
        public void SetHighlight(bool highlight)
        {
            Dispatcher.Invoke(() =>
            {
                if (innerGrid != null)
                {
                    innerGrid.Background = highlight
                        ? new SolidColorBrush(Colors.Yellow)
                        : new SolidColorBrush(System.Windows.Media.Color.FromRgb(232, 240, 250));
                }
            });
        }

        /// <summary>
        /// Puts the plate file on the clipboard as a file drop list, so pasting copies the file
        /// itself. GetFullPath resolves a relative saveDir against the current directory. Existence
        /// is not checked here.
        /// </summary>
        private void CopyPlateImage_Click(object sender, RoutedEventArgs e)
        {
            if (_platePath == "") return;
            string fullPath = Path.GetFullPath(Program.saveDir + _platePath);
            Clipboard.SetFileDropList(new StringCollection { fullPath });
        }

        private void CopyPlatePath_Click(object sender, RoutedEventArgs e)
        {
            if (_platePath == "") return;
            Clipboard.SetText(Path.GetFullPath(Program.saveDir + _platePath));
        }

        /// <summary>
        /// Runs explorer with /select, which opens the containing folder with the file selected.
        /// </summary>
        private void OpenPlateInFolder_Click(object sender, RoutedEventArgs e)
        {
            string filePath = Path.GetFullPath(Program.saveDir + _platePath);
            if (File.Exists(filePath))
            {
                Process.Start("explorer.exe", $"/select,\"{filePath}\"");
            }
            else
            {
                MessageBox.Show("Image file does not exist.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void CopyFrameImage_Click(object sender, RoutedEventArgs e)
        {
            if (_framePath == "") return;
            string fullPath = Path.GetFullPath(Program.saveDir + _framePath);
            Clipboard.SetFileDropList(new StringCollection { fullPath });
        }

        /// <summary>
        /// Unlike CopyPlatePath, this checks that the file exists before copying the path and warns
        /// if it does not.
        /// </summary>
        private void CopyFramePath_Click(object sender, RoutedEventArgs e)
        {
            string filePath = Path.GetFullPath(Program.saveDir + _framePath);
            if (File.Exists(filePath))
            {
                Clipboard.SetText(filePath);
            }
            else
            {
                MessageBox.Show("Image file does not exist.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void OpenFrameInFolder_Click(object sender, RoutedEventArgs e)
        {
            string filePath = Path.GetFullPath(Program.saveDir + _framePath);
            if (File.Exists(filePath))
            {
                Process.Start("explorer.exe", $"/select,\"{filePath}\"");
            }
            else
            {
                MessageBox.Show("Image file does not exist.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// A failed delete is reported, but the card is still removed from the list afterwards.
        /// </summary>
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to delete this item?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                try
                {
                    if (!string.IsNullOrEmpty(_platePath))
                    {
                        string platePath = Program.saveDir + _platePath;
                        if (File.Exists(platePath))
                        {
                            File.Delete(platePath);
                        }
                    }
                    if (!string.IsNullOrEmpty(_framePath))
                    {
                        string framePath = Program.saveDir + _framePath;
                        if (File.Exists(framePath))
                        {
                            File.Delete(framePath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error deleting files: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                RemoveFromParent();
            }
        }

        /// <summary>
        /// Walks up the visual tree to the nearest WpfResultList and removes this card from it. The
        /// bitmaps are disposed even if no list is found.
        /// </summary>
        private void RemoveFromParent()
        {
            var parent = System.Windows.Media.VisualTreeHelper.GetParent(this);
            while (parent != null && !(parent is WpfResultList))
            {
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }

            if (parent is WpfResultList wpfResultList)
            {
                wpfResultList.RemoveItem(this);
            }
            _bmpFrame?.Dispose();
            _bmpVehicle?.Dispose();
        }
        public void UpdateSessionDisplay(int plateID)
        {
            Dispatcher.Invoke(() =>
            {
            });
        }
    }
}
