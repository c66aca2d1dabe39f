using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelteRa.Network;
using ValidationClient.UI.Models;
using ZooCommon;

namespace ValidationClient
{
  /// <summary>
  /// Who is looking for licenses: the address the license server knows the user by, the license
  /// key on hand, and the server to ask.
  /// </summary>
  public class LicenseDiscoveryUserParameters
  {
    public string Email { get; set; }
    public string LicenseKey { get; set; }
    public string Server { get; set; }
  }

  /// <summary>
  /// The license server's answer to a discovery: what it found for the user, as a status code.
  /// </summary>
  public class LicenseDiscoveryStatus
  {
    public bool Success { get; set; }
    public LicenseDiscoveryData Data { get; set; }
  }

  public class LicenseDiscoveryData
  {
    public int Status { get; set; }
    public bool UnassignedLicenseFound { get; set; }
    public List<string> ZooHosts { get; set; }
    public List<LicenseDiscoveryDevice> DiscoveredOnDevices { get; set; }
  }

  public class LicenseDiscoveryDevice
  {
    public string DeviceType { get; set; }
  }

  /// <summary>
  /// Asks the license server which licenses a user has. Each call gives null and the error text
  /// when it fails, and "TIMEOUT" when the request timed out.
  /// </summary>
  static class LicenseDiscovery
  {
    public static LicenseDiscoveryUserParameters GetUserParameters(LicenseUiModel model, out string error)
    {
      var data = new Dictionary<string, string> { { "email", model.Registration.EmailAddress } };
      var parameters = Post<LicenseDiscoveryUserParameters>(model.Server + "/license/discovery/user", data, out error);
      if (parameters != null)
      {
        parameters.LicenseKey = model.License.Data.ProductLicense;
        parameters.Server = model.Server;
      }
      return parameters;
    }

    public static LicenseDiscoveryStatus CreateLicenseDiscovery(LicenseDiscoveryUserParameters parameters, bool includePreviousKey, out string error)
    {
      var data = new Dictionary<string, string> { { "email", parameters.Email } };
      if (includePreviousKey)
        data.Add("license_key", parameters.LicenseKey);
      return Post<LicenseDiscoveryStatus>(parameters.Server + "/license/discovery", data, out error);
    }

    static T Post<T>(string url, Dictionary<string, string> data, out string error) where T : class
    {
      error = null;
      try
      {
        using (var client = Proxy.CreateHttpClient())
        {
          client.Timeout = TimeSpan.FromSeconds(10);
          client.DefaultRequestHeaders.Add("x-response-format", "application/json");
          var content = new StringContent(Http.DictionaryToHttpPost(data), Encoding.UTF8, "application/x-www-form-urlencoded");
          Util.Log("Posting to {0}", url);
          var (status, body) = Proxy.PostSynchronous(client, url, content);
          if ((int)status >= 200 && (int)status < 300)
            return JsonConvert.DeserializeObject<T>(body);
          error = $"{(int)status} {status}: {body}";
        }
      }
      catch (TaskCanceledException)
      {
        error = "TIMEOUT";
      }
      catch (Exception ex)
      {
        error = ex.Message;
      }
      return null;
    }
  }
}
