/*
 * Module entry point. It registers the site, user and language settings views and view models with
 * the container so they can be resolved by interface, and it supplies the module's resource
 * dictionary.
 */
namespace Evvovik.Presentation.SiteManagement
{
	using VelnoLin.Tools.Extensions.Container.Contracts;
	using VelnoLin.Tools.Extensions.Modularity;
	using VelnoLin.Tools.Extensions.Modularity.Contracts;
	using Evvovik.Presentation.SiteManagement.Contracts;
	using System;

	/// <summary>
	/// The attribute gives the module name and the two modules it depends on.
	/// </summary>
	[OwsModule(ModuleName = "Presentation.SiteManagement", IsLegacy = false, LoadOrder = 100000, DependsOn = new string[] { "Presentation.Sidexis3GApp", "SettingsExplorer" })]
	public class SiteManagementPresentationModule : OwsModuleBase
	{
		// Pack URI for the resource dictionary XAML compiled into this module's assembly.
		private readonly Uri _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.Presentation.SiteManagementModule;component/Resources/ModuleResourceDictionary.xaml");

		public override Uri ModuleResourceDictionaryUri => _moduleResourceUri;

		public override void OnInitialization(IOwsContainer container)
		{
			// Each call maps a contract interface to its concrete view or view model type.
			container.Register<ISiteSettingsConfigView, SiteSettingsConfigView>();
			container.Register<ISiteSettingsConfigViewModel, SiteSettingsConfigViewModel>();
			container.Register<IUserSettingsConfigView, UserSettingsConfigView>();
			container.Register<IUserSettingsConfigViewModel, UserSettingsConfigViewModel>();
			container.Register<ILanguageSettingsConfigView, LanguageSettingsConfigView>();
			container.Register<ILanguageSettingsConfigViewModel, LanguageSettingsConfigViewModel>();
		}
	}
}
