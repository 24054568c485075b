// Stand-in for the web services that the extension calls: the update service and the
// trial-subscription (licence) service, which always refuses. Started as
// `mono Services.exe PORT RELEASES_FILE`; it also serves the status service's pipe (StatusPipe.cs)
// with the lines of its standard input, and runs until it is stopped.
using Hybridizer.Functions.Library;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Services
{
    static class Program
    {
        static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            new Thread(() => StatusPipe.SendLines(Console.In)) { IsBackground = true }.Start();
            Console.WriteLine("Listening on http://127.0.0.1:{0}/", args[0]);
            Serve(listener, args[1]);
        }

        static void Serve(HttpListener listener, string releasesFile)
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath;
                object answer = null;
                if (context.Request.HttpMethod == "GET" && path == "/api/HybridizerEssentialsUpdates")
                {
                    answer = JArray.Parse(File.ReadAllText(releasesFile))
                        .OrderByDescending(release => new Version((string)release["Version"]))
                        .Select(release => new { Description = (string)release["Description"], Version = (string)release["Version"], DownloadUrl = (string)release["DownloadUrl"] })
                        .First();
                }
                else if (context.Request.HttpMethod == "POST" && path == "/api/CreateTrialSubscription")
                {
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        JObject posted = JObject.Parse(reader.ReadToEnd());
                        Console.WriteLine("Trial requested for {0} (newsletter: {1}): refused", posted["email"], posted["newsletter"]);
                    }
                    answer = new { Status = StatusCode.CustomerAlreadyExisting, data = (object)null };
                }
                byte[] body = answer == null ? new byte[0] : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
