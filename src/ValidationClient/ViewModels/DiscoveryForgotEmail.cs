using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// Help for a user who does not know which email address the license is registered to.
    /// </summary>
    class DiscoveryForgotEmail : MessageStep
    {
        public DiscoveryForgotEmail(LicenseUiModel uiModel)
            : base(uiModel, Localization.LocalizeString("Forgot Validation Email", 760),
                string.Format(Localization.LocalizeString("Your license {0} is registered to the email address it was first validated with. Look for the email that came with your license, or contact support.", 761), uiModel.License.Data.ProductLicense))
        {
            BackButtonText = DefaultBackButtonText;
        }
    }
}
