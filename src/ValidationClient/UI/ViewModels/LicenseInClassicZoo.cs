/*
 * Failure page for a license held by a Zoo server: the user can go Back to retry once the
 * administrator removes it, or log in to use a Cloud Zoo license instead.
 */
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  /// <summary>
  /// The license is in use by a Zoo server.
  /// </summary>
  class LicenseInClassicZoo : ValidationFailedViewModelBase
  {
    /// <summary>
    /// No error response is passed, so the server name comes only from ExistingServerName; if that
    /// is left unset, it formats as empty text.
    /// </summary>
    public LicenseInClassicZoo(LicenseUiModel uiModel) : base(uiModel, null)
    {
      BackButtonText = DefaultBackButtonText;
    }

    public string ExistingServerName { get; set; }

    public override Control GetMainContent()
    {
      var bullets = CreateBulletListLayout();
      bullets.AddItem(new Label { Text = Localization.LocalizeString("Ask your Zoo administrator to remove the license from the Zoo, then go back to try again.", 718) });
      bullets.AddButton(Localization.LocalizeString("Log in to use a Cloud Zoo license", 719), OnLoginButtonClicked);
      return new TableLayout(
        new Label { Text = string.Format(Localization.LocalizeString("This license is in use by the Zoo server {0}.", 720), ExistingServerName), Wrap = WrapMode.Word },
        bullets,
        null);
    }
  }
}
