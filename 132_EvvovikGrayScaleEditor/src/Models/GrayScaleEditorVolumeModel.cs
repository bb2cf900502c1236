using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Sidexis.Business.Common.Media;

namespace Evvovik.GrayScaleEditor.Models
{
    /// <summary>
    /// Volume wrapper the editor's frames are built on: it holds the edited grayscale window
    /// locally, so the views show it at once, and writes it to the wrapped volume only in Update.
    /// </summary>
    internal sealed class GrayScaleEditorVolumeModel : EvvovikVolumeModel
    {
        private GrayscaleAdjustment _effectiveGrayscaleAdjustment;

        public GrayScaleEditorVolumeModel(IVolumeModel volume) : base(volume)
        {
            _effectiveGrayscaleAdjustment = volume.EffectiveGrayscaleAdjustment;
        }

        public override GrayscaleAdjustment EffectiveGrayscaleAdjustment
        {
            get => _effectiveGrayscaleAdjustment;
            set
            {
                if (Equals(_effectiveGrayscaleAdjustment, value))
                {
                    return;
                }

                _effectiveGrayscaleAdjustment = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(EffectiveGrayscaleAdjustment)));
            }
        }

        /// <summary>
        /// Commits the held window to the wrapped volume, then saves it.
        /// </summary>
        public override void Update()
        {
            InternalVolume.EffectiveGrayscaleAdjustment = _effectiveGrayscaleAdjustment;
            InternalVolume.Update();
        }
    }
}
