/*
 * Stands in for the news service behind http://news.example/rss/rssrender.aspx?tag=TAG, which
 * can't be had here. A small HTTP server on 127.0.0.1 that the client reaches as its HTTP proxy
 * (http_proxy=http://127.0.0.1:PORT): it answers GET .../rss/rssrender.aspx?tag=TAG with an RSS
 * document built from the feed files (*.xml) in the folder it is given, one channel per file with
 * the items whose Tags hold TAG ("ALL" takes every item). A tag no item carries, or another path,
 * gets 404. Every request is counted.
 * Feed file: <Feed Title=".." Link=".."><Item Tags="a b" Date="yyyy-MM-dd"><Title/><Link/><Description/></Item></Feed>
 * Start: NewsServer.exe FEEDFOLDER [PORT] (port 8089 unless given).
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace NewsServer
{
    public class FeedServer : IDisposable
    {
        private readonly string _FeedFolder;
        private readonly TcpListener _Listener;
        private Thread _AcceptThread;
        private int _RequestCount;

        public FeedServer(string feedFolder, int port)
        {
            _FeedFolder = feedFolder;
            _Listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)_Listener.LocalEndpoint).Port; }
        }

        /// <summary>Requests received since Start.</summary>
        public int RequestCount
        {
            get { return _RequestCount; }
        }

        public void Start()
        {
            _Listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _Listener.Start();
            _AcceptThread = new Thread(AcceptLoop);
            _AcceptThread.IsBackground = true;
            _AcceptThread.Start();
        }

        public void Dispose()
        {
            _Listener.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _Listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    using (client)
                        Answer(client.GetStream());
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("NewsServer: " + e.Message);
                }
            }
        }

        private void Answer(NetworkStream stream)
        {
            // The request line and headers end at the first empty line; a GET has no body.
            StringBuilder head = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                head.Append((char)b);
                if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
                    break;
            }
            Interlocked.Increment(ref _RequestCount);
            string[] requestLine = head.ToString().Split('\r')[0].Split(' ');
            // A proxy gets the absolute address; a plain server request gets the path only.
            Uri address = new Uri(new Uri("http://news.example/"), requestLine.Length > 1 ? requestLine[1] : "/");
            string tag = null;
            foreach (string pair in address.Query.TrimStart('?').Split('&'))
            {
                if (pair.StartsWith("tag=", StringComparison.OrdinalIgnoreCase))
                    tag = Uri.UnescapeDataString(pair.Substring(4).Replace('+', ' '));
            }
            int items = 0;
            byte[] body = null;
            if (requestLine[0] == "GET" && address.AbsolutePath.Equals("/rss/rssrender.aspx", StringComparison.OrdinalIgnoreCase) && tag != null)
                body = BuildRss(tag, out items);
            string status = (body != null && items > 0) ? "200 OK" : "404 Not Found";
            if (status != "200 OK")
                body = Encoding.UTF8.GetBytes("<html><body>Not found</body></html>");
            Console.WriteLine("NewsServer: " + requestLine[0] + " " + address + " -> " + status + " (" + items + " items)");
            byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + (items > 0 ? "text/xml" : "text/html")
                + "; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(header, 0, header.Length);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        /// <summary>Builds the RSS for the tag from every feed file; items counts the items put in.</summary>
        private byte[] BuildRss(string tag, out int items)
        {
            items = 0;
            MemoryStream output = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;
            using (XmlWriter rss = XmlWriter.Create(output, settings))
            {
                rss.WriteStartElement("rss");
                rss.WriteAttributeString("version", "2.0");
                string[] files = Directory.GetFiles(_FeedFolder, "*.xml");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    XmlDocument feed = new XmlDocument();
                    feed.Load(file);
                    bool channelOpen = false;
                    foreach (XmlElement item in feed.DocumentElement.SelectNodes("Item"))
                    {
                        string tags = " " + item.GetAttribute("Tags").ToLowerInvariant() + " ";
                        if (tag != "ALL" && !tags.Contains(" " + tag.ToLowerInvariant() + " "))
                            continue;
                        if (!channelOpen)
                        {
                            rss.WriteStartElement("channel");
                            rss.WriteElementString("title", feed.DocumentElement.GetAttribute("Title"));
                            rss.WriteElementString("link", feed.DocumentElement.GetAttribute("Link"));
                            rss.WriteElementString("description", feed.DocumentElement.GetAttribute("Title"));
                            channelOpen = true;
                        }
                        rss.WriteStartElement("item");
                        rss.WriteElementString("title", item.SelectSingleNode("Title").InnerText);
                        rss.WriteElementString("link", item.SelectSingleNode("Link").InnerText);
                        rss.WriteElementString("description", item.SelectSingleNode("Description").InnerText);
                        DateTime date = DateTime.ParseExact(item.GetAttribute("Date"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        rss.WriteElementString("pubDate", date.ToString("r", CultureInfo.InvariantCulture));
                        rss.WriteEndElement();
                        items++;
                    }
                    if (channelOpen)
                        rss.WriteEndElement();
                }
                rss.WriteEndElement();
            }
            return output.ToArray();
        }

        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: NewsServer.exe FEEDFOLDER [PORT]");
                Environment.Exit(2);
            }
            FeedServer server = new FeedServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 8089);
            server.Start();
            Console.WriteLine("NewsServer: listening on 127.0.0.1:" + server.Port + ", feeds from " + Path.GetFullPath(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
