// Stand-in for the outside servers that the game talks to (the log service that Loggly/LogOutputHandler posts its
// forms to, and the S3 upload service that AWSManager sends the feedback files to; neither can be had): a loopback
// HTTP server. A POST (any path) is one log line: its form fields, as one JSON object, appended to <folder>/logs.jsonl.
// A PUT to /<bucket>/<key> stores the body as <folder>/<bucket>/<key>. Each answers 200 as the real service does.
// Usage: dotnet run --project stubs/Services [port] [folder]; port else GAME_SERVICES_PORT else 5099, folder else
// services-data/ under the working directory.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Services
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVICES_PORT") ?? "5099";
            string root = Path.GetFullPath(args.Length > 1 ? args[1] : "services-data");
            Directory.CreateDirectory(root);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Log and upload services stand-in on http://127.0.0.1:" + port + "/, storing in " + root);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context, root);
                }
                catch (Exception e)
                {
                    // A client that went away mid-request (the game quit) leaves the server serving.
                    Console.WriteLine("failed: " + e.Message);
                    context.Response.Abort();
                }
            }
        }

        private static void Answer(HttpListenerContext context, string root)
        {
            HttpListenerRequest request = context.Request;
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string[] segments = request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            string file = Path.GetFullPath(Path.Combine(new[] { root }.Concat(segments).ToArray()));
            int status = 200;
            string answer = "";
            if (request.HttpMethod == "POST")
            {
                string line = FormToJson(Encoding.UTF8.GetString(body));
                File.AppendAllText(Path.Combine(root, "logs.jsonl"), line + "\n");
                Console.WriteLine("log: " + line);
                answer = "{\"response\" : \"ok\"}";
            }
            else if (request.HttpMethod == "PUT" && segments.Length > 1 && file.StartsWith(root + Path.DirectorySeparatorChar))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, body);
                Console.WriteLine("upload: " + string.Join("/", segments) + " (" + body.Length + " bytes)");
            }
            else
            {
                status = 400;
            }
            context.Response.StatusCode = status;
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>An url-encoded form (as WWW posts a WWWForm) as one JSON line, fields in order.</summary>
        private static string FormToJson(string form)
        {
            using MemoryStream ms = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                writer.WriteStartObject();
                foreach (string[] field in form.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split('=', 2)))
                    writer.WriteString(WebUtility.UrlDecode(field[0]), field.Length > 1 ? WebUtility.UrlDecode(field[1]) : "");
                writer.WriteEndObject();
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }
    }
}
