// Stand-in for the template library's outside services, reached through the SmartClient proxy: the template
// metadata service (POST http://templates.example:10799/xltsvsvc/1/2), the media server
// (GET http://media.example:8220/?a={imageid}&p=ImgRaw), the bundle proxy (GET /{bundle}/version/{v}/{name},
// answered 308 to /bundles/{bundle}/{v}/{name}). One small HTTP server on 127.0.0.1 answers them all, as a proxy
// (absolute request URLs) and as the bundle proxy itself, from files under its data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Talrotro.TemplateServices
{
    public class TemplateServer : IDisposable
    {
        readonly TcpListener _listener;
        readonly string _dataDir;

        /// <summary>Request lines received, oldest first ("POST http://...").</summary>
        public readonly List<string> Requests = new List<string>();

        public TemplateServer(int port, string dataDir)
        {
            _dataDir = dataDir;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public string Url => "http://127.0.0.1:" + Port;

        void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var requestLine = ReadLine(stream);
                    int length = 0;
                    string line;
                    while (!string.IsNullOrEmpty(line = ReadLine(stream)))
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(line.Substring(15).Trim());
                    }
                    var body = new byte[length];
                    for (int read = 0; read < length;)
                        read += stream.Read(body, read, length - read);
                    lock (Requests) Requests.Add(requestLine);
                    Console.WriteLine("template services: " + requestLine);
                    var parts = requestLine.Split(' ');
                    Answer(stream, parts[0], new Uri(new Uri("http://127.0.0.1/"), parts[1]), Encoding.UTF8.GetString(body));
                }
                catch (Exception e)
                {
                    Console.WriteLine("template services: " + e.Message);
                }
            }
        }

        void Answer(Stream stream, string method, Uri url, string body)
        {
            var query = System.Web.HttpUtility.ParseQueryString(url.Query);
            Match match;
            if (method == "POST" && url.AbsolutePath.EndsWith("/xltsvsvc/1/2"))
            {
                // The language of the request picks templates_<lang>.xml, else templates.xml.
                var lang = Regex.Match(body, "<langString>([A-Za-z_]*)</langString>").Groups[1].Value;
                var file = Path.Combine(_dataDir, "xltsvsvc", "templates_" + lang + ".xml");
                SendFile(stream, File.Exists(file) ? file : Path.Combine(_dataDir, "xltsvsvc", "templates.xml"), "text/xml");
            }
            else if (query["p"] == "ImgRaw" && query["a"] != null)
            {
                SendFile(stream, Path.Combine(_dataDir, "previews", Path.GetFileName(query["a"]) + ".png"), "image/png");
            }
            else if ((match = Regex.Match(url.AbsolutePath, "^/([^/]+)/version/([^/]+)/([^/]+)$")).Success)
            {
                Send(stream, "308 Permanent Redirect", "text/plain", new byte[0],
                    "Location: /bundles/" + match.Groups[1].Value + "/" + match.Groups[2].Value + "/" + match.Groups[3].Value + "\r\n");
            }
            else if ((match = Regex.Match(url.AbsolutePath, "^/bundles/([^/]+)/([^/]+)/([^/]+)$")).Success)
            {
                SendFile(stream, Path.Combine(_dataDir, "bundles", match.Groups[1].Value, match.Groups[2].Value, Path.GetFileName(Uri.UnescapeDataString(match.Groups[3].Value))), "application/vnd.ms-excel");
            }
            else
            {
                NotFound(stream);
            }
        }

        void SendFile(Stream stream, string path, string contentType)
        {
            if (File.Exists(path))
                Send(stream, "200 OK", contentType, File.ReadAllBytes(path), "");
            else
                NotFound(stream);
        }

        static void NotFound(Stream stream) => Send(stream, "404 Not Found", "text/plain", Encoding.ASCII.GetBytes("not found"), "");

        static void Send(Stream stream, string status, string contentType, byte[] content, string headers)
        {
            var head = "HTTP/1.1 " + status + "\r\nContent-Type: " + contentType + "\r\nContent-Length: " + content.Length + "\r\n" + headers + "Connection: close\r\n\r\n";
            var bytes = Encoding.ASCII.GetBytes(head);
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(content, 0, content.Length);
        }

        static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                if (b != '\r') line.Append((char)b);
            return line.ToString();
        }

        public void Dispose() => _listener.Stop();

        /// <summary>Runs the server: [port] [data folder]; the port defaults to the setting TALROTRO_SC_PORT, else 8290.</summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : Talrotro.SCIF.SCPortFactory.Factory().Value;
            var dataDir = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            using (var server = new TemplateServer(port, dataDir))
            {
                Console.WriteLine("template services on " + server.Url + " serving " + dataDir);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
