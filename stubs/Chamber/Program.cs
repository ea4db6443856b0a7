// Stand-in for the climate chamber: answers the AtmoRemote library over HTTP on 127.0.0.1 and holds its values in memory.
// It does not model heating or the programs' contents. Usage: Chamber PORT [FOLDER] [OFF]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Chamber
{
    public static class Program
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>
        {
            ["Temp1Read"] = "23.0", ["TempSet"] = "23.0", ["HumRead"] = "45.0", ["HumSet"] = "45.0", ["Fan"] = "50",
            ["Remote"] = "ON", ["ProgName"] = "", ["ProgState"] = "Off", ["Time"] = "2000-01-01T00:00:00"
        };

        private static readonly string[] numbers = { "TempSet", "HumSet", "Fan" };

        public static void Main(string[] args)
        {
            string folder = args.Length > 1 ? args[1] : "programs";
            Directory.CreateDirectory(folder);
            if (args.Length > 2 && args[2] == "OFF")
                values["Remote"] = "OFF";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Chamber listening on 127.0.0.1:" + args[0] + ", programs in " + Path.GetFullPath(folder));
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string answer;
                try
                {
                    answer = Answer(context.Request, folder);
                }
                catch (InvalidOperationException ex)
                {
                    context.Response.StatusCode = 400;
                    answer = ex.Message;
                }
                byte[] body = Encoding.UTF8.GetBytes(answer + "\n");
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static string Answer(HttpListenerRequest request, string folder)
        {
            string path = request.Url.AbsolutePath;
            if (path == "/programs" && request.HttpMethod == "GET")
                return string.Join("\n", Directory.GetFiles(folder, "*.atpro").Select(Path.GetFileName).OrderBy(name => name));
            if (path.StartsWith("/programs/") && request.HttpMethod == "PUT")
            {
                CheckRemote();
                string name = Path.GetFileName(Uri.UnescapeDataString(path.Substring("/programs/".Length)));
                using (FileStream file = File.Create(Path.Combine(folder, name)))
                {
                    request.InputStream.CopyTo(file);
                }
                return "Stored " + name;
            }
            if (path != "/atmoweb")
                throw new InvalidOperationException("Unknown request " + request.HttpMethod + " " + path);
            if (request.QueryString.Count == 0)
                return string.Join("\n", values.Select(pair => pair.Key + "=" + pair.Value)) + "\n" + Status();
            CheckRemote();
            string key = request.QueryString.GetKey(0);
            string value = request.QueryString[0];
            switch (key)
            {
                case "ProgStart":
                    if (!File.Exists(Path.Combine(folder, Path.GetFileName(value) + ".atpro")))
                        throw new InvalidOperationException("Program " + value + " is not on the chamber");
                    values["ProgName"] = value;
                    values["ProgState"] = "Running";
                    return Status();
                case "ProgStop":
                    if (values["ProgState"] == "Running")
                        values["ProgState"] = "Stopped";
                    return Status();
                case "ProgExit":
                    values["ProgName"] = "";
                    values["ProgState"] = "Off";
                    return Status();
            }
            if (key != "Time" && !numbers.Contains(key))
                throw new InvalidOperationException(values.ContainsKey(key) ? key + " is read-only" : "Unknown value " + key);
            DateTime time;
            double number;
            if (key == "Time" ? !DateTime.TryParseExact(value, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time)
                : !double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                throw new InvalidOperationException(value + " is not a valid value for " + key);
            values[key] = value;
            return key + "=" + value;
        }

        private static void CheckRemote()
        {
            if (values["Remote"] == "OFF")
                throw new InvalidOperationException("Remote control is switched off on the chamber");
        }

        private static string Status()
        {
            return values["ProgState"] == "Off" ? "Manual mode" : "Program " + values["ProgName"] + " " + values["ProgState"];
        }
    }
}
