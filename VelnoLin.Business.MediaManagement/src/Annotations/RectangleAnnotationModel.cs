using System;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// The position guide outlining where another frame's slice plane cuts this frame.
    /// </summary>
    public class RectangleAnnotationModel : AnnotationModelBase, IRectangleAnnotationModel
    {
        private OrientedRectangle _slice;
        private DashStyle _style = DashStyles.Solid;
        private double _thickness = 1.0;

        public RectangleAnnotationModel()
        {
        }

        /// <summary>
        /// Outlines the slice of the frame with the guid <paramref name="mediaFrameSliceGuid"/>.
        /// </summary>
        public RectangleAnnotationModel(Guid mediaFrameSliceGuid, OrientedRectangle slice, RectangleAnnotationAppearance appearance)
        {
            MediaFrameSliceGuid = mediaFrameSliceGuid;
            _slice = slice;
            Appearance = appearance;
        }

        /// <summary>
        /// The guid of the frame whose slice is outlined.
        /// </summary>
        public Guid MediaFrameSliceGuid { get; }

        /// <summary>
        /// The outlined slice; follows the slice frame when it moves.
        /// </summary>
        public OrientedRectangle Slice
        {
            get { return _slice; }
            set
            {
                if (CompareSetRaiseProperty(ref _slice, value))
                    RaisePropertyChanged(nameof(Rectangle));
            }
        }

        /// <summary>
        /// The rectangle drawn: the outlined slice (<see cref="Slice"/>), set to the slice frame's
        /// effective slice when that frame moves.
        /// </summary>
        public OrientedRectangle Rectangle
        {
            get { return _slice; }
            set
            {
                if (CompareSetRaiseProperty(ref _slice, value))
                    RaisePropertyChanged(nameof(Slice));
            }
        }

        public RectangleAnnotationAppearance Appearance { get; }

        public DashStyle Style
        {
            get { return _style; }
            set { CompareSetRaiseProperty(ref _style, value); }
        }

        public double Thickness
        {
            get { return _thickness; }
            set { CompareSetRaiseProperty(ref _thickness, value); }
        }
    }
}
