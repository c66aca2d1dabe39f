using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// A license that is not assigned to anyone was found for {email}.
    /// </summary>
    class DiscoveryFoundLicenseLogin : MessageStep
    {
        public DiscoveryFoundLicenseLogin(LicenseUiModel uiModel)
            : base(uiModel, Localization.LocalizeString("License Found", 735),
                string.Format(Localization.LocalizeString("A license was found for {0}. Log in with that address to use it.", 736), uiModel.Registration.EmailAddress))
        {
        }
    }
}
