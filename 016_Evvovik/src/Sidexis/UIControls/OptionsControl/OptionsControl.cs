using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Sidexis.UIControls.OptionsControl
{
  // A listbox used to display possible Options to be selected by the user 
  public class OptionsControl : ListBox
  {
    // define DependencyProperty for the Caption
    public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
        "Caption",
        typeof(string),
        typeof(OptionsControl),
        new PropertyMetadata(null));

    // define DependencyProperty for the Question
    public static readonly DependencyProperty QuestionProperty = DependencyProperty.Register(
        "Question",
        typeof(string),
        typeof(OptionsControl),
        new PropertyMetadata(null));

    // use the default style defined for this control
    static OptionsControl()
    {
      // Needs a theme style keyed by this type; without one the control has no template and shows
      // nothing.
      DefaultStyleKeyProperty.OverrideMetadata(
        typeof(OptionsControl), new FrameworkPropertyMetadata(typeof(OptionsControl)));
    }
    
    // the title of the Options Control
    public string Caption
    {
      get
      {
        return (string)this.GetValue(CaptionProperty);
      }
      set
      {
        this.SetValue(CaptionProperty, value);
      }
    }

    // a question related to this Options Control
    public string Question
    {
      get
      {
        return (string)this.GetValue(QuestionProperty);
      }
      set
      {
        this.SetValue(QuestionProperty, value);
      }
    }

    // tell the ListBox to use our custom ListBoxItems
    protected override DependencyObject GetContainerForItemOverride()
    {
      // Also keeps the OptionsControlItem default style on generated containers. Items that are
      // already ListBoxItems are used as their own containers and do not go through here.
      return new OptionsControlItem();
    }
    
  }
}
