// Stand-in of the engine's web request (UnityEngine.Networking): real requests through HttpClient.
// The coroutine that yields SendWebRequest resumes once the answer, or the error, is in.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
        }

        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });
        readonly HttpRequestMessage request;

        /// <summary>Seconds; 0 waits as long as HttpClient does.</summary>
        public int timeout;
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(HttpRequestMessage request)
        {
            this.request = request;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(new HttpRequestMessage(HttpMethod.Get, uri));

        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(new HttpRequestMessage(HttpMethod.Post, uri) { Content = new FormUrlEncodedContent(formData.fields) });

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation(Send());

        async Task Send()
        {
            try
            {
                // HttpClient's own timeout is 100 seconds by default, so a timeout of 0 still
                // gives up after that, where Unity's 0 means no timeout at all.
                using var cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
                using var response = await client.SendAsync(request, cancel.Token);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                error = response.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }

        public void Dispose() => request.Dispose();
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : YieldInstruction
    {
        readonly Task task;

        internal UnityWebRequestAsyncOperation(Task task)
        {
            this.task = task;
        }

        // The frame waits for the answer, so that game time does not run on while a local
        // request is answered.
        internal override bool keepWaiting
        {
            get
            {
                task.Wait();
                return false;
            }
        }
    }
}
