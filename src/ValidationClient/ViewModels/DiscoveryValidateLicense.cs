/*
 * Runs one step of a license-discovery wizard. When the step is shown, it checks the entered email
 * addresses, then fetches discovery user parameters and a discovery status on background tasks,
 * and pushes the next wizard step onto Controller to match the result. When no user parameters
 * come back, HitServers probes the licensing server and then public sites. The result picks a
 * server-not-found step, a server-down step, an automatic retry of this step, or an error step.
 * The static ConnectionAttempts counter is shared by all instances, so retries pushed as new
 * instances are counted together. Results are kept on the shared UiModel for later steps, and
 * GetMainContent only builds a waiting screen.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Resources.Assets;
using Rhino.Resources;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidateResult = Rhino.PlugIns.ValidateResult;
using TelteRa.Network;

namespace ValidationClient.ViewModels
{
    class DiscoveryValidateLicense : BaseValidationStep
    {
        /// <summary>
        /// Static so the count survives across the new instances pushed for each retry. It allows
        /// two automatic retries before an error step is shown, and it is reset to zero when that
        /// happens or when the email addresses need correcting.
        /// </summary>
        static int ConnectionAttempts;

        /// <summary>
        /// When true, discovery is asked to include the previously used license key; automatic
        /// retries always build the step with false.
        /// </summary>
        private readonly bool m_include_previous_license_key;
        public DiscoveryValidateLicense(LicenseUiModel uiModel, bool includePreviousLicense) : base(uiModel)
        {
            Title = Localization.LocalizeString("Discovering Your Licenses", 586);
            Text = Localization.LocalizeString("Please wait...", 28);
            m_include_previous_license_key = includePreviousLicense;
        }

        /// <summary>
        /// The email check and GetUserParameters run before the try block, so only exceptions
        /// raised after them become a DiscoveryError step; each normal branch ends by pushing one
        /// next step.
        /// </summary>
        public override async void OnShown()
        {
            // The address check runs on a worker thread. When the addresses differ or are empty,
            // the EULA is shown again with agreement cleared and the wizard returns to the
            // discovery start step.
            if(!await Task.Run(() => UiModel.Registration.EmailAddressesMatchAndAreNotEmpty(out _)))
            {
                UiModel.ShowEulaAgreements = true;
                AgreesToEula = false;
                // The corrected addresses start a new discovery, with its automatic retries.
                ConnectionAttempts = 0;
                Controller.Push(new BeginLicenseDiscovery(UiModel));
            }
            else
            {
                string error_message;
                // Clears both the local and the model's error message so a message left from an
                // earlier attempt cannot show for this one. GetUserParameters fills the captured
                // local through its out parameter, and it is read after the await.
                error_message = UiModel.ErrorMessage = string.Empty;
                LicenseDiscoveryUserParameters user_parameters = await Task.Run(()=>LicenseDiscovery.GetUserParameters(UiModel, out error_message));

                try
                {
                    if (user_parameters is null)
                    {
                        // check for a very basic issue: Seeing if they forgot the validation email might lead them to success
                        if (!UiModel.Registration.EmailAddressesMatchAndAreNotEmpty(out _))
                        {
                            UiModel.ShowEulaAgreements = true;
                            AgreesToEula = false;
                            Controller.Push(new BeginLicenseDiscovery(UiModel));
                        }
                        else
                        {
                            // We couldn't find a license with the given email address. Is the server even up? Do we have Internet access?
                            string server = await HitServers();
                            // Null means no probe got a 200 OK response, so the machine is treated
                            // as having no usable connection.
                            if (string.IsNullOrEmpty(server))
                            {
                                Controller.Push(new ServerNotFoundStep(UiModel));
                            }
                            else if (server == "online")
                            {
                                // A public site answered but the licensing server did not, so the
                                // server itself is taken to be down.
                                Controller.Push(new ValidationServerDown(UiModel));
                            }
                            else if (server == "https://api.licensing.example" && ConnectionAttempts < 2)
                            {
                                // The licensing server answered its ping even though no parameters
                                // came back, so discovery is retried as a new step without the
                                // previous license key. With the counter at 0 and then at 1 this
                                // happens twice; on the third failure the counter is 2 and the
                                // else branch below runs.
                                Controller.Push(new DiscoveryValidateLicense(UiModel, false));
                                ConnectionAttempts++;
                            }
                            else
                            {
                                // Reset so a later discovery starts with a fresh retry allowance.
                                ConnectionAttempts = 0;

                                if (!string.IsNullOrEmpty(error_message))
                                {
                                    UiModel.ErrorMessage = error_message;
                                    // The literal "TIMEOUT" message goes to the server-not-found
                                    // step rather than the generic error step; any other message
                                    // stays on UiModel for DiscoveryError.
                                    if (error_message == "TIMEOUT")
                                    {
                                        Controller.Push(new ServerNotFoundStep(UiModel));
                                        return;
                                    }
                                }
                                Controller.Push(new DiscoveryError(UiModel));
                            }
                        }
                        return;
                    }

                    // Stored before discovery so later steps can reuse the parameters even if
                    // discovery fails.
                    UiModel.UserParameters = user_parameters;
                    // Runs on a worker thread; error_message is reused and now holds what
                    // CreateLicenseDiscovery wrote to it.
                    LicenseDiscoveryStatus status = await Task.Run(()=>LicenseDiscovery.CreateLicenseDiscovery(user_parameters, m_include_previous_license_key, out error_message));
                    
                    // update the uiModel
                    UiModel.LicenseDiscoveryStatus = status;

                    // The status is already saved on UiModel even when it is null or unsuccessful,
                    // and the same TIMEOUT routing as above applies here.
                    if (status is null || !status.Success)
                    {
                        if (!string.IsNullOrEmpty(error_message))
                        {
                            UiModel.ErrorMessage = error_message;
                            if (error_message == "TIMEOUT")
                            {
                                Controller.Push(new ServerNotFoundStep(UiModel));
                                return;
                            }
                        }
                        Controller.Push(new DiscoveryError(UiModel));
                        return;
                    }

                    // A successful status without Data cannot be routed by status code, so it is
                    // reported with a fixed message.
                    if(status.Data is null)
                    {
                        UiModel.ErrorMessage = "License discovery success but license data is missing";
                        Controller.Push(new DiscoveryError(UiModel));
                        return;
                    }

                    // An unassigned license takes precedence over the status code and goes
                    // straight to the login step.
                    if (status.Data.UnassignedLicenseFound)
                    {
                        Controller.Push(new DiscoveryFoundLicenseLogin(UiModel));
                        return;
                    }

                    // Each listed status code maps to the step that explains it; any other code
                    // falls to the default case.
                    switch (status.Data.Status)
                    {
                        case 907: //COM_AUT4_MISSING_LIC_KEY
                            // The missing-key result offers a Zoo server step only when Zoo hosts
                            // were listed; otherwise the not-found dialog is shown.
                            if (status.Data?.ZooHosts != null)
                            {
                                Controller.Push(new DiscoveryFoundZooServer(UiModel));
                            }
                            else
                            {
                                Controller.Push(new DiscoveryNotFoundDialog(UiModel));
                            }
                            break;
                        case 908://COM_DISC_MISSING_LICENSE - This user has no license
                            Controller.Push(new DiscoveryFoundLicenseLogin(UiModel));
                            break;
                        case 909://COM_DISC_INCOMPLETE_LIC - This user owns a license that needs to be moved
                            Controller.Push(new DiscoveryLicenseReadyToMove(UiModel));
                            break;
                        case 910://COM_DISC_AUTHORIZED - This user owns a license that is ready to be assigned to them
                            // Even when the server reports the license as ready to assign, it is
                            // checked locally and sent to the expired step if that check fails.
                            if (IsLicenseExpired())
                            {
                                Controller.Push(new DiscoveryLicenseExpired(UiModel));
                                break;
                            }
                            Controller.Push(new DiscoveryLicenseReadyToAssign(UiModel));
                            break;
                        case 911://COM_AUT4_INVALID_UNSPLIT
                            Controller.Push(new DiscoveryNotFoundDialog(UiModel));
                            break;
                        case 913://COM_L4_MOVE
                        case 914://COM_LIC_NOT_ASSIGNED
                            Controller.Push(new DiscoveryPreviousLicenseKey(UiModel));
                            break;
                        case 902://ERR_AUDIT_NOEML_NOLIC
                        case 915://COM_DISC_EMAIL_MISMATCH - User entered the wrong email address for the license key they added
                            Controller.Push(new DiscoveryWrongEmailAddress(UiModel));
                            break;
                        case 916://COM_DISC_IN_USE - This license is in use by someone else
                            // If the devices it is in use on are listed, the user is still offered
                            // assignment; the in-use step is shown only when no device list comes
                            // back.
                            if (UiModel.LicenseDiscoveryStatus?.Data?.DiscoveredOnDevices != null)
                            {
                                // the device type of the device the licenses are discovered on
                                var deviceType = UiModel?.LicenseDiscoveryStatus?.Data?.DiscoveredOnDevices?.FirstOrDefault()?.DeviceType;
                                // if the device type is Cloud Zoo then only cloudzoo licensese can be used on that device
                                if (deviceType == "CloudZoo")
                                {
                                    UiModel.OfferCloudZooOnly = true;
                                }
                                // Only the first listed device decides: a DeviceType of "CloudZoo"
                                // has set OfferCloudZooOnly to true, while any other or missing
                                // type leaves that flag as it was.
                                Controller.Push(new DiscoveryLicenseReadyToAssign(UiModel));
                            }
                            else
                            {
                                Controller.Push(new DiscoveryLicenseInUse(UiModel));
                            }
                            break;
                        case 917://COM_DISC_OWNED_ZOO - The license is owned by a zoo
                            Controller.Push(new DiscoveryLicenseInUse(UiModel));
                            break;
                        case 918://COM_DISC_OWNED_CLOUD_ZOO
                            Controller.Push(new DiscoveryLicenseReadyToMove(UiModel));
                            break;
                        case 919://ERR_DISC_FROM_ZOO - The license is owned by a different zoo, cant be used here
                            Controller.Push(new DiscoveryLicenseReadyToMoveLanZoo(UiModel));
                            break;
                        case 920://ERR_DISC_FOR_ZOO_USR - The license is owned by a different cloud zoo, cant be used here
                            Controller.Push(new DiscoveryLicenseReadyToMoveCloudZoo(UiModel));
                            break;
                        case 921://ERR_DISC_FIRST_CHANCEL
                            Controller.Push(new DiscoveryLicenseVerifyKey(UiModel));
                            break;
                        case 922://ERR_DISC_LICENSE_EXPIRED
                            Controller.Push(new DiscoveryLicenseExpired(UiModel));
                            break;
                        case 999://ERR_NOEML - The email is not in the Rhino database. Normal message is ERR_AUDIT_NOEML_NOLIC
                            Controller.Push(new DiscoveryErrorStep(UiModel));
                            break;
                        default:
                            // Status and Data are both known non-null here, so the message always
                            // takes the "Unhandled Status Code" form with the code appended.
                            UiModel.ErrorMessage = status?.Data != null ? $"Unhandled Status Code: {status.Data?.Status}" : "Unknown status error";
                            Controller.Push(new DiscoveryError(UiModel));
                            break;
                    }
                }
                catch (Exception e)
                {
                    // The exception text goes to UiModel and its stack trace to a static on
                    // DiscoveryError, so the error step can show both; with no UiModel nothing is
                    // pushed and the exception is dropped.
                    if (UiModel != null)
                    {
                        UiModel.ErrorMessage = e.Message;
                        DiscoveryError.StackTrace = e.StackTrace;
                        Controller.Push(new DiscoveryError(UiModel));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the waiting screen: a 64x64 searching icon beside the message, indented 60 pixels
        /// from the left, above an indeterminate progress bar.
        /// </summary>
        public override Control GetMainContent()
        {
            var icon = new ImageView
            {
                Image = Icons.TryGet(ResourceIds.LicenseDiscovery_searchingPng, new Size(64, 64))
            };

            var label = new Label
            {
                TextAlignment = TextAlignment.Left,
                Text = Localization.LocalizeString("Looking for your licenses...\n\nPlease wait...", 28)
            };

            var layout = new TableLayout
            {
                Spacing = new Size(8, 8),
                Padding = new Padding(60, 50, 0, 20),
                Rows =
                {
                    new TableRow(new TableCell(icon, false), new TableCell(label, false))
                }
            };

            return new TableLayout
            {
                Spacing = new Size(8, 8),
                Rows =
                {
                    new TableRow(new TableCell(layout, true)),
                    new TableRow(new TableCell(new Label(), false))
                    {
                        // This empty, height-scaling row takes up the spare vertical space so the
                        // progress bar stays at the bottom.
                        ScaleHeight = true
                    },
                    new TableRow(new TableCell(new ProgressBar { Indeterminate = true }, false))
                }
            };
        }

        /// <summary>
        /// Sends a HEAD request and returns true only for 200 OK; any other status, and any
        /// exception including a client timeout, gives false.
        /// </summary>
        private async Task<bool> IsServerReachable(string url, HttpClient client)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Head, url);
                HttpResponseMessage response = await client.SendAsync(request);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Returns true unless key verification reports NotExpired and the license data's own
        /// expiry check also passes.
        /// </summary>
        private bool IsLicenseExpired()
        {
            // Verification is told whether the validation grace period has expired, judged by the
            // network-time clock.
            ValidateResult r = UiModel.ZooClientParameters.VerifyLicenseKey(UiModel.License.Data.ProductLicense, null, DateTime.MinValue, UiModel.License.IsLicenseValidationGracePeriodExpired(ZooCommon.Time.NtpDateTimeNow()), out _);
            // DateAdded is set to the current local time before the expiry check on the data, so
            // that check sees the license as added now.
            UiModel.License.Data.DateAdded = DateTime.Now;
            if (r == ValidateResult.NotExpired)
                return UiModel.License.Data.IsLicenseExpired();
            return true;
        }

        /// <summary>
        /// Probes in a fixed order and stops at the first 200 OK. The licensing server's ping
        /// returns that server's base address, either of two public sites returns "online", and
        /// null means none answered.
        /// </summary>
        async Task<string> HitServers()
        {
            using (HttpClient client = Proxy.CreateHttpClient())
            {
                // default to 10 seconds if we are not proxied
                int timeout = 10;
                // 45 seconds is too long unless we are using a proxy
                if (Proxy.RequestIsProxied("https://api.licensing.example"))
                    timeout = 45;
                // The timeout applies to each request on this client, so if all three probes time
                // out the wait is up to 30 seconds direct or 135 seconds through a proxy.
                client.Timeout = TimeSpan.FromSeconds(timeout);

                if (await IsServerReachable("https://api.licensing.example/ping", client))
                {
                    return "https://api.licensing.example";
                }
                // Reached only when the licensing server did not answer; a public site responding
                // shows that the internet connection itself works.
                if (await IsServerReachable("http://www.google.com", client))
                {
                    return "online";
                }
                if (await IsServerReachable("http://www.baidu.com", client))
                {
                    return "online";
                }
            }
            return null;
        }
    }
}
