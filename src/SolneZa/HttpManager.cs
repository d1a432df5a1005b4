using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LitJson;
using TsiU;
using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// The client of the login/lobby service. Each request is a POST of a message object as JSON to
    /// "url/cmd", carrying the session token once login gave one. Requests go out one at a time in
    /// the order made; the answer is read into the response type and handed to the callback from
    /// Update, on the engine loop. A 2xx answer gives HttpErrorCode.None, a refusal its HTTP status
    /// (with the body kept as LastErrorMessage), and a request that times out or cannot reach the
    /// service is sent once more before it ends as Timeout.
    /// </summary>
    public class HttpManager : MonoBehaviour
    {
        private class Result
        {
            public int Status;
            public string Body;
            public bool Failed;
        }

        private static readonly HttpClient s_Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private IHttpManagerImpl m_Impl;
        private readonly LinkedList<HttpRequest> m_Queue = new LinkedList<HttpRequest>();
        private HttpRequest m_Current;
        private Task<Result> m_Task;
        private string m_Token = string.Empty;

        public static HttpManager instance
        {
            get { return TSingleton<HttpManager>.instance; }
        }

        public string LastErrorMessage { get; private set; }

        public void SetImpl(IHttpManagerImpl impl)
        {
            m_Impl = impl;
        }

        /// <summary>
        /// Queues a request whose answer is read into T. A timeout of 0 or less takes the
        /// configured default. An equal request still waiting in the queue gets the callback
        /// instead of a second request.
        /// </summary>
        public void RequestPost<T>(string url, string cmd, object req, Action<HttpErrorCode, object> callback, float timeout = 0f)
        {
            Enqueue(url, cmd, req, typeof(T), callback, timeout);
        }

        /// <summary>
        /// Queues a request whose answer nobody waits for (event logs).
        /// </summary>
        public void RequestPost(string url, string cmd, object req)
        {
            Enqueue(url, cmd, req, null, null, 0f);
        }

        /// <summary>
        /// The session token sent with every later request; the service keeps its lifetime (ttl)
        /// and answers 401 once it has run out.
        /// </summary>
        public void UpdateTokenInfo(string token, uint ttl)
        {
            m_Token = token ?? string.Empty;
        }

        public string GetToken()
        {
            return m_Token;
        }

        /// <summary>
        /// Drops the token and every request, the one under way too (its answer is ignored).
        /// </summary>
        public void Clear()
        {
            m_Queue.Clear();
            m_Current = null;
            m_Task = null;
            m_Token = string.Empty;
            LastErrorMessage = string.Empty;
        }

        private void Enqueue(string url, string cmd, object req, Type responseType, Action<HttpErrorCode, object> callback, float timeout)
        {
            HttpRequest request = new HttpRequest();
            request.Url = url;
            request.Cmd = cmd;
            request.Request = req;
            request.ResponseType = responseType;
            request.Timeout = timeout > 0f ? timeout : COW.GameConfig.HTTP_ServerTimeOutInSecs;
            foreach (HttpRequest queued in m_Queue)
            {
                if (queued.IsSameRequest(request))
                {
                    if (callback != null)
                    {
                        queued.Callbacks.Add(callback);
                    }
                    return;
                }
            }
            if (callback != null)
            {
                request.Callbacks.Add(callback);
            }
            m_Queue.AddLast(request);
        }

        private void Update()
        {
            if (m_Current == null)
            {
                if (m_Queue.Count == 0)
                {
                    return;
                }
                m_Current = m_Queue.First.Value;
                m_Queue.RemoveFirst();
                if (m_Impl != null)
                {
                    m_Impl.OnStartRequest(m_Current);
                }
                m_Task = Send(m_Current, m_Token);
            }
            // The frame waits for the answer up to its own length: while a request is under way
            // the game runs on the clock the service answers on.
            if (!m_Task.Wait(TimeSpan.FromSeconds(Time.unscaledDeltaTime)))
            {
                return;
            }
            HttpRequest request = m_Current;
            Result result = m_Task.Result;
            m_Current = null;
            m_Task = null;
            if (result.Failed && !request.HasRetried())
            {
                request.RetryCount++;
                m_Queue.AddFirst(request);
                return;
            }
            Finish(request, result);
        }

        private void Finish(HttpRequest request, Result result)
        {
            HttpErrorCode code;
            object response = null;
            if (result.Failed)
            {
                code = HttpErrorCode.Timeout;
                LastErrorMessage = result.Body;
            }
            else if (result.Status >= 200 && result.Status < 300)
            {
                code = HttpErrorCode.None;
                if (request.ResponseType != null)
                {
                    try
                    {
                        response = string.IsNullOrEmpty(result.Body)
                            ? Activator.CreateInstance(request.ResponseType)
                            : JsonMapper.ToObject(result.Body, request.ResponseType);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("bad answer to " + request.Cmd + ": " + e.Message);
                        code = HttpErrorCode.InternalServerError;
                        LastErrorMessage = e.Message;
                    }
                }
            }
            else
            {
                code = (HttpErrorCode)result.Status;
                LastErrorMessage = result.Body == null ? string.Empty : result.Body.Trim();
            }

            if (m_Impl != null)
            {
                m_Impl.OnInvokeHTTPResult(request.Url, request.Cmd, code, code == HttpErrorCode.None ? string.Empty : LastErrorMessage);
                if (code == HttpErrorCode.Unauthorized)
                {
                    m_Impl.OnUnauthorized();
                }
                if (result.Failed)
                {
                    m_Impl.OnRetryFailed(request);
                }
                m_Impl.OnEndRequest(m_Queue.Count > 0 ? m_Queue.First.Value : null);
            }
            foreach (Action<HttpErrorCode, object> callback in request.Callbacks)
            {
                callback(code, response);
            }
        }

        private static async Task<Result> Send(HttpRequest request, string token)
        {
            Result result = new Result();
            string url = request.Url ?? string.Empty;
            if (!url.Contains("://"))
            {
                url = "http://" + url;
            }
            string json = request.Request == null ? "{}" : JsonMapper.ToJson(request.Request);
            using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(request.Timeout)))
            using (HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, url.TrimEnd('/') + "/" + request.Cmd))
            {
                message.Content = new StringContent(json, Encoding.UTF8, "application/json");
                if (!string.IsNullOrEmpty(token))
                {
                    message.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token);
                }
                try
                {
                    using (HttpResponseMessage response = await s_Client.SendAsync(message, cts.Token).ConfigureAwait(false))
                    {
                        result.Status = (int)response.StatusCode;
                        result.Body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    result.Failed = true;
                    result.Body = e is OperationCanceledException ? "timeout" : e.Message;
                }
            }
            return result;
        }
    }
}
