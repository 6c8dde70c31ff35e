// Stand-in for the game server: listens on a loopback port given on the command line
// (`dotnet run --project stubs/Server -- PORT`) and sends every "\r\n"-framed line it receives
// back to its sender, so a message comes back with its own id.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

static class Server
{
    static void Main(string[] args)
    {
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("server listening on " + listener.LocalEndpoint);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            Task.Run(() => Echo(client));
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
