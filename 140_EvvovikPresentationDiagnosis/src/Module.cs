/*
 * Registers the diagnosis integration, model, view and view model as container singletons during
 * initialization. At startup it resolves the integration and subscribes it to events. Registration
 * has to come first so that the startup resolve finds these types; the module also exposes its
 * XAML resource dictionary through a pack URI.
 */
using System;
using System.Windows;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Presentation.Diagnosis.Contracts;

namespace Evvovik.Presentation.Diagnosis
{
    [OwsModule(
        ModuleName = "Evvovik.Diagnosis", IsLegacy = false, LoadOrder = 100000,
        DependsOn = new[] { "SettingsExplorer" })]
    public class Module : OwsModuleBase
    {
        public override void OnInitialization(IOwsContainer container)
        {
            container.RegisterSingletonInstance<DiagnosisUiIntegration>();

            container.RegisterSingletonInstance<IDiagnosisModel, DiagnosisModel>();
            container.RegisterSingletonInstance<IDiagnosisView, DiagnosisView>();
            container.RegisterSingletonInstance<IDiagnosisViewModel, DiagnosisViewModel>();
        }

        public override void OnStartUp(IOwsContainer container)
        {
            container.Resolve<DiagnosisUiIntegration>().AdaptEventsToDiagnosis();
        }

        // Points to a resource inside the named assembly, so the path must match where the XAML
        // file is built into it.
        public override Uri ModuleResourceDictionaryUri =>
            new(
                "pack://application:,,,/Evvovik.Presentation.DiagnosisModule;component/Resources/ModuleResourceDictionary.xaml");
    }
}
