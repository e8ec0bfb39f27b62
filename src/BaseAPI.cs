using System;
using System.Collections;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Base of the game server calls. A request runs on a background task while a coroutine on the
/// host GameObject waits for it, so OnSuccess (raw body) and OnError (message) arrive on the main
/// loop, and never once the host is destroyed.
/// With IsSaveCache the body is kept in SimpleCache for Expired seconds: a fresh entry answers
/// OnSuccess without asking the server, unless ForceRequest, in which case the cached body goes to
/// OnCacheRestore first and the server is asked anyway.
/// </summary>
public abstract class BaseAPI
{
    private static readonly HttpClient client = new HttpClient();

    public Action<string> OnSuccess;
    public Action<string> OnError;
    public Action<string> OnCacheRestore;

    protected bool IsSaveCache;
    protected int Expired = SimpleCache.DEFAULT_CACHE_TIME;
    protected bool ForceRequest;

    private readonly GameObject host;

    protected BaseAPI(GameObject host)
    {
        this.host = host;
    }

    protected void SendRequest(HttpClientBuilder builder)
    {
        string cacheKey = IsSaveCache ? GetCacheKey(builder) : null;
        if (IsSaveCache && host != null)
        {
            string cached = SimpleCache.Instance.ReadCache(cacheKey);
            if (cached != null)
            {
                if (!ForceRequest)
                {
                    OnSuccess?.Invoke(cached);
                    return;
                }
                OnCacheRestore?.Invoke(cached);
            }
        }

        var request = builder.Build();
        var task = Task.Run(() => Send(request));
        if (host == null)
        {
            return;
        }
        var runner = host.GetComponent<ApiRequestRunner>();
        if (runner == null)
        {
            runner = host.AddComponent<ApiRequestRunner>();
        }
        runner.StartCoroutine(WaitForResponse(task, cacheKey));
    }

    protected void ClearCache(HttpClientBuilder builder)
    {
        SimpleCache.Instance.ClearCache(GetCacheKey(builder));
    }

    /// <summary>
    /// A hex digest of the whole request. SimpleCache names each file after the Base64 of its key,
    /// and Base64 of a raw URL can contain '/', which Base64 of hex digits never does.
    /// </summary>
    private static string GetCacheKey(HttpClientBuilder builder)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(builder.GetRequestKey())));
    }

    private static async Task<Response> Send(HttpRequestMessage request)
    {
        try
        {
            using (request)
            using (var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    return new Response { IsSuccess = true, Text = body };
                }
                return new Response { IsSuccess = false, Text = "HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase + ": " + body };
            }
        }
        catch (Exception e)
        {
            return new Response { IsSuccess = false, Text = e.Message };
        }
    }

    private IEnumerator WaitForResponse(Task<Response> task, string cacheKey)
    {
        while (!task.IsCompleted)
        {
            yield return null;
        }
        if (host == null)
        {
            yield break;
        }

        var response = task.Result;
        if (response.IsSuccess)
        {
            if (IsSaveCache)
            {
                SimpleCache.Instance.SaveCache(cacheKey, response.Text, Expired);
            }
            OnSuccess?.Invoke(response.Text);
        }
        else
        {
            Debug.Log("Request failed: " + response.Text);
            OnError?.Invoke(response.Text);
        }
    }

    private class Response
    {
        public bool IsSuccess;
        public string Text;
    }
}

/// <summary>
/// Added to a request's host GameObject to run the coroutines that wait for its responses.
/// </summary>
public class ApiRequestRunner : MonoBehaviour
{
}
