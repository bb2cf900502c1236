/*
 * Renders a ViewsetDto to a WPF BitmapSource. The overloads add icon and preview switches and a
 * desired width, and the last overload takes all of them.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts
{
    using System.Windows.Media.Imaging;
    using VelnoLin.Data.Dto.Viewsets;

    public interface IViewsetRenderer
    {
        BitmapSource Render(ViewsetDto viewsetDto);
        BitmapSource Render(ViewsetDto viewsetDto, bool renderIcon, bool renderPreview);
        BitmapSource Render(ViewsetDto viewsetDto, double desiredWidth);
        BitmapSource Render(ViewsetDto viewsetDto, bool renderIcon, bool renderPreview, double desiredWidth);
    }
}
