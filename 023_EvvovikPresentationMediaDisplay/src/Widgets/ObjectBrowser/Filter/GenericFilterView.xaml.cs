/*
 * Provides a factory that wraps a filter chain element in a ViewFilterViewModel whose remove
 * action takes the filter out of a media frame model, and a view control that exposes that view
 * model as a bindable ViewModel property.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Presentation.Controls.Contracts.Contracts;
using VelnoLin.Presentation.Model.Contracts.Filter;
using VelnoLin.Tools.ParameterTypeSystem;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    internal class FilterViewModelFactory
    {
        /// <summary>
        /// Held for the factory's lifetime, so every view model it creates removes its filter from
        /// the same media frame model.
        /// </summary>
        private readonly VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameModel _mediaFrameModel;

        public FilterViewModelFactory(VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameModel mediaFrameModel)
        {
            _mediaFrameModel = mediaFrameModel;
        }

        public ViewFilterViewModel ToFilterViewModel(IFilterChainElement filter)
        {
            // The lambda captures the element, so removal runs only when the command fires, and it
            // passes just the inner view filter, wrapped in a one-element array.
            return new ViewFilterViewModel(filter, () => _mediaFrameModel.Remove(new IOwsViewFilter[] { filter.Filter }));
        }
    }

    /// <summary>
    /// Interaction logic for GenericFilterView.xaml
    /// </summary>
    public partial class GenericFilterView : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(ViewFilterViewModel), typeof(GenericFilterView),
            new PropertyMetadata(null, (s, e) => ((GenericFilterView)s).OnViewModelChanged()));

        public GenericFilterView()
        {
            InitializeComponent();
        }

        public ViewFilterViewModel ViewModel
        {
            get { return (ViewFilterViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private void OnViewModelChanged()
        {
        }
    }
}
