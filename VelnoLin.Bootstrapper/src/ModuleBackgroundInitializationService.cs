using System;
using System.Windows;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// Merges module resource dictionaries into the WPF application's resources, on the application's dispatcher
    /// whatever thread the modules are initialized on.
    /// </summary>
    public static class ModuleResourceDictionaryMerger
    {
        public static void Merge(Uri uri)
        {
            var application = Application.Current;
            if (application == null || uri == null)
            {
                return;
            }

            void MergeDictionary() => application.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = uri });

            if (application.Dispatcher.CheckAccess())
            {
                MergeDictionary();
            }
            else
            {
                application.Dispatcher.Invoke(MergeDictionary);
            }
        }
    }

    /// <summary>
    /// Module initialization service for module phases run off the UI thread (e.g. in a task): the module resource
    /// dictionaries are merged on the application's dispatcher.
    /// </summary>
    public class ModuleBackgroundInitializationService : ModuleInitializationService
    {
        public ModuleBackgroundInitializationService()
            : this(null)
        {
        }

        public ModuleBackgroundInitializationService(ILoggerService loggerService)
            : base(loggerService)
        {
            ResourceDictionaryLoader = ModuleResourceDictionaryMerger.Merge;
        }
    }
}
