/*
 * Opening page of license discovery: it stores the typed email pair on the registration and
 * refuses to go on until the license agreement is accepted, then hands over to
 * DiscoveryValidateLicense. The agreement is kept on the shared model, so once it is given, later
 * showings leave out the checkbox. No Back text is set on this step.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// First step of license discovery: the user's email address, twice, and the license agreement
    /// while it is not agreed to.
    /// </summary>
    class BeginLicenseDiscovery : BaseValidationStep
    {
        TextBox emailBox;
        TextBox confirmBox;
        CheckBox eulaCheckBox;
        Label messageLabel;

        public BeginLicenseDiscovery(LicenseUiModel uiModel) : base(uiModel)
        {
            Title = Localization.LocalizeString("Find Your Licenses", 729);
            Text = Localization.LocalizeString("Enter the email address your licenses are registered to.", 730);
            NextButtonText = DefaultNextButtonText;
        }

        public override Control GetMainContent()
        {
            // Starts empty and is filled only when Next is refused.
            messageLabel = new Label { TextColor = Colors.Red, Wrap = WrapMode.Word };
            // The checkbox is null once the user has agreed, and OnNextButtonClicked then keeps
            // the stored agreement.
            eulaCheckBox = AgreesToEula ? null : new CheckBox { Text = Localization.LocalizeString("I agree to the license agreement", 731) };
            return new TableLayout
            {
                Spacing = new Size(8, 8),
                Rows =
                {
                    new Label { Text = Text, Wrap = WrapMode.Word },
                    messageLabel,
                    CreateEmailLayout(out emailBox, out confirmBox),
                    eulaCheckBox,
                    null
                }
            };
        }

        public override bool OnNextButtonClicked()
        {
            // The email pair is stored but not compared here; only the agreement decides whether
            // the wizard goes on.
            Registration.EmailAddress = emailBox.Text;
            Registration.ConfirmEmailAddress = confirmBox.Text;
            if (eulaCheckBox != null)
                AgreesToEula = eulaCheckBox.Checked == true;
            if (!AgreesToEula)
            {
                messageLabel.Text = Localization.LocalizeString("Please agree to the license agreement to continue.", 732);
                return false;
            }
            return true;
        }

        public override BaseValidationStep GetNextStep()
        {
            return new DiscoveryValidateLicense(UiModel, true);
        }
    }
}
