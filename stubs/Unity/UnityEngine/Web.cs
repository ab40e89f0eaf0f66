// Stands in for the engine's web requests: WWW and UnityEngine.Networking.UnityWebRequest with its
// handlers. Each request runs at once on a background task over real HTTP (HttpClient) or, for
// WWW, file:// URLs read from disk. The simulated clock stands still while a request is on its
// way: asking whether it is done waits for the answer (10 s at most), so a coroutine waiting on it
// resumes on the next frame, however fast the frames run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        readonly Task m_task;
        byte[] m_bytes;
        string m_error;

        public WWW(string url)
        {
            this.url = url;
            m_task = Task.Run(() => __Fetch(url));
        }

        public string url { get; private set; }
        public bool isDone { get { return m_task.Wait(11000); } }
        public override bool keepWaiting { get { return !isDone; } }

        // Null on success; the reason when the file is missing, the host cannot be reached or
        // the server answers with an error status.
        public string error { get { return isDone ? m_error : null; } }
        public byte[] bytes { get { return isDone && m_bytes != null ? m_bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        // A new texture of the downloaded image on each call; when the bytes are not an image it
        // stays the blank 8x8 texture it was made as.
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(8, 8);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public void Dispose()
        {
            m_cancel.Cancel();
        }

        async Task __Fetch(string address)
        {
            try
            {
                if (address.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    // "file:///" + an absolute path gives "file:////tmp/a.jpg": any run of slashes
                    // after the scheme leads to the same absolute path.
                    string path = "/" + address.Substring(5).TrimStart('/');
                    if (!File.Exists(path))
                    {
                        m_error = "Couldn't open file " + path;
                        return;
                    }
                    m_bytes = await File.ReadAllBytesAsync(path, m_cancel.Token);
                    return;
                }
                using (HttpResponseMessage response = await Networking.UnityWebRequest.s_client.GetAsync(address, m_cancel.Token))
                {
                    m_bytes = await response.Content.ReadAsByteArrayAsync(m_cancel.Token);
                    if ((int)response.StatusCode >= 400)
                    {
                        m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_error = e is OperationCanceledException ? "Request timeout" : e.Message;
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }
        public override bool isDone { get { return webRequest.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        internal static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
        readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        Task m_task;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        // The host could not be reached or did not answer in time.
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public long responseCode { get; private set; }
        public bool isDone { get { return m_task != null && m_task.Wait(11000); } }

        // Content-Type goes on the body, the others on the request.
        public void SetRequestHeader(string name, string value)
        {
            m_headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_task == null)
            {
                m_task = Task.Run(__Send);
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        public UnityWebRequestAsyncOperation Send()
        {
            return SendWebRequest();
        }

        public void Dispose()
        {
            m_cancel.Cancel();
        }

        async Task __Send()
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    string contentType = null;
                    if (uploadHandler != null)
                    {
                        request.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                        contentType = uploadHandler.contentType;
                    }
                    foreach (KeyValuePair<string, string> header in m_headers)
                    {
                        if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            contentType = header.Value;
                        }
                        else
                        {
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    if (request.Content != null && contentType != null)
                    {
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                    }
                    using (HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync(m_cancel.Token);
                        responseCode = (long)response.StatusCode;
                        if (downloadHandler != null)
                        {
                            downloadHandler.m_data = body;
                        }
                        if (responseCode >= 400)
                        {
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                isNetworkError = true;
                error = "Request timeout";
            }
            catch (Exception)
            {
                isNetworkError = true;
                error = "Cannot connect to destination host";
            }
        }
    }

    public class DownloadHandler
    {
        internal byte[] m_data;

        // Null until a reply has arrived.
        public byte[] data { get { return m_data; } }
        public string text { get { return m_data == null ? null : Encoding.UTF8.GetString(m_data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler
    {
        internal byte[] m_data;

        public byte[] data { get { return m_data; } }
        public string contentType { get; set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_data = data;
        }
    }
}
