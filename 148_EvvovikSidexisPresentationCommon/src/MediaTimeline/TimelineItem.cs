/*
 * Exposes a bitmap through the Image dependency property, which defaults to null, so that
 * bindings, styles and templates can set and show the picture for each timeline entry.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
	public class TimelineItem : ContentControl
	{
		public static readonly DependencyProperty ImageProperty = System.Windows.DependencyProperty.Register("Image", typeof(BitmapImage), typeof(TimelineItem), new PropertyMetadata(null));

		public BitmapImage Image
		{
			get
			{
				return (BitmapImage)GetValue(ImageProperty);
			}
			set
			{
				SetValue(ImageProperty, value);
			}
		}

		public TimelineItem()
		{
		}
	}
}
