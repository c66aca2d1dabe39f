using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// The license is in use by someone else, or owned by a Zoo.
    /// </summary>
    class DiscoveryLicenseInUse : MessageStep
    {
        public DiscoveryLicenseInUse(LicenseUiModel uiModel)
            : base(uiModel, Localization.LocalizeString("License In Use", 750),
                string.Format(Localization.LocalizeString("Your license {0} is in use by someone else.", 751), uiModel.License.Data.ProductLicense))
        {
        }
    }
}
