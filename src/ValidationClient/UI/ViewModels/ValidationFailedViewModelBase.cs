/*
 * Shared base for steps shown when validation fails. It sets the failed title, a Close button and
 * a support link, and keeps the server's error response for subclasses. Close ends the dialog with
 * an undefined result, and Back retries by pushing a new ValidateWithServer. The login handlers
 * end the dialog with a CloudZoo result on an emptied license.
 */
#pragma warning disable CA1416
using System;
using System.Diagnostics;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.Views;
using ZooCommon;

namespace ValidationClient.UI.ViewModels
{
  class ValidationFailedViewModelBase : BaseValidationStep
  {

    protected ValidationErrorResponse ErrorResponse { get; set; }

    public ValidationFailedViewModelBase(UI.Models.LicenseUiModel uiModel, ValidationErrorResponse errorResponse) : base(uiModel)
    {
      Title = string.Format(Localization.LocalizeString("Validation Failed", 149), uiModel.ZooClientParameters.ProductTitle);
      NextButtonText = Localization.LocalizeString("Close", 62);
      LinkText = Localization.LocalizeString("Contact support...", 503);
      ErrorResponse = errorResponse;
    }

    /// <summary>
    /// Called when the main link is clicked.
    /// </summary>
    public override void OnLinkClicked()
    {
      Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.product-site.example/support") { UseShellExecute = true });
    }

    public override bool OnNextButtonClicked()
    {
      UiModel.Result = UI.Models.LicenseUiModelResult.Undefined;
      Controller.Close();
      return false;
    }
    public override bool OnBackButtonClicked()
    {
      Controller.Push(new ValidateWithServer(UiModel));
      return false;
    }

    /// <summary>
    /// Replaces the license with a new one of node type CloudZoo and sets SkipLoginPrompt before
    /// closing, so the model leaves the dialog holding an empty license of that type.
    /// </summary>
    protected void OnLoginButtonClicked(object sender, EventArgs e)
    {
      UiModel.Result = UI.Models.LicenseUiModelResult.CloudZoo;
      UiModel.SkipLoginPrompt = true;
      UiModel.License = new ZooLicense();
      UiModel.License.NodeType = LicenseNodeType.CloudZoo;
      Controller.Close();
      return;
    }

    /// <summary>
    /// Runs the logout action, when one is set, before taking the same steps as the login button.
    /// </summary>
    protected void OnLoginAsSomeoneElseClicked(object sender, EventArgs e)
    {
      if (UiModel.CloudZooLogoutAction != null)
        UiModel.CloudZooLogoutAction();

      OnLoginButtonClicked(sender, e);
    }

    protected BulletListLayout CreateBulletListLayout()
    {
      return new BulletListLayout()
      {
        Padding = 5,
        Spacing = new Eto.Drawing.Size(5, 5)
      };
    }
  }
}
