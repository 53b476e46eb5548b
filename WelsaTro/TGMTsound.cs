/*
 * Plays an alert sound file on a background thread, one sound at a time. Static fields hold
 * the player in use and are shared by every call. PlaySoundAsync checks them to refuse a new sound
 * while one is playing. PlaySound then uses SoundPlayer for .wav files, and NAudio's MP3 reader
 * with WaveOut for any other file.
 */
using NAudio.Wave;
using System;
using System.IO;
using System.Media;
using System.Threading;

namespace WelsaTro
{
    public class TGMTsound
    {
        private static WaveOut waveOut;
        private static Mp3FileReader mp3File;
        private static SoundPlayer player;

        /// <summary>
        /// Nhạc này nếu chưa play thì không thể stop
        /// </summary>
        public static bool PlaySoundAsync(string filepath)
        {
            if (!File.Exists(filepath))
            {
                return false;
            }

            if (waveOut != null && waveOut.PlaybackState == PlaybackState.Playing)
            {
                return false;
            }

            if (player != null)
            {
                return false;
            }
            // The worker's bool result is discarded, so true here means only that a thread was
            // started.
            Thread thread = new Thread(() => PlaySound(filepath));
            thread.Start();
            return true;
        }

        private static bool PlaySound(string filepath)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filepath);
                if (string.Equals(fileInfo.Extension, ".wav", StringComparison.OrdinalIgnoreCase))
                {
                    player = new SoundPlayer(filepath);
                    // PlaySync blocks the worker until the sound ends, and player stays non-null
                    // meanwhile, so PlaySoundAsync refuses other calls.
                    player.PlaySync();
                    player = null;
                }
                else
                {
                    // stop current, and release its device and file
                    if (waveOut != null)
                    {
                        waveOut.Stop();
                        waveOut.Dispose();
                    }
                    mp3File?.Dispose();

                    mp3File = new Mp3FileReader(filepath);
                    waveOut = new WaveOut();    // phải gọi lại vì Stop chỉ dừng tại vị tri nào cái

                    waveOut.Init(mp3File);
                    // Play returns at once, and waveOut stays in the Playing state until the file
                    // ends, which is the state PlaySoundAsync checks.
                    waveOut.Play();
                }
                return true;
            }
            catch (Exception)
            {
                player = null;
                return false;
            }
        }
    }
}
