using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Evvovik.Api.Common.V2.UiControls
{
    /// <summary>
    /// Indicating an row of an accordion.
    /// You can add some header and some content for giving rows a context.
    /// Sadly you'd write something like:
    ///
    /// 	<![CDATA[
    ///     <AccordionControl>
    ///    	    <AccordionItem Heading="Some Header Text">
    ///    		    <AccordionItem.Content>
    ///    			    <TextBlock Text="Brrrr,  so much cold outside!"/>
    ///    		    </AccordionItem.Content>
    ///    	    </AccordionItem>
    ///     </AccordionControl>
    ///     ]]>
    ///
    /// </summary>
    [Obsolete("!!!Don't use this Class. It'll be removed as soon as possible !!!" , false)]
    public class AccordionItem
    {
        /// <summary>
        /// The Header of this row.
        /// It will be the top element of the row.
        /// </summary>
        public string Heading { get; set; }

        /// <summary>
        /// My Content
        /// </summary>
        public object Content { get; set; }
    }

    /// <summary>
    /// The AccordionControl is using a system internal control to provide the
    /// Functionality of an Accordion.
    /// It's just a wrapper control similar to a TabControl.
    /// As the TabControl is just a wrapper for a TabItemsControl which is
    /// internal.
    /// The difference here to the common usage of a control is that you need to
    /// use XAML for defining the content.
    /// It's because of the "XAML-First" Appoach which Wpf uses.
    /// Thus if someone provided a factory method for getting an
    /// AccordionItemsControl the ClassicAccordionControl (like WPF ToolKit)
    /// will be used,. If not the ModernAccordionControl (like WPF GUI Library)
    /// will be used.
    /// </summary>
    [ContentProperty("Children")]
    [Obsolete("!!!Don't use this Class. It'll be removed as soon as possible !!!", false)]
    public class AccordionControl : ContentControl
    {
        /// <summary>
        /// This factory Method is used for creating a ItemControl.
        /// If you don't provide your own this control can't do anything.
        /// </summary>
        public static Func<ItemsControl> InnerControlFactory;

        /// <summary>
        /// Assigned once from the static factory in the constructor and never replaced.
        /// </summary>
        private readonly ItemsControl _itemsControl;

        public AccordionControl()
        {
            Children = new List<AccordionItem>();
            // InnerControlFactory must be set before any instance is built; if it is null this
            // line throws NullReferenceException.
            _itemsControl = InnerControlFactory();
            Content = _itemsControl;
            Loaded += OnLoaded;
        }

        /// <summary>
        /// This property is for ContentProperty, so you can
        /// directly write a row in this Accordion
        /// </summary>
        //Everytime you type AccordionItem, it will add it to this Collection
        public List<AccordionItem> Children { get; set; }


        /// <summary>
        /// As we don't have Templates, we need to wait until this element
        /// is actually loaded.
        /// After it's loaded we'll just add all added elements.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribing first makes the copy run only once even if the control is loaded again
            // after being unloaded.
            Loaded -= OnLoaded;
            // Only items present at the first load are copied; items added to Children later never
            // reach the inner control.
            foreach (var accordionItem in Children)
            {
                _itemsControl.Items.Add(accordionItem);
            }
        }
    }
}
