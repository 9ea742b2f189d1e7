/*
 * HTTP requests of the login and service screens. StartRequestGet sends a GET; OnUpdate (called
 * every frame by the current game state) checks the requests and, on the main thread, calls the
 * response handler with the body, or with an empty string when the request failed or took longer
 * than its timeout (ms). A failed request calls its error handler instead when one was given.
 * Reset drops every request still waiting.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenteDex
{
    public class HttpAccessor : Singleton<HttpAccessor>
    {
        public delegate void ResponseDelegate(string response);
        public delegate void ErrorDelegate(string error);

        private class Request
        {
            public WWW www;
            public ResponseDelegate onResponse;
            public ErrorDelegate onError;
            public float timeLeft;
        }

        private List<Request> mRequests = new List<Request>();

        public void StartRequestGet(string url, ResponseDelegate onResponse, int timeoutMs, ErrorDelegate onError)
        {
            Request request = new Request();
            request.www = new WWW(url);
            request.onResponse = onResponse;
            request.onError = onError;
            request.timeLeft = timeoutMs > 0 ? timeoutMs / 1000.0f : float.MaxValue;
            mRequests.Add(request);
        }

        public void OnUpdate(float deltaTime)
        {
            if (mRequests.Count == 0)
                return;

            Request[] requests = mRequests.ToArray();
            for (int i = 0; i < requests.Length; ++i)
            {
                Request request = requests[i];
                request.timeLeft -= deltaTime;

                string error = null;
                string text = null;
                if (request.www.isDone)
                {
                    error = request.www.error;
                    if (string.IsNullOrEmpty(error))
                        text = request.www.text;
                }
                else if (request.timeLeft <= 0.0f)
                {
                    error = "timeout";
                }
                else
                {
                    continue;
                }

                mRequests.Remove(request);
                request.www.Dispose();

                if (text != null)
                {
                    if (request.onResponse != null)
                        request.onResponse(text);
                }
                else
                {
                    Debug.LogWarning("HttpAccessor: " + request.www.url + " " + error);
                    if (request.onError != null)
                        request.onError(error);
                    else if (request.onResponse != null)
                        request.onResponse(string.Empty);
                }
            }
        }

        public void Reset()
        {
            for (int i = 0; i < mRequests.Count; ++i)
                mRequests[i].www.Dispose();
            mRequests.Clear();
        }
    }
}
