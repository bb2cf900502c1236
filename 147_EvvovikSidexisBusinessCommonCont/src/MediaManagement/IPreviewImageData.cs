/*
 * Declares a pair of BitmapSource images, current and preview, with availability flags and a ready
 * flag, raising property-change notifications; each image can be updated alone or both at once.
 */
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaManagement
{
    public interface IPreviewImageData: INotifyPropertyChanged
    {
        bool IsDataReady { get; }
        bool IsCurrentAvailable { get; }
        bool IsPreviewAvailable { get; }
        BitmapSource Current { get; }
        BitmapSource Preview { get; }

        void SetDataToReady();

        void UpdateCurrent(BitmapSource current);

        void UpdatePreview(BitmapSource preview);

        void Update(BitmapSource current, BitmapSource preview);
    }
}
