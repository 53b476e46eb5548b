/*
 * Tests run a CloudServer on a free loopback port that writes into a temporary folder. They post
 * form fields to its /api/session/add endpoint through TGMTonline.SendPOSTrequest, whose callback
 * receives a status code and a body. With the matching secret key, the server stores one
 * subfolder. It holds fields.txt, with each non-Base64 field as a key=value line, and plate.jpg
 * and frame.jpg at the posted image sizes. A wrong key gets a 4xx status with the body "wrong
 * secret key" and no files, and a post to a port with no listener still reaches the callback with
 * status 0 and a message.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using WelsaTro;
using Xunit;

namespace SmartCounter.Tests
{
    public class CloudTests
    {
        static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused port; the listener is stopped so
            // the server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string Noise(int width, int height)
        {
            // Seeding with the width makes the noise repeatable for each size, and random colours
            // compress poorly, so the Base64 text stays large.
            Random random = new Random(width);
            using (Bitmap bmp = new Bitmap(width, height))
            {
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        bmp.SetPixel(x, y, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
                return TGMTimage.ImageToBase64(bmp);
            }
        }

        // The fields that UCresultWPF.SendPlateToServer posts.
        static Dictionary<string, string> Fields(string secretKey)
        {
            // Values with non-ASCII letters and the characters &, =, + and % must survive form
            // encoding, because fields.txt is compared with them character for character.
            return new Dictionary<string, string>
            {
                { "plate", "Xe hơi : Vào" },
                { "scoreQuad", "0.87" },
                { "scoreText", "0" },
                { "udid", "0123456789abcdef" },
                { "parkName", "Bãi A&B = 1+1%" },
                { "cameraID", "Camera 1" },
                { "plateBase64", Noise(120, 60) },
                { "frameBase64", Noise(400, 300) },
                { "platePath", "2024-01-02-03-04-05.678_7_crop.jpg" },
                { "framePath", "2024-01-02-03-04-05.678_7_frame.jpg" },
                { "software", "SmartCounter" },
                { "timeSoftware", "2024-01-02 03:04:05" },
                { "notify", "0" },
                { "owner", "owner@example.com" },
                { "secretkey", secretKey }
            };
        }

        static async Task<Tuple<int, string>> Post(int port, Dictionary<string, string> fields)
        {
            // result is set only inside the callback; if the callback has not run when the awaited
            // task finishes, null is returned.
            Tuple<int, string> result = null;
            await TGMTonline.SendPOSTrequest("http://localhost:" + port + "/api/session/add", fields, (status, body) => result = Tuple.Create(status, body));
            return result;
        }

        [Fact]
        public async Task PostedSessionIsKept()
        {
            string folder = Files.NewDir();
            int port = FreePort();
            CloudServer server = new CloudServer(port, "key", folder);
            server.Start();
            try
            {
                Dictionary<string, string> fields = Fields("key");
                // The 400×300 noise frame must encode to more than 65000 characters, so the post
                // carries a large body.
                Assert.True(fields["frameBase64"].Length > 65000);
                Tuple<int, string> result = await Post(port, fields);
                Assert.Equal(200, result.Item1);

                // Exactly one session folder must exist after a single accepted post.
                string dir = Assert.Single(Directory.GetDirectories(folder));
                // Expected lines drop plateBase64 and frameBase64 and keep the dictionary's
                // enumeration order.
                string[] expected = fields.Where(f => !f.Key.EndsWith("Base64")).Select(f => f.Key + "=" + f.Value).ToArray();
                Assert.Equal(expected, File.ReadAllLines(Path.Combine(dir, "fields.txt")));
                using (Image plate = Image.FromFile(Path.Combine(dir, "plate.jpg")))
                using (Image frame = Image.FromFile(Path.Combine(dir, "frame.jpg")))
                {
                    Assert.Equal(new Size(120, 60), plate.Size);
                    Assert.Equal(new Size(400, 300), frame.Size);
                }
            }
            finally
            {
                // The server is stopped even when an assertion fails, so its port is released.
                server.Stop();
            }
        }

        [Fact]
        public async Task RefusedOrUnreachablePostReachesTheCallback()
        {
            string folder = Files.NewDir();
            int port = FreePort();
            CloudServer server = new CloudServer(port, "key", folder);
            server.Start();
            try
            {
                // The secret "other" does not match the server's "key", so the post must be
                // refused.
                Tuple<int, string> refused = await Post(port, Fields("other"));
                Assert.InRange(refused.Item1, 400, 499);
                Assert.Equal("wrong secret key", refused.Item2);
                // A refused post must leave the storage folder completely empty.
                Assert.Empty(Directory.GetFileSystemEntries(folder));
            }
            finally
            {
                server.Stop();
            }

            // A fresh free port has no listener, since the server is already stopped; the failure
            // comes back as status 0 with a non-empty description.
            Tuple<int, string> unreachable = await Post(FreePort(), Fields("key"));
            Assert.Equal(0, unreachable.Item1);
            Assert.False(string.IsNullOrWhiteSpace(unreachable.Item2));
        }
    }
}
