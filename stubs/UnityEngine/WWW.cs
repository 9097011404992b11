// Stand-in for the engine's WWW download: real HTTP. The setting WWW_HOST_MAP
// ("host=http://127.0.0.1:port/folder;...") sends each named host to the local stub server, so the
// game keeps its URLs as they are.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;
        byte[] data;
        string errorText;

        public string url { get; }

        public WWW(string url)
        {
            this.url = url;
            task = Fetch(MapHost(url));
        }

        /// <summary>Rewrites the URL's scheme and host by the WWW_HOST_MAP setting.</summary>
        public static string MapHost(string url)
        {
            var map = Environment.GetEnvironmentVariable("WWW_HOST_MAP");
            if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out var uri)) return url;
            foreach (var entry in map.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = entry.Split('=', 2);
                if (kv.Length == 2 && string.Equals(kv[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                    return kv[1].Trim().TrimEnd('/') + uri.PathAndQuery;
            }
            return url;
        }

        async Task Fetch(string target)
        {
            try
            {
                using var response = await client.GetAsync(target).ConfigureAwait(false);
                data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                data = new byte[0];
                errorText = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
        }

        public bool isDone => task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public float progress => isDone ? 1 : 0;
        public string error { get { task.Wait(); return errorText; } }
        public byte[] bytes { get { task.Wait(); return data ?? new byte[0]; } }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        /// <summary>The body as an image, a new texture on every read as the engine makes it; a body
        /// that is no image gives the engine's 8x8 error texture.</summary>
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                tex.name = url;
                return tex;
            }
        }
        public Texture2D textureNonReadable => texture;
        public void Dispose() { }
    }
}
