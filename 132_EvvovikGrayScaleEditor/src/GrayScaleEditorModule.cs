using System;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.GrayScaleEditor;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.GrayScaleEditor.Widgets;
using Evvovik.GrayScaleEditor.Properties;

// ReSharper disable once CheckNamespace
namespace Evvovik.GrayScaleEditor
{
    /// <summary>
    /// OwsModule responsible for managing the entire Editor lifecycle
    /// </summary>
    [OwsModule(
        ModuleName = "GrayScaleEditorModule",
        IsLegacy = false,
        LoadOrder = 100000,
        DependsOn = new[] { "Business.Sidexis3GApp", "SettingsExplorer" })]
    public sealed class GrayScaleEditorModule : VelnoLin.Tools.Extensions.Modularity.OwsModuleBase
    {
        #region Constructors

        public GrayScaleEditorModule()
        {
            // The pack URI names the assembly Evvovik.GrayScaleEditorModule; renaming the assembly
            // breaks loading of this resource dictionary.
            ModuleResourceDictionaryUri =
                new Uri("pack://application:,,,/Evvovik.GrayScaleEditorModule;component/" +
                        "Resources/ModuleResourceDictionary.xaml");
        }

        #endregion

        #region OwsModuleBase interface
        public override Uri ModuleResourceDictionaryUri { get; }

        /// <summary>
        /// Configures the container.
        /// </summary>
        /// <param name="container">Ows container.</param>
        public override void OnPreInitialization(IOwsContainer container)
        {
            base.OnPreInitialization(container);

            // Registration happens during pre-initialization so the capability can be resolved
            // once widgets are registered in OnInitialization.
            container.Register<IGrayScaleAdjusterCapability, GrayScaleAdjusterCapability>();
        }

        /// <summary>
        /// Initializes the container.
        /// </summary>
        /// <param name="container">Ows container.</param>
        public override void OnInitialization(IOwsContainer container)
        {
            base.OnInitialization(container);

            // Adds the toolbar button that opens the editor, with separate tooltips for the
            // enabled and disabled states; the icon is loaded from the shared
            // Evvovik.Sidexis.Common.Resources assembly.
            container.RegisterCommandWidget<OpenGrayscaleEditorWidget>(
                ToolbarRegistrationCategory.All,
                WidgetCategories.Primary,
                "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconGrayscaleEditor.png",
                @"UIControls_IconGrayscaleEditor",
                Resources.EnabledOpenGrayscaleEditorWidgetToolTip,
                Resources.DisabledOpenGrayscaleEditorWidgetToolTip,
                @"DefaultGroup");

        }
        #endregion
    }
}
