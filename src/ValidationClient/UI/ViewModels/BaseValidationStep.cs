using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.Views;

namespace ValidationClient.UI.ViewModels
{
  /// <summary>
  /// One page of the validation wizard. A button shows only when its text is set; the wizard asks
  /// the step what each button does.
  /// </summary>
  class BaseValidationStep
  {
    public BaseValidationStep(LicenseUiModel uiModel)
    {
      UiModel = uiModel;
    }

    public LicenseUiModel UiModel { get; }
    public EtoUI.Model.Registration Registration => UiModel.Registration;
    public ValidationDialog Controller { get; set; }

    public string Title { get; set; }
    public string Text { get; set; }
    public string NextButtonText { get; set; }
    public string BackButtonText { get; set; }
    public string LinkText { get; set; }

    public static string DefaultNextButtonText => Localization.LocalizeString("Next >", 700);
    public static string DefaultBackButtonText => Localization.LocalizeString("< Back", 701);

    /// <summary>
    /// Kept on the model, so that a later step knows the agreement was given.
    /// </summary>
    public bool AgreesToEula
    {
      get => UiModel.AgreesToEula;
      set => UiModel.AgreesToEula = value;
    }

    public bool ShowDiscoveryModeOptions { get; set; }

    /// <summary>
    /// Called each time the wizard shows this step.
    /// </summary>
    public virtual void OnShown()
    {
    }

    public virtual Control GetMainContent()
    {
      return new Label { Text = Text, Wrap = WrapMode.Word };
    }

    /// <summary>
    /// Text boxes for the email address and its confirmation, filled from the registration.
    /// </summary>
    protected Control CreateEmailLayout(out TextBox emailBox, out TextBox confirmBox)
    {
      emailBox = new TextBox { Text = Registration.EmailAddress };
      confirmBox = new TextBox { Text = Registration.ConfirmEmailAddress };
      return new TableLayout(
        new TableRow(new Label { Text = Localization.LocalizeString("Email:", 713) }, emailBox),
        new TableRow(new Label { Text = Localization.LocalizeString("Confirm email:", 714) }, confirmBox)) { Spacing = new Eto.Drawing.Size(8, 8) };
    }

    public virtual Control GetHelpContent()
    {
      return new Label { Text = string.Format(Localization.LocalizeString("Need help? Contact support at {0}", 702), ErrorStep.DefaultSupportContact) };
    }

    public virtual BaseValidationStep GetNextStep()
    {
      return null;
    }

    /// <summary>
    /// True lets the wizard go on to GetNextStep().
    /// </summary>
    public virtual bool OnNextButtonClicked()
    {
      return true;
    }

    /// <summary>
    /// True lets the wizard drop this step and show the one before it.
    /// </summary>
    public virtual bool OnBackButtonClicked()
    {
      return true;
    }

    public virtual void OnLinkClicked()
    {
    }
  }
}
