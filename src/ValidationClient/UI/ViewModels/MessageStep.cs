using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  /// <summary>
  /// A step that says what happened, with a Close button that ends the wizard.
  /// </summary>
  class MessageStep : BaseValidationStep
  {
    public MessageStep(LicenseUiModel uiModel, string title, string text) : base(uiModel)
    {
      Title = title;
      Text = text;
      NextButtonText = Localization.LocalizeString("Close", 703);
    }

    public override bool OnNextButtonClicked()
    {
      Controller.Close();
      return false;
    }
  }
}
