using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.ViewModels
{
    /// <summary>
    /// License discovery failed: shows the error and, when one was caught, its stack trace.
    /// </summary>
    class DiscoveryError : MessageStep
    {
        public static string StackTrace { get; set; }

        public DiscoveryError(LicenseUiModel uiModel)
            : base(uiModel, Localization.LocalizeString("License Discovery Failed", 733),
                string.Format(Localization.LocalizeString("Your licenses could not be discovered: {0}", 734), uiModel.ErrorMessage))
        {
            if (!string.IsNullOrWhiteSpace(StackTrace))
                Text += "\n\n" + StackTrace;
        }
    }
}
