/*
 * Holds one license's details on the client, from key, capabilities and expiry to the validation
 * code and cluster serial numbers; IsLicenseExpired compares DateToExpire with the UTC clock.
 */
using System;
using System.Collections.Generic;

namespace ZooCommon
{
  public class ZooLicenseData
  {
    public string LicenseTitle { get; set; }
    public Eto.Drawing.Icon ProductIcon { get; set; }
    public bool RequiresOnlineValidation { get; set; }
    public LicenseCapabilities Capabilities { get; set; }
    public DateTime? DateToExpire { get; set; }
    public string ProductLicense { get; set; }
    /// <summary>
    /// Starts at MinValue, so a license marked RequiresOnlineValidation counts as past its deadline
    /// until a date is set.
    /// </summary>
    public DateTime OnlineValidationRequiredBefore { get; set; } = DateTime.MinValue;
    public string RegisteredEmail { get; set; }
    public string ValidationCode { get; set; }
    public DateTime ValidationCodeInstallDate { get; set; }
    public List<string> ClusterSerialNumbers { get; } = new List<string>();
    public DateTime DateAdded { get; set; }

    /// <summary>
    /// A license with no expiry date never expires.
    /// </summary>
    public bool IsLicenseExpired()
    {
      return DateToExpire.HasValue && DateToExpire.Value < DateTime.UtcNow;
    }
  }
}
