// Stand-in for Google Analytics' collect server (the "collect" URL that GoogleAnalytics.cs posts its hits to).
// It listens on 127.0.0.1 only; the host points HttpClient's proxy at it, so the request keeps Google's URL but
// never leaves this machine. It reads each POST and prints its fields, a line a hit.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GoogleAnalyticsStandIn
{
    public static class CollectServer
    {
        // Starts listening on a free port of 127.0.0.1 and gives that port
        public static int Start()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Thread thread = new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        static void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                string head = ReadHead(stream);
                int length = 0;
                foreach (string line in head.Split("\r\n"))
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        length = int.Parse(line.Substring(15).Trim());
                byte[] body = new byte[length];
                for (int read = 0; read < length;)
                    read += Math.Max(1, stream.Read(body, read, length - read));

                string[] request = head.Split(' ');
                StringBuilder hit = new StringBuilder("GA hit: " + request[0] + " " + request[1]);
                foreach (string field in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = field.Split('=');
                    hit.Append(" " + WebUtility.UrlDecode(kv[0]) + "=" + (kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : ""));
                }
                Console.WriteLine(hit);

                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                stream.Write(answer, 0, answer.Length);
            }
        }

        static string ReadHead(NetworkStream stream)
        {
            StringBuilder head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0)
                    break;
                head.Append((char)b);
            }
            return head.ToString();
        }
    }
}
