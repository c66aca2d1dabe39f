/*
 * Error page built from a message plus optional extras, each shown on its own row only when
 * present; Close ends the wizard.
 */
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  /// <summary>
  /// Shows why validation failed, with the server's error code, details and whom to contact.
  /// </summary>
  class ErrorStep : MessageStep
  {
    /// <summary>
    /// The base step's help text also names this as the support contact.
    /// </summary>
    public const string DefaultSupportContact = "https://www.product-site.example/support";

    public ErrorStep(LicenseUiModel uiModel, string message, string details = null, int errorCode = 0, string contact = null)
      : base(uiModel, Localization.LocalizeString("Validation Error", 704), message)
    {
      Details = details;
      ErrorCode = errorCode;
      Contact = contact;
    }

    public string Details { get; }
    public int ErrorCode { get; }
    public string Contact { get; }

    public override Control GetMainContent()
    {
      var layout = new TableLayout { Spacing = new Eto.Drawing.Size(8, 8) };
      layout.Rows.Add(new Label { Text = Text, Wrap = WrapMode.Word });
      // Zero, the default, means no code. For example, errorCode 920 with null details and contact
      // gives the message row, then "Error code: 920", then the closing empty row.
      if (ErrorCode != 0)
        layout.Rows.Add(new Label { Text = string.Format(Localization.LocalizeString("Error code: {0}", 705), ErrorCode) });
      if (!string.IsNullOrWhiteSpace(Details))
        layout.Rows.Add(new Label { Text = Details, Wrap = WrapMode.Word });
      if (!string.IsNullOrWhiteSpace(Contact))
        layout.Rows.Add(new Label { Text = string.Format(Localization.LocalizeString("Contact: {0}", 706), Contact) });
      // An empty row after the labels, as the other steps also end their tables.
      layout.Rows.Add(null);
      return layout;
    }
  }
}
