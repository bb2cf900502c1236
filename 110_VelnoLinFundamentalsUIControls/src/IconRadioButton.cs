using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Fundamentals.UI.Controls.Converter;

namespace VelnoLin.Fundamentals.UI.Controls
{
    public class IconRadioButton : RadioButton, IIconContentControl
    {
        public static readonly DependencyProperty ContentPlacementProperty;
        public static readonly DependencyProperty IconHeightProperty;
        public static readonly DependencyProperty IconWidthProperty;
        public static readonly DependencyProperty IconBrushProperty;

        [System.ComponentModel.TypeConverter(typeof(ImageSourceConverter))]
        public static readonly DependencyProperty IconSourceProperty;
        protected static readonly Dictionary<string, string> PrefixDictionary;

        static IconRadioButton()
        {
            // The default content is the string "IconRadioButton", so an instance with no content
            // set shows that text.
            ContentProperty.OverrideMetadata(typeof(IconRadioButton), new FrameworkPropertyMetadata(nameof(IconRadioButton)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconRadioButton), new FrameworkPropertyMetadata(typeof(IconRadioButton)));

            // The default places the content to the right of the icon.
            ContentPlacementProperty = DependencyProperty.Register("ContentPlacement", typeof(Dock), typeof(IconRadioButton), new PropertyMetadata(Dock.Right));
            IconHeightProperty = DependencyProperty.Register("IconHeight", typeof(double), typeof(IconRadioButton), new PropertyMetadata(24d));
            IconWidthProperty = DependencyProperty.Register("IconWidth", typeof(double), typeof(IconRadioButton), new PropertyMetadata(24d));
            IconBrushProperty = DependencyProperty.Register("IconBrush", typeof(Brush), typeof(IconRadioButton), new PropertyMetadata(null));
            IconSourceProperty = DependencyProperty.Register("IconSource", typeof(ImageSource), typeof(IconRadioButton), new PropertyMetadata(null, HandleIconSourceChanged));
            // Keys are compared with StartsWith against the URI's LocalPath, so they need a
            // leading slash.
            PrefixDictionary = new Dictionary<string, string>
            { 
                { "/Evvovik", "Sidexis_" },
                { "/VelnoLin", "Ows_" },
                { string.Empty, string.Empty}
            };
        }

        public Dock ContentPlacement
        {
            get => (Dock)GetValue(ContentPlacementProperty);
            set => SetValue(ContentPlacementProperty, value);
        }

        public double IconHeight
        {
            get => (double)GetValue(IconHeightProperty);
            set => SetValue(IconHeightProperty, value);
        }

        public double IconWidth
        {
            get => (double)GetValue(IconWidthProperty);
            set => SetValue(IconWidthProperty, value);
        }

        public Brush IconBrush
        {
            get => (Brush)GetValue(IconBrushProperty);
            set => SetValue(IconBrushProperty, value);
        }

        [System.ComponentModel.TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource IconSource
        {
            get => (ImageSource)GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }

        private static void HandleIconSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is IconRadioButton uiControl)
                uiControl.OnIconSourceChanged();
        }

        protected virtual void OnIconSourceChanged()
        {
            // Clearing the source also clears the brush, so no stale icon stays visible.
            if (IconSource is null)
            {
                IconBrush = null;
                return;
            }

            Uri uri;
            if (IconSource is BitmapImage bitmapImage)
                uri = bitmapImage.UriSource;
            else if (IconSource is BitmapFrame bitmapFrame)
                Uri.TryCreate(bitmapFrame.ToString(), UriKind.Absolute, out uri);
            else
                uri = null;

            // Sources that are neither BitmapImage nor BitmapFrame, or a BitmapImage without
            // UriSource, leave the previous IconBrush unchanged.
            if (uri is null)
                return;

            // Entries are tried in insertion order and the first key that both prefixes the path
            // and resolves to an ImageBrush wins. The empty key matches every path, so it acts as
            // a last fallback that looks up the bare file name.
            var path = uri.IsAbsoluteUri ? uri.LocalPath : uri.OriginalString;
            foreach (var prefixPair in PrefixDictionary)
            {
                if (path.StartsWith(prefixPair.Key))
                {
                    // For a path "/VelnoLin/Icons/save.png" the key is "Ows_save", the prefix value
                    // followed by the file name without its extension.
                    var brushKey = $"{prefixPair.Value}{Path.GetFileNameWithoutExtension(path)}";

                    // Sometimes a brush for an icon is set as a static resource within the calling application.
                    if (TryFindResource(brushKey) is ImageBrush staticImageBrush)
                    {
                        // An entry already cached for this URI is kept, so a resource found later
                        // never replaces it.
                        if (!ImageToCachedBrushConverter.BrushCache.ContainsKey(uri))
                            ImageToCachedBrushConverter.BrushCache.Add(uri, staticImageBrush);

                        break;
                    }
                }
            }

            // This runs whether or not a resource was found, so the converter resolves the URI
            // from the cache or by its own means.
            IconBrush = new ImageToCachedBrushConverter().Convert(uri, null, null, null) as Brush;
        }
    }
}
