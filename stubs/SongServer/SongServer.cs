// Stand-in for the game's song server (songs.example), not the server itself: a small HTTP server on
// 127.0.0.1 that serves the files of its data folder by URL path. It takes requests in proxy form
// (absolute URLs) too, so http_proxy=http://127.0.0.1:PORT sends the game's requests here.
// Anything it has no file for is 404.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class SongServer
{
    static readonly string data = Path.Combine(AppContext.BaseDirectory, "data");

    /// <summary>Starts serving on 127.0.0.1 and returns the port (port 0 takes a free one).</summary>
    public static int Start(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        });
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    static void Serve(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream);
            var target = reader.ReadLine()?.Split(' ')[1] ?? "/";
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            var path = Uri.UnescapeDataString(new Uri(new Uri("http://songs.example"), target).AbsolutePath);
            var file = Path.Combine(data, path.TrimStart('/'));
            var found = File.Exists(file);
            var body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not Found");
            stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {(found ? "200 OK" : "404 Not Found")}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
            stream.Write(body);
        }
    }

    static void Main(string[] args)
    {
        Console.WriteLine("Song server on 127.0.0.1:" + Start(int.Parse(args[0])));
        Thread.Sleep(Timeout.Infinite);
    }
}
