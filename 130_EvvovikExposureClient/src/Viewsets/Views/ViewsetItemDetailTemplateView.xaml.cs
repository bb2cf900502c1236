using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Exposure.Client.Viewsets.Views
{
    /// <summary>
    /// A view that represents the control template of a viewset item.
    /// </summary>
    public partial class ViewsetItemDetailTemplateView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ViewsetItemDetailTemplateView()
        {
            // Creates the named label, image and radio buttons from the XAML, so no code may use
            // those fields before this call.
            InitializeComponent();
        }
    }
}
