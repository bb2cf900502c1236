using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Sidexis.UIControls.OptionsControl
{
  // Special ListBoxItem used to display an Option in an OptionsControl which is selectable
  public class OptionsControlItem : ListBoxItem
  {
    // use the default style defined for this item
    static OptionsControlItem()
    {
      // Like OptionsControl, this needs a style keyed by its own type in the theme resources.
      DefaultStyleKeyProperty.OverrideMetadata(
        typeof(OptionsControlItem), new FrameworkPropertyMetadata(typeof(OptionsControlItem)));
    }
  }
}
