// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in a file, and WWW posting a
// WWWForm over real HTTP. The http_proxy setting is honoured, which is how runs and tests send the
// score requests to the score-server stand-in on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";

        /// <summary>Host side: the file the settings are kept in; they are read from it anew.</summary>
        public static string file
        {
            get => path;
            set
            {
                path = value;
                values = null;
            }
        }

        static Dictionary<string, int> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Writes the file on every call; Unity keeps changes in memory until PlayerPrefs.Save
            // is called or the application quits.
            File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<(string text, string error)> request;

        public WWW(string url, WWWForm form) => request = Post(url, form);

        static async Task<(string, string)> Post(string url, WWWForm form)
        {
            try
            {
                HttpClientHandler handler = new HttpClientHandler();
                string proxy = Environment.GetEnvironmentVariable("http_proxy");
                if (!string.IsNullOrEmpty(proxy)) handler.Proxy = new WebProxy(proxy);
                using HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
                using HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                string body = await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode ? (body, null) : (body, (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e)
            {
                return ("", e.Message);
            }
        }

        public bool isDone => request.IsCompleted;
        public string text => isDone ? request.Result.text : "";
        public string error => isDone ? request.Result.error : null;
        public override bool keepWaiting => !isDone;

        public void Dispose()
        {
        }
    }
}
