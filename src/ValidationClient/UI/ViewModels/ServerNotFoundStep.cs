using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  /// <summary>
  /// Shown when the license server could not be reached at all. Like ValidationServerDown, Back
  /// closes the dialog and Next tries again.
  /// </summary>
  class ServerNotFoundStep : ValidationServerDown
  {
    public ServerNotFoundStep(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Validation Server Not Found", 709);
      Text = string.Format(Localization.LocalizeString("Could not connect to {0}. Check your Internet connection and proxy settings.", 710), uiModel.Server);
      if (!string.IsNullOrWhiteSpace(uiModel.InitialErrorMessage))
        Text += "\n\n" + uiModel.InitialErrorMessage;
    }
  }
}
