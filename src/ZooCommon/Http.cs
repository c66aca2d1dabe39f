/*
 * Small HTTP helpers for parsing command-line style options, creating an HttpClient that uses the
 * system proxy, and encoding a dictionary as a form body. A final helper posts a license key and
 * validation code to an invalidation endpoint using the other two helpers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

#pragma warning disable SYSLIB0014

namespace ZooCommon
{
  static class Http
  {
    /// <summary>
    /// An argument with an equals sign is split at the first one into a lowercased key with slashes
    /// trimmed from its ends, plus the raw value. For example, "/Key=a=b" gives key "key" and value
    /// "a=b", and a later duplicate key overwrites the earlier one. Any other argument maps its
    /// lowercased text to itself, and Add throws if that argument repeats.
    /// </summary>
    public static Dictionary<string, string> GetOptions(List<string> args)
    {
      var options = new Dictionary<string, string>();
      for (int i = 0; i < args.Count; i++)
      {
        if (args[i].IndexOf("=", StringComparison.Ordinal) > -1)
        {
          char[] splitters = { '=' };
          var keyValArray = args[i].Split(splitters, 2);
          if (keyValArray.Length == 2)
            options[keyValArray[0].ToLowerInvariant().Trim('/')] = keyValArray[1];
        }
        else
        {
          options.Add(args[i].ToLowerInvariant(), args[i].ToLowerInvariant());
        }
      }
      return options;
    }

    internal static HttpClient GetProxyAwareHttpClient(int timeoutSeconds)
    {
      var client = new HttpClient(new HttpClientHandler
      {
        Proxy = WebRequest.GetSystemWebProxy()
      });
      if (timeoutSeconds > 0)
        client.Timeout = new TimeSpan(0, 0, timeoutSeconds);
      return client;
    }

    /// <summary>
    /// Converts a dictionary collection to post form parameters for http requests
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    internal static string DictionaryToHttpPost(Dictionary<string, string> data)
    {
      var builder = new StringBuilder();
      foreach (var key in data.Keys)
      {
        var val = data[key];
        if (!string.IsNullOrEmpty(val))
        {
          if (builder.Length > 0)
            builder.Append("&");
          builder.Append(key).Append("=").Append(Uri.EscapeDataString(val));
        }
      }
      return builder.ToString();
    }

    /// <summary>
    /// A blank key or code returns false without sending a request. Otherwise the result is true
    /// only for a success status, and exceptions from the post reach the caller.
    /// </summary>
    internal static async Task<bool> ReturnValidationAsync(string licenseKey, string validationCode)
    {
      bool rc = false;
      if (string.IsNullOrWhiteSpace(licenseKey))
        return false;
      if (string.IsNullOrWhiteSpace(validationCode))
        return false;
      var postUrl = "https://api.teltera.com/license/invalidate";
      using (var client = GetProxyAwareHttpClient(10))
      {
        client.Timeout = TimeSpan.FromSeconds(20);
        var data = new Dictionary<string, string>
        {
          {"CDKey", licenseKey},
          {"ValidationCode", validationCode},
        };
        var postString = DictionaryToHttpPost(data);
        var content = new StringContent(postString, Encoding.UTF8, "application/x-www-form-urlencoded");
        client.DefaultRequestHeaders.Add("x-response-format", "application/json");
        var response = await client.PostAsync(postUrl, content);
        rc = response.IsSuccessStatusCode;
      }
      return rc;
    }
  }
}
