/*
 * Failure page for a license owned by a Cloud Zoo team. The team is named from
 * existing_device_name, followed by the server's description, and the user can go Back after the
 * administrator removes the license or log in as a team member.
 */
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  /// <summary>
  /// The license belongs to a Cloud Zoo team.
  /// </summary>
  class LicenseInCloudZooTeam : ValidationFailedViewModelBase
  {
    public LicenseInCloudZooTeam(LicenseUiModel uiModel, ValidationErrorResponse errorResponse) : base(uiModel, errorResponse)
    {
      BackButtonText = DefaultBackButtonText;
    }

    public override Control GetMainContent()
    {
      var bullets = CreateBulletListLayout();
      bullets.AddItem(new Label { Text = Localization.LocalizeString("Ask the team's administrator to remove the license from the team, then go back to try again.", 724) });
      // Unlike the personal-account page, this page has no plain login button, only the one for
      // logging in as someone else.
      bullets.AddButton(Localization.LocalizeString("Log in as a member of the team", 725), OnLoginAsSomeoneElseClicked);
      return new TableLayout(
        new Label { Text = string.Format(Localization.LocalizeString("This license belongs to the Cloud Zoo team {0}.", 726), ErrorResponse.existing_device_name), Wrap = WrapMode.Word },
        new Label { Text = ErrorResponse.description, Wrap = WrapMode.Word },
        bullets,
        null);
    }
  }
}
