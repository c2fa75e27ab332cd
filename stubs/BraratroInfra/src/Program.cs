// Stand-in for the braratro infrastructure on the till's machine: a small HTTP server that answers the
// plug-in's product (meat type) request, GET api/products?terminalCode=..., with the JSON file named on
// its command line, read anew for every request so edits show at once.
// Usage: BraratroInfra <products.json> <address to listen on, e.g. http://127.0.0.1:5051/>
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;

namespace BraratroInfra;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("Usage: BraratroInfra <products.json> <address to listen on, e.g. http://127.0.0.1:5051/>");
            return 2;
        }

        var file = Path.GetFullPath(args[0]);
        using var listener = new HttpListener();
        listener.Prefixes.Add(args[1]);
        listener.Start();
        Console.WriteLine($"Answering product requests on {args[1]} from {file}");

        while (true)
        {
            var context = listener.GetContext();
            var (status, body) = Answer(context.Request, file);
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {context.Request.HttpMethod} {context.Request.Url?.PathAndQuery} -> {status}");
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
    }

    private static (int, string) Answer(HttpListenerRequest request, string file)
    {
        if (request.HttpMethod != "GET" || request.Url?.AbsolutePath.TrimEnd('/') != "/api/products")
        {
            return (404, "Not found");
        }
        if (string.IsNullOrWhiteSpace(request.QueryString["terminalCode"]))
        {
            return (400, "terminalCode is required");
        }

        try
        {
            var json = File.ReadAllText(file);
            using (JsonDocument.Parse(json))
            {
            }
            return (200, json);
        }
        catch (Exception e)
        {
            return (500, $"Products file not readable: {e.Message}");
        }
    }
}
