/*
 * Sets up the Accordion type once per application domain. It registers the four dependency
 * properties, each with a change callback, and the bubbling SelectionChanged routed event. It also
 * adds a class-wide handler that feeds every size change of any Accordion into the resizing logic.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VelnoLin.Fundamentals.UI.Controls.Extensions;

namespace VelnoLin.Fundamentals.UI.Controls
{
    public partial class Accordion : ItemsControl
    {
        #region Static Constructor

        static Accordion()
        {
            FillAvailableSpaceProperty = DependencyProperty.Register(nameof(FillAvailableSpace), typeof(bool), typeof(Accordion), new PropertyMetadata((dependencyObject, args) => HandleFillAvailableSpaceChanged(dependencyObject, args)));
            ItemHeaderTemplateProperty = DependencyProperty.Register(nameof(ItemHeaderTemplate), typeof(DataTemplate), typeof(Accordion), new PropertyMetadata((dependencyObject, args) => HandleItemHeaderTemplateChanged(dependencyObject, args)));
            // The callback passes only the old and new values on, so the selection is applied to
            // the containers without the event args.
            SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(Accordion), new PropertyMetadata((dependencyObject, args) => OnSelectedItemChanged(dependencyObject, args.OldValue, args.NewValue)));
            IsMultiselectProperty = DependencyProperty.Register(nameof(IsMultiselect), typeof(bool), typeof(Accordion), new PropertyMetadata((dependencyObject, args) => HandleIsMultiSelectChanged(dependencyObject, args)));
            

            SelectionChangedEvent = EventManager.RegisterRoutedEvent(nameof(SelectionChanged), RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(Accordion));

            // A class handler runs for every Accordion before instance handlers do, so height
            // changes reach HandleSizeChanged without each instance subscribing.
            EventManager.RegisterClassHandler(typeof(Accordion), SizeChangedEvent, new SizeChangedEventHandler((sender, args) => HandleSizeChanged(sender, args)));
        }

        #endregion

    }
}
