using System;
using System.Linq.Expressions;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.MediaFrame;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Presentation.Imaging3D
{
    /// <summary>
    /// This is a subclass of MediaFrameVolPanoramaViewModel with added members for Panorama Inspector.
    /// </summary>
    public class PanoramaInspectorViewModel : MediaFrameVolPanoramaViewModel, IPanoramaInspectorViewModel
    {
        #region Private fields
        private Visibility _visibility;
        private double _boundingThickness;
        private bool _invertTextColor;
        #endregion

        #region Constructors
        /// <summary>
        /// This constructor calls the base constructor, sets Visibility of the instance, and sets IsTextColorInverted to false.
        /// </summary>
        public PanoramaInspectorViewModel(Func<IVolumeModelAdapter> volumeModelAdapterFactory, 
                                          ILoggerService loggerService, 
                                          INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener,
                                          INotifyPropertyChangedListener mediaRootPropertyChangedListener) : 
            base(volumeModelAdapterFactory, loggerService, notifyPropertyChangedTalkThroughListener, mediaRootPropertyChangedListener)
        {
            // Going through the property raises a change notification; the text flag is set on the
            // field, so it raises none.
            Visibility = Visibility.Visible;
            _invertTextColor = false;
        }
        #endregion

        #region IPanoramaInspectorViewModel members
        /// <summary>
        /// Gets and sets Bottom bounding thickness of the inspector so the inspector cannot be moved beyond that range
        /// </summary>
        public double BoundingThickness
        {
            get { return _boundingThickness; }
            // BoundingThickness is the full depth range; the view clamps the depth position to
            // within half of it on each side.
            set { CompareSetRaiseProperty(ref _boundingThickness, value, () => BoundingThickness); }
        }
        /// <summary>
        /// Gets and sets visibility of the inspector
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                CompareSetRaiseProperty(ref _visibility, value, () => Visibility);
            }
        }

        /// <summary>
        /// Only full view opacity is inverted
        /// </summary>
        public bool IsTextColorInverted
        {
            get
            {
                return _invertTextColor;
            }
            set
            {
                CompareSetRaiseProperty(ref _invertTextColor, value, () => IsTextColorInverted);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// This is an override of property, made visible from base which overrides the type from IMediaFrameViewModelVolProjection.
        /// </summary>
        public new IMediaFramePanoramaInspectorModel Model
        {
            // The cast returns null when the base model is not a panorama inspector model, so
            // callers must allow for null.
            get { return base.Model as IMediaFramePanoramaInspectorModel; }
            set { base.Model = value; }
        }
        #endregion
        
        #region Protected members
        protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
            base.OnModelChangedAttachListener(listener);
            // The thickness is copied on each region change, so the drag bounds follow the current
            // default panorama region.
            listener.Attach(Model, model => model.DefaultPanoramaRegion, () =>
            {
                BoundingThickness = Model.DefaultPanoramaRegion.Thickness;
            });
        }
        #endregion
    }
}
