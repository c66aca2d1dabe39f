/*
 * Discovery end page listing the Zoo hosts from the model's discovery status, joined with commas:
 * for example, hosts a and b show as "a, b". The status, its Data and ZooHosts must all be set
 * before construction.
 */
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// The user's license is managed by a Zoo server.
    /// </summary>
    class DiscoveryFoundZooServer : MessageStep
    {
        public DiscoveryFoundZooServer(LicenseUiModel uiModel)
            : base(uiModel, Localization.LocalizeString("License Managed by a Zoo", 737),
                string.Format(Localization.LocalizeString("Your license is managed by the Zoo server {0}. Ask your Zoo administrator for a license.", 738), string.Join(", ", uiModel.LicenseDiscoveryStatus.Data.ZooHosts)))
        {
        }
    }
}
