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
  }
}
