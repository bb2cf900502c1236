using System.Windows;
using System.Windows.Controls;
using Evvovik.Business.Sidexis3GApp;
using Evvovik.Business.Sidexis3GApp.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp
{
    /// <summary>
    /// Interaction logic for StaticMessageView.xaml
    /// </summary>
    public partial class StaticMessageView : UserControl, IStaticMessageView
    {
        public StaticMessageView(ISidexis3GAppModel app)
        {
            // The data context is assigned before InitializeComponent, so bindings in the markup
            // resolve against the app from the start.
            this.DataContext = app;

            InitializeComponent();
        }
    }
}
