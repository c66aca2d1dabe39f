/*
 * Tests AutoSizingDialog without a modal run: ShownDialog raises PreLoad, Load and Shown itself,
 * then the test expects ClientSize set on the dialog to reach the window until a Size change, and
 * no longer after it.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Xunit;

namespace ValidationClient.Tests
{
  public class AutoSizingDialogTests
  {
    class ShownDialog : AutoSizingDialog<bool>
    {
      public ShownDialog()
      {
        Resizable = true;
        OnPreLoad(EventArgs.Empty);
        OnLoad(EventArgs.Empty);
        OnShown(EventArgs.Empty);
      }

      public Size WindowClientSize => ((Dialog<bool>)this).ClientSize;
    }

    [Fact]
    public void TheWindowFollowsItsContentUntilTheUserResizesIt()
    {
      var dialog = new ShownDialog();
      Assert.True(dialog.Loaded);
      dialog.ClientSize = new Size(300, 200);
      Assert.Equal(new Size(300, 200), dialog.WindowClientSize);

      dialog.Size = new Size(500, 400);
      dialog.ClientSize = new Size(320, 220);
      Assert.Equal(new Size(300, 200), dialog.WindowClientSize);
    }
  }
}
