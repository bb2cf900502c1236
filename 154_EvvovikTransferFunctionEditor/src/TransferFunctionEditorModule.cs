/*
 * Adds the transfer function editor to the host shell's module system. In the pre-initialization
 * hook it maps the adjuster capability interface to its implementation in the container. In the
 * initialization hook it registers a toolbar command widget that opens the editor.
 */
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.TransferFunctionEditor.Widgets;
using System;
using VelnoLin.Tools.Extensions.Modularity;

namespace Evvovik.TransferFunctionEditor
{
	/// <summary>
	/// Depends on Business.Sidexis3GApp, so the host application module loads before this one.
	/// </summary>
	[OwsModule(ModuleName = "TransferFunctionEditorModule", DependsOn = new string[] { "Business.Sidexis3GApp" }, IsLegacy = false, LoadOrder = 100000)]
	public sealed class TransferFunctionEditorModule : OwsModuleBase
	{
		// Pack URI pointing to a XAML resource dictionary inside this module's own assembly,
		// returned by the override below.
		private readonly Uri _moduleResourceDictionaryUri = new Uri("pack://application:,,,/Evvovik.TransferFunctionEditorModule;component/Resources/ModuleResourceDictionary.xaml");

		public override Uri ModuleResourceDictionaryUri => _moduleResourceDictionaryUri;

		public override void OnPreInitialization(IOwsContainer container)
		{
			base.OnPreInitialization(container);
			// The empty injection-member array registers the mapping with no extra injection
			// settings.
			container.Register<ITransferFunctionAdjusterCapability, TransferFunctionAdjusterCapability>(new OwsInjectionMember[0]);
		}

		public override void OnInitialization(IOwsContainer container)
		{
			base.OnInitialization(container);
			// Registers the widget in every toolbar category under the Hardware widget category,
			// in "DefaultGroup", with its icon and separate tooltips for the enabled and disabled
			// states.
			container.RegisterCommandWidget<OpenTransferFunctionEditorWidget>(ToolbarRegistrationCategory.All, VelnoLin.Shell.Widgets.Contracts.WidgetCategories.Hardware, "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconTransferCurve.png", "UIControls_IconTransferCurve", Evvovik.Sidexis.Common.Resources.Properties.Resources.ToolTip_TransferFunctionEditor, Evvovik.Sidexis.Common.Resources.Properties.Resources.ToolTip_TransferFunctionEditor_Disabled, "DefaultGroup");
		}
	}
}
