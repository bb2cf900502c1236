using System.Windows;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Shell
{
    /// <summary>
    /// The application's main window: the bootstrapper creates it before the modules start and makes it the main
    /// window; the layout manager's views are placed into its regions (see <see cref="ShellLayoutPresenter"/>).
    /// </summary>
    public partial class ShellWindow : Window
    {
        public ShellWindow(ILayoutManager layoutManager, IOwsRegionAdapterMappings regionAdapterMappings)
        {
            InitializeComponent();
            LayoutPresenter = new ShellLayoutPresenter(layoutManager, regionAdapterMappings, this);
        }

        public ShellLayoutPresenter LayoutPresenter { get; }
    }
}
