// Stand-in for Unity's WWWForm and UnityWebRequest: real HTTP through HttpClient; the answer is handed to
// the game on the main thread in a later frame.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    public partial class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
    }
}

namespace UnityEngine.Networking
{
    public partial class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation { }

    public partial class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }
        /// <summary>
        /// Every request here gives up after ten seconds and fails as a connection error, whereas
        /// Unity's UnityWebRequest waits without limit unless its timeout is set.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly string url;
        readonly WWWForm form;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }

        UnityWebRequest(string url, WWWForm form) { this.url = url; this.form = form; }
        public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest(url, form);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            client.PostAsync(url, new FormUrlEncodedContent(form?.fields ?? new List<KeyValuePair<string, string>>())).ContinueWith(t =>
            {
                Result r; string text = "", err = null; long code = 0;
                if (t.IsFaulted || t.IsCanceled) { r = Result.ConnectionError; err = t.Exception?.GetBaseException().Message ?? "timeout"; }
                else
                {
                    code = (long)t.Result.StatusCode;
                    text = t.Result.Content.ReadAsStringAsync().Result;
                    r = t.Result.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    if (r != Result.Success) err = "HTTP/1.1 " + code;
                }
                Engine.Post(() => { result = r; error = err; downloadHandler.text = text; op.isDone = true; });
            });
            return op;
        }

        public void Dispose() { }
    }
}
