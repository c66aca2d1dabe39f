/*
 * Checks the shared helpers: option parsing, post encoding, blank input to ReturnValidationAsync,
 * and network time with no time server answering. It also checks how plug-in licence data is
 * copied into a zoo licence, the capability conversion between the host's flags and the zoo's
 * flags, and the validity rule of an admin status. The parameters with two capability flags are
 * shared by the copy tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Rhino.PlugIns;
using Xunit;
using ZooCommon;
using HostCapabilities = Rhino.PlugIns.LicenseCapabilities;
using LicenseCapabilities = ZooCommon.LicenseCapabilities;

namespace ValidationClient.Tests
{
  public class ZooCommonTests
  {
    [Fact]
    public void OptionsTakeKeyValuePairsAndFlags()
    {
      // Names are lowercased and a leading slash is dropped from name=value pairs. The later
      // key=XYZ replaces /Key=AbC=1. A flag without = keeps its slash and is stored as its own
      // lowercased value, which gives three entries.
      var options = Http.GetOptions(new List<string> { "/Key=AbC=1", "product=Demo Product", "key=XYZ", "/Discover" });
      Assert.Equal("XYZ", options["key"]);
      Assert.Equal("Demo Product", options["product"]);
      Assert.Equal("/discover", options["/discover"]);
      Assert.Equal(3, options.Count);
      // Two flags that differ only in case collide once lowercased and throw ArgumentException.
      Assert.Throws<ArgumentException>(() => Http.GetOptions(new List<string> { "/discover", "/DISCOVER" }));
    }

    [Fact]
    public void PostDataEscapesValuesAndLeavesOutEmptyOnes()
    {
      var data = new Dictionary<string, string> { { "a", "x y&z" }, { "b", "" }, { "c", null }, { "d", "1" } };
      // Traced: "x y&z" is escaped to x%20y%26z. The empty b and the null c are dropped. The rest
      // is joined with &.
      Assert.Equal("a=x%20y%26z&d=1", Http.DictionaryToHttpPost(data));
    }

    [Theory]
    [InlineData("", "code")]
    [InlineData("ABC-123", " ")]
    public async Task ReturningAValidationWithBlankInputAnswersFalse(string key, string code)
    {
      // An empty key or a code of only spaces answers false.
      Assert.False(await Http.ReturnValidationAsync(key, code));
    }

    [Fact]
    public void WithNoTimeServerAnsweringInternetTimeIsLocalUtcAndIsNotAskedAgain()
    {
      // The first call must land within five seconds of local UTC.
      Assert.InRange(Time.NtpDateTimeNow() - DateTime.UtcNow, TimeSpan.FromSeconds(-5), TimeSpan.FromSeconds(5));
      var watch = Stopwatch.StartNew();
      Assert.InRange(Time.NtpDateTimeNow() - DateTime.UtcNow, TimeSpan.FromSeconds(-5), TimeSpan.FromSeconds(5));
      // The second call also finishing within a second shows that no time server is waited on
      // again.
      Assert.True(watch.ElapsedMilliseconds < 1000);
    }

    static readonly ZooClientParameters parameters = new ZooClientParameters
    {
      ProductTitle = "Demo Product",
      Capabilities = HostCapabilities.CanBePurchased | HostCapabilities.SupportsZooPerUser
    };

    [Fact]
    public void APluginsLicenseDataIsCopiedIntoTheZooLicense()
    {
      var license = new ZooLicense();
      var expires = DateTime.UtcNow.AddDays(30);
      license.CopyPluginLicenseData(new LicenseData
      {
        LicenseTitle = "Demo", ProductLicense = "ABC-123", RequiresOnlineValidation = true, DateToExpire = expires
      }, parameters);

      Assert.Equal("Demo Product", license.Product);
      Assert.Equal("Demo", license.Data.LicenseTitle);
      Assert.Equal("ABC-123", license.Data.ProductLicense);
      Assert.True(license.Data.RequiresOnlineValidation);
      Assert.Equal(expires, license.Data.DateToExpire);
      Assert.Equal(LicenseCapabilities.CanBePurchased | LicenseCapabilities.SupportsZooPerUser, license.Data.Capabilities);
      // When online validation is required and no deadline is set, one is set just under six days
      // out.
      Assert.InRange(license.Data.OnlineValidationRequiredBefore - DateTime.UtcNow, TimeSpan.FromDays(5.9), TimeSpan.FromDays(6));
    }

    [Fact]
    public void InvalidDataLeavesTheLicenseAndAnExistingDeadlineIsKept()
    {
      var license = new ZooLicense();
      // Null data, and data without a ProductLicense, copy nothing: Product stays null and the
      // deadline stays at MinValue.
      license.CopyPluginLicenseData(null, parameters);
      license.CopyPluginLicenseData(new LicenseData { LicenseTitle = "Demo" }, parameters);
      Assert.Null(license.Product);
      Assert.Equal(DateTime.MinValue, license.Data.OnlineValidationRequiredBefore);

      var deadline = new DateTime(2030, 1, 1);
      license.Data.OnlineValidationRequiredBefore = deadline;
      // A copy that succeeds keeps a deadline that is already set, instead of setting a new one.
      license.CopyPluginLicenseData(new LicenseData { LicenseTitle = "Demo", ProductLicense = "ABC-123" }, parameters);
      Assert.Equal("ABC-123", license.Data.ProductLicense);
      Assert.Equal(deadline, license.Data.OnlineValidationRequiredBefore);
    }

    [Fact]
    public void TheCapabilityConversionKeepsEveryKnownFlagAndThrowsPastTheRange()
    {
      // ExceedsValidRange minus one sets every host flag below it, which converts to 127, all
      // seven low bits set.
      var all = HostCapabilities.ExceedsValidRange - 1;
      Assert.Equal((LicenseCapabilities)127, ExtensionMethods.ConvertToZooLicenseCapabilities(all));
      Assert.Equal(LicenseCapabilities.NoCapabilities, ExtensionMethods.ConvertToZooLicenseCapabilities(0));
      Assert.Throws<ArgumentException>(() => ExtensionMethods.ConvertToZooLicenseCapabilities(HostCapabilities.ExceedsValidRange));
      // A value at or past the range throws even when it is combined with a valid flag.
      Assert.Throws<ArgumentException>(() => ExtensionMethods.ConvertToZooLicenseCapabilities(HostCapabilities.ExceedsValidRange | HostCapabilities.CanBeSpecified));
    }

    [Fact]
    public void AnAdminStatusIsValidOnlyWhenHeaderAndStatusBothAre()
    {
      var status = new ZooAdminStatus();
      // A new status has both parts but neither is filled: a product title alone is not enough, a
      // LicenseId is needed too, and a null header makes it invalid without throwing.
      Assert.False(status.IsValid());
      status.LicenseHeader.ProductTitle = "Demo Product";
      Assert.False(status.IsValid());
      status.LicenseStatus.LicenseId = Guid.NewGuid();
      Assert.True(status.IsValid());
      status.LicenseHeader = null;
      Assert.False(status.IsValid());
    }
  }
}
