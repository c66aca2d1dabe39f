/*
 * Discovery end page saying that the registration's email address is not on record. The address
 * shown is the one held when the page is built, and Close ends the wizard.
 */
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// The user's email address is not on record.
    /// </summary>
    class DiscoveryErrorStep : MessageStep
    {
        public DiscoveryErrorStep(LicenseUiModel uiModel)
            : base(uiModel, Localization.LocalizeString("Email Address Not Found", 758),
                string.Format(Localization.LocalizeString("{0} is not on record. Check the address, or register it first.", 759), uiModel.Registration.EmailAddress))
        {
        }
    }
}
