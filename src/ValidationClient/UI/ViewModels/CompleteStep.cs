/*
 * Last page of a successful validation: it names the license's product and offers only Close,
 * which ends the wizard.
 */
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  class CompleteStep : MessageStep
  {
    public CompleteStep(LicenseUiModel uiModel)
      : base(uiModel, Localization.LocalizeString("Validation Complete", 707),
          string.Format(Localization.LocalizeString("Your license for {0} is validated.", 708), uiModel.License.Product))
    {
    }
  }
}
