/*
 * First step of the validation dialog. For a license that needs online validation, it states how
 * many days remain before the deadline, measured against NTP time, or that the grace period is
 * over; otherwise it says the license is already validated. Next always leads to EnterEmail.
 */
using System;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.Web;
using ZooCommon;

namespace ValidationClient.UI.ViewModels
{
  class Welcome : BaseValidationStep
  {
    public Welcome(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Welcome to License Validation", 22);
      if (uiModel.License.Data.RequiresOnlineValidation)
      {
        // Whole days left are truncated and clamped at zero: 2.9 days gives 2, while 0.5 days or a
        // past deadline gives 0 and the expired text.
        var timespan = uiModel.License.Data.OnlineValidationRequiredBefore - Time.NtpDateTimeNow();
        var days = (int)Math.Max(timespan.TotalDays, 0);
        Text = days == 0 
          ? string.Format(Localization.LocalizeString("Your license validation grace period has expired.\r\n\r\n{0} requires a valid license to run.", 23), UiModel.License.Product)
          : string.Format(Localization.LocalizeString("You have {0} days to validate your license.\r\n\r\n{1} requires a valid license to run.", 24), days, UiModel.License.Product);
        NextButtonText = DefaultNextButtonText;
      }
      else
      {
        Text = Localization.LocalizeString("Your license is already validated.", 431);
      }
    }

    public override Control GetHelpContent()
    {
      return null;
    }

    public override void OnShown()
    {
      base.OnShown();
    }

    public override BaseValidationStep GetNextStep()
    {
      return new EnterEmail(UiModel);
    }
  }
}
