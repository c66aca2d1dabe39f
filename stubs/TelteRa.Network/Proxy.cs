// Stand-in for the maker's network library: HTTP clients that use the system proxy, and
// synchronous requests that throw the HttpRequestException itself.
using System;
using System.Net;
using System.Net.Http;

namespace TelteRa.Network
{
  public static class Proxy
  {
    public static HttpClient CreateHttpClient() => new HttpClient();

    public static (HttpStatusCode, string) GetSynchronous(HttpClient client, string url) =>
      Read(client.GetAsync(url).GetAwaiter().GetResult());

    public static (HttpStatusCode, string) PostSynchronous(HttpClient client, string url, HttpContent content) =>
      Read(client.PostAsync(url, content).GetAwaiter().GetResult());

    public static bool RequestIsProxied(string url)
    {
      var uri = new Uri(url);
      var proxy = HttpClient.DefaultProxy.GetProxy(uri);
      return proxy != null && proxy != uri;
    }

    static (HttpStatusCode, string) Read(HttpResponseMessage response)
    {
      using (response)
        return (response.StatusCode, response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
    }
  }
}
