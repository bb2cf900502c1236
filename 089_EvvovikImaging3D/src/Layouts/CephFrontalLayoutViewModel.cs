/*
 * Gives the frontal ceph layout its own view model type while taking all behaviour from
 * CephLayoutViewModel; it adds no members of its own.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

namespace Evvovik.Imaging3D.Layouts
{
    internal class CephFrontalLayoutViewModel : CephLayoutViewModel
    {
        /// <summary>
        /// Forwards the ICephLayout, logger, property-change listener and event aggregator to the
        /// base constructor unchanged.
        /// </summary>
        public CephFrontalLayoutViewModel(ICephLayout imaging3DLayout, ILoggerService loggerService, INotifyPropertyChangedListener notifyPropertyChangedListener, OwsEventAggregator eventAggregator) : base(imaging3DLayout, loggerService, notifyPropertyChangedListener, eventAggregator)
        {
        }
    }
}
