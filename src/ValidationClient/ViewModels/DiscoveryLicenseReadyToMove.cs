using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// The user owns a license that is in use elsewhere and can be moved here.
    /// </summary>
    class DiscoveryLicenseReadyToMove : MessageStep
    {
        public DiscoveryLicenseReadyToMove(LicenseUiModel uiModel)
            : base(uiModel, Localization.LocalizeString("License Ready to Move", 741),
                string.Format(Localization.LocalizeString("Your license {0} is in use elsewhere. It can be moved to this computer.", 742), uiModel.License.Data.ProductLicense))
        {
        }
    }
}
