/*
 * Gathers the ComponentResourceKey values that name converters for MediaItemPresenter. Each key
 * pairs the control type with a string id, so XAML can find a resource defined under the same type
 * and id. The class is abstract and has only static fields, so it only holds these keys.
 */
using System.Windows;

namespace VelnoLin.Fundamentals.UI.Controls
{
	public abstract class MediaItemPresenterResourceKeys
	{
		public static readonly ComponentResourceKey BooleanToVisibilityConverterKey =
			new ComponentResourceKey(
				typeof(MediaItemPresenter), "BooleanToVisibilityConverterKey");

		public static readonly ComponentResourceKey BooleanToVisibilityHiddenConverterKey =
			new ComponentResourceKey(
				typeof(MediaItemPresenter), "BooleanToVisibilityHiddenConverterKey");

		public static readonly ComponentResourceKey NullableBoolToVisiblityHiddenConverter =
			new ComponentResourceKey(
				typeof(MediaItemPresenter), "NullableBoolToVisiblityHiddenConverter");

		public static readonly ComponentResourceKey WasCreatedOnSiteConverterKey =
			new ComponentResourceKey(
				typeof(MediaItemPresenter), "WasCreatedOnSiteConverterKey");
	}
}
