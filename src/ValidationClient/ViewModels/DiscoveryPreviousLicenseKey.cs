using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// The license must be moved from, or assigned with, the user's previous license key.
    /// </summary>
    class DiscoveryPreviousLicenseKey : MessageStep
    {
        public DiscoveryPreviousLicenseKey(LicenseUiModel uiModel)
            : base(uiModel, Localization.LocalizeString("Previous License Key Needed", 748),
                string.Format(Localization.LocalizeString("Your license {0} needs the license key it upgrades from.", 749), uiModel.License.Data.ProductLicense))
        {
        }
    }
}
