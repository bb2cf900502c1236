using System;
using System.ComponentModel;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    /// <summary>
    /// A frame showing a 2D raster image (its media root). The frame shows the image's pixels
    /// through its own data filter, mirrored as the image says and turned by
    /// <see cref="FrameRotation"/>, which follows the image's <see cref="Rotation"/>.
    /// <para>
    /// Turning and mirroring the image (<see cref="RotateByAngle"/>, <see cref="Mirror"/>) change
    /// the medium and store it; <see cref="RotateMediaFrameByAngle"/> turns the frame's view only,
    /// e.g. to bring a restored frame in line with an image turned since. When the view followed a
    /// turn (content size, panning), <see cref="AccomodatedRotation"/> changes, so that layouts
    /// fit the frame anew.
    /// </para>
    /// </summary>
    public class MediaFrameRasterImageModel : MediaFrameBase, IMediaFrameRasterImageModel
    {
        private IRasterImageModel _rasterImage;
        private IRasterImageSource _dataFilter;
        private double _frameRotation;
        private double _accomodatedRotation;

        static MediaFrameRasterImageModel()
        {
            // The base map copied the panning as shown, so the copy takes the turn without turning its view again.
            CopyMapper.DefineMap<MediaFrameRasterImageModel, MediaFrameRasterImageModel>()
                .Action((src, dest) => dest.SetFrameRotation(src.FrameRotation));
        }

        public MediaFrameRasterImageModel(MediaFrameBaseDIArgs diArgs)
            : base(diArgs)
        {
        }

        /// <summary>The shown image; null while the frame shows none.</summary>
        public IRasterImageModel RasterImage => _rasterImage;

        /// <summary>
        /// The data filter the frame's pixels pass through before display, made for this frame when
        /// it got its image (the pixels unchanged unless a frame type makes another); null without image.
        /// </summary>
        public IRasterImageSource DataFilter
        {
            get { return _dataFilter; }
            private set { CompareSetRaiseProperty(ref _dataFilter, value); }
        }

        /// <summary>
        /// The image's turn (clockwise degrees in [0, 360)), as stored with the image; setting it
        /// turns the image (not stored until the image is), and the frame follows.
        /// </summary>
        public double Rotation
        {
            get { return _rasterImage == null ? 0.0 : RasterImageOrientation.Normalize(_rasterImage.Rotation); }
            set
            {
                var rasterImage = _rasterImage ?? throw new InvalidOperationException($"{this} shows no raster image to turn.");
                rasterImage.Rotation = RasterImageOrientation.Normalize(value);
                FollowRasterImageRotation();
            }
        }

        /// <summary>The turn (clockwise degrees in [0, 360)) the frame shows its image with.</summary>
        public double FrameRotation => _frameRotation;

        /// <summary>
        /// The turn the frame's view (content size, panning) has been brought in line with; it
        /// changes after the view followed a turn of the frame.
        /// </summary>
        public double AccomodatedRotation => _accomodatedRotation;

        /// <summary>The image as shown: its pixel size, width and height swapped when it stands on its side.</summary>
        public override Size ContentSize
        {
            get
            {
                var image = (_rasterImage as IRasterImageModelInternal)?.DefaultRasterImage;
                if (image == null)
                    return new Size(0, 0);

                var header = image.Header;
                return RasterImageOrientation.SwapsSides(_frameRotation)
                    ? new Size(header.PixelHeight, header.PixelWidth)
                    : new Size(header.PixelWidth, header.PixelHeight);
            }
        }

        public override bool Accepts(IMediaBaseModel media) => media is IRasterImageModel;

        public override bool Accepts(IMediaSummaryContainer mediaSummaryContainer) => mediaSummaryContainer is IRasterImageContainer;

        /// <summary>A 2D image takes every interaction except those of volumes and 3D scenes.</summary>
        public override bool CanHandleInteraction(IInteraction interaction)
        {
            return interaction != null
                   && !(interaction is Clipping3DInteraction)
                   && !(interaction is EndoLayoutInteraction)
                   && !(interaction is STLEditorInteraction);
        }

        #region Turning and mirroring

        /// <summary>The image can be turned by quarter turns while it may be changed (neither deleted nor outsourced).</summary>
        public bool CanRotateByAngle(double angle)
        {
            return IsChangeable(_rasterImage) && RasterImageOrientation.IsQuarterTurn(angle);
        }

        /// <summary>Turns the image clockwise by <paramref name="angle"/> degrees and stores it; the frame follows.</summary>
        public void RotateByAngle(double angle)
        {
            if (!CanRotateByAngle(angle))
                throw new InvalidOperationException($"{this} cannot turn its image by {angle} degrees.");

            var rasterImage = _rasterImage;
            rasterImage.Rotation = RasterImageOrientation.Normalize(rasterImage.Rotation + angle);
            FollowRasterImageRotation();
            StoreDisplayChange(rasterImage);
        }

        /// <summary>Turns the frame's view clockwise by <paramref name="angle"/> degrees; the image stays as it is.</summary>
        public void RotateMediaFrameByAngle(double angle)
        {
            if (double.IsNaN(angle) || double.IsInfinity(angle))
                throw new ArgumentOutOfRangeException(nameof(angle), angle, "A frame turns by a finite angle.");

            TurnView(angle);
        }

        /// <summary>The shown image can be mirrored about one axis or both while it may be changed.</summary>
        public bool CanMirror(AxisAligned2DMirroring mirroring)
        {
            return IsChangeable(_rasterImage) && RasterImageOrientation.IsMirroring(mirroring);
        }

        /// <summary>
        /// Mirrors the image as shown about <paramref name="mirroring"/> (mirroring about an axis
        /// again takes it back) and stores it.
        /// </summary>
        public void Mirror(AxisAligned2DMirroring mirroring)
        {
            if (!CanMirror(mirroring))
                throw new InvalidOperationException($"{this} cannot mirror its image {mirroring}.");

            var rasterImage = _rasterImage;
            rasterImage.Mirroring = RasterImageOrientation.Mirror(rasterImage.Mirroring, mirroring, rasterImage.Rotation);
            StoreDisplayChange(rasterImage);
        }

        private static bool IsChangeable(IRasterImageModel rasterImage)
        {
            return rasterImage != null && !rasterImage.IsDeleted && !rasterImage.IsOutsourced;
        }

        /// <summary>
        /// Makes the preview anew from the turned or mirrored image; the image stores it with its
        /// turn and mirroring when the image is stored already.
        /// </summary>
        private static void StoreDisplayChange(IRasterImageModel rasterImage)
        {
            rasterImage.CreateOrRefreshPreviewImage();
        }

        /// <summary>Turns the frame's view by the turn between the frame and its image, if any.</summary>
        private void FollowRasterImageRotation()
        {
            if (_rasterImage == null)
                return;

            var turn = RasterImageOrientation.TurnBetween(_frameRotation, _rasterImage.Rotation);
            if (turn > 0)
                TurnView(turn);
        }

        /// <summary>
        /// Turns the frame by <paramref name="angle"/> about the frame's centre: the panning turns
        /// along, so the part of the image in view stays in view, and the content size follows.
        /// </summary>
        private void TurnView(double angle)
        {
            var radians = angle * Math.PI / 180.0;
            var cos = Math.Cos(radians);
            var sin = Math.Sin(radians);
            var panning = Panning;

            // Frame pixels run right and down, so a clockwise turn takes right to down.
            Panning = new Vector(panning.X * cos - panning.Y * sin, panning.X * sin + panning.Y * cos);
            SetFrameRotation(_frameRotation + angle);
        }

        /// <summary>Takes <paramref name="rotation"/> as the frame's turn and brings the view in line with it.</summary>
        private void SetFrameRotation(double rotation)
        {
            var normalized = RasterImageOrientation.Normalize(rotation);
            if (CompareSetRaiseProperty(ref _frameRotation, normalized, nameof(FrameRotation)))
                RaiseViewChanged();

            CompareSetRaiseProperty(ref _accomodatedRotation, _frameRotation, nameof(AccomodatedRotation));
        }

        #endregion

        #region Media

        /// <summary>
        /// A new data filter of the frame for <paramref name="rasterImage"/>: the image's pixels
        /// unchanged unless a frame type makes another.
        /// </summary>
        protected virtual IRasterImageSource CreateDataFilter(IRasterImageModel rasterImage)
        {
            return new IdentityRasterImageSource(rasterImage);
        }

        /// <summary>
        /// The frame follows the new image: it listens to it, makes its data filter and shows it
        /// with the image's turn.
        /// </summary>
        protected override void OnMediaRootChanged(IMediaBaseModel oldMediaRoot, IMediaBaseModel newMediaRoot)
        {
            if (_rasterImage != null)
                _rasterImage.PropertyChanged -= RasterImagePropertyChanged;

            _rasterImage = newMediaRoot as IRasterImageModel;
            if (_rasterImage != null)
                _rasterImage.PropertyChanged += RasterImagePropertyChanged;

            DataFilter = _rasterImage == null ? null : CreateDataFilter(_rasterImage);
            SetFrameRotation(Rotation);
            RaisePropertyChanged(nameof(RasterImage));
            RaisePropertyChanged(nameof(Rotation));
        }

        private void RasterImagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!ReferenceEquals(sender, _rasterImage))
                return;

            switch (e.PropertyName)
            {
                case nameof(IRasterImageModel.Rotation):
                    FollowRasterImageRotation();
                    RaisePropertyChanged(nameof(Rotation));
                    break;
                case nameof(IRasterImageModelInternal.DefaultRasterImage):
                    // New pixels may be of another size.
                    RaiseViewChanged();
                    break;
            }
        }

        public override void OnClosed()
        {
            if (_rasterImage != null)
                _rasterImage.PropertyChanged -= RasterImagePropertyChanged;

            base.OnClosed();
        }

        #endregion
    }
}
