/*
 * Builds the no-license message step, formatting the model's registration email into the localized
 * text once, at construction, so a later change to the address does not alter the message.
 */
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// No license was found for the user.
    /// </summary>
    class DiscoveryNotFoundDialog : MessageStep
    {
        public DiscoveryNotFoundDialog(LicenseUiModel uiModel)
            : base(uiModel, Localization.LocalizeString("No License Found", 739),
                string.Format(Localization.LocalizeString("No license was found for {0}.", 740), uiModel.Registration.EmailAddress))
        {
        }
    }
}
