/*
 * Declares a hook that builds a WPF element for a filter using the supplied control factory.
 */
using System.Windows;
using Evvovik.Api.Common.V2.Shell;

namespace Evvovik.Api.Common.V2.ViewFilter
{
    public interface IViewFilterWithWidget
    {
        UIElement CreateUi(IControlFactory controlFactory);
    }
}
