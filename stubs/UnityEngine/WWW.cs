// Stand-in for UnityEngine's WWW and WWWForm (Unity 4 API): real HTTP through HttpClient, through HTTP_PROXY when set.
using System;
using System.Collections;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW
    {
        readonly Task task;
        byte[] body = new byte[0];
        string failure;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            task = Send(url, postData, headers);
        }

        public string error { get { Wait(); return failure; } }
        public string text { get { Wait(); return Encoding.UTF8.GetString(body); } }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        // Blocks until the request has finished (at most 30 s), so runs are deterministic.
        internal void Wait()
        {
            if (!task.Wait(TimeSpan.FromSeconds(30)) && failure == null) failure = "Request timeout";
        }

        async Task Send(string address, byte[] postData, Hashtable headers)
        {
            try
            {
                string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
                var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy) };
                if (handler.UseProxy) handler.Proxy = new WebProxy(proxy);
                using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (DictionaryEntry h in headers)
                    {
                        string key = h.Key.ToString(), value = Convert.ToString(h.Value);
                        if (request.Content != null && key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            request.Content.Headers.Remove(key);
                            request.Content.Headers.TryAddWithoutValidation(key, value);
                        }
                        else request.Headers.TryAddWithoutValidation(key, value);
                    }
                using HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                failure = e.GetBaseException().Message;
            }
        }
    }

    /// <summary>
    /// This WWWForm only carries the Content-Type header and has no AddField or data, which Unity's
    /// WWWForm uses to build the request body.
    /// </summary>
    public sealed class WWWForm
    {
        public WWWForm() { headers["Content-Type"] = "application/x-www-form-urlencoded"; }

        public Hashtable headers { get; } = new Hashtable();
    }
}
