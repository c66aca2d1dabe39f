/*
 * Takes the key the upgrade is from, stores it on the registration, then moves on to
 * ValidateWithServer. The box starts with the key already on the registration, and the red label
 * shows the model's InitialErrorMessage, which this step never changes.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  /// <summary>
  /// Asks for the license key to upgrade from; the server's message shows as the subtitle.
  /// </summary>
  class EnterUpgradeKey : BaseValidationStep
  {
    TextBox keyBox;

    public EnterUpgradeKey(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Enter Upgrade Key", 715);
      Text = Localization.LocalizeString("This license is an upgrade. Enter the license key you are upgrading from.", 716);
      NextButtonText = DefaultNextButtonText;
      BackButtonText = DefaultBackButtonText;
    }

    public override Control GetMainContent()
    {
      keyBox = new TextBox { Text = Registration.UpgradeCDKey };
      return new TableLayout
      {
        Spacing = new Size(8, 8),
        Rows =
        {
          new Label { Text = Text, Wrap = WrapMode.Word },
          new Label { Text = UiModel.InitialErrorMessage, TextColor = Colors.Red, Wrap = WrapMode.Word },
          new TableRow(new Label { Text = Localization.LocalizeString("Upgrade key:", 717) }, keyBox),
          null
        }
      };
    }

    public override bool OnNextButtonClicked()
    {
      // Nothing is checked here: any text, an empty box included, is stored, and the wizard always
      // moves on.
      Registration.UpgradeCDKey = keyBox.Text;
      return true;
    }

    public override BaseValidationStep GetNextStep()
    {
      return new ValidateWithServer(UiModel);
    }
  }
}
