/*
 * Adds the CAD/CAM editor to the host shell as a module. In pre-initialization it binds the editor
 * capability interface to its implementation in the container. In initialization it adds a toolbar
 * command widget with an icon, tooltips and a group.
 */
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Common.Resources.Properties;
using System;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.CadCamEditor.Widgets;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell;

namespace Evvovik.CadCamEditor
{
    [OwsModule(ModuleName = "CadCamEditorModule", IsLegacy = false, LoadOrder = 3)]
    public sealed class CadCamEditorModule : OwsModuleBase
    {
        /// <inheritdoc />
        public override Uri ModuleResourceDictionaryUri { get; } = new Uri("pack://application:,,,/Evvovik.CadCamEditorModule;component/Resources/ModuleResourceDictionary.xaml");
        
        /// <inheritdoc />
        public override void OnPreInitialization(IOwsContainer container)
        {
            base.OnPreInitialization(container);
            // After this, resolving ICadCamEditorCapability from the container yields
            // CadCamEditorCapability.
            container.Register<ICadCamEditorCapability, CadCamEditorCapability>();
        }
        
        /// <inheritdoc />
        public override void OnInitialization(IOwsContainer container)
        {
            // The base class runs first. The widget is then added for all toolbar registration
            // categories with an icon URI, a key, separate enabled and disabled tooltips, and a
            // group name.
            base.OnInitialization(container);
            // register widget
            container.RegisterCommandWidget<CadCamEditorWidget>(ToolbarRegistrationCategory.All, WidgetCategories.Toolbar,
                "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconSTLEditor.png",
                "UIControls_IconSTLEditor",
                Resources.ToolTip_CadCamEditor,
                Resources.ToolTip_CadCamEditor_Disabled,
                "DefaultGroup");
        }
    }
}
