/*
 * Wizard step shown when discovery reports that the entered email does not match the license key.
 * It shows an icon with a heading and two buttons: one returns to BeginLicenseDiscovery so another
 * address can be entered, and the other opens DiscoveryForgotEmail. Each button pushes its step
 * onto Controller from a click handler and passes on the same UiModel. The two-argument
 * constructor chains to the one-argument one and also records a NextStep.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI;
using Rhino.Resources;
using Rhino.Resources.Assets;
using Fonts = Rhino.UI.Fonts;

using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    class DiscoveryWrongEmailAddress : BaseValidationStep
    {
        public DiscoveryWrongEmailAddress(LicenseUiModel uiModel, BaseValidationStep nextStep)
        : this(uiModel)
        {
            NextStep = nextStep;
        }

        public DiscoveryWrongEmailAddress(LicenseUiModel uiModel) : base(uiModel)
        {
            // The EULA is treated as already accepted here, the discovery mode options are shown,
            // and the back button uses its default text.
            AgreesToEula = true;
            ShowDiscoveryModeOptions = true;
            Title = Localization.LocalizeString("Wrong Email Address", 588);
            BackButtonText = DefaultBackButtonText;
        }

        /// <summary>
        /// Set only by the two-argument constructor; otherwise it stays null.
        /// </summary>
        public BaseValidationStep NextStep { get; set; }


        public override Control GetMainContent()

        {
            var icon = new ImageView
            {
                Image = Icons.TryGet(ResourceIds.LicenseDiscovery_wrongEmailPng, new Size(64, 64))
            };

            var label = new Label
            {
                Wrap = WrapMode.Word,
                Font = Fonts.HeadingFont.ToEto(),
                Text = Localization.LocalizeString("The email you entered doesn't match our records for the license key you entered.", 589),
                VerticalAlignment = VerticalAlignment.Top
            };

            var layout = new TableLayout
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(0, 50, 0, 20),
                Rows =
                {
                    new TableRow(new TableCell(icon, false), new TableCell(label, true))
                    {
                        ScaleHeight = true,
                    }
                }
            };

            var tryAnotheremailIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_emailPng, new Size(24, 24));
            var tryAnotherButton = new Button
            {
                Text = Localization.LocalizeString("Try a different email", 590),
                Image = tryAnotheremailIcon,
            };
            // Returns to the start of discovery with the same UiModel, so what was already entered
            // is carried over.
            tryAnotherButton.Click += (sender, args) =>
            {
                Controller.Push(new BeginLicenseDiscovery(UiModel));
            };


            var forgotemailIcon = Icons.TryGet(ResourceIds.LicenseDiscovery_sendemailPng);
            var forgotEmailButton = new Button
            {
                Text = Localization.LocalizeString("Forgot validation email...", 596),
                Image = forgotemailIcon
            };
            forgotEmailButton.Click += (sender, args) =>
                {
                    Controller.Push(new DiscoveryForgotEmail(UiModel));
                };
            
            // Stacks the two buttons in one column, padded 40 pixels horizontally and 8
            // vertically.
            var buttonPanel = new TableLayout
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(40, 8),

                Rows =
                {
                    new TableRow(
                        new TableCell(tryAnotherButton, false)),
                    new TableRow(
                        new TableCell(forgotEmailButton, false))
                }
            };

            return new TableLayout
            {
                Spacing = new Size(8, 8),
                Rows =
                {
                    new TableRow(new TableCell(layout, false)),
                    new TableRow(new TableCell(buttonPanel, false)),
                    new TableRow(new TableCell(new Label(), false))
                    {
                        // The empty last row absorbs spare height so the message and buttons stay
                        // at the top.
                        ScaleHeight = true
                    }
                }
            };
        }
    }
}
