using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Presentation.Model.MediaFrame
{
    /// <summary>
    /// The view model of a frame that shows a planar slice of a volume, with its focus point. The
    /// slice (set and shown) is the model's, read and written through.
    /// </summary>
    public class MediaFrameVolSliceViewModel : MediaFrameVolProjectionViewModelBase, IMediaFrameViewModelVolSliceProjection
    {
        public MediaFrameVolSliceViewModel(Func<IVolumeModelAdapter> volumeModelAdapterFactory, ILoggerService loggerService,
            INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener,
            INotifyPropertyChangedListener mediaRootPropertyChangedListener)
            : base(volumeModelAdapterFactory, loggerService, notifyPropertyChangedTalkThroughListener, mediaRootPropertyChangedListener)
        {
        }

        /// <summary>The slice frame shown; null when the model is no slice frame.</summary>
        public new IMediaFrameVolSliceProjection Model
        {
            get { return base.Model as IMediaFrameVolSliceProjection; }
            set { base.Model = value; }
        }

        public OrientedRectangle Slice
        {
            get { return Model?.Slice ?? default(OrientedRectangle); }
            set
            {
                var model = Model;
                if (model != null)
                    model.Slice = value;
            }
        }

        public OrientedRectangle EffectiveSlice
        {
            get { return Model?.EffectiveSlice ?? default(OrientedRectangle); }
            set
            {
                var model = Model;
                if (model != null)
                    model.EffectiveSlice = value;
            }
        }

        protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
            base.OnModelChangedAttachListener(listener);
            if (Model != null)
            {
                listener.AttachPassThrough(Model, model => model.Slice, this);
                listener.AttachPassThrough(Model, model => model.EffectiveSlice, this);
                listener.AttachPassThrough(Model, model => model.EffectiveSlice, this, vm => vm.FocusPointInCanvas);
            }
        }
    }
}
