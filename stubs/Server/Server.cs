// Stand-in for the game server: listens on a loopback port given on the command line
// (`dotnet run --project stubs/Server -- PORT`) and sends every "\r\n"-framed line it receives
// back to its sender, so a message comes back with its own id. With `http PORT` it stands in for
// the HTTP server instead: each request is answered with its method and target, and a POST also
// with its form body.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

static class Server
{
    static void Main(string[] args)
    {
        bool http = args[0] == "http";
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[http ? 1 : 0]));
        listener.Start();
        Console.WriteLine((http ? "http " : "") + "server listening on " + listener.LocalEndpoint);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            Task.Run(() =>
            {
                if (http)
                {
                    Answer(client);
                }
                else
                {
                    Echo(client);
                }
            });
        }
    }

    /// <summary>Reads one request (its line, headers and Content-Length body) and answers it with what it asked.</summary>
    static void Answer(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, System.Text.Encoding.ASCII);
            var request = (reader.ReadLine() ?? "").Split(' ');
            int length = 0;
            string header;
            while (!string.IsNullOrEmpty(header = reader.ReadLine()))
            {
                if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                {
                    length = int.Parse(header.Substring(15).Trim());
                }
            }
            var body = new char[length];
            for (int n = 0; n < length; )
            {
                n += reader.Read(body, n, length - n);
            }
            var reply = System.Text.Encoding.UTF8.GetBytes(request[0] + " " + (request.Length > 1 ? request[1] : "") + (length > 0 ? " " + new string(body) : ""));
            stream.Write(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + reply.Length + "\r\nConnection: close\r\n\r\n"));
            stream.Write(reply);
        }
    }

    static void Echo(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            var buffer = new byte[4096];
            var line = new System.IO.MemoryStream();
            int n;
            try
            {
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < n; i++)
                    {
                        line.WriteByte(buffer[i]);
                        var b = line.GetBuffer();
                        if (buffer[i] == '\n' && line.Length > 1 && b[line.Length - 2] == '\r')
                        {
                            stream.Write(b, 0, (int)line.Length);
                            line.SetLength(0);
                        }
                    }
                }
            }
            catch (System.IO.IOException)
            {
            }
        }
    }
}
