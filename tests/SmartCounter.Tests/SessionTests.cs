/*
 * Tests for storing, filtering and exporting Session rows through SessionMgr and SQLite, and for
 * the daily report mail. The database.db file in the working directory is shared across tests and
 * runs. Each test therefore puts a random 12-character tag in front of its plate numbers and
 * filters by it, and Names strips the tag back off. Sql writes columns such as IsDeleted, Status
 * and CardID directly. The report tests point Program's static mailer at SmtpSink, a local SMTP
 * listener whose captured messages are decoded and parsed, and WithMailer restores those statics
 * afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using SmartCounter.SQL;
using WelsaTro;
using WelsaTro.TGMTutils;
using Xunit;

namespace SmartCounter.Tests
{
    public class SessionTests
    {
        static string Tag()
        {
            // Twelve uppercase hex digits of a new GUID, so rows from earlier runs are not
            // expected to match a test's filter.
            return Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();
        }

        static Session Make(string alphanumeric, DateTime time, float score = 0.75f)
        {
            // The apostrophe in Text checks that quotes survive storing and loading.
            return new Session
            {
                Text = "O'Neil " + alphanumeric,
                Alphanumeric = alphanumeric,
                CheckinTime = time,
                ImagePlatePath = Path.Combine("images", alphanumeric + "_plate.jpg"),
                ImageFramePath = Path.Combine("images", alphanumeric + "_frame.jpg"),
                ImageTruckPath = Path.Combine("images", alphanumeric + "_truck.jpg"),
                Score = score,
                CameraID = "Camera 2"
            };
        }

        static void Sql(string sql, params object[] values)
        {
            // A new connection to the app's database file on every call.
            using (SqliteConnection connection = new SqliteConnection("Data Source=database.db"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("$p" + i, values[i]);
                command.ExecuteNonQuery();
            }
        }

        static string Names(DateTime from, DateTime to, string plate, float score = 0f)
        {
            // Suffixes after the 12-character tag, joined in the order that LoadSessions returns
            // them.
            return string.Join(",", SessionMgr.LoadSessions(from, to, plate, score).Select(s => s.Alphanumeric.Substring(12)));
        }

        [Fact]
        public void SessionsSaveAndLoadBack()
        {
            string tag = Tag();
            // The 456 ms are expected to be lost, because the loaded time has whole seconds.
            DateTime time = new DateTime(2001, 2, 3, 10, 20, 30, 456);
            int total = SessionMgr.CountTotalSession();
            Session a = Make(tag + "A", time);
            a.SentToCloud = true;
            a.ProductName = "Ngô";
            Assert.True(a.Insert());
            Session b = Make(tag + "B", time);
            b.SentToSheet = true;
            // The first Save inserts and the second updates the same row, as the total rising by
            // exactly two shows.
            Assert.True(b.Save());
            b.ProductName = "Lúa";
            Assert.True(b.Save());
            Assert.Equal(total + 2, SessionMgr.CountTotalSession());

            // Equal from and to still return the whole day, and rows come back in insertion order,
            // a before b.
            Session[] rows = SessionMgr.LoadSessions(time, time, tag).ToArray();
            Assert.Equal(2, rows.Length);
            Session r = rows[0];
            // SentToSheet was never set on a, so false is expected.
            Assert.Equal(new object[] { "O'Neil " + tag + "A", tag + "A", new DateTime(2001, 2, 3, 10, 20, 30), a.ImagePlatePath, a.ImageFramePath, a.ImageTruckPath, 0.75f, "Camera 2", "Ngô", true, false },
                new object[] { r.Text, r.Alphanumeric, r.CheckinTime, r.ImagePlatePath, r.ImageFramePath, r.ImageTruckPath, r.Score, r.CameraID, r.ProductName, r.SentToCloud, r.SentToSheet });
            Assert.True(rows[1].SentToSheet && !rows[1].SentToCloud);
            Assert.Equal(new object[] { b.id, "Lúa" }, new object[] { rows[1].id, rows[1].ProductName });

            r.Text = "D'Arcy";
            r.ProductName = "Gạo";
            // Moved two hours but still on the same day, so the same range still finds it.
            r.CheckinTime = time.AddHours(2);
            r.Score = 0.5f;
            r.SentToCloud = false;
            Assert.True(r.Save());
            // Saving a loaded row updates it rather than adding a new one.
            Assert.Equal(total + 2, SessionMgr.CountTotalSession());
            Session u = SessionMgr.LoadSessions(time, time, tag + "A").Single();
            Assert.Equal(new object[] { r.id, "D'Arcy", "Gạo", new DateTime(2001, 2, 3, 12, 20, 30), 0.5f, false },
                new object[] { u.id, u.Text, u.ProductName, u.CheckinTime, u.Score, u.SentToCloud });
        }

        [Fact]
        public void LoadSessionsFilters()
        {
            string tag = Tag();
            DateTime day = new DateTime(2001, 4, 5, 0, 0, 1);
            Make(tag + "A", day, 0.9f).Insert();
            // 00:00:01 plus 86397 s is 23:59:58 on the same day. C falls on the next day, and D is
            // marked deleted.
            Make(tag + "B", day.AddSeconds(86397), 0.3f).Insert();
            Make(tag + "C", day.AddDays(1), 0.9f).Insert();
            Make(tag + "D", day.AddHours(12), 0.9f).Insert();
            Sql("UPDATE Session SET IsDeleted=1 WHERE Alphanumeric=$p0", tag + "D");

            // A from later in the day than to still returns both same-day rows A and B, and the
            // deleted D stays hidden.
            Assert.Equal("A,B", Names(day.AddHours(15), day, tag));
            // Default dates leave the time range open, so C from the next day is returned as well.
            Assert.Equal("A,B,C", Names(default(DateTime), default(DateTime), tag));
            // A minimum score of 0.5 keeps A (0.9) and drops B (0.3).
            Assert.Equal("A", Names(day, day, tag, 0.5f));
            // The plate filter is expected to match ignoring case, and on part of the value.
            Assert.Equal("B", Names(day, day, tag.ToLower() + "b"));

            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // vi-VN writes decimals with a comma, yet the score filter is still expected to
                // keep E (0.9) and drop F (0.3).
                CultureInfo.CurrentCulture = new CultureInfo("vi-VN");
                Make(tag + "E", day, 0.9f).Insert();
                Make(tag + "F", day, 0.3f).Insert();
                Assert.Equal("A,E", Names(day, day, tag, 0.5f));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FindByPlateAndQueryByCard()
        {
            // An empty plate is expected to find nothing.
            Assert.Null(SessionMgr.FindByPlate(""));
            string tag = Tag();
            Make(tag + "P", DateTime.Now).Insert();
            Make(tag + "Q", DateTime.Now).Insert();
            // P and Q get entry plates, different Status values and card IDs. Only P's Status is
            // expected to make a row findable.
            Sql("UPDATE Session SET AlphanumericIn=$p0, Status=$p1, CardID=$p2 WHERE Alphanumeric=$p3", "51F" + tag, "Trong bãi", "in-" + tag, tag + "P");
            Sql("UPDATE Session SET AlphanumericIn=$p0, Status=$p1, CardID=$p2 WHERE Alphanumeric=$p3", "52G" + tag, "Đã ra", "out-" + tag, tag + "Q");

            // The dash and dot are expected to be ignored: "51F-" plus the first three tag
            // characters, a dot and the rest matches the stored "51F" plus tag.
            Assert.Equal(tag + "P", SessionMgr.FindByPlate("51F-" + tag.Substring(0, 3) + "." + tag.Substring(3)).Alphanumeric);
            Assert.Equal(tag + "P", SessionMgr.QueryByCard("in-" + tag).Alphanumeric);
            Assert.Null(SessionMgr.FindByPlate("52G" + tag));
            Assert.Null(SessionMgr.QueryByCard("out-" + tag));
        }

        [Fact]
        public void SqliteErrorsAreReported()
        {
            // A failing query is expected to give null, and a failing statement -1, instead of an
            // exception.
            Assert.Null(TGMTsqlite.GetInstance().LoadData("select * from NoSuchTable"));
            Assert.Equal(-1, TGMTsqlite.GetInstance().ExecuteNonQuery("insert into NoSuchTable values(1)"));
        }

        [Fact]
        public void ExportExcelWritesTable()
        {
            string tag = Tag();
            DateTime day = new DateTime(2001, 5, 6, 7, 8, 9);
            Make(tag + "A", day).Insert();
            Make(tag + "B", day.AddHours(1), 0.5f).Insert();
            string path = Path.Combine(Files.NewDir(), "out.xlsx");
            // Range day..day with the tag and no minimum score.
            Assert.True(SessionMgr.ExportExcel(path, day, day, tag, 0, false));

            using (ExcelPackage package = new ExcelPackage(new FileInfo(path)))
            {
                // Worksheets are numbered from 1 in this EPPlus API.
                ExcelWorksheet ws = package.Workbook.Worksheets[1];
                Func<int, string[]> row = r => Enumerable.Range(1, 8).Select(c => ws.Cells[r, c].Text).ToArray();
                Assert.Equal(new[] { "STT", "Biển số", "Alphanumeric", "Giờ vào", "Score", "CameraID", "Ảnh biển số", "Ảnh toàn cảnh" }, row(1));
                // Check-in time is written as HH:mm:ss dd/MM/yyyy and the score with a dot. The
                // image columns keep only file names, without the images folder.
                Assert.Equal(new[] { "1", "O'Neil " + tag + "A", tag + "A", "07:08:09 06/05/2001", "0.75", "Camera 2", tag + "A_plate.jpg", tag + "A_frame.jpg" }, row(2));
                Assert.Equal(new[] { "2", "O'Neil " + tag + "B", tag + "B", "08:08:09 06/05/2001", "0.5", "Camera 2", tag + "B_plate.jpg", tag + "B_frame.jpg" }, row(3));
                // Nothing follows the two data rows.
                Assert.Equal("", ws.Cells[4, 1].Text);
                Assert.True(ws.Cells[1, 1].Style.Font.Bold && ws.Cells[1, 8].Style.Font.Bold && !ws.Cells[2, 1].Style.Font.Bold);
                // Thin borders on the header's top-left cell and on the last data cell's bottom,
                // and none on the row below the table.
                Border first = ws.Cells[1, 1].Style.Border, last = ws.Cells[3, 8].Style.Border;
                Assert.Equal(new[] { ExcelBorderStyle.Thin, ExcelBorderStyle.Thin, ExcelBorderStyle.Thin, ExcelBorderStyle.None },
                    new[] { first.Top.Style, first.Left.Style, last.Bottom.Style, ws.Cells[4, 1].Style.Border.Top.Style });
            }
            // A directory given as the output path is expected to fail with false.
            Assert.False(SessionMgr.ExportExcel(Files.NewDir(), day, day));

            string scored = Path.Combine(Files.NewDir(), "scored.xlsx");
            // A minimum score of 0.6 keeps A (0.75) and drops B (0.5), which leaves row 3 empty.
            Assert.True(SessionMgr.ExportExcel(scored, day, day, tag, 0.6f));
            using (ExcelPackage package = new ExcelPackage(new FileInfo(scored)))
                Assert.Equal(new[] { tag + "A", "" }, new[] { package.Workbook.Worksheets[1].Cells[2, 3].Text, package.Workbook.Worksheets[1].Cells[3, 3].Text });
        }

        /// <summary>
        /// Report path relative to the working directory, one file per day.
        /// </summary>
        static string ReportFile { get { return @"report\danh_sach_bien_so_" + DateTime.Now.ToString("yyyy-MM-dd") + ".xlsx"; } }

        static void Clean()
        {
            if (File.Exists(ReportFile)) File.Delete(ReportFile);
            // SendReportBranches creates a directory at this path to force a failure, so both
            // kinds are removed.
            if (Directory.Exists(ReportFile)) Directory.Delete(ReportFile, true);
        }

        // Sets the report time to this minute, waiting first if the minute is about to roll over.
        static void Due()
        {
            // Sleeping 2.5 s from second 58 or 59 lands in the next minute, so the hour and minute
            // set here stay current while SendReport runs.
            if (DateTime.Now.Second >= 58) Thread.Sleep(2500);
            Program.reportHour = DateTime.Now.Hour;
            Program.reportMinute = DateTime.Now.Minute;
        }

        // Runs body with the mailer sending to the listener and the report due now, then restores Program.
        static void WithMailer(SmtpSink smtp, Action body)
        {
            bool enable = Program.enableEmail;
            TGMTemail mailer = Program.mailer;
            string receiver = Program.emailReceiver;
            // Saved so the finally block can restore the static settings that other tests use.
            int hour = Program.reportHour, minute = Program.reportMinute;
            Clean();
            try
            {
                Program.enableEmail = true;
                // Points the mailer at the sink's loopback port.
                Program.mailer = new TGMTemail("sender@example.com", "pw", "127.0.0.1", smtp.Port, false);
                Program.emailReceiver = "boss@example.com";
                Due();
                body();
            }
            finally
            {
                Program.enableEmail = enable;
                Program.mailer = mailer;
                Program.emailReceiver = receiver;
                Program.reportHour = hour;
                Program.reportMinute = minute;
                Clean();
            }
        }

        // Decodes the RFC 2047 words (B or Q) that the headers are written in.
        static string Decode(string mail)
        {
            // B words are base64. In Q words '_' stands for a space, =HH for one byte, and any
            // other character for itself. The bytes are then read as UTF-8.
            return Regex.Replace(mail, @"=\?utf-8\?([BQ])\?([^?]*)\?=", m =>
            {
                string v = m.Groups[2].Value;
                byte[] bytes = m.Groups[1].Value.ToUpper() == "B" ? Convert.FromBase64String(v)
                    : Regex.Matches(v.Replace('_', ' '), "=([0-9A-Fa-f]{2})|.").Cast<Match>()
                        .Select(x => x.Groups[1].Success ? Convert.ToByte(x.Groups[1].Value, 16) : (byte)x.Value[0]).ToArray();
                return Encoding.UTF8.GetString(bytes);
            }, RegexOptions.IgnoreCase);
        }

        [Fact]
        public void SendReportMailsTodaysExcel()
        {
            string tag = Tag();
            // A row stamped now, so it falls inside today's report.
            Make(tag, DateTime.Now).Insert();
            using (SmtpSink smtp = new SmtpSink())
            {
                WithMailer(smtp, () =>
                {
                    Util.SendReport();
                    // Waits up to 15 s for the message the sink captured.
                    string mail = smtp.Next(15000);
                    Assert.NotNull(mail);
                    Assert.Contains("RCPT TO:<boss@example.com>", mail);
                    Assert.Contains("Subject: Báo cáo Camera ANPR ngày " + DateTime.Now.ToString("dd/MM/yyyy"), Decode(mail));
                    Assert.True(File.Exists(ReportFile));

                    // Captures the quoted attachment file name, and the base64 body that follows
                    // the part's headers and blank line.
                    Match part = Regex.Match(mail, "filename=\"([^\"]*)\"\\n(?:[^\\n]+\\n)*\\n([A-Za-z0-9+/=\\n]+)");
                    // The header escapes each backslash, so the expected name doubles them.
                    Assert.Equal(ReportFile.Replace(@"\", @"\\"), part.Groups[1].Value);
                    using (ExcelPackage package = new ExcelPackage(new MemoryStream(Convert.FromBase64String(part.Groups[2].Value))))
                    {
                        ExcelWorksheet ws = package.Workbook.Worksheets[1];
                        // Column 3 holds Alphanumeric, and the rows from 2 on are searched for the
                        // tag.
                        Assert.Contains(tag, Enumerable.Range(2, ws.Dimension.End.Row - 1).Select(r => ws.Cells[r, 3].Text));
                    }
                });
            }
        }

        [Fact]
        public void SendReportBranches()
        {
            using (SmtpSink smtp = new SmtpSink())
            {
                WithMailer(smtp, () =>
                {
                    // Half an hour away from now, so the report is not due and no mail arrives
                    // within 1 s.
                    Program.reportMinute = (Program.reportMinute + 30) % 60;
                    Util.SendReport();
                    Assert.Null(smtp.Next(1000));

                    Due();
                    // An existing report file for today is expected to stop the mail.
                    File.WriteAllText(ReportFile, "");
                    Util.SendReport();
                    Assert.Null(smtp.Next(1000));
                    File.Delete(ReportFile);

                    TGMTemail mailer = Program.mailer;
                    // Without a mailer, nothing is sent.
                    Program.mailer = null;
                    Util.SendReport();
                    Assert.Null(smtp.Next(1000));
                    Program.mailer = mailer;

                    // A directory at the report path is expected to make the report fail, which
                    // sends a failure mail with no attachment.
                    Directory.CreateDirectory(ReportFile);
                    Due();
                    Util.SendReport();
                    string mail = smtp.Next(15000);
                    Assert.NotNull(mail);
                    Assert.Contains("RCPT TO:<boss@example.com>", mail);
                    Assert.Contains("Subject: Báo cáo Tracking ANPR thất bại", Decode(mail));
                    // The body text is expected as base64-encoded UTF-8.
                    Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("Vui lòng kiểm tra lại hệ thống")), mail);
                    Assert.DoesNotContain("attachment", mail);
                });
            }
        }
    }

    // An SMTP server without AUTH or STARTTLS, one client at a time, that keeps each message with its envelope.
    sealed class SmtpSink : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port, and Port reads it back after Start.
        /// </summary>
        readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Hands captured messages from the server thread to Next.
        /// </summary>
        readonly BlockingCollection<string> m_mails = new BlockingCollection<string>();

        public SmtpSink()
        {
            m_listener.Start();
            // A background thread, so a sink that is never stopped does not keep the test process
            // alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

        public string Next(int timeoutMs)
        {
            string mail;
            return m_mails.TryTake(out mail, timeoutMs) ? mail : null;
        }

        public void Dispose()
        {
            // Stopping makes AcceptTcpClient throw, which ends Serve through the catch.
            m_listener.Stop();
        }

        void Serve()
        {
            try
            {
                while (true)
                    using (TcpClient client = m_listener.AcceptTcpClient())
                    {
                        // A client that stays silent for 10 s makes ReadLine throw, which ends
                        // Serve entirely, not just this connection.
                        client.ReceiveTimeout = 10000;
                        StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                        StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                        StringBuilder text = new StringBuilder();
                        writer.WriteLine("220 sink");
                        // Each command line is kept, so a mail includes its envelope, such as RCPT
                        // TO. Every command is answered with 250.
                        for (string line = reader.ReadLine(); line != null && !line.StartsWith("QUIT"); line = reader.ReadLine())
                        {
                            text.AppendLine(line);
                            if (line.StartsWith("DATA"))
                            {
                                writer.WriteLine("354 go on");
                                // Message lines up to the lone "." are kept. Then all the text
                                // gathered on this connection, envelope and body, is added as one
                                // mail.
                                for (line = reader.ReadLine(); line != null && line != "."; line = reader.ReadLine())
                                    text.AppendLine(line);
                                m_mails.Add(text.ToString());
                            }
                            writer.WriteLine("250 ok");
                        }
                        writer.WriteLine("221 bye");
                    }
            }
            catch (Exception)
            {
                // Stopped, or a client broke off.
            }
        }
    }
}
