// Stand-in for the Unity engine's WWW (outside code): real HTTP, asynchronous. The request runs on a worker
// thread; a coroutine that yields the WWW resumes once it is done (while it runs, each frame waits up to one frame
// length for it, so a loopback answer arrives within a frame or two, as in a real player). A form is sent as a
// form-urlencoded POST; file:// URLs read the file. error is null on success, else Unity's kind of message (an
// HTTP error gives e.g. "404 Not Found"). This machine reaches no network: only loopback hosts are contacted, any
// other host fails with "Cannot resolve destination host".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : YieldInstruction
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly string m_Url;
        readonly Task m_Task;
        byte[] m_Bytes = new byte[0];
        string m_Error;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            m_Task = Task.Run(() => Fetch(url, postData, headers));
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public string url
        {
            get { return m_Url; }
        }

        public bool isDone
        {
            get { return m_Task.IsCompleted; }
        }

        public string error
        {
            get { return isDone ? m_Error : null; }
        }

        public byte[] bytes
        {
            get { return isDone ? m_Bytes : new byte[0]; }
        }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        internal override bool KeepWaiting()
        {
            if (!m_Task.IsCompleted)
            {
                m_Task.Wait(TimeSpan.FromSeconds(Time.FrameLength));
            }
            return !m_Task.IsCompleted;
        }

        async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                {
                    m_Error = "Malformed URL";
                    return;
                }
                if (uri.IsFile)
                {
                    m_Bytes = File.ReadAllBytes(uri.LocalPath);
                    return;
                }
                IPAddress address;
                bool loopback = uri.IsLoopback || (IPAddress.TryParse(uri.Host.Trim('[', ']'), out address) && IPAddress.IsLoopback(address));
                if (!loopback)
                {
                    m_Error = "Cannot resolve destination host";
                    return;
                }
                var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (request.Content == null || !request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value))
                        {
                            request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (FileNotFoundException e)
            {
                m_Error = "Couldn't open file " + e.FileName;
            }
            catch (Exception e)
            {
                m_Error = e is TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message;
            }
        }
    }
}
