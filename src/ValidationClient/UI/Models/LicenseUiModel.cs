using System;
using EtoUI.Model;
using ZooCommon;

namespace ValidationClient.UI.Models
{
  /// <summary>
  /// What the validation wizard's steps share: the license being validated, the plug-in's
  /// parameters, the registration, the server, and what the steps found and decided.
  /// </summary>
  public class LicenseUiModel
  {
    public ZooLicense License { get; set; } = new ZooLicense();
    public ZooClientParameters ZooClientParameters { get; set; } = new ZooClientParameters();
    public Registration Registration { get; set; } = new Registration();

    /// <summary>
    /// The license server's address, for validation and discovery.
    /// </summary>
    public string Server { get; set; } = "https://api.teltera.com";
    public string ValidationUrl => Server + "/license/validate";

    public bool CalledFromZoo { get; set; }
    public bool SkipRegistration { get; set; }
    public bool SkipLoginPrompt { get; set; }
    public Action CloudZooLogoutAction { get; set; }

    public string InitialErrorMessage { get; set; }
    public string ErrorMessage { get; set; }
    public LicenseUiModelResult Result { get; set; }
    public ValidationStatus ExitCode { get; set; }

    public bool ShowEulaAgreements { get; set; }
    public bool AgreesToEula { get; set; }
    public bool OfferCloudZooOnly { get; set; }
    public LicenseDiscoveryUserParameters UserParameters { get; set; }
    public LicenseDiscoveryStatus LicenseDiscoveryStatus { get; set; }
  }
}
