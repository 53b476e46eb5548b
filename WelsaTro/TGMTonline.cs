/*
 * HTTP form posts that do not block the caller. The body is url-encoded here rather than with
 * FormUrlEncodedContent, which on .NET Framework refuses values longer than about 65,000
 * characters, too short for base64 images. One HttpClient is shared by every request.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace WelsaTro
{
    public class TGMTonline
    {
        private static readonly HttpClient m_httpClient = new HttpClient();

        /// <summary>
        /// Gửi POST application/x-www-form-urlencoded trên thread pool rồi gọi callback(statusCode, response).
        /// Không có phản hồi thì gọi callback(0, nội dung lỗi).
        /// </summary>
        /// <returns>Task hoàn thành sau khi callback chạy xong</returns>
        public static Task SendPOSTrequest(string url, Dictionary<string, string> fields, Action<int, string> callback)
        {
            return Task.Run(async () =>
            {
                int statusCode;
                string response;
                try
                {
                    StringBuilder body = new StringBuilder();
                    foreach (KeyValuePair<string, string> field in fields)
                    {
                        if (body.Length > 0)
                        {
                            body.Append('&');
                        }
                        body.Append(WebUtility.UrlEncode(field.Key));
                        body.Append('=');
                        body.Append(WebUtility.UrlEncode(field.Value));
                    }

                    using (StringContent content = new StringContent(body.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded"))
                    using (HttpResponseMessage message = await m_httpClient.PostAsync(url, content).ConfigureAwait(false))
                    {
                        statusCode = (int)message.StatusCode;
                        response = await message.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {
                    statusCode = 0;
                    response = GetErrorText(ex);
                }

                // Called outside the try, so an exception from the callback is not reported to it
                // a second time as a failed request.
                callback(statusCode, response);
            });
        }

        /// <summary>
        /// HttpRequestException only says the request failed; the inner exceptions say why.
        /// </summary>
        private static string GetErrorText(Exception ex)
        {
            StringBuilder text = new StringBuilder(ex.Message);
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
            {
                // Mono repeats the inner message in the outer exception; it is given once.
                if (!text.ToString().Contains(inner.Message))
                {
                    text.Append(" ");
                    text.Append(inner.Message);
                }
            }
            return text.ToString();
        }
    }
}
