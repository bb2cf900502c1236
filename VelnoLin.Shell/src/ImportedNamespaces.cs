// Namespaces the parts import (using directives) from which they use no type so far. Each holds
// an empty internal class so that the namespace exists in this assembly and the imports compile.

namespace VelnoLin.Shell.Common
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.AppModel
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Applications.ApplicationLoader
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Applications.Parameter
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Automation
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Common.Configuration
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Common.Identification
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Common.Service
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.DependencyInjection
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Dialogs
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Enumerations
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Events
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Exceptions
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Extension
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Intents
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Logging
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Menu
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.ModalDialogs
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.ModelManagement
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Mtf
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Navigation
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Regions.Contracts
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Services
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.ViewModel
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Contracts.Widgets
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Dialogs
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Enums
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Exceptions
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Export
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Fundamentals.Controls.Accordion
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Intents.Operations
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Managers.WidgetPacks.Filters
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Managers.WidgetPacks.SelectedItemManagers
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Managers.WidgetPacks.Sorters
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Model.ViewModel
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Mtf.Group
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Resources.Localization
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Widgets.Attributes
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Widgets.Controls
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Widgets.MediaInfo
{
    internal static class NamespaceDoc
    {
    }
}

namespace VelnoLin.Shell.Widgets.Widget
{
    internal static class NamespaceDoc
    {
    }
}
