/*
 * Picks a data template by looking up a resource keyed by the item's runtime type, starting at the
 * container and searching upward. If none is found it falls back to a resource named by
 * DefaultResourceKey, and otherwise returns null.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser
{
	public class TypeMappedTemplateSelector : DataTemplateSelector
	{
		public string DefaultResourceKey { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			var framework = container as FrameworkElement;

			if (framework == null || item == null)
			{
				return null;
			}

			// The key is the exact runtime type, so an item of a derived class needs its own keyed
			// template; a template keyed by its base type is not found here.
			var result = framework.TryFindResource(item.GetType()) as DataTemplate;

			if (result == null)
			{
				if (!string.IsNullOrWhiteSpace(DefaultResourceKey))
				{
					return framework.TryFindResource(DefaultResourceKey) as DataTemplate;
				}

				result = null;
			}

			return result;
		}
	}
}
