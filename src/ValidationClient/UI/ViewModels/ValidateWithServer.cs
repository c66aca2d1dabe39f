/*
 * Posts the registration form data to the validation URL, reads a JSON answer and pushes the next
 * wizard step based on it. An error object is routed by its numeric code to email, upgrade-key or
 * license-in-use steps, and otherwise to a generic error step. A success object stores the
 * returned validation code on the license and verifies it locally before showing the completion
 * step or an error step. An answer with neither object gives an invalid-response error. Any
 * exception from the request or parsing is turned into a step by HandleWebException, which chooses
 * between a server-not-found step and an error step from the exception type and HTTP status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Eto.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.Web;
using ZooCommon;

namespace ValidationClient.UI.ViewModels
{
  class ValidateWithServer : BaseValidationStep
  {
    public ValidateWithServer(LicenseUiModel uiModel)
      : base(uiModel)
    {
      Title = Localization.LocalizeString("Retrieving Validation Code", 49);
      Text = Localization.LocalizeString("Retrieving your validation code... Please wait.", 50);
    }

    /// <summary>
    /// Declared async void, so nothing awaits it; any exception inside the try, including ones from
    /// awaited calls, is handled by the catch at the end rather than by a caller.
    /// </summary>
    public override async void OnShown()
    {
      var postUrl = UiModel.ValidationUrl;
      var postData = Registration.GetPostData(UiModel);
      try
      {
        using (var client = TelteRa.Network.Proxy.CreateHttpClient())
        {
          // A request slower than sixty seconds ends in a TaskCanceledException, which
          // HandleWebException logs as a timeout or a cancel.
          client.Timeout = new TimeSpan(0, 0, 60);

          Util.Log("Posting to {0}", postUrl);
          var content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded");
          client.DefaultRequestHeaders.Add("x-response-format", "application/json");
          var response = await client.PostAsync(postUrl, content);
          var jsonStr = await response.Content.ReadAsStringAsync();
          // An empty body is only logged: no step is pushed, so the progress view stays as it is.
          if (string.IsNullOrEmpty(jsonStr))
          {
            Util.Log("Response is null or empty");
          }
          else
          {
            var keyResponse = JsonConvert.DeserializeObject<ValidationResponse>(jsonStr);
            if (keyResponse.error != null)
            {
              var errorCode = keyResponse.error.code;
              // Only codes that name a ValidationStatus member change ExitCode; for any other code
              // the previous exit code is kept while the error is still shown.
              if (Enum.IsDefined(typeof(ValidationStatus), errorCode))
              {
                UiModel.ExitCode = (ValidationStatus)errorCode;
              }
              var errorDescription = keyResponse.error.description;
              string contactNumber = null;
              if (keyResponse.error.contact != null)
              {
                contactNumber = keyResponse.error.contact;
              }
              Util.Log("Response has error code {0}", errorCode);
              // Cases that return push a dedicated step; cases that break, and codes with no case,
              // reach the generic ErrorStep after the switch, which carries the description, code
              // and any contact.
              switch (errorCode)
              {
                // Both codes go to the upgrade-key step only while no upgrade key is stored; once
                // one is set they end in the generic error step.
                case 913: // PRCERR_SRL_NEED_RHINO_BETA_KEY
                case 925: // @PRCERR_SRL_OLDMIG_KEY_NOT_VALID
                  // go to enter upgrade key step if error code is 913
                  if (String.IsNullOrEmpty(UiModel.Registration.UpgradeCDKey))
                  {
                    Controller.Push(new EnterUpgradeKey(UiModel));
                    return;
                  }
                  break;
                case 914:// PRCERR_SRL_UPGDDLG_CDKEY_NOT_VALID
                case 917:// PRCERR_SRL_UPGDDLG_EMAIL_NOT_VALID
                case 922:// PRCERR_SRL_NEED_VALID_ADDRESS
                case 928:// @PRCERR_SRL_UPGDDLG_EMAIL_HAS_MULTIPLE_ACCOUNTS
                  {
                    // Show actual incoming error message:
                    if (string.IsNullOrWhiteSpace(UiModel.Registration.ConfirmEmailAddress))
                      UiModel.InitialErrorMessage = "";  // users' first attempt should not have a subtitle
                    else
                      UiModel.InitialErrorMessage = errorDescription;
                    Controller.Push(new EnterEmail(UiModel));
                    return;
                  }
                case 916: // PRCERR_SRL_E_EMAIL_REQUIRED
                case 920: // PRCERR_SRL_DUP_KEY
                case 929: // @PRCERR_SRL_E_EMAIL_PROHIBITED
                  UiModel.InitialErrorMessage = errorDescription; // Show actual incoming error message
                  Controller.Push(new EnterUpgradeKey(UiModel));
                  return;
                case 932://PRCERR_SRL_SEATTYPE_ZOO_PER_CORE
                  // Codes 932, 933 and 934 redirect only when CalledFromZoo is false; otherwise
                  // they end in the generic error step.
                  if (!UiModel.CalledFromZoo)
                  {
                    var newView = new LicenseInClassicZoo(UiModel);
                    newView.ExistingServerName = keyResponse.error.existing_device_name;
                    Controller.Push(newView);
                    return;
                  }
                  break;
                case 933://PRCERR_SRL_CHECKOUT_TOKEN_IN_USE
                  if (!UiModel.CalledFromZoo)
                  {
                    string existingDeviceName = keyResponse.error.existing_device_name;
                    // A blank device name, or one containing "Personal: ", selects
                    // LicenseInCloudZoo; any other name selects LicenseInCloudZooTeam, and both
                    // receive the whole error object.
                    if (string.IsNullOrWhiteSpace(existingDeviceName) || existingDeviceName.Contains("Personal: "))
                      Controller.Push(new LicenseInCloudZoo(UiModel, keyResponse.error));
                    else
                      Controller.Push(new LicenseInCloudZooTeam(UiModel, keyResponse.error));
                    return;
                  }
                  break;
                case 934://PRCERR_SRL_LICENSE_IN_USE_BY_CLASSIC_ZOO_NODE
                  if (!UiModel.CalledFromZoo)
                  {
                    var newView = new LicenseInOtherStandaloneDevice(UiModel, keyResponse.error);
                    newView.ExistingDeviceName = keyResponse.error.existing_device_name;
                    Controller.Push(newView);
                    return;
                  }
                  break;
                default:
                  break;
              }

              Controller.Push(new ErrorStep(UiModel, errorDescription, errorCode: errorCode, contact: contactNumber));
              return;
            }
            else if (keyResponse.success != null)
            {
              // The install date comes from the local UTC clock, not from NTP time, and the
              // returned cluster serial numbers are appended to any already stored.
              UiModel.License.Data.ValidationCode = keyResponse.success.validation_code;
              UiModel.License.Data.ValidationCodeInstallDate = DateTime.UtcNow;
              UiModel.License.Data.ClusterSerialNumbers.AddRange(keyResponse.success.cluster_serial_numbers);
              LicenseData licenseData;
              // True while the online validation deadline is still ahead of NTP time;
              // VerifyLicenseKey receives it and fills licenseData.
              var verifyNetworkLicense = UiModel.License.Data.OnlineValidationRequiredBefore > Time.NtpDateTimeNow();
              var result = UiModel.ZooClientParameters.VerifyLicenseKey(UiModel.License.Data.ProductLicense,
                UiModel.License.Data.ValidationCode, UiModel.License.Data.ValidationCodeInstallDate, verifyNetworkLicense,
                out licenseData);

              // Success marks the result as standalone and finishes. Either error result shows the
              // verifier's message, or a message quoting the received code when that message is
              // blank. Any other result pushes no step.
              switch (result)
              {
                case ValidateResult.Success:
                  UiModel.Result = LicenseUiModelResult.Standalone;
                  Controller.Push(new CompleteStep(UiModel));
                  break;
                case ValidateResult.ErrorShowMessage:
                case ValidateResult.ErrorHideMessage:
                  var s = string.Format(Localization.LocalizeString("The validation code received from the server is not valid: {0}", 432), UiModel.License.Data.ValidationCode);
                  if (!string.IsNullOrWhiteSpace(licenseData.ErrorMessage))
                    s = licenseData.ErrorMessage;
                  UiModel.ExitCode = ValidationStatus.InvalidResponse;
                  Controller.Push(new ErrorStep(UiModel, s, contact: ErrorStep.DefaultSupportContact));
                  break;
                default:
                  break;
              }
              return;
            }

            // Reached when the body has neither an error nor a success object; the raw JSON is
            // passed along as details.
            UiModel.ExitCode = ValidationStatus.InvalidResponse;
            Controller.Push(new ErrorStep(UiModel, Localization.LocalizeString("An error occurred while retrieving your validation code.", 58), jsonStr, contact: ErrorStep.DefaultSupportContact));
          }
          return;
        }
      }
      catch (Exception ex)
      {
        // Runs through AsyncInvoke so that the message and the next step are set on the UI thread.
        Application.Instance.AsyncInvoke(() =>
        {
          UiModel.InitialErrorMessage = ex.GetType()?.ToString() + ": " + ex.Message;
          BaseValidationStep errorStep = HandleWebException(ex);
          Controller.Push(errorStep);
        });
      }
    }

    /// <summary>
    /// Null gives an empty string; level sets the starting indent at two spaces per level.
    /// </summary>
    static string GetExceptionDetails(Exception ex, int level = 0)
    {
      if (ex is null) return string.Empty;
      var builder = new StringBuilder();
      AppendExceptionDetails(builder, ex, level);
      return builder.ToString();
    }

    /// <summary>
    /// Writes type, message, stack trace and any Data entries, then recurses one level deeper for
    /// the inner exception. For example, an outer exception at level 0 is flush left and its inner
    /// exception is indented two spaces.
    /// </summary>
    static void AppendExceptionDetails(StringBuilder sb, Exception ex, int level)
    {
      if (ex is null) return;

      var indent = new string(' ', level * 2);
      sb.AppendLine(indent + "Exception Type: " + ex.GetType().FullName);
      sb.AppendLine(indent + "Message: " + ex.Message);
      sb.AppendLine(indent + "Stack Trace: " + ex.StackTrace);

      if (ex.Data.Count > 0)
      {
        sb.AppendLine(indent + "Data:");
        foreach (System.Collections.DictionaryEntry entry in ex.Data)
        {
          sb.AppendLine($"{indent}  {entry.Key}: {entry.Value}");
        }
      }

      if (ex.InnerException != null)
      {
        sb.AppendLine(indent + "Inner Exception:");
        AppendExceptionDetails(sb, ex.InnerException, level + 1);
      }
    }


    /// <summary>
    /// A non-WebException gives ServerNotFoundStep. A WebException gives an ErrorStep only for a
    /// protocol error that carries an HttpWebResponse with a status other than 407. Every other
    /// case gives ServerNotFoundStep.
    /// </summary>
    BaseValidationStep HandleWebException(Exception exception)
    {
      Util.Log("ERROR: HandleWebException called with message {0} ('{1}')", exception.GetType(), exception.Message);
      UiModel.InitialErrorMessage = exception.GetType()?.ToString() + ": " + exception.Message;
      WebException webException = exception as WebException;
      if (webException == null)
      {
        TaskCanceledException taskCanceledException = exception as TaskCanceledException;
        if (taskCanceledException != null)
        {
          string details = GetExceptionDetails(taskCanceledException);
          // A token equal to CancellationToken.None is logged as a timeout and any other token as
          // a cancel; both cases lead to ServerNotFoundStep.
          if (taskCanceledException.CancellationToken == System.Threading.CancellationToken.None)
            details += "\n\nRequest timed out";
          else
            details += "\n\nRequest was canceled.";
          Util.Log(details);
        }
        else
        {
          Util.Log("ERROR: HandleWebException {0} does not cast to WebException", exception.GetType());
        }
        return new ServerNotFoundStep(UiModel);
      }

      Util.Log("ERROR: HandleWebException called with status {0} ('{1}')", webException.Status, webException.Message);
      if (webException.Status == WebExceptionStatus.ProtocolError)
      {
        var errorResponse = webException.Response as HttpWebResponse;
        if (errorResponse != null)
        {
          switch (errorResponse.StatusCode)
          {
            case HttpStatusCode.ProxyAuthenticationRequired:
              {
                Util.Log("ERROR: ProxyAuthenticationRequired");
                return new ServerNotFoundStep(UiModel);
              }
            case HttpStatusCode.InternalServerError:
              return new ErrorStep(UiModel, 
                  Localization.LocalizeString("We're sorry, our validation server isn't working properly right now." + "\r\n\r\n" + "Please try again tomorrow.\r\n\r\nIf you continue to experience errors validating, please contact Rhino Support at http://www.product-site.example/support", 47),
                  UiModel.InitialErrorMessage, (int)errorResponse.StatusCode);
            default:
              // A whitespace-only message is cleared first, so the details become just a space
              // followed by the validation URL.
              if (string.IsNullOrWhiteSpace(UiModel.InitialErrorMessage))
                UiModel.InitialErrorMessage = "";
              UiModel.InitialErrorMessage += " " + UiModel.ValidationUrl;
              return new ErrorStep(UiModel,
                Localization.LocalizeString("The validation server encountered an error while generating your validation code.", 55),
                UiModel.InitialErrorMessage,
                (int)errorResponse.StatusCode, ErrorStep.DefaultSupportContact);
          }
        }
      }
      else
      {
        Util.Log("ERROR: HandleWebException calling ServerNotFoundStep (default switch case)");
        return new ServerNotFoundStep(UiModel);
      }

      Util.Log("ERROR: HandleWebException calling ServerNotFoundStep (end of function)");
      return new ServerNotFoundStep(UiModel);
    }


    /// <summary>
    /// Centered status text above an indeterminate progress bar, with an empty row between them,
    /// shown while the request runs.
    /// </summary>
    public override Control GetMainContent()
    {
      return new TableLayout(
        new TableRow(new Label { Text = Text, TextAlignment = TextAlignment.Center }),
        null,
        new TableRow(new ProgressBar { Indeterminate = true })
      );
    }
  }
}
