/*
 * Declares a lookless WPF control that carries the state of one media item as dependency
 * properties: five boolean flags, a nullable WasCreatedOnSite flag, a preview image and an icon.
 * It holds no drawing or logic of its own. Its look comes from the default style found through the
 * key set in the static constructor, and that style can bind to these properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VelnoLin.Fundamentals.UI.Controls
{
	/// <summary>
	/// A media item that can be represented by a small icon overlaided onto preview.
	/// Like a file.
	/// </summary>
	public class MediaItemPresenter : Control
	{
		/// <summary>
		/// Registered without metadata, so each of the five boolean flags defaults to false until
		/// it is set.
		/// </summary>
		public static readonly DependencyProperty IsLockedProperty =
			DependencyProperty.Register("IsLocked", typeof(bool), typeof(MediaItemPresenter));

		public static readonly DependencyProperty IsDeletedProperty =
			DependencyProperty.Register("IsDeleted", typeof(bool), typeof(MediaItemPresenter));

		public static readonly DependencyProperty IsHiddenProperty =
			DependencyProperty.Register("IsHidden", typeof(bool), typeof(MediaItemPresenter));

		public static readonly DependencyProperty IsOutsourcedProperty =
			DependencyProperty.Register("IsOutsourced", typeof(bool), typeof(MediaItemPresenter));

		public static readonly DependencyProperty HasDiagnosisProperty =
			DependencyProperty.Register("HasDiagnosis", typeof(bool), typeof(MediaItemPresenter));

		public bool IsOutsourced
		{
			get { return (bool)GetValue(IsOutsourcedProperty); }
			set { SetValue(IsOutsourcedProperty, value); }
		}

		/// <summary>
		/// Flag item deleted status (just flag file deleted in background).
		/// </summary>
		public bool IsDeleted
		{
			get { return (bool)GetValue(IsDeletedProperty); }
			set { SetValue(IsDeletedProperty, value); }
		}

		/// <summary>
		/// Flag specific item hidden status (just change visibility in the background)
		/// </summary>
		public bool IsHidden
		{
			get { return (bool)GetValue(IsHiddenProperty); }
			set { SetValue(IsHiddenProperty, value); }
		}


		/// <summary>
		/// Flag media item locked status (Just prompt if open file directly).
		/// </summary>
		public bool IsLocked
		{
			get { return (bool)GetValue(IsLockedProperty); }
			set { SetValue(IsLockedProperty, value); }
		}

		public bool HasDiagnosis
		{
			get { return (bool)GetValue(HasDiagnosisProperty); }
			set { SetValue(HasDiagnosisProperty, value); }
		}

		/// <summary>
		/// Nullable, so besides true and false it has a third state, null, which is also its
		/// default because the registration passes no metadata.
		/// </summary>
		public bool? WasCreatedOnSite
		{
			get { return (bool?)GetValue(WasCreatedOnSiteProperty); }
			set { SetValue(WasCreatedOnSiteProperty, value); }
		}

		public static readonly DependencyProperty WasCreatedOnSiteProperty =
			DependencyProperty.Register("WasCreatedOnSite", typeof(bool?), typeof(MediaItemPresenter));

		/// <summary>
		/// Registered without metadata, so PreviewImage and Icon are both null until assigned.
		/// </summary>
		public static readonly DependencyProperty PreviewImageProperty =
			DependencyProperty.Register("PreviewImage", typeof(ImageSource), typeof(MediaItemPresenter));

		public ImageSource PreviewImage
		{
			get { return (ImageSource)GetValue(PreviewImageProperty); }
			set { SetValue(PreviewImageProperty, value); }
		}

		public static readonly DependencyProperty IconProperty =
			DependencyProperty.Register("Icon", typeof(ImageSource), typeof(MediaItemPresenter));

		public ImageSource Icon
		{
			get { return (ImageSource)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

        /// <summary>
        /// Overriding the default style key makes WPF look up the theme style keyed by
        /// MediaItemPresenter instead of the one for Control; without it the control would not pick
        /// up its own template.
        /// </summary>
        static MediaItemPresenter()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaItemPresenter), new FrameworkPropertyMetadata(typeof(MediaItemPresenter)));
		}
	}
}
