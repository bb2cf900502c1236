using System.Windows.Controls;
using VelnoLin.Tools.ParameterTypeSystem;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    public partial class EnumFilterControl : UserControl
    {
        /// <summary>
        /// Gets or sets the parameter.
        /// </summary>
        public IEnumRuntimeParameter Parameter
        {
            // Nothing in the shown code assigns this, so it stays null unless set elsewhere in
            // this partial class.
            get;
            private set;
        }
    }
}
