#region Using Directives

using System.Windows.Controls;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

#endregion

namespace Evvovik.MediaDisplay.Widgets.OpenMediaWidget
{

    public partial class OpenMediaWidgetView : IWidgetView
    {
        public OpenMediaWidgetView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set from outside; the constructor leaves it null.
        /// </summary>
        public IWidgetViewModel ViewModel { get; set; }
    }
}
