using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// The license is owned by a different Cloud Zoo and cannot be used here until it is moved.
    /// </summary>
    class DiscoveryLicenseReadyToMoveCloudZoo : MessageStep
    {
        public DiscoveryLicenseReadyToMoveCloudZoo(LicenseUiModel uiModel)
            : base(uiModel, Localization.LocalizeString("License Owned by a Cloud Zoo", 754),
                string.Format(Localization.LocalizeString("Your license {0} is owned by a different Cloud Zoo. Ask its owner to release it.", 755), uiModel.License.Data.ProductLicense))
        {
        }
    }
}
