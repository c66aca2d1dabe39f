/*
 * Discovery end page reporting that the license key held in License.Data.ProductLicense has
 * expired; its only button is Close, which ends the wizard.
 */
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// The user's license has expired.
    /// </summary>
    class DiscoveryLicenseExpired : MessageStep
    {
        public DiscoveryLicenseExpired(LicenseUiModel uiModel)
            : base(uiModel, Localization.LocalizeString("License Expired", 743),
                string.Format(Localization.LocalizeString("Your license {0} has expired.", 744), uiModel.License.Data.ProductLicense))
        {
        }
    }
}
