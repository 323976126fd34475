// Stands in for UnityEngine.WWW and UnityEngine.Caching. new WWW(url) really fetches the URL (http(s)
// through System.Net.Http on a worker thread, file:// from disk); LoadFromCacheOrDownload serves an asset
// bundle that the host registered (AssetBundle.Register) and fails like a missing download otherwise.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly Task<byte[]> download;
        readonly CancellationTokenSource abort = new CancellationTokenSource();
        AssetBundle bundle;
        string failure;
        Texture2D tex;

        public WWW(string url)
        {
            download = Task.Run(() => Fetch(url, abort.Token));
        }

        WWW(string url, AssetBundle bundle)
        {
            this.bundle = bundle;
            if (bundle == null) failure = "Cannot load asset bundle from " + url + ": not found";
        }

        static async Task<byte[]> Fetch(string url, CancellationToken token)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return File.ReadAllBytes(new Uri(url).LocalPath);
            using (var response = await client.GetAsync(url, token).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
                return await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
            }
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url, AssetBundle.Serve(url)); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0) { return new WWW(url, AssetBundle.Serve(url)); }

        public bool isDone { get { return download == null || download.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        /// <summary>Null while downloading and after success; the failure's message otherwise.</summary>
        public string error
        {
            get
            {
                if (failure != null || download == null || !download.IsCompleted) return failure;
                if (download.IsFaulted) { var e = download.Exception.GetBaseException(); return e.Message; }
                return download.IsCanceled ? "Request aborted" : null;
            }
        }

        public byte[] bytes { get { return isDone && error == null && download != null ? download.Result : new byte[0]; } }
        public AssetBundle assetBundle { get { return bundle; } }

        /// <summary>A texture of the downloaded image's size (its pixels are not decoded).</summary>
        public Texture2D texture
        {
            get
            {
                if (tex != null) return tex;
                var t = new Texture2D(2, 2);
                if (!isDone) return t;
                ImageConversion.LoadImage(t, bytes);
                return tex = t;
            }
        }

        /// <summary>Aborts a download in progress.</summary>
        public void Dispose() { abort.Cancel(); }
    }

    public static class Caching
    {
        /// <summary>The cache of downloads is always ready here.</summary>
        public static bool ready { get { return true; } }
    }
}
