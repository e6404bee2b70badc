// Stand-in for the Unity engine: WWW (real HTTP through HttpClient on a worker thread, with the Player's hosts table) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        volatile float received;
        byte[] data = new byte[0];
        string failure;

        public WWW(string url)
        {
            Begin(url, null);
        }

        public WWW(string url, WWWForm form)
        {
            Begin(url, form == null ? null : new FormUrlEncodedContent(form.fields));
        }

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            get { return done ? 1f : received; }
        }

        public string error
        {
            get { return done ? failure : null; }
        }

        public byte[] bytes
        {
            get { return done ? data : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }

        // A host in Player.Hosts goes over plain http to its mapped address; offline fails at once.
        void Begin(string url, HttpContent content)
        {
            if (Player.Offline)
            {
                Finish("Cannot resolve destination host");
                return;
            }
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                Finish("<url> malformed");
                return;
            }
            if (Player.Hosts.TryGetValue(uri.Host, out string mapped))
                url = "http://" + mapped + uri.PathAndQuery;
            Interlocked.Increment(ref Player.downloads);
            Task.Run(async () =>
            {
                await Fetch(url, content);
                Interlocked.Decrement(ref Player.downloads);
            });
        }

        async Task Fetch(string url, HttpContent content)
        {
            string err = null;
            try
            {
                using (var request = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = content })
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    long length = response.Content.Headers.ContentLength ?? 0;
                    var buffer = new MemoryStream();
                    var chunk = new byte[16384];
                    using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                    {
                        for (int n; (n = await stream.ReadAsync(chunk, 0, chunk.Length, cancel.Token)) > 0;)
                        {
                            buffer.Write(chunk, 0, n);
                            if (length > 0)
                                received = Math.Min(1f, (float)buffer.Length / length);
                        }
                    }
                    data = buffer.ToArray();
                    if (!response.IsSuccessStatusCode)
                        err = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                err = cancel.IsCancellationRequested ? "aborted" : "Request timeout";
            }
            catch (HttpRequestException e)
            {
                err = e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            Finish(err);
        }

        void Finish(string err)
        {
            failure = err;
            done = true;
        }
    }
}
