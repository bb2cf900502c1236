/*
 * A ListBox-derived hamburger menu that adds an open state (IsChecked), a content slot with a
 * docking side, a header template and an icon described by size, brush and image source. Its look
 * comes from a theme style keyed by its own type. OnApplyTemplate captures the template's popup
 * root, so a left click outside it while the menu is checked closes the menu and swallows the
 * click. Setting IconSource derives IconBrush: the image URI is mapped through a prefix table to a
 * resource key, a matching ImageBrush is put in the converter's shared cache, and the converter
 * then yields the brush.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using VelnoLin.Fundamentals.UI.Controls.Converter;
using System.IO;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// Names the template element whose area counts as inside the open menu; OnApplyTemplate looks
    /// it up by this name.
    /// </summary>
    [System.Windows.TemplatePart(Name="PART_PopupRoot", Type=typeof(FrameworkElement))]
    public class HamburgerMenuControl : ListBox, IIconContentControl
    {
        #region Constructsor

        /// <summary>
        /// Defaults are Dock.Right for placement and 24 by 24 for the icon, and only IconSource has
        /// a change callback. The style key override makes the theme style for this type apply
        /// instead of the ListBox one.
        /// </summary>
        static HamburgerMenuControl()
        {
            ContentPlacementProperty = DependencyProperty.Register("ContentPlacement", typeof(Dock), typeof(HamburgerMenuControl), new PropertyMetadata(Dock.Right));
            IconHeightProperty = DependencyProperty.Register("IconHeight", typeof(double), typeof(HamburgerMenuControl), new PropertyMetadata(24.0));
            IconWidthProperty = DependencyProperty.Register("IconWidth", typeof(double), typeof(HamburgerMenuControl), new PropertyMetadata(24.0));
            IconBrushProperty = DependencyProperty.Register("IconBrush", typeof(Brush), typeof(HamburgerMenuControl), new PropertyMetadata(null));
            IconSourceProperty = DependencyProperty.Register("IconSource", typeof(ImageSource), typeof(HamburgerMenuControl), new PropertyMetadata(null, HandleIconSourceChanged));
            ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(HamburgerMenuControl), new PropertyMetadata(null));
            IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(HamburgerMenuControl), new PropertyMetadata(false));
            HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(HamburgerMenuControl), new PropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HamburgerMenuControl), new FrameworkPropertyMetadata(typeof(HamburgerMenuControl)));
        }

        #endregion

        #region Dependency Properties

        public DataTemplate HeaderTemplate
        {
            get
            {
                return (DataTemplate)GetValue(HeaderTemplateProperty);
            }

            set
            {
                SetValue(HeaderTemplateProperty, value);
            }
        }

        public static readonly DependencyProperty HeaderTemplateProperty;

        public bool IsChecked
        {
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
            set
            {
                this.SetValue(IsCheckedProperty, value);
            }
        }

        public static readonly DependencyProperty IsCheckedProperty;

        public object Content
        {
            get
            {
                return GetValue(ContentProperty);
            }

            set
            {
                SetValue(ContentProperty, value);
            }
        }

        public static readonly DependencyProperty ContentProperty;

        public Dock ContentPlacement
        {
            get
            {
                return (Dock)GetValue(ContentPlacementProperty);
            }

            set
            {
                SetValue(ContentPlacementProperty, value);
            }
        }

        public static readonly DependencyProperty ContentPlacementProperty;

        public double IconHeight
        {
            get
            {
                return (double)GetValue(IconHeightProperty);
            }

            set
            {
                SetValue(IconHeightProperty, value);
            }
        }

        public static readonly DependencyProperty IconHeightProperty;

        public double IconWidth
        {
            get
            {
                return (double)GetValue(IconWidthProperty);
            }

            set
            {
                SetValue(IconWidthProperty, value);
            }
        }

        public static readonly DependencyProperty IconWidthProperty;

        public Brush IconBrush
        {
            get
            {
                return (Brush)GetValue(IconBrushProperty);
            }

            set
            {
                SetValue(IconBrushProperty, value);
            }
        }

        public static readonly DependencyProperty IconBrushProperty;

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource IconSource
        {
            get
            {
                return (ImageSource)GetValue(IconSourceProperty);
            }

            set
            {
                SetValue(IconSourceProperty, value);
            }
        }

        [TypeConverter(typeof(ImageSourceConverter))]
        public static readonly DependencyProperty IconSourceProperty;

        #endregion
        
        #region Public Members

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Without PART_PopupRoot a detached element is used; it is never under the mouse, so
            // every click while checked then closes the menu.
            _popupRoot = GetTemplateChild("PART_PopupRoot") as FrameworkElement ?? new FrameworkElement();
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseLeftButtonDown(args);

            // This is the tunnelling preview phase, so marking the event handled keeps the click
            // from reaching the list items, while a click inside the popup root passes through
            // untouched.
            if (IsChecked && !_popupRoot.IsMouseOver)
            {
                args.Handled = true;
                IsChecked = false;
            }
        }

        #endregion

        #region Private Methods

        private static void HandleIconSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            // Forwards to the overridable instance method; any object that is not this control is
            // skipped.
            var control = dependencyObject as HamburgerMenuControl;

            control?.OnIconSourceChanged();
        }

        protected virtual void OnIconSourceChanged()
        {
            // Reset to null if IconSource is null
            if (IconSource == null)
            {
                IconBrush = null;
                return;
            }

            // Only BitmapFrame and BitmapImage sources yield a URI; for any other ImageSource
            // imageUri stays null and IconBrush keeps its old value.
            var frame = IconSource as BitmapFrame;
            var wrapper = IconSource as BitmapImage;

            Uri imageUri = null;

            if (frame != null)
            {
                // A BitmapFrame gives its location only through its string form, which is used
                // only when it is a valid absolute URI.
                Uri.TryCreate(frame.ToString(), UriKind.Absolute, out imageUri);
            }

            if (wrapper != null)
            {
                imageUri = (Uri)wrapper.UriSource;
            }

            if (imageUri != null)
            {
                var path = imageUri.IsAbsoluteUri ? imageUri.LocalPath : imageUri.OriginalString;

                // Stops at the first prefix whose key finds an ImageBrush; a matching prefix whose
                // resource is missing lets the loop try the remaining entries.
                foreach (var prefix in PrefixDictionary)
                {
                    if (path.StartsWith(prefix.Key))
                    {
                        // The key is the mapped prefix followed by the file name without
                        // extension. For example, "/VelnoLin/Icons/Home.png" gives "Ows_Home".
                        var resourceKey = string.Format("{0}{1}", prefix.Value, Path.GetFileNameWithoutExtension(path));

                        // TryFindResource returns null instead of throwing when the key is absent,
                        // and the cast also gives null for a resource of another type.
                        var brush = TryFindResource(resourceKey) as ImageBrush;

                        if (brush != null)
                        {
                            // Store in cache
                            if (VelnoLin.Fundamentals.UI.Controls.Converter.ImageToCachedBrushConverter.BrushCache.ContainsKey(imageUri) == false)
                            {
                                VelnoLin.Fundamentals.UI.Controls.Converter.ImageToCachedBrushConverter.BrushCache.Add(imageUri, brush);
                            }

                            break;
                        }
                    }
                }

                // Runs whether or not a resource was found, with the same URI that keys the cache
                // entry added above; a non-Brush result sets IconBrush to null.
                IconBrush = new VelnoLin.Fundamentals.UI.Controls.Converter.ImageToCachedBrushConverter().Convert(imageUri, null, null, null) as Brush;
            }
        }

        #endregion
        
        #region Private Fields

        /// <summary>
        /// Maps path prefixes to resource key prefixes. The empty key matches every path, so the
        /// bare file name, such as Home for /Other/Home.png, is a candidate key too.
        /// </summary>
        private static readonly Dictionary<string, string> PrefixDictionary = new Dictionary<string, string> 
        { 
            { "/Evvovik", "Sidexis_" },
            { "/VelnoLin", "Ows_" },            
            { string.Empty, string.Empty}, 
        };

        /// <summary>
        /// Set by OnApplyTemplate and read by the preview click handler to tell clicks inside the
        /// menu from clicks outside.
        /// </summary>
        private FrameworkElement _popupRoot;

        #endregion
    }
}
