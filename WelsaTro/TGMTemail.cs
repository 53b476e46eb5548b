/*
 * Sends e-mail through an SMTP server with the sender's own account. The server, port, SSL switch
 * and credentials are fixed at construction. SendMailAsync works on the thread pool and reports
 * only success or failure; the reason for a failure goes to the console.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;

namespace WelsaTro.TGMTutils
{
    public class TGMTemail
    {
        private static readonly Encoding m_encoding = new UTF8Encoding(false);

        private readonly string m_sender;
        private readonly string m_password;
        private readonly string m_host;
        private readonly int m_port;
        private readonly bool m_enableSsl;

        public TGMTemail(string sender, string password, string host, int port, bool enableSsl)
        {
            m_sender = sender;
            m_password = password;
            m_host = host;
            m_port = port;
            m_enableSsl = enableSsl;
        }

        /// <summary>
        /// Gửi mail từ sender đến to, đính kèm file nếu attachmentPath không rỗng
        /// </summary>
        /// <returns>true nếu gửi được, false nếu lỗi</returns>
        public Task<bool> SendMailAsync(string to, string subject, string body, string attachmentPath)
        {
            return Task.Run(() =>
            {
                try
                {
                    // The attachments are disposed on their own as well, because Mono's
                    // MailMessage.Dispose leaves them open and the file stays locked; on .NET
                    // Framework the second dispose does nothing.
                    using (MailMessage message = new MailMessage(m_sender, to))
                    using (message.Attachments)
                    using (SmtpClient client = new SmtpClient(m_host, m_port))
                    {
                        // Subjects and bodies are Vietnamese, so UTF-8 is set rather than left to
                        // the framework's guess. Without a byte order mark, which Mono would
                        // otherwise put at the start of the body.
                        message.SubjectEncoding = m_encoding;
                        message.BodyEncoding = m_encoding;
                        message.Subject = subject;
                        message.Body = body;
                        if (!string.IsNullOrEmpty(attachmentPath))
                        {
                            message.Attachments.Add(new Attachment(attachmentPath));
                        }

                        client.EnableSsl = m_enableSsl;
                        client.UseDefaultCredentials = false;
                        client.Credentials = new NetworkCredential(m_sender, m_password);
                        client.Send(message);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    return false;
                }
            });
        }
    }
}
