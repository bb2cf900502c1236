using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Exposure.Client.Viewsets.Views
{
    /// <summary>
    /// Represents a instance view control from a viewset item.
    /// </summary>
    public partial class ViewsetItemDetailInstanceView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ViewsetItemDetailInstanceView()
        {
            // Loads the XAML and creates the named elements; nothing in this control may be
            // touched before this call.
            InitializeComponent();
        }
    }
}
