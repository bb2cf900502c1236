using System;
using System.ComponentModel;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;

namespace VelnoLin.Presentation.DeviceManagement
{
    /// <summary>
    /// The view model of one device: shows the device's name and passes the device's own property
    /// changes on, so views bound to the view model follow the device.
    /// </summary>
    public abstract class DeviceViewModelBase<TModel> : ViewModelBase<TModel>
        where TModel : class, IDeviceModel
    {
        protected DeviceViewModelBase(ILoggerService loggerService, TModel deviceModel)
        {
            Logger = loggerService?.GetLogger(GetType());
            Model = deviceModel ?? throw new ArgumentNullException(nameof(deviceModel));
        }

        public string Name => Model?.Name;

        protected ILogger Logger { get; }

        protected override void ModelChanged(TModel oldModel, TModel newModel)
        {
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= HandleModelPropertyChanged;
            }

            if (newModel != null)
            {
                newModel.PropertyChanged += HandleModelPropertyChanged;
            }

            RaisePropertyChanged(nameof(Name));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Model != null)
            {
                Model.PropertyChanged -= HandleModelPropertyChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// A change of a device property is raised as a change of the property of the same name
        /// here (the view model's own properties follow the device's).
        /// </summary>
        protected virtual void HandleModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }
    }
}
