/*
 * Exposes a filter view model through a ViewModel dependency property, so XAML bindings or code
 * can assign the model this control displays.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    /// <summary>
    /// Interaction logic for GenericFilterView.xaml
    /// </summary>
    public partial class GenericFilterView : UserControl
    {
        /// <summary>
        /// WPF calls the change callback only when the stored value actually differs, routing it to
        /// the instance's OnViewModelChanged; assigning the same instance again triggers nothing.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(ViewFilterViewModel), typeof(GenericFilterView),
                new PropertyMetadata(default(ViewFilterViewModel), (s, e) => ((GenericFilterView) s).OnViewModelChanged()));

        public GenericFilterView()
        {
            InitializeComponent();
        }

        public ViewFilterViewModel ViewModel
        {
            get => (ViewFilterViewModel) GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
    
        private void OnViewModelChanged()
        {
            
        }
    }
}
