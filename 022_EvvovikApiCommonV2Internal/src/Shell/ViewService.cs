/*
 * Lets API callers register floating windows and tray icons with the layout manager.
 */
using System;
using System.Windows;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Sidexis.Presentation.Common.Traybar;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal class ViewService : IViewService
    {
        private readonly ILayoutManager _layoutManager;
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

        public ViewService(ILayoutManager layoutManager, IOwsCategorizedConfiguration categorizedConfiguration)
        {
            _layoutManager = layoutManager;
            _categorizedConfiguration = categorizedConfiguration;
        }

        public IFloatingWindowController RegisterFloatingWindow(FrameworkElement view, string title, DefaultFloatingWindowConfiguration defaultFloatingWindowConfiguration = null)
        {
            // Without a configuration, a default one is built from fixed values given to the
            // DefaultFloatingWindowConfiguration constructor.
            return new FloatingWindowController(_layoutManager, _categorizedConfiguration, view, title, defaultFloatingWindowConfiguration ?? new DefaultFloatingWindowConfiguration(true, 600, 300, 200, 200, 2000, 1400));
        }

        public void RegisterTrayIcon(FrameworkElement icon, Action callback)
        {
            // Wraps the callback in a UI command, builds a traybar item model with the icon and a
            // null third argument, and registers the resulting view. No handle is returned, so the
            // icon cannot be removed through this service.
            _layoutManager.RegisterView(_layoutManager.CreateCommandTraybarItem(new Evvovik.Sidexis.Business.Common.Traybar.CommandTraybarItemModel(new VelnoLin.Presentation.Common.Commands.OwsUICommand(callback), icon, null)));
        }
    }
}
