using System;
using Eto.Forms;

namespace ValidationClient.Views
{
  /// <summary>
  /// A list of controls, each behind a bullet.
  /// </summary>
  class BulletListLayout : TableLayout
  {
    public void AddItem(Control item)
    {
      Rows.Add(new TableRow(new Label { Text = "\u2022" }, new TableCell(item, true)));
    }

    public void AddButton(string text, EventHandler<EventArgs> click)
    {
      var button = new Button { Text = text };
      button.Click += click;
      AddItem(button);
    }
  }
}
