// Stand-in for the game's statistics server: listens on 127.0.0.1 (the port given, or a free one), prints each form it receives and answers OK.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

public static class StatisticsServer
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : FreePort();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
            foreach (string field in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                Console.WriteLine("  " + WebUtility.UrlDecode(field));
            byte[] answer = Encoding.UTF8.GetBytes("OK");
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
