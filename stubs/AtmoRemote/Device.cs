// Stand-in for the chamber maker's AtmoRemote library: a climate chamber reached over HTTP at "host" or "host:port".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace AtmoRemote
{
    public class Device
    {
        private readonly HttpClient client;

        public DataElements DataElements { get; }

        private Device(string ip)
        {
            client = new HttpClient { BaseAddress = new Uri("http://" + ip + "/"), Timeout = TimeSpan.FromSeconds(5) };
            DataElements = new DataElements(this);
        }

        public static Device CreateDevice(string ip)
        {
            if (string.IsNullOrWhiteSpace(ip))
                throw new ArgumentException("No address given");
            Device device = new Device(ip);
            try
            {
                device.UpdateData();
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                return null;
            }
            return device;
        }

        public List<StatusMessage> UpdateData()
        {
            List<StatusMessage> statusMessages = new List<StatusMessage>();
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in Lines(Send("atmoweb")))
            {
                int split = line.IndexOf('=');
                if (split < 0)
                    statusMessages.Add(new StatusMessage { Message = line });
                else
                    values[line.Substring(0, split)] = line.Substring(split + 1);
            }
            DataElements.Values = values;
            return statusMessages;
        }

        public string StartProgam(string path)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            Send("programs/" + Uri.EscapeDataString(name) + ".atpro", new ByteArrayContent(File.ReadAllBytes(path)));
            return StartProgramOnDevice(name);
        }

        public string StartProgramOnDevice(string name)
        {
            return Command("ProgStart", name);
        }

        public string StopProgam()
        {
            return Command("ProgStop", "1");
        }

        public string DeactivateProgam()
        {
            return Command("ProgExit", "1");
        }

        public List<string> DownloadProgramList()
        {
            return Lines(Send("programs"));
        }

        public string SynchronizeTime()
        {
            return Command("Time", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
        }

        internal string Command(string name, string value)
        {
            return Send("atmoweb?" + Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value));
        }

        private string Send(string path, HttpContent content = null)
        {
            HttpMethod method = content == null ? HttpMethod.Get : HttpMethod.Put;
            using (HttpResponseMessage response = client.SendAsync(new HttpRequestMessage(method, path) { Content = content }).GetAwaiter().GetResult())
            {
                string answer = response.Content.ReadAsStringAsync().GetAwaiter().GetResult().Trim();
                if (!response.IsSuccessStatusCode)
                    throw new InvalidOperationException(answer);
                return answer;
            }
        }

        private static List<string> Lines(string text)
        {
            return new List<string>(text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
