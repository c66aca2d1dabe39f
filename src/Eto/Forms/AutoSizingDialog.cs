/*
 * Makes a dialog follow the size of its content. The content sits in a panel inside a borderless
 * scrollable that does not stretch it, and each time that panel's size changes after loading, the
 * dialog's client size is set to match. Once the user resizes a shown, resizable dialog, the size
 * counts as custom. Auto-sizing then stops, and the scrollable stretches the content to fill the
 * window instead.
 */
#pragma warning disable CA1416 // Validate platform compatibility
using System;

namespace Eto.Forms
{
  /// <summary>
  /// Dialog that automatically sizes itself to the content
  /// </summary>
  /// <remarks>
  /// Allows limited expanding outside the minimum size of the content, and will also scroll if it is out of screen bounds.
  /// </remarks>
  public class AutoSizingDialog<T> : Dialog<T>
  {
    Panel contentPanel;
    Scrollable scrollable;
    bool isResizing;
    bool hasCustomSize;
    bool hasShown;
    Eto.Drawing.Size? lastContentSize;

    public AutoSizingDialog()
    {
      contentPanel = new Panel();
      contentPanel.SizeChanged += contentPanel_SizeChanged;
      scrollable = new Scrollable
      {
        Border = BorderType.None,
        ExpandContentWidth = false,
        ExpandContentHeight = false,
        Content = contentPanel
      };
      base.Content = scrollable;
    }

    /// <summary>
    /// Hides the base property so callers size the inner panel, and the panel's SizeChanged handler
    /// passes that size on to the window.
    /// </summary>
    public new Eto.Drawing.Size ClientSize
    { 
      get => contentPanel.Size;
      set => contentPanel.Size = value;
    }

    public new Control Content
    { 
      get => contentPanel.Content;
      set => contentPanel.Content = value;
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      hasShown = true;
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      if (hasShown && !isResizing && Resizable)
      {
        hasCustomSize = true;
        scrollable.ExpandContentWidth = true;
        scrollable.ExpandContentHeight = true;
      }

      // Cleared after every size change, so only the one change caused by the handler below is
      // skipped as a user resize.
      isResizing = false;
    }

    private void contentPanel_SizeChanged(object sender, EventArgs e)
    {
      if (!Loaded || hasCustomSize)
        return;

      var newSize = scrollable.Content.Size;
      if (newSize != lastContentSize)
      {
        isResizing = true;
        base.ClientSize = newSize;
        lastContentSize = newSize;
      }
    }
  }
}
