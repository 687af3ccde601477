// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient. A request starts at
// construction; isDone turns true when the answer (or the error) is in. Posted data goes as a
// url-encoded form, Unity's default content type.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public byte[] data { get { return new FormUrlEncodedContent(fields).ReadAsByteArrayAsync().Result; } }
    }

    public class WWW
    {
        static readonly HttpClient sClient = new HttpClient();
        readonly Task mTask;
        public string text { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return mTask.IsCompleted; } }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) request.Content = new ByteArrayContent(postData) { Headers = { { "Content-Type", "application/x-www-form-urlencoded" } } };
            // A Content-Type among these headers is dropped, as request headers refuse content
            // headers; Unity's WWW sends it.
            if (headers != null) foreach (var h in headers) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            mTask = Send(request);
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                var response = await sClient.SendAsync(request).ConfigureAwait(false);
                text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (System.Exception e) { error = e.Message; }
        }
    }
}
