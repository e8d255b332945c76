// Stand-in for the game's online score server: listens on loopback, takes the game's POST
// (myform_hash, myform_ai, myform_score), keeps the highest score it was sent and answers that
// number as the body. The game reaches it as its HTTP proxy (http_proxy=http://127.0.0.1:PORT).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class ScoreServer
{
    readonly TcpListener listener;
    int best;

    public ScoreServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Task.Run(Serve);
    }

    public int Port { get; }

    public void Stop() => listener.Stop();

    static void Main(string[] args)
    {
        ScoreServer server = new ScoreServer(args.Length > 0 ? int.Parse(args[0]) : 0);
        Console.WriteLine("score server on 127.0.0.1:" + server.Port);
        Task.Delay(-1).Wait();
    }

    async Task Serve()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Answer(client));
        }
    }

    void Answer(TcpClient client)
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            int length = 0;
            for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    length = int.Parse(line.Substring(15).Trim());
            char[] body = new char[length];
            for (int read = 0; read < length;) read += reader.Read(body, read, length - read);

            string score = new string(body).Split('&').Select(f => f.Split('='))
                .Where(f => f[0] == "myform_score").Select(f => Uri.UnescapeDataString(f[1])).FirstOrDefault();
            lock (this)
            {
                if (int.TryParse(score, out int posted) && posted > best) best = posted;
                byte[] answer = Encoding.ASCII.GetBytes(best.ToString());
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: "
                    + answer.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head);
                stream.Write(answer);
            }
        }
    }
}
