using System;

namespace ZooCommon
{
  public class ZooLicense
  {
    public ZooLicenseHeader Header { get; set; } = new ZooLicenseHeader();
    public ZooLicenseData Data { get; set; } = new ZooLicenseData();
    public LicenseNodeType NodeType { get; set; }

    public string Product => Header.ProductTitle;

    /// <summary>
    /// True when the license needs online validation and its deadline has passed at the given time.
    /// </summary>
    public bool IsLicenseValidationGracePeriodExpired(DateTime now)
    {
      return Data.RequiresOnlineValidation && now > Data.OnlineValidationRequiredBefore;
    }
  }
}
