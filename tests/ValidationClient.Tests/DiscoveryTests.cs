/*
 * Drives the license discovery wizard through the Wizard helper, each test inside UiThread.Run.
 * The first test walks the email steps against the shared LicenseServer fixture; the status theory
 * has a Responder answer discovery with a canned body and checks where the wizard lands; the last
 * theory aims at a port nothing answers on, with or without a proxy. Both theories push
 * DiscoveryValidateLicense directly and poll until another step replaces it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Rhino.PlugIns;
using ValidationClient.UI.ViewModels;
using ValidationClient.ViewModels;
using Xunit;

namespace ValidationClient.Tests
{
  public class DiscoveryTests : IClassFixture<LicenseServer>
  {
    readonly LicenseServer server;

    public DiscoveryTests(LicenseServer server)
    {
      this.server = server;
    }

    [Fact]
    public Task DiscoveringWithAnAddressTheServerDoesNotKnowOffersAnotherAddress() => UiThread.Run(async () =>
    {
      var wizard = new Wizard(server.Url, "/discover");
      var begin = await wizard.WaitFor<BeginLicenseDiscovery>();
      // Box 2 is left empty and the agreement unticked, so Next must leave the very same step
      // object in place.
      wizard.Type(1, "me@example.com");
      wizard.Type(2, "");
      wizard.Click("Next >");
      Assert.Same(begin, wizard.Dialog.Current);
      wizard.Click("I agree to the license agreement");
      // With the agreement ticked, Next is expected to show a fresh BeginLicenseDiscovery, not the
      // same object, while the boxes still differ.
      wizard.Click("Next >");
      await wizard.WaitFor<BeginLicenseDiscovery>();
      Assert.NotSame(begin, wizard.Dialog.Current);

      wizard.Type(2, "me@example.com");
      wizard.Click("I agree to the license agreement");
      wizard.Click("Next >");
      await wizard.WaitFor<DiscoveryWrongEmailAddress>();
      wizard.Click("Try a different email");
      await wizard.WaitFor<BeginLicenseDiscovery>();
      // Coming back by Try a different email, the agreement check box is expected to be gone, and
      // Next must work without ticking it again.
      Assert.DoesNotContain("I agree to the license agreement", wizard.Texts);
      wizard.Click("Next >");
      await wizard.WaitFor<DiscoveryWrongEmailAddress>();
      wizard.Click("Forgot validation email...");
      await wizard.WaitFor<DiscoveryForgotEmail>();
    });

    /// <summary>
    /// Key check that reports NotExpired with no license data; the "not expired" case installs it
    /// so status 910 leads to DiscoveryLicenseReadyToAssign instead of DiscoveryLicenseExpired.
    /// </summary>
    static ValidateResult NotExpired(string key, string code, DateTime installed, bool network, out LicenseData data)
    {
      data = null;
      return ValidateResult.NotExpired;
    }

    /// <summary>
    /// Each case gives the discovery body, the expected step and setup, which installs the key
    /// check ("not expired"), names the only case where OfferCloudZooOnly must be true ("cloud zoo
    /// only"), or is the expected ErrorMessage; e.g. status 123 must give DiscoveryError with
    /// "Unhandled Status Code: 123", and "slow" sets SlowPath and must give ServerNotFoundStep with
    /// "TIMEOUT".
    /// </summary>
    [Theory]
    [InlineData("{'success':true,'data':{'status':907,'zooHosts':['zoo1']}}", "DiscoveryFoundZooServer")]
    [InlineData("{'success':true,'data':{'status':907}}", "DiscoveryNotFoundDialog")]
    [InlineData("{'success':true,'data':{'status':908}}", "DiscoveryFoundLicenseLogin")]
    [InlineData("{'success':true,'data':{'status':909}}", "DiscoveryLicenseReadyToMove")]
    [InlineData("{'success':true,'data':{'status':910}}", "DiscoveryLicenseExpired")]
    [InlineData("{'success':true,'data':{'status':910}}", "DiscoveryLicenseReadyToAssign", "not expired")]
    [InlineData("{'success':true,'data':{'status':911}}", "DiscoveryNotFoundDialog")]
    [InlineData("{'success':true,'data':{'status':913}}", "DiscoveryPreviousLicenseKey")]
    [InlineData("{'success':true,'data':{'status':915}}", "DiscoveryWrongEmailAddress")]
    [InlineData("{'success':true,'data':{'status':916,'discoveredOnDevices':[{'deviceType':'CloudZoo'}]}}", "DiscoveryLicenseReadyToAssign", "cloud zoo only")]
    [InlineData("{'success':true,'data':{'status':916}}", "DiscoveryLicenseInUse")]
    [InlineData("{'success':true,'data':{'status':917}}", "DiscoveryLicenseInUse")]
    [InlineData("{'success':true,'data':{'status':918}}", "DiscoveryLicenseReadyToMove")]
    [InlineData("{'success':true,'data':{'status':919}}", "DiscoveryLicenseReadyToMoveLanZoo")]
    [InlineData("{'success':true,'data':{'status':920}}", "DiscoveryLicenseReadyToMoveCloudZoo")]
    [InlineData("{'success':true,'data':{'status':921}}", "DiscoveryLicenseVerifyKey")]
    [InlineData("{'success':true,'data':{'status':922}}", "DiscoveryLicenseExpired")]
    [InlineData("{'success':true,'data':{'status':999}}", "DiscoveryErrorStep")]
    [InlineData("{'success':true,'data':{'status':907,'unassignedLicenseFound':true}}", "DiscoveryFoundLicenseLogin")]
    [InlineData("{'success':false}", "DiscoveryError")]
    [InlineData("{'success':true}", "DiscoveryError", "License discovery success but license data is missing")]
    [InlineData("{'success':true,'data':{'status':123}}", "DiscoveryError", "Unhandled Status Code: 123")]
    [InlineData("", "DiscoveryError")]
    [InlineData("slow", "ServerNotFoundStep", "TIMEOUT")]
    public Task EachDiscoveryStatusReachesItsScreen(string answer, string screen, string setup = "") => UiThread.Run(async () =>
    {
      using var responder = new Responder();
      responder.Answers["/license/discovery/user"] = "{'email':'me@example.com'}";
      responder.Answers["/license/discovery"] = answer;
      var wizard = new Wizard(responder.Url);
      var model = wizard.Model;
      model.Registration.EmailAddress = model.Registration.ConfirmEmailAddress = "me@example.com";
      if (setup == "not expired")
        model.ZooClientParameters.KeyVerifier = NotExpired;
      if (answer == "slow")
        responder.SlowPath = "/license/discovery";

      wizard.Dialog.Push(new DiscoveryValidateLicense(model, true));
      // Polls every 20 ms, at most 1000 times (about 20 s); if DiscoveryValidateLicense never
      // leaves, the assertion below fails naming it.
      for (var waited = 0; waited < 20000 && wizard.Dialog.Current is DiscoveryValidateLicense; waited += 20)
        await Task.Delay(20);

      Assert.Equal(screen, wizard.Dialog.Current.GetType().Name);
      Assert.Equal(setup == "cloud zoo only", model.OfferCloudZooOnly);
      Assert.Contains("license_key=ABC-123", responder.Requests.Last());
      // For error steps setup is the expected message, so an empty setup, as for
      // {'success':false}, demands an empty ErrorMessage.
      if (screen == "DiscoveryError" || screen == "ServerNotFoundStep")
        Assert.Equal(setup, model.ErrorMessage);
    });

    /// <summary>
    /// A proxy of the test's own that answers plain requests and refuses tunnels, as if the
    /// Internet answered and the license server did not.
    /// </summary>
    static IWebProxy InternetOnlyProxy()
    {
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      Task.Run(async () =>
      {
        while (true)
        {
          using var client = await listener.AcceptTcpClientAsync();
          var stream = client.GetStream();
          var request = new StreamReader(stream).ReadLine();
          // CONNECT, which HTTPS sends through a proxy, gets 502 as a failed tunnel; any plain
          // request gets an empty 200.
          var answer = request.StartsWith("CONNECT") ? "502 Bad Gateway" : "200 OK";
          stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {answer}\r\nContent-Length: 0\r\n\r\n"));
        }
      });
      // BypassProxyOnLocal is true, so requests to the loopback license address skip this proxy
      // and go straight to the unused port, while other hosts reach it.
      return new WebProxy("http://" + listener.LocalEndpoint, true);
    }

    [Theory]
    [InlineData(false, "ServerNotFoundStep")]
    [InlineData(true, "ValidationServerDown")]
    public Task WithNoLicenseServerItTellsWhetherTheInternetAnswers(bool internet, string screen) => UiThread.Run(async () =>
    {
      var wizard = new Wizard($"http://127.0.0.1:{TestSetup.FreePort()}");
      wizard.Model.Registration.EmailAddress = wizard.Model.Registration.ConfirmEmailAddress = "me@example.com";
      // DefaultProxy is process-wide, so the previous one is kept and put back in finally even if
      // the wait throws; the assertion runs after it is restored.
      var systemProxy = HttpClient.DefaultProxy;
      if (internet)
        HttpClient.DefaultProxy = InternetOnlyProxy();
      try
      {
        wizard.Dialog.Push(new DiscoveryValidateLicense(wizard.Model, true));
        for (var waited = 0; waited < 20000 && wizard.Dialog.Current is DiscoveryValidateLicense; waited += 20)
          await Task.Delay(20);
      }
      finally
      {
        HttpClient.DefaultProxy = systemProxy;
      }
      Assert.Equal(screen, wizard.Dialog.Current.GetType().Name);
    });
  }
}
