namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    using VelnoLin.Shell.Contracts.Export;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A global announcement for a plugin implementing <see cref="IExportPlugin"/>.
    /// This is available at plugin loading time.
    /// </summary>
    public interface IExportPluginsFactory
    {
        /// <summary>
        /// An export plugin has to announce it to this factory
        /// </summary>
        /// <typeparam name="T">Inherits <see cref="IExportPlugin"/></typeparam>
        /// <param name="persistenceIdentifier">Storage reference for last used settings in this plugin
        /// The requirement is to keep this identifier globally unique.
        /// A plugin may register more than 1 plugin to name a second instance with different settings.
        /// </param>
        /// <param name="onConstruct">Hand over a constructed plugin to hook on it.
        /// You can create a factory for this plugin to have more constructor options for your plugin.</param>
        void RegisterExportPlugin<T>(string persistenceIdentifier, Action<T> onConstruct = null)
            where T : class, IExportPlugin;

        /// <summary>
        /// Get all available export plugins loaded by the Plugin Framework.
        /// 
        /// Presence depends on being announced by <see cref="RegisterExportPlugin{T}(string, Action{T})"/>() through implmenting <see cref="IExportPlugin"/>.
        /// </summary>
        /// <returns><see cref="IReadOnlyCollection{T}"/></returns>
        IReadOnlyCollection<ExportPluginInfo> GetExportPlugins();

        /// <summary>
        /// Even if not available. (That means an export plugin was not activated in the corresponding moment the plugin registered itself with the factory
        /// through <see cref="RegisterExportPlugin{T}(string, Action{T})"/>.
        /// </summary>
        /// <returns>IReadOnlyCollection{ExportPluginInfo}</returns>
        IReadOnlyCollection<ExportPluginInfo> GetAllExportPlugins();
    }
}
