/*
 * Collects the email address twice and, once the registration accepts the pair, records it on the
 * license data and saves the registration before moving on to ValidateWithServer. GetMainContent
 * creates the boxes and the red message label, so it must run before OnNextButtonClicked reads
 * them.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  /// <summary>
  /// Asks for the email address to register the license with, twice; the server's last complaint
  /// shows as the subtitle.
  /// </summary>
  class EnterEmail : BaseValidationStep
  {
    TextBox emailBox;
    TextBox confirmBox;
    Label messageLabel;

    public EnterEmail(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Enter Your Email Address", 711);
      Text = Localization.LocalizeString("Enter the email address to register your license with.", 712);
      NextButtonText = DefaultNextButtonText;
      BackButtonText = DefaultBackButtonText;
    }

    public override Control GetMainContent()
    {
      // Starts with the model's earlier error message; a failed check in OnNextButtonClicked
      // overwrites it.
      messageLabel = new Label { Text = UiModel.InitialErrorMessage, TextColor = Colors.Red, Wrap = WrapMode.Word };
      return new TableLayout
      {
        Spacing = new Size(8, 8),
        Rows =
        {
          new Label { Text = Text, Wrap = WrapMode.Word },
          messageLabel,
          CreateEmailLayout(out emailBox, out confirmBox),
          null
        }
      };
    }

    public override bool OnNextButtonClicked()
    {
      // Both entries are copied before the check, so the registration keeps what was typed even
      // when the step refuses to go on.
      Registration.EmailAddress = emailBox.Text;
      Registration.ConfirmEmailAddress = confirmBox.Text;
      if (!Registration.EmailAddressesMatchAndAreNotEmpty(out string errorMessage))
      {
        messageLabel.Text = errorMessage;
        return false;
      }
      UiModel.License.Data.RegisteredEmail = Registration.EmailAddress;
      Registration.Save();
      return true;
    }

    public override BaseValidationStep GetNextStep()
    {
      return new ValidateWithServer(UiModel);
    }
  }
}
