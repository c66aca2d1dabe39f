/*
 * Data-contract record that pairs a license header with a license status. The constructor creates
 * and initializes both, and ExtensionData keeps members unknown to this type across serialization.
 */
#pragma warning disable SYSLIB0014 // Type or member is obsolete
using System;
using System.Net.Http;
using System.Runtime.Serialization;

namespace ZooCommon
{
  [System.Runtime.Serialization.DataContract]
  public class ZooAdminStatus : System.Runtime.Serialization.IExtensibleDataObject
  {
    public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }

    [DataMember]
    public ZooLicenseHeader LicenseHeader { get; set; }

    [DataMember]
    public ZooLicenseStatus LicenseStatus { get; set; }

    public ZooAdminStatus()
    {
      LicenseHeader = new ZooLicenseHeader();
      LicenseStatus = new ZooLicenseStatus();
      Initialize();
    }

    public void Initialize()
    {
      LicenseHeader.Initialize();
      LicenseStatus.Initialize();
    }

    /// <summary>
    /// True only when the header is valid and then the status is valid; an exception from either
    /// check counts as invalid.
    /// </summary>
    public bool IsValid()
    {
      bool rc = false;
      try
      {
        rc = LicenseHeader.IsValid();
        if (rc) rc = LicenseStatus.IsValid();
      }
      catch { rc = false; }
      return rc;
    }
  }
}
