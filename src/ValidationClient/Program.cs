using System;
using System.Collections.Generic;
using Eto.Forms;
using EtoUI.Model;
using Rhino.PlugIns;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.ViewModels;
using ValidationClient.Views;
using ZooCommon;

namespace ValidationClient
{
  static class Program
  {
    /// <summary>
    /// Shows the validation wizard, or license discovery, and exits with the model's ExitCode.
    /// </summary>
    [STAThread]
    static int Main(string[] args)
    {
      using (new Application(Eto.Platform.Detect))
      {
        var dialog = CreateWizard(Http.GetOptions(new List<string>(args)), out var model);
        dialog.ShowModal();
        return (int)model.ExitCode;
      }
    }

    /// <summary>
    /// Options: key=, product=, server= (the license server, for validation and discovery) and
    /// /discover. The license is built from them as the plug-in would hand it in.
    /// </summary>
    internal static ValidationDialog CreateWizard(Dictionary<string, string> options, out LicenseUiModel model)
    {
      options.TryGetValue("key", out var key);
      options.TryGetValue("product", out var product);
      var parameters = new ZooClientParameters { ProductTitle = product };
      model = new LicenseUiModel { ZooClientParameters = parameters, Registration = new Registration(true) };
      if (options.TryGetValue("server", out var server))
        model.Server = server;
      var licenseData = new LicenseData { LicenseTitle = product, ProductLicense = key, RequiresOnlineValidation = true };
      model.License.CopyPluginLicenseData(licenseData, parameters);

      var dialog = new ValidationDialog();
      dialog.Push(options.ContainsKey("/discover") ? new BeginLicenseDiscovery(model) : new Welcome(model));
      return dialog;
    }
  }
}
