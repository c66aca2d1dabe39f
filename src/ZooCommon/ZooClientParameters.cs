using System;
using Rhino.PlugIns;

namespace ZooCommon
{
  /// <summary>
  /// The plug-in's own check of a license key and its validation code.
  /// </summary>
  public delegate ValidateResult VerifyLicenseKeyDelegate(string licenseKey, string validationCode,
    DateTime validationCodeInstallDate, bool verifyNetworkLicense, out LicenseData licenseData);

  /// <summary>
  /// What the plug-in that asks for validation hands in: its product, capabilities, license id and
  /// key check.
  /// </summary>
  public class ZooClientParameters
  {
    public string ProductTitle { get; set; }
    public Rhino.PlugIns.LicenseCapabilities Capabilities { get; set; }
    public Guid LicenseGuid { get; set; }
    public VerifyLicenseKeyDelegate KeyVerifier { get; set; }

    /// <summary>
    /// Asks the plug-in's key check; with none handed in, the key is refused.
    /// </summary>
    public ValidateResult VerifyLicenseKey(string licenseKey, string validationCode, DateTime validationCodeInstallDate,
      bool verifyNetworkLicense, out LicenseData licenseData)
    {
      if (KeyVerifier is null)
      {
        licenseData = new LicenseData { ErrorMessage = "No license key check was handed in by the plug-in." };
        return ValidateResult.ErrorShowMessage;
      }
      return KeyVerifier(licenseKey, validationCode, validationCodeInstallDate, verifyNetworkLicense, out licenseData);
    }
  }
}
