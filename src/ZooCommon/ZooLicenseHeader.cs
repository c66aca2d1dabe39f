/*
 * Serializable product header for a license: Initialize blanks the title, which IsValid then
 * rejects as blank.
 */
using System.Runtime.Serialization;

namespace ZooCommon
{
  [DataContract]
  public class ZooLicenseHeader
  {
    [DataMember]
    public string ProductTitle { get; set; }

    public void Initialize()
    {
      ProductTitle = string.Empty;
    }

    public bool IsValid()
    {
      return !string.IsNullOrWhiteSpace(ProductTitle);
    }
  }
}
