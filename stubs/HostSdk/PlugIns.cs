// Stand-in for the host SDK's plug-in licensing types: the licence data a plug-in hands over, its
// capabilities and the result of its key check.
using System;

namespace Rhino.PlugIns
{
  [Flags]
  public enum LicenseCapabilities
  {
    CanBePurchased = 1,
    CanBeSpecified = 2,
    CanBeEvaluated = 4,
    EvaluationIsExpired = 8,
    SupportsStandalone = 16,
    SupportsZooPerUser = 32,
    SupportsZooPerCore = 64,
    ExceedsValidRange = 128,
  }

  public enum ValidateResult
  {
    Success,
    ErrorShowMessage,
    ErrorHideMessage,
    NotExpired,
  }

  public class LicenseData
  {
    public string LicenseTitle { get; set; }
    public Eto.Drawing.Icon ProductIcon { get; set; }
    public bool RequiresOnlineValidation { get; set; }
    public DateTime? DateToExpire { get; set; }
    public string ProductLicense { get; set; }
    public string ErrorMessage { get; set; }

    /// <summary>A key and a title are needed; past DateToExpire it is invalid unless expiry is ignored.</summary>
    public bool IsValid(bool ignoreExpiry)
    {
      if (string.IsNullOrWhiteSpace(ProductLicense) || string.IsNullOrWhiteSpace(LicenseTitle))
        return false;
      return ignoreExpiry || DateToExpire is null || DateToExpire.Value > DateTime.UtcNow;
    }
  }
}
