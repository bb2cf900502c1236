/*
 * Slice view model that exposes a typed Sidexis slice model and mirrors the model's title into
 * Title. The typed model is cached and checked against Model by reference on each access, so
 * swapping the model triggers a fresh cast. ResetSliceRotation forwards to that typed model.
 */
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.MediaFrame;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using System;

namespace Evvovik.Presentation.Imaging3D
{
    public class SidexisMediaFrameSliceViewModel : MediaFrameVolSliceViewModel, ISidexisMediaFrameSliceViewModel
    {
        private ISidexisMediaFrameSlice _sidexisMediaFrameSlice;

        public SidexisMediaFrameSliceViewModel(Func<IVolumeModelAdapter> volumeModelAdapterFactory, ILoggerService loggerService,
            INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener, INotifyPropertyChangedListener mediaRootPropertyChangedListener)
            : base(volumeModelAdapterFactory, loggerService, notifyPropertyChangedTalkThroughListener, mediaRootPropertyChangedListener)
        {
            _sidexisMediaFrameSlice = null;
        }

        private ISidexisMediaFrameSlice SidexisMediaFrameSlice
        {
            get
            {
                // The cache counts only when it is the very same instance as the current Model.
                if (_sidexisMediaFrameSlice != null && ReferenceEquals(_sidexisMediaFrameSlice, Model)) return _sidexisMediaFrameSlice;

                try
                {
                    // A model of the wrong type throws InvalidCastException, which is logged and
                    // leaves null. A null Model casts to null without logging.
                    _sidexisMediaFrameSlice = (ISidexisMediaFrameSlice)Model;
                }
                catch (InvalidCastException e)
                {
                    _sidexisMediaFrameSlice = null;
                    Logger.Error("SidexisMediaFrameSliceViewModel: attached model has an incorrect type: SidexisMediaFrameSlice expected!");
                    Logger.Error(e.Message);
                }

                return _sidexisMediaFrameSlice;
            }
        }

        public void ResetSliceRotation()
        {
            // When the typed model is null, this call throws NullReferenceException.
            SidexisMediaFrameSlice.ResetSliceRotation();
        }


        protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
            base.OnModelChangedAttachListener(listener);
            // The title listener is re-attached on each model change, alongside the base
            // listeners.
            listener.Attach(Model, frame => frame.Title, OnModelTitleChanged);
        }

        private void OnModelTitleChanged()
        {
            Title = Model.Title;
        }

    }
}
