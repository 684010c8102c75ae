// Stand-in for the Unity engine (UnityEngine.dll): WWW (HTTP GET, or POST with a WWWForm, through HttpClient; a
// "file://" URL or a plain path reads the local file or asset-bundle folder) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Fetches a URL for code that waits on it in a coroutine. A local path or "file:" URL is read
    /// when the object is made, so it is done at once. An HTTP request (a GET, or a POST of the
    /// form's fields URL-encoded) runs on a background task that stores the reply or failure and
    /// then sets the finished flag. Until that flag is set, the results stay null or empty. The
    /// texture takes its size from the PNG header through Png.Size, and assetBundle opens only
    /// local paths.
    /// </summary>
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly string localPath;
        volatile bool finished;
        byte[] data;
        string failure;
        AssetBundle bundle;
        Texture2D picture;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) || !url.Contains("://"))
            {
                localPath = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? url.Substring(5).TrimStart('/') : url;
                if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && !(localPath.Length > 1 && localPath[1] == ':')) localPath = "/" + localPath;
                if (File.Exists(localPath)) data = File.ReadAllBytes(localPath);
                else if (!Directory.Exists(localPath)) failure = "Couldn't open file " + localPath;
                finished = true;
                return;
            }
            Task.Run(() => Fetch(form));
        }

        async Task Fetch(WWWForm form)
        {
            try
            {
                HttpResponseMessage response = form == null
                    ? await client.GetAsync(url, cancel.Token)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields), cancel.Token);
                data = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception ex)
            {
                failure = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
            }
            finished = true;
        }

        public string url { get; private set; }

        public bool isDone { get { return finished; } }

        public override bool keepWaiting { get { return !finished; } }

        /// <summary>null when all went well, else what failed.</summary>
        public string error { get { return finished ? failure : null; } }

        public byte[] bytes { get { return finished ? data ?? new byte[0] : null; } }

        public string text { get { return finished && data != null ? System.Text.Encoding.UTF8.GetString(data) : ""; } }

        /// <summary>The asset bundle at a local path (file or folder), else null.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && finished && localPath != null) bundle = AssetBundle.CreateFromFile(localPath);
                return bundle;
            }
        }

        /// <summary>The downloaded picture (size read from its PNG header when it is one).</summary>
        public Texture2D texture
        {
            get
            {
                if (picture == null && finished)
                {
                    int w = 8, h = 8;
                    Png.Size(data, ref w, ref h);
                    picture = new Texture2D(w, h) { png = Png.Size(data, ref w, ref h) ? data : null };
                }
                return picture;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }

    /// <summary>Tiny PNG reading (size) and writing (a blank picture).</summary>
    internal static class Png
    {
        internal static bool Size(byte[] d, ref int w, ref int h)
        {
            if (d == null || d.Length < 24 || d[0] != 0x89 || d[1] != (byte)'P') return false;
            w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
            h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
            return true;
        }

        internal static byte[] Blank(int w, int h)
        {
            MemoryStream raw = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + w * 4];
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk(png, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 6, 0, 0, 0 });
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] body)
        {
            byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
            Int(s, (uint)body.Length);
            s.Write(head, 0, 4);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte[] part in new[] { head, body })
            {
                foreach (byte b in part)
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            Int(s, ~crc);
        }

        static void Int(Stream s, uint v)
        {
            s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
        }
    }
}
