using System;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Describes one request to the game server: path, query parameters, body, content type and method.
/// The server's base URL is "base_url" in Resources/Config/server.json, unless the environment
/// variable GAME_SERVER_URL is set.
/// </summary>
public class HttpClientBuilder
{
    public const string ConfigPath = "Config/server";
    public const string BaseUrlEnvironmentVariable = "GAME_SERVER_URL";
    public const string DefaultContentType = "application/json";

    private string path = "";
    private readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
    private string body;
    private string contentType = DefaultContentType;
    private HttpMethod method = HttpMethod.Get;

    public HttpClientBuilder Path(string path)
    {
        this.path = path ?? "";
        return this;
    }

    /// <summary>
    /// Adds a query parameter; parameters keep the order they were added in.
    /// </summary>
    public HttpClientBuilder Param(string key, string value)
    {
        parameters.Add(new KeyValuePair<string, string>(key, value ?? ""));
        return this;
    }

    public HttpClientBuilder Body(string body)
    {
        this.body = body;
        return this;
    }

    public HttpClientBuilder ContentType(string contentType)
    {
        this.contentType = contentType;
        return this;
    }

    public HttpClientBuilder Method(HttpMethod method)
    {
        this.method = method;
        return this;
    }

    public static string GetBaseUrl()
    {
        string baseUrl = Environment.GetEnvironmentVariable(BaseUrlEnvironmentVariable);
        if (string.IsNullOrEmpty(baseUrl))
        {
            var config = Resources.Load<TextAsset>(ConfigPath);
            baseUrl = JSON.Parse(config.text)["base_url"];
        }
        return baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/";
    }

    /// <summary>
    /// Base URL + path + "?key=value&..." with keys and values escaped.
    /// </summary>
    public string GetUrl()
    {
        var url = new StringBuilder(GetBaseUrl());
        url.Append(path.TrimStart('/'));
        for (int i = 0; i < parameters.Count; i++)
        {
            url.Append(i == 0 ? '?' : '&');
            url.Append(Uri.EscapeDataString(parameters[i].Key));
            url.Append('=');
            url.Append(Uri.EscapeDataString(parameters[i].Value));
        }
        return url.ToString();
    }

    /// <summary>
    /// The whole request as one string (method, URL and body), used as its cache key.
    /// </summary>
    public string GetRequestKey()
    {
        return method.ToString().ToUpperInvariant() + " " + GetUrl() + "\n" + (body ?? "");
    }

    public System.Net.Http.HttpRequestMessage Build()
    {
        var request = new System.Net.Http.HttpRequestMessage(ToNetMethod(method), GetUrl());
        if (body != null)
        {
            request.Content = new System.Net.Http.StringContent(body, Encoding.UTF8, string.IsNullOrEmpty(contentType) ? DefaultContentType : contentType);
        }
        return request;
    }

    private static System.Net.Http.HttpMethod ToNetMethod(HttpMethod method)
    {
        switch (method)
        {
            case HttpMethod.Post:
                return System.Net.Http.HttpMethod.Post;
            case HttpMethod.Put:
                return System.Net.Http.HttpMethod.Put;
            default:
                return System.Net.Http.HttpMethod.Get;
        }
    }
}
