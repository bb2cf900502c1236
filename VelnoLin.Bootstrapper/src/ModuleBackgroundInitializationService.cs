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
    /// Module initialization service for module phases started off the UI thread (e.g. in a task): the modules are
    /// created, their resource dictionaries merged and their phases run on the application's dispatcher, where WPF
    /// needs the views they create; the caller waits for each piece.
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
            ModuleWorkInvoker = InvokeOnApplicationDispatcher;
        }

        /// <summary>
        /// Runs <paramref name="work"/> on the WPF application's dispatcher and waits for it; at once on the UI thread
        /// or without an application.
        /// </summary>
        private static void InvokeOnApplicationDispatcher(Action work)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                work();
            }
            else
            {
                dispatcher.Invoke(work);
            }
        }
    }
}
