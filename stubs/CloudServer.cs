// Stand-in for the maker's cloud server, which can't be had here: it accepts the sessions
// the program posts to <host>/api/session/add (an application/x-www-form-urlencoded body)
// and keeps each one in a numbered folder: fields.txt plus plate.jpg and frame.jpg.
// It listens on the loopback address only. This is the Main of the stubs executable:
//     Stubs.exe port secretKey [folder]

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public class CloudServer
{
    private const string AddPath = "/api/session/add";

    private readonly int m_port;
    private readonly string m_secretKey;
    private readonly string m_folder;
    private HttpListener m_listener;
    private Thread m_thread;

    public CloudServer(int port, string secretKey, string folder)
    {
        m_port = port;
        m_secretKey = secretKey;
        m_folder = folder;
    }

    public void Start()
    {
        Directory.CreateDirectory(m_folder);
        m_listener = new HttpListener();
        m_listener.Prefixes.Add(string.Format("http://localhost:{0}/", m_port));
        m_listener.Start();
        m_thread = new Thread(Loop);
        m_thread.IsBackground = true;
        m_thread.Start();
    }

    public void Stop()
    {
        if (m_listener == null)
        {
            return;
        }
        m_listener.Stop();
        m_listener.Close();
        m_listener = null;
        if (m_thread != null)
        {
            m_thread.Join(2000);
            m_thread = null;
        }
    }

    private void Loop()
    {
        HttpListener listener = m_listener;
        while (listener != null && listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (HttpListenerException)
            {
                break;
            }
            catch (ObjectDisposedException)
            {
                break;
            }
            catch (InvalidOperationException)
            {
                break;
            }

            try
            {
                Handle(context);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Request failed: " + ex.Message);
                try
                {
                    Respond(context.Response, 500, "text/plain; charset=utf-8", ex.Message);
                }
                catch (Exception)
                {
                    // The connection is already gone.
                }
            }
        }
    }

    private void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        if (request.HttpMethod != "POST" || request.Url.AbsolutePath != AddPath)
        {
            Respond(response, 404, "text/plain; charset=utf-8", "not found");
            return;
        }

        string body;
        using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
        {
            body = reader.ReadToEnd();
        }

        List<KeyValuePair<string, string>> fields;
        try
        {
            fields = ParseForm(body);
        }
        catch (Exception ex)
        {
            Respond(response, 400, "text/plain; charset=utf-8", "bad body: " + ex.Message);
            return;
        }

        string owner = GetField(fields, "owner");
        string secretKey = GetField(fields, "secretkey");
        if (string.IsNullOrEmpty(owner))
        {
            Respond(response, 400, "text/plain; charset=utf-8", "missing owner");
            return;
        }
        if (string.IsNullOrEmpty(secretKey))
        {
            Respond(response, 400, "text/plain; charset=utf-8", "missing secretkey");
            return;
        }
        if (!string.Equals(secretKey, m_secretKey, StringComparison.Ordinal))
        {
            Respond(response, 403, "text/plain; charset=utf-8", "wrong secret key");
            return;
        }

        byte[] plate;
        byte[] frame;
        try
        {
            plate = DecodeImage(fields, "plateBase64");
            frame = DecodeImage(fields, "frameBase64");
        }
        catch (FormatException ex)
        {
            Respond(response, 400, "text/plain; charset=utf-8", "bad body: " + ex.Message);
            return;
        }

        int id = SaveSession(fields, plate, frame);
        Console.WriteLine("Session {0} saved (owner {1}, plate {2})", id, owner, GetField(fields, "plate"));
        Respond(response, 200, "application/json; charset=utf-8", "{\"status\":\"ok\",\"id\":" + id + "}");
    }

    private int SaveSession(List<KeyValuePair<string, string>> fields, byte[] plate, byte[] frame)
    {
        Directory.CreateDirectory(m_folder);
        int id = 1;
        while (Directory.Exists(Path.Combine(m_folder, id.ToString())) || File.Exists(Path.Combine(m_folder, id.ToString())))
        {
            id++;
        }
        string dir = Path.Combine(m_folder, id.ToString());
        Directory.CreateDirectory(dir);

        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, string> field in fields)
        {
            if (field.Key == "plateBase64" || field.Key == "frameBase64")
            {
                continue;
            }
            lines.Add(field.Key + "=" + field.Value);
        }
        File.WriteAllLines(Path.Combine(dir, "fields.txt"), lines.ToArray());

        if (plate != null)
        {
            File.WriteAllBytes(Path.Combine(dir, "plate.jpg"), plate);
        }
        if (frame != null)
        {
            File.WriteAllBytes(Path.Combine(dir, "frame.jpg"), frame);
        }
        return id;
    }

    // Pairs key=value joined with '&'; both parts URL-encoded.
    private static List<KeyValuePair<string, string>> ParseForm(string body)
    {
        List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        foreach (string pair in body.Split('&'))
        {
            if (pair.Length == 0)
            {
                continue;
            }
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair.Substring(0, eq);
            string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
            fields.Add(new KeyValuePair<string, string>(WebUtility.UrlDecode(key), WebUtility.UrlDecode(value)));
        }
        return fields;
    }

    // The last value given for the key, or null.
    private static string GetField(List<KeyValuePair<string, string>> fields, string key)
    {
        string value = null;
        foreach (KeyValuePair<string, string> field in fields)
        {
            if (field.Key == key)
            {
                value = field.Value;
            }
        }
        return value;
    }

    private static byte[] DecodeImage(List<KeyValuePair<string, string>> fields, string key)
    {
        string value = GetField(fields, key);
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }
        try
        {
            return Convert.FromBase64String(value);
        }
        catch (FormatException ex)
        {
            throw new FormatException(key + " is not valid base64: " + ex.Message);
        }
    }

    private static void Respond(HttpListenerResponse response, int status, string contentType, string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        response.StatusCode = status;
        response.ContentType = contentType;
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.OutputStream.Close();
        response.Close();
    }

    public static int Main(string[] args)
    {
        int port;
        if (args.Length < 2 || !int.TryParse(args[0], out port) || port <= 0 || port > 65535)
        {
            Console.Error.WriteLine("usage: Stubs.exe port secretKey [folder]");
            return 1;
        }
        string folder = args.Length > 2 ? args[2] : "sessions";

        CloudServer server = new CloudServer(port, args[1], folder);
        try
        {
            server.Start();
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("Cannot listen on port " + port + ": " + ex.Message);
            return 1;
        }
        Console.WriteLine("Cloud server stand-in listening on http://localhost:{0}/, sessions in {1}", port, folder);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
