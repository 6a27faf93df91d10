// Stands in for the game's analytics server: takes POST /in and /packet form bodies on 127.0.0.1:80,
// appends each to analytics.log in the data folder (MATCH3_DATA, else ~/.match3) and to stdout, answers 200 OK.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace AnalyticsServer
{
    public static class Program
    {
        private static readonly object Lock = new object();
        private static string _log;

        public static void Main()
        {
            var folder = Environment.GetEnvironmentVariable("MATCH3_DATA");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".match3");
            Directory.CreateDirectory(folder);
            _log = Path.Combine(folder, "analytics.log");

            var listener = new TcpListener(IPAddress.Loopback, 80);
            listener.Start();
            Console.WriteLine("analytics server on 127.0.0.1:80, log " + _log);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    while (Handle(stream)) { }
                }
                catch (IOException) { }
            }
        }

        private static bool Handle(NetworkStream stream)
        {
            var head = ReadHead(stream);
            if (head == null)
                return false;
            var lines = head.Split("\r\n");
            var request = lines[0].Split(' ');
            var length = 0;
            var expect = false;
            foreach (var line in lines)
            {
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    length = int.Parse(line.Substring(15).Trim());
                if (line.StartsWith("Expect:", StringComparison.OrdinalIgnoreCase))
                    expect = true;
            }
            if (expect)
                Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");

            var body = new byte[length];
            for (var read = 0; read < length;)
            {
                var n = stream.Read(body, read, length - read);
                if (n == 0)
                    return false;
                read += n;
            }

            var known = request[0] == "POST" && (request[1] == "/in" || request[1] == "/packet");
            if (known)
            {
                var entry = request[1] + " " + Encoding.UTF8.GetString(body);
                lock (Lock)
                {
                    Console.WriteLine(entry);
                    File.AppendAllText(_log, entry + Environment.NewLine);
                }
            }
            var answer = known ? "OK" : "Not Found";
            Write(stream, (known ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Type: text/plain\r\nContent-Length: " +
                          answer.Length + "\r\n\r\n" + answer);
            return true;
        }

        private static string ReadHead(NetworkStream stream)
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                var b = stream.ReadByte();
                if (b < 0)
                    return null;
                head.Append((char) b);
            }
            return head.ToString(0, head.Length - 4);
        }

        private static void Write(NetworkStream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
