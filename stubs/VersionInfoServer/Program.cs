// Stand-in for the camera maker's version-information server, which cannot be had. It answers
// the program's version check (Resources.DActionVersionInfoAPIUrl) with the JSON file it is given:
// {"version": major*10000 + minor*100 + build, "detail": "...<br>...", "url": "download page"}.
//
//   dotnet run --project stubs/VersionInfoServer [-- versioninfo.json [http://localhost:8631/versioninfo/]]
using System;
using System.IO;
using System.Net;
using System.Text;

namespace VersionInfoServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "versioninfo.json");
            string prefix = args.Length > 1 ? args[1] : "http://localhost:8631/versioninfo/";

            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Serving {0} at {1}", file, prefix);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerResponse response = context.Response;
                try
                {
                    // read on every request, so an edited file is served at once
                    byte[] body = Encoding.UTF8.GetBytes(File.ReadAllText(file));
                    response.ContentType = "application/json";
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
                catch (IOException e)
                {
                    Console.Error.WriteLine(e.Message);
                    response.StatusCode = 500;
                }
                response.Close();
            }
        }
    }
}
