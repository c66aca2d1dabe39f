/*
 * Failure page for a license in a personal Cloud Zoo account. It names the account from the error
 * response's existing_device_name, shows the server's description, and offers Back plus two login
 * buttons.
 */
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  /// <summary>
  /// The license is in someone's personal Cloud Zoo account.
  /// </summary>
  class LicenseInCloudZoo : ValidationFailedViewModelBase
  {
    public LicenseInCloudZoo(LicenseUiModel uiModel, ValidationErrorResponse errorResponse) : base(uiModel, errorResponse)
    {
      BackButtonText = DefaultBackButtonText;
    }

    /// <summary>
    /// The error response must not be null here, because both of its fields are read while the
    /// layout is built.
    /// </summary>
    public override Control GetMainContent()
    {
      var bullets = CreateBulletListLayout();
      bullets.AddButton(Localization.LocalizeString("Log in to use it", 721), OnLoginButtonClicked);
      bullets.AddButton(Localization.LocalizeString("Log in as someone else", 722), OnLoginAsSomeoneElseClicked);
      return new TableLayout(
        new Label { Text = string.Format(Localization.LocalizeString("This license is in a Cloud Zoo account ({0}).", 723), ErrorResponse.existing_device_name), Wrap = WrapMode.Word },
        new Label { Text = ErrorResponse.description, Wrap = WrapMode.Word },
        bullets,
        null);
    }
  }
}
