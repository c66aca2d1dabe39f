/*
 * Drives the validation wizard on UiThread against two kinds of server. One is the licence server
 * process, shared by the class. The other is a per-test Responder that returns a fixed body for
 * each path and records the requests. The tests cover the full path from welcome through email
 * entry to the server's refusal. They also check the welcome texts and map each server answer to
 * its step, exit code and shown text. The rest covers the retry and close buttons after a failed
 * request, and the buttons on the licence-in-use screens.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Rhino.PlugIns;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using Xunit;

namespace ValidationClient.Tests
{
  /// <summary>
  /// IClassFixture starts one server process for all the tests in this class and disposes it after
  /// them.
  /// </summary>
  public class ValidationTests : IClassFixture<LicenseServer>
  {
    readonly LicenseServer server;

    public ValidationTests(LicenseServer server)
    {
      this.server = server;
    }

    [Fact]
    public Task ValidatingAgainstTheLicenseServerComesBackToEnterEmailWithItsRefusal() => UiThread.Run(async () =>
    {
      var wizard = new Wizard(server.Url);
      Assert.Contains("You have 5 days to validate your license.\r\n\r\nDemo Product requires a valid license to run.", wizard.Texts);
      wizard.Click("Next >");
      await wizard.WaitFor<EnterEmail>();
      wizard.Type(1, "me@example.com");
      wizard.Type(2, "other@example.com");
      wizard.Click("Next >");
      // The mismatch is caught without leaving the step, so no wait is needed before checking that
      // EnterEmail is still current.
      Assert.Contains("The email addresses you entered do not match.", wizard.Texts);
      Assert.IsType<EnterEmail>(wizard.Dialog.Current);

      wizard.Type(2, "me@example.com");
      wizard.Click("Next >");
      // Validation shows its own step first and then falls back to EnterEmail with the server's
      // refusal of the default key ABC-123.
      await wizard.WaitFor<ValidateWithServer>();
      await wizard.WaitFor<EnterEmail>();
      Assert.Contains("The license key ABC-123 is not valid.", wizard.Texts);
      Assert.Equal(ValidationStatus.PRCERR_SRL_UPGDDLG_CDKEY_NOT_VALID, wizard.Model.ExitCode);
    });

    [Fact]
    public void WelcomeSaysWhetherValidationIsNeededAndHowLongIsLeft()
    {
      // The later empty key= replaces the default key, so the welcome says there is nothing to
      // validate and offers no Next.
      var wizard = new Wizard(server.Url, "key=");
      Assert.Contains("Your license is already validated.", wizard.Texts);
      Assert.DoesNotContain("Next >", wizard.Texts);

      wizard = new Wizard(server.Url);
      // A deadline 20 hours out, less than a day, gives the expired wording once a new Welcome is
      // pushed to read the model again.
      wizard.Model.License.Data.OnlineValidationRequiredBefore = DateTime.UtcNow.AddHours(20);
      wizard.Dialog.Push(new Welcome(wizard.Model));
      Assert.Contains("Your license validation grace period has expired.\r\n\r\nDemo Product requires a valid license to run.", wizard.Texts);
    }

    /// <summary>
    /// Accept matches the KeyVerifier signature and succeeds only for VC-1, the validation code
    /// that the success answers carry.
    /// </summary>
    static ValidateResult Accept(string key, string code, DateTime installed, bool network, out LicenseData data)
    {
      data = new LicenseData();
      return code == "VC-1" ? ValidateResult.Success : ValidateResult.ErrorShowMessage;
    }

    /// <summary>
    /// Refuse hides the message but fills ErrorMessage, which the refuse row expects to see on the
    /// error step.
    /// </summary>
    static ValidateResult Refuse(string key, string code, DateTime installed, bool network, out LicenseData data)
    {
      data = new LicenseData { ErrorMessage = "Refused by the plug-in" };
      return ValidateResult.ErrorHideMessage;
    }

    /// <summary>
    /// Each row gives the answer body, a setup tag, the name of the expected step, the exit code
    /// and the text it must show. Traced: code 913 goes to EnterUpgradeKey unless an upgrade key
    /// was already set, and then it becomes an error step. Code 914 shows no message on a first
    /// attempt. An unknown code gives an error step with exit 0. A body of any other shape gives
    /// exit 1 and shows the raw body. A success answer with no KeyVerifier set ends in an error
    /// step.
    /// </summary>
    [Theory]
    [InlineData("{'error':{'code':913}}", "", "EnterUpgradeKey", 913, null)]
    [InlineData("{'error':{'code':913,'description':'beta'}}", "upgrade key", "ErrorStep", 913, "beta")]
    [InlineData("{'error':{'code':914,'description':'bad key'}}", "first attempt", "EnterEmail", 914, "")]
    [InlineData("{'error':{'code':914,'description':'bad key'}}", "", "EnterEmail", 914, "bad key")]
    [InlineData("{'error':{'code':916,'description':'email needed'}}", "", "EnterUpgradeKey", 916, "email needed")]
    [InlineData("{'error':{'code':932,'existing_device_name':'zoo1'}}", "", "LicenseInClassicZoo", 932, "zoo1")]
    [InlineData("{'error':{'code':932,'description':'in a zoo'}}", "called from zoo", "ErrorStep", 932, "in a zoo")]
    [InlineData("{'error':{'code':933,'existing_device_name':'Personal: me'}}", "", "LicenseInCloudZoo", 933, "Personal: me")]
    [InlineData("{'error':{'code':933,'existing_device_name':'Team A'}}", "", "LicenseInCloudZooTeam", 933, "Team A")]
    [InlineData("{'error':{'code':934,'existing_device_name':'pc2'}}", "", "LicenseInOtherStandaloneDevice", 934, "pc2")]
    [InlineData("{'error':{'code':990,'description':'odd','contact':'call us'}}", "", "ErrorStep", 0, "odd")]
    [InlineData("{'other':1}", "", "ErrorStep", 1, "{'other':1}")]
    [InlineData("{'success':{'validation_code':'VC-1','cluster_serial_numbers':['s1']}}", "accept", "CompleteStep", 0, "s1")]
    [InlineData("{'success':{'validation_code':'VC-1','cluster_serial_numbers':[]}}", "refuse", "ErrorStep", 1, "Refused by the plug-in")]
    [InlineData("{'success':{'validation_code':'VC-1','cluster_serial_numbers':[]}}", "", "ErrorStep", 1, "No license key check was handed in by the plug-in.")]
    public Task EachServerAnswerReachesItsStep(string answer, string setup, string step, int exitCode, string shown) => UiThread.Run(async () =>
    {
      using var responder = new Responder();
      responder.Answers["/license/validate"] = answer;
      var wizard = new Wizard(responder.Url);
      var model = wizard.Model;
      // A null confirmation marks the first attempt.
      model.Registration.ConfirmEmailAddress = setup == "first attempt" ? null : "me@example.com";
      model.Registration.UpgradeCDKey = setup == "upgrade key" ? "OLD-1" : null;
      model.CalledFromZoo = setup == "called from zoo";
      if (setup == "accept")
        model.ZooClientParameters.KeyVerifier = Accept;
      if (setup == "refuse")
        model.ZooClientParameters.KeyVerifier = Refuse;

      wizard.Dialog.Push(new ValidateWithServer(model));
      // Polling at 20 ms for up to 10 s lets the request finish and the next step replace this
      // one.
      for (var waited = 0; waited < 10000 && wizard.Dialog.Current is ValidateWithServer; waited += 20)
        await Task.Delay(20);

      var current = wizard.Dialog.Current;
      // The step is compared by type name because the row holds it as a string.
      Assert.Equal(step, current.GetType().Name);
      Assert.Equal(exitCode, (int)model.ExitCode);
      switch (current)
      {
        case ErrorStep error:
          // An error step may show the text either in its main text or in its details.
          Assert.Contains(shown, new[] { error.Text, error.Details });
          break;
        case EnterEmail _:
        case EnterUpgradeKey _:
          Assert.Equal(shown, model.InitialErrorMessage);
          break;
        case LicenseInClassicZoo zoo:
          Assert.Equal(shown, zoo.ExistingServerName);
          break;
        case LicenseInOtherStandaloneDevice device:
          Assert.Equal(shown, device.ExistingDeviceName);
          break;
        case CompleteStep _:
          Assert.Equal(LicenseUiModelResult.Standalone, model.Result);
          Assert.Equal(shown, model.License.Data.ClusterSerialNumbers.Single());
          break;
        default:
          // The remaining steps, the cloud zoo ones, are checked against their visible texts.
          Assert.Contains(wizard.Texts, text => text.Contains(shown));
          break;
      }
    });

    [Fact]
    public Task AFailedRequestShowsServerNotFoundWhoseButtonsRetryAndClose() => UiThread.Run(async () =>
    {
      using var responder = new Responder();
      responder.Answers["/license/validate"] = "{'error':{'code':914,'description':'bad key'}}";
      // No one listens on this port, so the request fails and the step shows the exception's type
      // name.
      var wizard = new Wizard($"http://127.0.0.1:{TestSetup.FreePort()}");
      wizard.Dialog.Push(new ValidateWithServer(wizard.Model));
      await wizard.WaitFor<ServerNotFoundStep>();
      Assert.Contains(wizard.Texts, text => text.Contains("HttpRequestException"));

      // The retry uses the model's current server, so pointing it at the responder makes Try Again
      // reach the 914 answer.
      wizard.Model.Server = responder.Url;
      wizard.Click("Try Again");
      await wizard.WaitFor<EnterEmail>();
      // ValidationServerDown is pushed directly, only to check that its Close button closes the
      // dialog.
      wizard.Dialog.Push(new ValidationServerDown(wizard.Model));
      wizard.Click("Close");
      Assert.True(wizard.Closed);
    });

    [Fact]
    public Task TheLicenseInUseScreensCloseGoBackAndLogIn() => UiThread.Run(async () =>
    {
      using var responder = new Responder();
      responder.Answers["/license/validate"] = "{'error':{'code':933,'existing_device_name':'Personal: me'}}";
      var wizard = new Wizard(responder.Url);
      var loggedOut = false;
      wizard.Model.CloudZooLogoutAction = () => loggedOut = true;
      wizard.Dialog.Push(new ValidateWithServer(wizard.Model));
      var first = await wizard.WaitFor<LicenseInCloudZoo>();

      wizard.Click("< Back");
      // First wait for the old screen to go, then for a new one. Two recorded requests show that
      // Back sent the validation again.
      for (var waited = 0; waited < 10000 && wizard.Dialog.Current == first; waited += 20)
        await Task.Delay(20);
      await wizard.WaitFor<LicenseInCloudZoo>();
      Assert.Equal(2, responder.Requests.Count);

      wizard.Click("Close");
      Assert.True(wizard.Closed);
      // Closing leaves Result undefined.
      Assert.Equal(LicenseUiModelResult.Undefined, wizard.Model.Result);

      // The dialog's controls are still there after Close, so the login button can still be
      // clicked to check what it sets on the model.
      wizard.Click("Log in as someone else");
      Assert.True(loggedOut);
      Assert.Equal(LicenseUiModelResult.CloudZoo, wizard.Model.Result);
      Assert.True(wizard.Model.SkipLoginPrompt);
      Assert.Equal(ZooCommon.LicenseNodeType.CloudZoo, wizard.Model.License.NodeType);
      Assert.Null(wizard.Model.License.Data.ProductLicense);
    });
  }
}
