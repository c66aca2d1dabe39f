using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// The license key must be verified before it can be used.
    /// </summary>
    class DiscoveryLicenseVerifyKey : MessageStep
    {
        public DiscoveryLicenseVerifyKey(LicenseUiModel uiModel)
            : base(uiModel, Localization.LocalizeString("Verify Your License Key", 756),
                string.Format(Localization.LocalizeString("Your license {0} must be verified. Check that the key is the one you were sent.", 757), uiModel.License.Data.ProductLicense))
        {
        }
    }
}
