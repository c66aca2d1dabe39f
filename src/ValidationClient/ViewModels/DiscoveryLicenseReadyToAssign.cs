/*
 * Discovery end page naming the license key and the registration's email address it can be
 * assigned to; Close ends the wizard.
 */
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// The user owns a license that is ready to be assigned to them.
    /// </summary>
    class DiscoveryLicenseReadyToAssign : MessageStep
    {
        public DiscoveryLicenseReadyToAssign(LicenseUiModel uiModel)
            : base(uiModel, Localization.LocalizeString("License Ready to Assign", 745),
                string.Format(Localization.LocalizeString("Your license {0} is ready to be assigned to {1}.", 746), uiModel.License.Data.ProductLicense, uiModel.Registration.EmailAddress))
        {
            // When the model's OfferCloudZooOnly is set, a note that the license can only be used
            // through Cloud Zoo follows after a blank line.
            if (uiModel.OfferCloudZooOnly)
                Text += "\n\n" + Localization.LocalizeString("It is in use on a Cloud Zoo device, so it can only be used through Cloud Zoo.", 747);
        }
    }
}
