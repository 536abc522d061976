// Stand-in for Unity's WWW (UnityEngine): asks only this machine, through the local files or loopback addresses that GAME_WWW_MAP maps URLs to.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>
        /// Unlike Unity's WWW, which follows redirects, this client does not, so a 3xx answer ends
        /// with its status code and reason as the error and empty text.
        /// </summary>
        private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false });

        private volatile bool m_IsDone;
        private string m_Text = "";
        private string m_Error;

        public WWW(string url)
        {
            string local;
            string error;
            // Unlike Unity, where a failed request fails later, an unmapped or refused URL
            // finishes in this constructor, so isDone is already true when it returns.
            if (!Resolve(url, out local, out error))
            {
                Finish("", error);
                return;
            }
            Task.Run(() => Fetch(local));
        }

        public bool isDone => m_IsDone;

        public string text => m_IsDone ? m_Text : "";

        // Null when the request succeeded.
        public string error => m_IsDone ? m_Error : null;

        public override bool keepWaiting => !m_IsDone;

        // Nothing native to release here: a running fetch ends on its own.
        public void Dispose()
        {
        }

        private async Task Fetch(string local)
        {
            try
            {
                if (IsHttp(local))
                {
                    using (var response = await s_Client.GetAsync(local).ConfigureAwait(false))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            Finish("", (int)response.StatusCode + " " + response.ReasonPhrase);
                            return;
                        }
                        var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        Finish(Encoding.UTF8.GetString(bytes), null);
                    }
                }
                else
                {
                    Finish(await File.ReadAllTextAsync(local, Encoding.UTF8).ConfigureAwait(false), null);
                }
            }
            catch (Exception e)
            {
                Finish("", e.Message);
            }
        }

        private void Finish(string text, string error)
        {
            m_Text = text;
            m_Error = error;
            m_IsDone = true;
        }

        // GAME_WWW_MAP is "prefix=target;..." (a prefix ends at its first '='); the longest matching prefix decides. A file
        // target is read as it is; an http target, which must be a loopback address, gets the rest of the URL appended.
        private static bool Resolve(string url, out string local, out string error)
        {
            local = null;
            error = null;
            var bestLength = -1;
            var map = Environment.GetEnvironmentVariable("GAME_WWW_MAP") ?? "";
            foreach (var entry in map.Split(';'))
            {
                var separator = entry.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }
                var prefix = entry.Substring(0, separator).Trim();
                var target = entry.Substring(separator + 1).Trim();
                if (prefix.Length > bestLength && target.Length > 0 && url.StartsWith(prefix, StringComparison.Ordinal))
                {
                    bestLength = prefix.Length;
                    local = IsHttp(target) ? target + url.Substring(prefix.Length) : target;
                }
            }
            if (local == null)
            {
                error = "Cannot resolve destination host: no local mapping in GAME_WWW_MAP for " + url;
                return false;
            }
            if (IsHttp(local))
            {
                Uri uri;
                if (!Uri.TryCreate(local, UriKind.Absolute, out uri) || uri.Scheme != Uri.UriSchemeHttp
                    || !(uri.Host == "localhost" || (IPAddress.TryParse(uri.Host, out var address) && IPAddress.IsLoopback(address))))
                {
                    error = "Refused: only http://127.0.0.1 or localhost may be asked, not " + local;
                    local = null;
                    return false;
                }
            }
            return true;
        }

        private static bool IsHttp(string target)
        {
            return target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }
    }
}
