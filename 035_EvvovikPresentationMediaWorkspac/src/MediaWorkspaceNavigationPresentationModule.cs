/*
 * Declares the workspace navigation presentation module to the module system, depending on the
 * business navigation module and exposing its XAML resource dictionary. During pre-initialization
 * it maps the navigation view model and view contracts to their implementations in the container.
 */
using System;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Presentation.MediaWorkspaceNavigation.Contracts;

namespace Evvovik.Presentation.MediaWorkspaceNavigation
{
	[OwsModule(ModuleName = "Presentation.MediaWorkspaceNavigation", DependsOn = new[] { "Business.MediaWorkspaceNavigation" }, IsLegacy = false, LoadOrder = 100000)]
	public class MediaWorkspaceNavigationPresentationModule : OwsModuleBase
	{
		// A WPF pack URI, so the dictionary is loaded from this module's assembly resources rather
		// than from disk.
		private Uri _moduleResourceUri = new Uri(@"pack://application:,,,/Evvovik.Presentation.MediaWorkspaceNavigationModule;component/Resources/ModuleResourceDictionary.xaml");

		public override Uri ModuleResourceDictionaryUri => _moduleResourceUri;

		public override void OnPreInitialization(IOwsContainer container)
		{
			// The view model goes in as a single shared instance, unlike the view registered on
			// the next line.
			container.RegisterSingletonInstance<IMediaWorkspaceNavigationViewModel, MediaWorkspaceNavigationViewModel>();
			container.Register<IMediaWorkspaceNavigationView, MediaWorkspaceNavigationView>();
		}
	}
}
