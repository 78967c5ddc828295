/*
 * A ListBox that scrolls each newly selected item into view whenever the selection changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace McKM.UI.Controls
{
  public class AutoScrollListBox : ListBox
  {
    public AutoScrollListBox()
    {
      SelectionChanged += this.ListBoxScroll_SelectionChanged;
    }

    private void ListBoxScroll_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      this.ScrollIntoView(SelectedItem);
    }
  }
}
