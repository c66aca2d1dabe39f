/*
 * Failure page for a license active on another computer. It offers Back once the license is
 * removed there, or a Cloud Zoo login, with the server's description below the heading.
 */
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  /// <summary>
  /// The license is in use on another computer.
  /// </summary>
  class LicenseInOtherStandaloneDevice : ValidationFailedViewModelBase
  {
    public LicenseInOtherStandaloneDevice(LicenseUiModel uiModel, ValidationErrorResponse errorResponse) : base(uiModel, errorResponse)
    {
      BackButtonText = DefaultBackButtonText;
    }

    /// <summary>
    /// The heading uses this property, not the error response's existing_device_name, so the caller
    /// must set it; if it is unset, the name shows as empty.
    /// </summary>
    public string ExistingDeviceName { get; set; }

    public override Control GetMainContent()
    {
      var bullets = CreateBulletListLayout();
      bullets.AddItem(new Label { Text = Localization.LocalizeString("Remove the license from that computer, then go back to try again.", 727) });
      bullets.AddButton(Localization.LocalizeString("Log in to use a Cloud Zoo license", 719), OnLoginButtonClicked);
      return new TableLayout(
        new Label { Text = string.Format(Localization.LocalizeString("This license is in use on {0}.", 728), ExistingDeviceName), Wrap = WrapMode.Word },
        new Label { Text = ErrorResponse.description, Wrap = WrapMode.Word },
        bullets,
        null);
    }
  }
}
