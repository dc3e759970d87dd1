// Stand-in for Unity's WWW, UnityEngine.Networking.UnityWebRequest, AssetBundle,
// AssetBundleManifest and Caching. Requests really run, on a Task (http(s) fails while
// Application.internetReachability says the device is offline): http(s) through one shared
// HttpClient (which honours the http_proxy, https_proxy and no_proxy variables, and trusts the
// authorities in the file SSL_CERT_FILE names, as read when a request is made), file:// URLs and
// plain paths from disk. A bundle is a ZIP file with one entry per asset, named by the entry's
// file name without extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// One fetch running on a Task. The Task writes bytes and error, then sets isDone, so the main
    /// thread sees both once it sees isDone.
    /// </summary>
    internal sealed class WebDownload
    {
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = Trusted });

        private static bool Trusted(HttpRequestMessage request, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors errors)
        {
            string authorities = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
            if (errors != SslPolicyErrors.RemoteCertificateChainErrors || string.IsNullOrEmpty(authorities) || !File.Exists(authorities))
            {
                return errors == SslPolicyErrors.None;
            }
            using (X509Chain own = new X509Chain())
            {
                own.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                own.ChainPolicy.CustomTrustStore.ImportFromPemFile(authorities);
                own.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                return own.Build(certificate);
            }
        }
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly string url;
        private readonly Func<byte[], string> whenRead;
        private long received;
        private long total = -1;
        internal volatile bool isDone;
        internal volatile byte[] bytes = Array.Empty<byte>();
        internal volatile string error;

        /// <summary>
        /// whenRead runs on the Task with the fetched bytes, before isDone is set; it returns an
        /// error or null.
        /// </summary>
        internal WebDownload(string url, Func<byte[], string> whenRead = null)
        {
            this.url = url;
            this.whenRead = whenRead;
        }

        internal ulong downloadedBytes
        {
            get { return (ulong)Interlocked.Read(ref received); }
        }

        internal float progress
        {
            get
            {
                long size = Interlocked.Read(ref total);
                return isDone ? 1f : size > 0 ? Math.Min(1f, (float)Interlocked.Read(ref received) / size) : 0f;
            }
        }

        internal WebDownload Start()
        {
            Task.Run(Run);
            return this;
        }

        internal void Abort()
        {
            cancel.Cancel();
        }

        private async Task Run()
        {
            byte[] data = Array.Empty<byte>();
            string failure = null;
            try
            {
                if (url == null)
                {
                    throw new ArgumentException("No URL given");
                }
                bool http = url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
                if (http && Application.internetReachability == NetworkReachability.NotReachable)
                {
                    throw new HttpRequestException("Cannot resolve destination host");
                }
                data = http ? await Get(url) : ReadFile(url);
                failure = whenRead == null ? null : whenRead(data);
            }
            catch (Exception e)
            {
                data = Array.Empty<byte>();
                failure = e.Message;
            }
            bytes = data;
            error = failure;
            isDone = true;
        }

        private async Task<byte[]> Get(string url)
        {
            using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
            {
                int status = (int)response.StatusCode;
                if (status >= 400)
                {
                    throw new HttpRequestException(status + " " + (response.ReasonPhrase ?? response.StatusCode.ToString()));
                }
                Interlocked.Exchange(ref total, response.Content.Headers.ContentLength ?? -1);
                using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                using (MemoryStream memory = new MemoryStream())
                {
                    byte[] buffer = new byte[81920];
                    int count;
                    while ((count = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                    {
                        memory.Write(buffer, 0, count);
                        Interlocked.Add(ref received, count);
                    }
                    return memory.ToArray();
                }
            }
        }

        /// <summary>
        /// file:///abs/path, file://path (the rest taken as a path) or a plain path.
        /// </summary>
        private byte[] ReadFile(string url)
        {
            string path = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = Uri.UnescapeDataString(url.Substring("file://".Length));
                if (path.Length > 2 && path[0] == '/' && path[2] == ':')
                {
                    path = path.Substring(1);
                }
            }
            byte[] data = File.ReadAllBytes(path);
            Interlocked.Exchange(ref total, data.Length);
            Interlocked.Exchange(ref received, data.Length);
            return data;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly WebDownload download;
        private volatile AssetBundle bundle;

        public WWW(string url)
        {
            this.url = url;
            download = new WebDownload(url).Start();
        }

        private WWW(string url, uint crc)
        {
            this.url = url;
            download = new WebDownload(url, data => MakeBundle(data, crc)).Start();
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        /// <summary>
        /// There is no cache, so version is unused and the URL is read every time.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, 0u);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            return new WWW(url, crc);
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return download.isDone; }
        }

        public string error
        {
            get { return download.error; }
        }

        public byte[] bytes
        {
            get { return download.bytes; }
        }

        public float progress
        {
            get { return download.progress; }
        }

        public AssetBundle assetBundle
        {
            // Only a WWW made by LoadFromCacheOrDownload ever gets a bundle, so one made with the
            // public constructor gives null here, whereas Unity loads its downloaded bytes as an
            // AssetBundle.
            get { return isDone ? bundle : null; }
        }

        public void Dispose()
        {
            download.Abort();
        }

        private string MakeBundle(byte[] data, uint crc)
        {
            if (crc != 0)
            {
                uint actual = Crc32.Compute(data);
                if (actual != crc)
                {
                    return "CRC Mismatch. Provided " + crc + ", calculated " + actual + " from data. Will not load AssetBundle";
                }
            }
            string fileName = Path.GetFileName(url.Replace('\\', '/').TrimEnd('/'));
            try
            {
                bundle = new AssetBundle(fileName, data);
                return null;
            }
            catch (InvalidDataException)
            {
                return "Failed to decompress data for the AssetBundle '" + fileName + "'.";
            }
        }
    }

    public class AssetBundle : Object
    {
        private readonly Dictionary<string, KeyValuePair<string, byte[]>> entries = new Dictionary<string, KeyValuePair<string, byte[]>>(StringComparer.OrdinalIgnoreCase);

        internal AssetBundle(string name, byte[] zip)
        {
            this.name = name;
            using (ZipArchive archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string assetName = Path.GetFileNameWithoutExtension(entry.Name);
                    if (entry.Name.Length == 0 || entries.ContainsKey(assetName))
                    {
                        continue;
                    }
                    using (Stream stream = entry.Open())
                    using (MemoryStream memory = new MemoryStream())
                    {
                        stream.CopyTo(memory);
                        entries[assetName] = new KeyValuePair<string, byte[]>(entry.Name, memory.ToArray());
                    }
                }
            }
        }

        public bool Contains(string name)
        {
            return name != null && entries.ContainsKey(name);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // unloadAllLoadedObjects is ignored, so assets already returned by LoadAsset stay
            // alive, whereas Unity destroys them when it is true; afterwards Contains is false and
            // LoadAsset gives null for every name.
            entries.Clear();
        }

        /// <summary>
        /// Makes a new asset on each call.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            if (!Contains(name))
            {
                return null;
            }
            Object asset = Resources.FromFile(entries[name].Key, entries[name].Value);
            asset.name = Path.GetFileNameWithoutExtension(entries[name].Key);
            return asset as T;
        }
    }

    /// <summary>
    /// Empty here, unlike Unity's class, which has lookups such as GetAllAssetBundles and
    /// GetAllDependencies.
    /// </summary>
    public class AssetBundleManifest : Object
    {
    }

    public static class Caching
    {
        public static bool compressionEnabled = true;
    }

    /// <summary>
    /// CRC-32 as zlib computes it: polynomial 0xEDB88320 reflected, init and final xor 0xFFFFFFFF.
    /// </summary>
    internal static class Crc32
    {
        private static readonly uint[] table = MakeTable();

        private static uint[] MakeTable()
        {
            uint[] result = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                result[n] = c;
            }
            return result;
        }

        internal static uint Compute(byte[] data)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in data)
            {
                crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal WebDownload download;

        public byte[] data
        {
            get { return download.bytes; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public bool isDone
        {
            get { return download.isDone; }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly WebDownload download;

        internal UnityWebRequestAsyncOperation(WebDownload download)
        {
            this.download = download;
        }

        public override bool isDone
        {
            get { return download.isDone; }
        }
    }

    /// <summary>
    /// Nothing is fetched until SendWebRequest (or Send) is called.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        private readonly WebDownload download;
        private UnityWebRequestAsyncOperation operation;

        private UnityWebRequest(string uri)
        {
            download = new WebDownload(uri);
            downloadHandler = new DownloadHandler { download = download };
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public DownloadHandler downloadHandler { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the first operation and starts no new fetch, whereas Unity
            // throws InvalidOperationException because the request was already sent.
            if (operation == null)
            {
                operation = new UnityWebRequestAsyncOperation(download.Start());
            }
            return operation;
        }

        public AsyncOperation Send()
        {
            return SendWebRequest();
        }

        public bool isDone
        {
            get { return download.isDone; }
        }

        public string error
        {
            get { return download.error; }
        }

        /// <summary>
        /// True on a network failure or an HTTP status of 400 or more.
        /// </summary>
        public bool isError
        {
            get { return download.error != null; }
        }

        public float downloadProgress
        {
            get { return download.progress; }
        }

        public ulong downloadedBytes
        {
            get { return download.downloadedBytes; }
        }

        public void Dispose()
        {
            download.Abort();
        }
    }
}
