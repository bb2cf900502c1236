using System.Collections.Generic;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Extensions;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// A free-hand line through anchor points (e.g. a nerve canal or a guide curve) drawn in a frame.
    /// </summary>
    public class FreeHandAnnotationModel : AnnotationModelBase, IAnchoredAnnotationModel
    {
        private ChangeActionList<MediaAnchor> _mediaAnchors;
        private Color _color;
        private double _thickness = 1.0;

        public FreeHandAnnotationModel()
            : this(null, Colors.Yellow)
        {
        }

        public FreeHandAnnotationModel(IEnumerable<MediaAnchor> mediaAnchors, Color color)
        {
            _mediaAnchors = CreateAnchorList(mediaAnchors);
            _color = color;
        }

        /// <summary>
        /// The line's points in volume coordinates; a change raises PropertyChanged for MediaAnchors
        /// (once per bulk change).
        /// </summary>
        public ChangeActionList<MediaAnchor> MediaAnchors => _mediaAnchors;

        public Color Color
        {
            get { return _color; }
            set { CompareSetRaiseProperty(ref _color, value); }
        }

        public double Thickness
        {
            get { return _thickness; }
            set { CompareSetRaiseProperty(ref _thickness, value); }
        }

        /// <summary>
        /// The copy gets its own anchor list, so moving its points leaves the original alone.
        /// </summary>
        public override IAnnotationModel Copy()
        {
            var copy = (FreeHandAnnotationModel)base.Copy();
            copy._mediaAnchors = copy.CreateAnchorList(_mediaAnchors);
            return copy;
        }

        private ChangeActionList<MediaAnchor> CreateAnchorList(IEnumerable<MediaAnchor> mediaAnchors)
        {
            var list = new ChangeActionList<MediaAnchor>(() => RaisePropertyChanged(nameof(MediaAnchors)));
            if (mediaAnchors != null)
            {
                list.AddRange(mediaAnchors);
            }

            return list;
        }
    }
}
