/*
 * Serializable license id; Initialize sets Guid.Empty, which IsValid rejects until a real id is
 * set.
 */
using System;
using System.Runtime.Serialization;

namespace ZooCommon
{
  [DataContract]
  public class ZooLicenseStatus
  {
    [DataMember]
    public Guid LicenseId { get; set; }

    public void Initialize()
    {
      LicenseId = Guid.Empty;
    }

    public bool IsValid()
    {
      return LicenseId != Guid.Empty;
    }
  }
}
