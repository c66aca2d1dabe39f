using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// The license is owned by a different Zoo and cannot be used here until it is moved.
    /// </summary>
    class DiscoveryLicenseReadyToMoveLanZoo : MessageStep
    {
        public DiscoveryLicenseReadyToMoveLanZoo(LicenseUiModel uiModel)
            : base(uiModel, Localization.LocalizeString("License Owned by a Zoo", 752),
                string.Format(Localization.LocalizeString("Your license {0} is owned by a different Zoo. Ask its administrator to release it.", 753), uiModel.License.Data.ProductLicense))
        {
        }
    }
}
