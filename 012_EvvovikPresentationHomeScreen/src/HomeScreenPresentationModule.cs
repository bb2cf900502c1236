/*
 * Registers the home screen presentation module with the module framework: it declares the
 * module's name, load order and dependency on the business home screen module, and points to its
 * XAML resource dictionary. During pre-initialization it maps the home screen and reminder
 * configuration view and view-model interfaces to their concrete classes in the container.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Presentation.HomeScreen.Contracts;
using System;

namespace Evvovik.Presentation.HomeScreen
{
    [OwsModule(ModuleName = "Presentation.HomeScreen", LoadOrder = 1, DependsOn =new[] {"Business.HomeScreen"},IsLegacy = false)]
    public class HomeScreenPresentationModule : OwsModuleBase
    {
        // Pack URI of the resource dictionary compiled into this module's assembly, built once per
        // module instance and returned by the property below.
        readonly Uri _moduleResourceUri = new Uri
            (
            "pack://application:,,,/Evvovik.Presentation.HomeScreenModule;component/Resources/ModuleResourceDictionary.xaml"
            );

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Compiler Warning (level 3) CS0114", "CS0114")]
        public override Uri ModuleResourceDictionaryUri => _moduleResourceUri;

        /// <summary>
        /// 依存しているほかのモジュール読み込まれた後、このモジュールが読み込まれる前に必要な作業をこのメソッド内で実行します。
        /// </summary>
        public override void OnPreInitialization(IOwsContainer container)
        {
            // note: dependency from business module HomeScreenModule
            container.Register<IHomeScreenView, HomeScreenView>();
            container.Register<IHomeScreenViewModel, HomeScreenViewModel>();
            container.Register<IReminderConfigurationView, ReminderConfigurationView>();
            container.Register<IReminderConfigurationViewModel, ReminderConfigurationViewModel>();
        }
    }
}
