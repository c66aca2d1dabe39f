using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.Views
{
  /// <summary>
  /// The validation wizard: shows one step at a time with its title, content, help and buttons,
  /// and keeps the steps shown before it, so that Back can return to them.
  /// </summary>
  class ValidationDialog : AutoSizingDialog<bool>
  {
    readonly List<BaseValidationStep> history = new List<BaseValidationStep>();
    readonly Panel mainPanel = new Panel();
    readonly Panel helpPanel = new Panel();
    readonly Button backButton = new Button();
    readonly Button nextButton = new Button();
    readonly LinkButton linkButton = new LinkButton();

    public ValidationDialog()
    {
      Resizable = true;
      backButton.Click += (sender, e) => Back();
      nextButton.Click += (sender, e) => Next();
      linkButton.Click += (sender, e) => Current.OnLinkClicked();
      Content = new TableLayout
      {
        Padding = 10,
        Spacing = new Size(8, 8),
        Rows =
        {
          new TableRow(mainPanel) { ScaleHeight = true },
          new TableRow(helpPanel),
          new TableRow(new TableLayout(new TableRow(linkButton, null, backButton, nextButton)))
        }
      };
    }

    public BaseValidationStep Current => history.LastOrDefault();

    /// <summary>
    /// Shows the step on top of those shown before it.
    /// </summary>
    public void Push(BaseValidationStep step)
    {
      step.Controller = this;
      history.Add(step);
      Show(step);
    }

    void Show(BaseValidationStep step)
    {
      Title = step.Title;
      mainPanel.Content = step.GetMainContent();
      helpPanel.Content = step.GetHelpContent();
      SetText(backButton, step.BackButtonText);
      SetText(nextButton, step.NextButtonText);
      SetText(linkButton, step.LinkText);
      step.OnShown();
    }

    static void SetText(TextControl control, string text)
    {
      control.Text = text;
      control.Visible = !string.IsNullOrEmpty(text);
    }

    void Next()
    {
      var step = Current;
      if (!step.OnNextButtonClicked())
        return;
      var next = step.GetNextStep();
      if (next != null)
        Push(next);
    }

    /// <summary>
    /// Drops the step from the history and shows the one before it again.
    /// </summary>
    void Back()
    {
      var step = Current;
      if (!step.OnBackButtonClicked())
        return;
      history.Remove(step);
      if (Current != null)
        Show(Current);
    }
  }
}
