using System;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace Evvovik.MediaDisplay.Widgets
{
    public partial class AutoLayoutCommandWidget
    {
        /// <summary>
        /// <paramref name="getNewPropertyChangedListener"/> gives this widget and each of its clones a listener of its own.
        /// </summary>
        public AutoLayoutCommandWidget(WidgetCategoryModel category, Func<INotifyPropertyChangedListener> getNewPropertyChangedListener)
            : base(nameof(AutoLayoutCommandWidget), category)
        {
            _getNewPropertyChangedListener = getNewPropertyChangedListener;
            _notifyPropertyChangedListener = getNewPropertyChangedListener();
        }
    }
}
