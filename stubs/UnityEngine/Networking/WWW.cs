// Stand-in for UnityEngine.WWW and WWWForm (Unity engine; Unity can't run here): real HTTP through
// System.Net.Http, asynchronous; a coroutine that yields a WWW waits until the response has arrived.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        /// <summary>The fields url-encoded, as Unity sends a form without files.</summary>
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));

        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
    }

    /// <summary>GET, or POST of a form; keepWaiting stays true until the response (or the failure) is in.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly Task<HttpTransport.Response> task;

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            HttpContent content = null;
            if (form != null)
            {
                content = new ByteArrayContent(form.data);
                content.Headers.TryAddWithoutValidation("Content-Type", form.headers["Content-Type"]);
            }
            task = HttpTransport.Send(form == null ? HttpMethod.Get : HttpMethod.Post, url, content, null, cancel.Token);
        }

        public string url { get; }

        public bool isDone => task.IsCompleted;

        public override bool keepWaiting => !isDone;

        /// <summary>Aborts a request still in flight.</summary>
        public void Dispose()
        {
            if (!isDone)
                cancel.Cancel();
        }
    }
}
