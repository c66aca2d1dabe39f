/*
 * Moves license data from the Rhino.PlugIns license types into a ZooLicense. CopyPluginLicenseData
 * copies the title, icon, expiry and key fields, translates the capability flags through
 * ConvertToZooLicenseCapabilities, and sets a default validation deadline when none exists.
 */
#pragma warning disable SYSLIB0014
using System;
using Rhino.PlugIns;
using Rhino.Runtime;

namespace ZooCommon
{
  static class ExtensionMethods
  {
    /// <summary>
    /// Builds the Zoo flag set one flag at a time from the seven named plug-in flags, so other bits
    /// are dropped. For example, CanBePurchased plus SupportsStandalone yields the same two Zoo
    /// flags.
    /// </summary>
    internal static LicenseCapabilities ConvertToZooLicenseCapabilities(Rhino.PlugIns.LicenseCapabilities filter)
    {
      LicenseCapabilities rc = LicenseCapabilities.NoCapabilities;

      //rhino v5 original
      if ((filter & Rhino.PlugIns.LicenseCapabilities.CanBePurchased) == Rhino.PlugIns.LicenseCapabilities.CanBePurchased)
        rc |= LicenseCapabilities.CanBePurchased;
      if ((filter & Rhino.PlugIns.LicenseCapabilities.CanBeSpecified) == Rhino.PlugIns.LicenseCapabilities.CanBeSpecified)
        rc |= LicenseCapabilities.CanBeSpecified;
      if ((filter & Rhino.PlugIns.LicenseCapabilities.CanBeEvaluated) == Rhino.PlugIns.LicenseCapabilities.CanBeEvaluated)
        rc |= LicenseCapabilities.CanBeEvaluated;
      if ((filter & Rhino.PlugIns.LicenseCapabilities.EvaluationIsExpired) == Rhino.PlugIns.LicenseCapabilities.EvaluationIsExpired)
        rc |= LicenseCapabilities.EvaluationIsExpired;

      //ZOO additions
      if ((filter & Rhino.PlugIns.LicenseCapabilities.SupportsStandalone) == Rhino.PlugIns.LicenseCapabilities.SupportsStandalone)
        rc |= LicenseCapabilities.SupportsStandalone;
      if ((filter & Rhino.PlugIns.LicenseCapabilities.SupportsZooPerUser) == Rhino.PlugIns.LicenseCapabilities.SupportsZooPerUser)
        rc |= LicenseCapabilities.SupportsZooPerUser;
      if ((filter & Rhino.PlugIns.LicenseCapabilities.SupportsZooPerCore) == Rhino.PlugIns.LicenseCapabilities.SupportsZooPerCore)
        rc |= LicenseCapabilities.SupportsZooPerCore;

      // This check runs after the mapping and compares the raw value, so any value at or above
      // ExceedsValidRange throws even if its known bits were mapped.
      if (filter >= Rhino.PlugIns.LicenseCapabilities.ExceedsValidRange)
        throw new ArgumentException("Unexpected license capability");

      return rc;
    }


    public static void CopyPluginLicenseData(this ZooLicense license, LicenseData licenseData, ZooClientParameters parameters)
    {
      // Nothing is copied when the data is null or fails IsValid(true); the product title comes
      // from the parameters, not from the plug-in data.
      if (licenseData is null || !licenseData.IsValid(true))
        return;
      license.Header.ProductTitle = parameters.ProductTitle;
      license.Data.LicenseTitle = licenseData.LicenseTitle;
      license.Data.ProductIcon = licenseData.ProductIcon;
      license.Data.RequiresOnlineValidation = licenseData.RequiresOnlineValidation;
      license.Data.Capabilities = ConvertToZooLicenseCapabilities(parameters.Capabilities);
      license.Data.DateToExpire = licenseData.DateToExpire;
      license.Data.ProductLicense = licenseData.ProductLicense;
      // An unset deadline (DateTime.MinValue) becomes six days after the current NTP time; an
      // existing deadline is kept.
      if (license.Data.OnlineValidationRequiredBefore == DateTime.MinValue)
        license.Data.OnlineValidationRequiredBefore = Time.NtpDateTimeNow().AddDays(6);
    }
  }
}
