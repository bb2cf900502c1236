/*
 * Frontal variant of the cephalometric layout view model. It adds no behaviour of its own and
 * passes the layout, logger, property-change listener and event aggregator straight to
 * CephLayoutViewModel.
 */
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Business.Imaging3D.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.Presentation.Imaging3D.Layouts
{
    /// <summary>
    /// ViewModel for the FrontalLayout for the Cephalometric Workflow
    /// </summary>
    internal class CephFrontalLayoutViewModel : CephLayoutViewModel
    {
        public CephFrontalLayoutViewModel(ICephLayout imaging3DLayout, ILoggerService loggerService, INotifyPropertyChangedListener notifyPropertyChangedListener, OwsEventAggregator eventAggregator) : base(imaging3DLayout, loggerService, notifyPropertyChangedListener, eventAggregator)
        {
        }
    }
}
